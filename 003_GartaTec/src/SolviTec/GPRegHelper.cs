using System;
using Microsoft.Win32;
using System.Security.AccessControl;
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// Every method returns an open RegistryKey, or null when the key is missing or an error
    /// occurs. The caller owns the key and must dispose it.
    /// </summary>
    class GPRegHelper
    {
        private GPRegHelper()
        { }

        /// <summary>
        /// Gets the Global Print key
        /// </summary>
        /// <param name="registryKeyPermission"></param>
        /// <param name="registryRights"></param>
        /// <returns>Global Print Key (RegistryKey)</returns>
        public static RegistryKey GetGPKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights)
        {
            // Errors are logged rather than thrown, so null is the only failure signal a caller
            // gets.
            RegistryKey regKey = null;
            try
            {
                //
                // Open the Global Print Key
                //
                regKey = Registry.LocalMachine.OpenSubKey(@"Software\ZalviDor", registryKeyPermission, registryRights);

                // Cheq whether key is present or not?
                if (regKey == null)
                {
                    // Bail out
                    GPResult.LogError(@"ZalviDor Key is not Present_Software\ZalviDor");
                }
            }
            catch (Exception e)
            {
                GPResult.LogException("GPRegHelper_GetGPKey Failed(...):-" + e.ToString());
            }

            return regKey;
        }//GetGPKey()

        /// <summary>
        /// Gets the User SID key wen run thru various impersonations
        /// </summary>
        /// <param name="strUserSID"></param>
        /// <param name="registryKeyPermission"></param>
        /// <param name="registryRights"></param>
        /// <returns>User SID Key</returns>
        public static RegistryKey GetAzaraUserSIDKey(string strUserSID, RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey regKey = null;
            try
            {
                //
                // Open the Azara User SID Key
                //
                string azKeyUserSID = @"Software\ZalviDor\Azara\Users\" + strUserSID;
                // strUserSID is appended to the path as given, so a null or empty value opens the
                // Users key itself.
                regKey = Registry.LocalMachine.OpenSubKey(azKeyUserSID, registryKeyPermission, registryRights);

                // Cheq whether key is present or not?
                if (regKey == null)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        // When the user's key is missing, it is created under Users, and Users is
                        // itself created if needed. CreateSubKey opens a subkey that already
                        // exists, so a creation race still ends with a key.
                        using (RegistryKey azkey = GetAzaraUsersKey(registryKeyPermission, registryRights, true))
                        {
                            if (azkey != null)
                                regKey = azkey.CreateSubKey(strUserSID);
                        }
                    }//bCreateKeyIfNotPresent
                }
            }
            catch (Exception e)
            {
                GPResult.LogException("GPRegHelper_GetAzaraUserSIDKey Failed(...):-" + e.ToString());
            }

            return regKey;
        }//GetAzaraUserSIDKey()

        /// <summary>
        /// Returns the UsersKey under HKLM
        /// /Software/ZalviDor/Azara/Users
        /// </summary>
        /// <param name="registryKeyPermission"></param>
        /// <param name="registryRights"></param>
        /// <param name="bCreateKeyIfNotPresent"></param>
        /// <returns></returns>
        public static RegistryKey GetAzaraUsersKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey regKey = null;
            try
            {
                //
                // Open the Azara Users Key
                //
                string azKeyUsers = @"Software\ZalviDor\Azara\Users";
                // Only Users is created. If the Azara key is missing, the result is null even when
                // creation is asked for.
                regKey = Registry.LocalMachine.OpenSubKey(azKeyUsers, registryKeyPermission, registryRights);

                // Cheq whether key is present or not?
                if (regKey == null)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        string azKeyAzara = @"Software\ZalviDor\Azara";
                        // CreateSubKey needs write access, so creation only works when the
                        // permission and rights passed in allow writing.
                        using (RegistryKey azkey = Registry.LocalMachine.OpenSubKey(azKeyAzara,
                            registryKeyPermission, registryRights))
                        {
                            if (azkey != null)
                                regKey = azkey.CreateSubKey("Users");
                        }
                    }//bCreateKeyIfNotPresent
                }
            }
            catch (Exception e)
            {
                GPResult.LogException("GPRegHelper_GetAzaraUsersKey Failed(...):-" + e.ToString());
            }

            return regKey;
        }//GetAzaraUsersKey()

        /// <summary>
        /// Gets the Azara key
        /// </summary>
        /// <param name="bCreateKeyIfNotPresent"></param>
        /// <returns>Azara Key (RegistryKey)</returns>
        public static RegistryKey GetAzaraKey(RegistryKeyPermissionCheck registryKeyPermission, RegistryRights registryRights, bool bCreateKeyIfNotPresent)
        {
            RegistryKey regKey = null;

            try
            {
                //
                // Open the Azara Key
                //
                string azKeyNameOpen = @"Software\ZalviDor\Azara";
                // The creation path goes through GetGPKey, which does not create the root key, so
                // a missing root key means null.
                regKey = Registry.LocalMachine.OpenSubKey(azKeyNameOpen, registryKeyPermission, registryRights);

                // Cheq whether key is present or not?
                if (regKey == null)
                {
                    if (bCreateKeyIfNotPresent)
                    {
                        // Open the Global Print Key
                        //
                        using(RegistryKey regKeyOpen = GetGPKey(registryKeyPermission, registryRights))
                        {
                            if (regKeyOpen != null)
                                regKey = regKeyOpen.CreateSubKey("Azara");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GPResult.LogException("GPRegHelper_GetAzaraKey Failed(...):-" + e.ToString());
            }

            return regKey;
        }//GetAzaraKey()
    }//GPRegHelper
}
