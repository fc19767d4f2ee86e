/*
 * Opens a fixed key under HKEY_LOCAL_MACHINE\Software, and the Azara, Users and per-user SID keys
 * below it, with the given permission check and rights. The three Azara helpers can create a
 * missing key one level at a time, each from its parent: the SID key through the Users helper,
 * Users from an opened Azara key, and Azara from the top key, which is never created. Every method
 * returns null when the key is missing or when any exception occurs, and exceptions are logged.
 * The caller owns, and must dispose, any key returned.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System;
using MIREVO;

namespace SolviTec
{
    public class GPRegHelper
    {

        /// <summary>
        /// Private, since every member is static.
        /// </summary>
        private GPRegHelper()
        {

        }

        /// <summary>
        /// Only this helper logs a missing key; the Azara helpers return null silently when a key
        /// is absent and creation is off.
        /// </summary>
        public static RegistryKey GetGPKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights)
        {
            RegistryKey gpKey = null;
            try
            {
                gpKey = Registry.LocalMachine.OpenSubKey("Software\\ZalviDor", registryKeyPermission, registryRights);
                if (null == gpKey)
                {
                    GPResult.LogError("ZalviDor Key is not Present_Software\\ZalviDor");
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("GPRegHelper_GetGPKey Failed(...):-" + ex.ToString());
            }
            return gpKey;
        }

        /// <summary>
        /// Example: with creation on and only the top and Azara keys present, the Users key is
        /// created under Azara and then the SID key under Users. If Azara is missing too, nothing
        /// is created and null is returned, because the Users helper opens Azara but does not
        /// create it.
        /// </summary>
        public static RegistryKey GetAzaraUserSIDKey(String strUserSID, RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey azaraUserSIDKey = null;
            try
            {
                string strAzaraUserSIDPath = @"Software\ZalviDor\Azara\Users\" + strUserSID;
                azaraUserSIDKey = Registry.LocalMachine.OpenSubKey(strAzaraUserSIDPath, registryKeyPermission, registryRights);

                if (null == azaraUserSIDKey)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        // The Users key is opened or created only to create the SID key, and it is
                        // disposed when this block ends; the returned SID key stays open.
                        using (RegistryKey AzaraUsersKey = GetAzaraUsersKey(registryKeyPermission, registryRights, true))
                        {
                            if (null != AzaraUsersKey)
                            {
                                // CreateSubKey needs the parent opened with write rights;
                                // otherwise it throws, the exception is logged below and null is
                                // returned.
                                azaraUserSIDKey = AzaraUsersKey.CreateSubKey(strUserSID);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                GPResult.LogException("GPRegHelper_GetAzaraUserSIDKey Failed(...):-" + ex.ToString());
            }
            return azaraUserSIDKey;
        }

        public static RegistryKey GetAzaraUsersKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey azaraUsersKey = null;
            try
            {
                string strAzaraUsersPath = @"Software\ZalviDor\Azara\Users";
                azaraUsersKey = Registry.LocalMachine.OpenSubKey(strAzaraUsersPath, registryKeyPermission, registryRights);

                if (null == azaraUsersKey)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        string strAzaraPath = @"Software\ZalviDor\Azara";

                        // Azara is opened directly here, not through GetAzaraKey, so creation
                        // stops if Azara is missing.
                        using (RegistryKey AzaraKey = Registry.LocalMachine.OpenSubKey(strAzaraPath, registryKeyPermission, registryRights))
                        {
                            if (null != AzaraKey)
                            {
                                azaraUsersKey = AzaraKey.CreateSubKey("Users");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("GPRegHelper_GetAzaraUsersKey Failed(...):-" + ex.ToString());
            }

            return azaraUsersKey;
        }

        public static RegistryKey GetAzaraKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey azaraKey = null;
            try
            {
                string strAzaraPath = @"Software\ZalviDor\Azara";
                azaraKey = Registry.LocalMachine.OpenSubKey(strAzaraPath, registryKeyPermission, registryRights);

                if (null == azaraKey)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        // Creation stops at this level; it requires the ZalviDor key to exist
                        // already.
                        using (RegistryKey GpKey = GetGPKey(registryKeyPermission, registryRights))
                        {
                            if (null != GpKey)
                            {
                                // CreateSubKey opens the key instead if it already exists by the
                                // time this runs.
                                azaraKey = GpKey.CreateSubKey("Azara");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("GPRegHelper_GetAzaraKey Failed(...):-" + ex.ToString());
            }
            return azaraKey;
        }
    }
}
