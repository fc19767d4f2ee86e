using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// Facts about this machine, this process and its user.
    /// </summary>
    public static class SysInfo
    {
        const string WindowsNTCurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        [DllImport("libc")]
        static extern uint getuid();

        /// <summary>
        /// Full path of a file that ships beside the program (exes, DLLs, TalriVo.cfg). A rooted
        /// path is returned as it is.
        /// </summary>
        public static string ResolvePath(string strFileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strFileName);
        }

        /// <summary>
        /// The string SID of the user this process runs as. Off Windows it is the SID that maps
        /// a Unix user id (S-1-22-1-uid).
        /// </summary>
        public static GPResult GetProcessUserSID(out string strUserSID)
        {
            GPResult gpResult = new GPResult();
            strUserSID = string.Empty;
            try
            {
                if (PlatformID.Unix == Environment.OSVersion.Platform)
                {
                    strUserSID = "S-1-22-1-" + getuid();
                }
                else
                {
                    using (WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent())
                    {
                        strUserSID = windowsIdentity.User.Value;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetProcessUserSID(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The user's temp folder, ending with a separator.
        /// </summary>
        public static string GetTempPathSH()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// The owner the machine is registered to, else the logged-on user's name.
        /// </summary>
        public static GPResult GetMachineUserName(ref string strUserName)
        {
            GPResult gpResult = GetRegisteredValue("RegisteredOwner", ref strUserName);
            if (string.IsNullOrEmpty(strUserName))
            {
                strUserName = Environment.UserName;
            }
            return gpResult;
        }

        /// <summary>
        /// The organisation the machine is registered to; empty when none is registered.
        /// </summary>
        public static GPResult GetMachineOrganizationName(ref string strOrganizationName)
        {
            return GetRegisteredValue("RegisteredOrganization", ref strOrganizationName);
        }

        static GPResult GetRegisteredValue(string strValueName, ref string strValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WindowsNTCurrentVersionKey))
                {
                    strValue = (null == key) ? string.Empty : (key.GetValue(strValueName) as string ?? string.Empty);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRegisteredValue(...) :- " + ex.ToString();
            }
            return gpResult;
        }
    }
}
