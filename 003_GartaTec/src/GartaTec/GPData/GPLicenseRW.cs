/*
 * Reads, writes, validates and removes the product license through GPLicenseManager and mirrors
 * the license into configData.GPLicenseInfo. Get reloads the manager and fills the license fields,
 * including days left, an expiry text and a masked key, and then clears the dirty flag. Changing a
 * key is a staged sequence. ChangeLicenseKey removes the current license, validates the new key
 * and stores it with the dirty flag set. Set registers the key only when that flag is set and then
 * calls Get to refresh the data. SetAsAdmin passes the same values to an elevated copy of the
 * executable. The static LicenseKeyAbsent flag is shared by all callers: it is set when Get or
 * GetLicenseInfo cannot create a manager and cleared when Get succeeds in creating and saving one.
 */
using MIREVO;
using SolviTec;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;


namespace GartaTec.GPData
{
    public class GPLicenseRW
    {
        /// <summary>
        /// Receives the manager state that Get saves, and is replaced on every call that reaches
        /// SaveInstance.
        /// </summary>
        private static GPLicenseManager m_gpLicenseBackup = null;
        private static bool m_bUIMode = false;
        
        /// <summary>
        /// Static, so a single value is shared by every instance and thread, and only this class
        /// can change it.
        /// </summary>
        private static bool m_bLicenseKeyAbsent;
        public static bool LicenseKeyAbsent
        {
            get { return m_bLicenseKeyAbsent; }
            private set
            {
                m_bLicenseKeyAbsent = value;
            }

        }

        public static GPResult Get(GPConfigData configData)
        {
            GPResult result = new GPResult();

            try
            {
                // The existing manager instance is deleted before a new one is created, so the
                // values read below come from the instance created here.
                GPLicenseManager.DeleteInstance();

                GPLicenseManager objGPLicenseManager;
                // A missing manager is reported as S_FALSE with LicenseKeyAbsent set, which is
                // distinct from the E_EXCEPTION code used in the catch.
                if (GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    result.ErrorMessage = "GPLicenseManager::CreateInstance() failed.";
                    LicenseKeyAbsent = true;
                    result.ErrorCode = GPResult.S_FALSE;
                }  
                else if (GPResult.FAILED(result = objGPLicenseManager.SaveInstance(out m_gpLicenseBackup)))
                {
                    result.ErrorMessage = "GPLicenseManager_SaveInstance(...) failed.";
                }
                else
                {
                    LicenseKeyAbsent = false;
                    DateTime dtExpiredTime = DateTime.Now;
                    string strID = string.Empty;
                    
                    // GetLicenseInfo creates its own manager and writes type, state, user and
                    // company directly into configData.GPLicenseInfo. The expiry and ID come back
                    // in the local variables.
                    if (GPResult.FAILED(result = GetLicenseInfo(ref configData, ref dtExpiredTime, out strID)))
                    {
                        result.ErrorMessage = "GetLicenseInfo(...) failed.";
                    }
                    else
                    {
                        // The data was just read from the license, so nothing is pending. Set
                        // relies on this flag to decide whether anything needs writing.
                        configData.GPLicenseInfo.bLicenseDirtyFlag = false;
                        configData.GPLicenseInfo.LicenseExist = objGPLicenseManager.LicenseExist;

                        // Names read from the manager are trimmed on both ends before display.
                        configData.GPLicenseInfo.strCompanyName = configData.GPLicenseInfo.strCompanyName.Trim();
                        configData.GPLicenseInfo.strUserName = configData.GPLicenseInfo.strUserName.Trim();

                        // Counts whole days from today's midnight to the expiry time. For example,
                        // an expiry ten days ahead at 15:00 gives 10.
                        configData.GPLicenseInfo.RemainingDays = (uint)(dtExpiredTime.Subtract(DateTime.Today)).Days;

                        // Only trial licenses show a date. Every other state shows the enum name
                        // of LicenseState.
                        if (configData.GPLicenseInfo.LicenseState == SolviTec.ELicenseState.Trial)
                            configData.GPLicenseInfo.Expiry = dtExpiredTime.ToLongDateString();
                        else
                        {
                            configData.GPLicenseInfo.Expiry = configData.GPLicenseInfo.LicenseState.ToString(); 
                        }

                        // The key is shown only as five masked groups followed by the trimmed ID,
                        // and only when there is an ID and a license exists; otherwise it is
                        // empty.
                        if ( ( !string.IsNullOrEmpty (strID.Trim()) ) && (true == objGPLicenseManager.LicenseExist ) )
                        {
                            configData.GPLicenseInfo.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-" + strID.Trim();
                        }
                        else
                        {
                            configData.GPLicenseInfo.LicenseKey = string.Empty;
                        }
                        result.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }
            return (result);
        }

        /// <summary>
        /// Writes a staged license. It fills a missing user or company name from the machine,
        /// registers the key, and then reloads everything through Get. bSetAsAdmin is reset to
        /// false on entry.
        /// </summary>
        public GPResult Set(GPConfigData configData, out bool bSetAsAdmin)
        {
            GPResult result = new GPResult();
            bSetAsAdmin = false;

            try
            {
                // Nothing has been staged since the last Get, so nothing is written, and S_FALSE
                // marks that no change was made.
                if (false == configData.GPLicenseInfo.bLicenseDirtyFlag)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    GPLicenseManager objGPLicenseManager;

                    if (!GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                    {
                        /* to handle input from UI, remove all the unwanted space characters after every InputBox/Texbox */

                        configData.GPLicenseInfo.strUserName = configData.GPLicenseInfo.strUserName.TrimEnd();
                        // Short-circuit: the machine user name is fetched only when the trimmed
                        // field is empty, and it is written into that same field. If the fetch
                        // fails, the chain stops and returns its result.
                        if (!string.IsNullOrEmpty(configData.GPLicenseInfo.strUserName) || !GPResult.FAILED(result = SysInfo.GetMachineUserName(ref configData.GPLicenseInfo.strUserName)))
                        {
                            configData.GPLicenseInfo.strCompanyName = configData.GPLicenseInfo.strCompanyName.TrimEnd();
                            // Applies the same rule to the company name, using the machine's
                            // organization name.
                            if (!string.IsNullOrEmpty(configData.GPLicenseInfo.strCompanyName) || !GPResult.FAILED(result = SysInfo.GetMachineOrganizationName(ref configData.GPLicenseInfo.strCompanyName)))
                            {
                                if (!GPResult.FAILED(result = SetLicense(ref configData)))
                                {
                                    if (GPResult.FAILED(result))
                                    {
                                        LicenseKeyAbsent = true;
                                        MessageBox.Show(Properties.GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED, Properties.GPStringResource.IDS_APPLICATION_TITLE_TEXT, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        
                                    }
                                    else
                                    {
                                        // Cleared before Get reloads the registered license into
                                        // configData. S_OK below replaces Get's code only when Get
                                        // did not fail.
                                        configData.GPLicenseInfo.bLicenseDirtyFlag = false;
                                        if (!GPResult.FAILED(result = GPLicenseRW.Get(configData)))
                                        {
                                            // For global status
                                            result.ErrorCode = GPResult.S_OK;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }
            return (result);
        }

        /// <summary>
        /// Starts this executable again with administrator rights so it can apply the license,
        /// passing the key, company and user on the command line.
        /// </summary>
        public GPResult SetAsAdmin(GPConfigData configData)
        {
            GPResult result = new GPResult();
            try
            {
                // Builds the command line for the elevated copy: a GPSET01 token followed by the
                // three values, each quoted and escaped so that embedded quotes and backslashes
                // survive argument parsing.
                string strArgument = string.Format(CultureInfo.InvariantCulture, @"GPSET01 /LICENSEKEY=""{0}""/COMPANYNAME=""{1}""/USERNAME=""{2}""", EscapeArgument(configData.GPLicenseInfo.LicenseKey), EscapeArgument(configData.GPLicenseInfo.strCompanyName), EscapeArgument(configData.GPLicenseInfo.strUserName));

                Process obProcess = new Process();
                obProcess.StartInfo.FileName = Application.ExecutablePath;
                obProcess.StartInfo.Arguments = strArgument;
                obProcess.StartInfo.UseShellExecute = true;
                obProcess.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                // The runas verb together with UseShellExecute asks Windows to start the process
                // elevated. If the user declines, Start throws and the catch reports E_EXCEPTION.
                obProcess.StartInfo.Verb = "runas";
                obProcess.Start();

                // Blocks the caller until the elevated process ends. Its exit code is not read, so
                // S_OK only means the process started and exited.
                obProcess.WaitForExit();
                
                result.ErrorCode = GPResult.S_OK;
            }
            catch ( Exception e )
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }
            return (result);
        }

        /* Escapes a value so that it stays a single quoted command line argument */
        private static string EscapeArgument(string strValue)
        {
            // Null and empty both become an empty string, so the surrounding quotes in the format
            // string still form an empty argument.
            if (string.IsNullOrEmpty(strValue))
            {
                return string.Empty;
            }
            // Backslashes in front of a quote are doubled and the quote itself is escaped,
            // following the Windows argument rules. For example, a"b becomes a\"b and a\"b becomes
            // a\\\"b.
            strValue = Regex.Replace(strValue, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote the format
            // string adds. For example, C:\dir\ becomes C:\dir\\.
            return Regex.Replace(strValue, @"(\\+)$", @"$1$1");
        }

        public static GPResult ValidateLicense ( string strLicence, out bool bIsLicenseValid, 
                                                  out string licenseType, out string licenseExp,
                                                  out bool bIsLicenseAcceptance )
        {
            GPResult                    result = new GPResult();
            bIsLicenseAcceptance = false;
            // Every output gets a default first, so each one is defined even when creation fails
            // or an exception is caught.
            bIsLicenseValid = false;
            licenseType = string.Empty;
            licenseExp = string.Empty;
            
            try
            {
                GPLicenseManager objGPLicenseManager;

                if (!GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    // The manager's validation result becomes this method's result, and the
                    // outputs come straight from the manager.
                    GPResult.FAILED(result = objGPLicenseManager.ValidateLicense(strLicence, out bIsLicenseValid, out licenseType, out licenseExp, out bIsLicenseAcceptance));
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = " Validate():- " + e.ToString();
            }
            return (result);
        }

        /// <summary>
        /// Removes the installed license through the manager and, when ConfigData is not null,
        /// refreshes it with Get.
        /// </summary>
        public static GPResult RemoveExistingLicense(GPConfigData ConfigData)
        {
            GPResult result = new GPResult();

            try
            {
                GPLicenseManager objGPLicenseManager = null;

                if (!GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    // Records whether the application runs in UI mode before the license is
                    // removed.
                    if (ApplicationMode.eUI == ConfigApp.AppMode)
                    {
                        m_bUIMode = true;
                    }
                    else
                    {
                        m_bUIMode = false;
                    }

                    String strHeader, strMessage;

                    // The header and message texts returned by the manager are not used here.
                    if (GPResult.FAILED(result = objGPLicenseManager.RemoveExistingLicense(out strHeader, out strMessage)))
                    {
                        result.ErrorMessage = "GPLicenseManager_RemoveExistingLicense(...) failed.";
                    }
                    else
                    {
                        // A null ConfigData skips the refresh; otherwise Get reloads the license
                        // state after removal into it.
                        if ( ConfigData != null )
                        {
                            if ( GPResult.FAILED ( result = Get ( ConfigData ) ) )
                            {
                                result.ErrorMessage = "Get(...) failed.";
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = " RemoveLicense():- " + e.ToString();
            }
            return (result);
        }
        
        private GPResult SetLicense(ref GPConfigData configData)
        {
            GPResult result = new GPResult();
            try
            {
                GPLicenseManager objGPLicenseManager;

                if (!GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    // Registers with the key, user and company that Set has already trimmed and
                    // filled in.
                    result = objGPLicenseManager.RegisterLicense(configData.GPLicenseInfo.LicenseKey, configData.GPLicenseInfo.strUserName, configData.GPLicenseInfo.strCompanyName );
                }
            }
            catch ( Exception e )
            {
                // The exception is only logged, and result is returned with whatever value it held
                // before the throw.
                GPResult.LogException( "SetLicense: " + e.ToString() );
            }
            return (result);
        }
		        
        public static GPResult GetLicenseInfo(ref GPConfigData configData, ref DateTime dateTimeExpired, out string strLicenseID)
        {
            GPResult result = new GPResult();

            strLicenseID = string.Empty;

            try
            {
                GPLicenseManager objGPLicenseManager;
                // Uses the same S_FALSE handling as Get when no manager can be created. Otherwise
                // the manager writes type, state, user and company straight into configData's
                // fields, and the expiry and ID into the caller's variables.
                if (GPResult.FAILED(result = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    result.ErrorMessage = "GPLicenseManager::CreateInstance() failed.";
                    LicenseKeyAbsent = true;
                    result.ErrorCode = GPResult.S_FALSE;
                }
                else if (GPResult.FAILED(result = objGPLicenseManager.GetLicenseInfo(out configData.GPLicenseInfo.strLicenseType,
                                                                                 out configData.GPLicenseInfo.LicenseState,
                                                                                 out dateTimeExpired,
                                                                                 out configData.GPLicenseInfo.strUserName,
                                                                                 out configData.GPLicenseInfo.strCompanyName,
                                                                                 out strLicenseID
                                                                                 )))
                {
                    result.ErrorMessage = "GPLicenseManager::GetLicenseInfo() failed";
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetLicenseInfo(...)" + e.ToString();
            }
            return (result);
        }

        public GPResult ChangeLicenseKey(string strLicenseKey, string strUserName, string strCompanyName, GPConfigData ConfigData)
        {
            GPResult result = new GPResult();
            try
            {
                // The current license is removed before the new key is validated, so a rejected
                // key still leaves the old license removed and ConfigData refreshed.
                if (!GPResult.FAILED(result = GPLicenseRW.RemoveExistingLicense(ConfigData)))
                {
                    bool bStrValid;
                    string licenseType;
                    string licenseExp;
                    bool bIsLicenseAcceptance;
                    if (GPResult.FAILED(result = GPLicenseRW.ValidateLicense(strLicenseKey, out bStrValid, out licenseType, out licenseExp, out bIsLicenseAcceptance)))
                    {
                        result.ErrorMessage = "ValidateLicense(...) failed.";
                    }
                    else
                    {
                        // An acceptable key is only staged here: the values and the dirty flag are
                        // set now, and Set writes them later.
                        if (bIsLicenseAcceptance == true)
                        {
                            ConfigData.GPLicenseInfo.strUserName = strUserName;
                            ConfigData.GPLicenseInfo.strCompanyName = strCompanyName;
                            ConfigData.GPLicenseInfo.LicenseKey = strLicenseKey;
                            ConfigData.GPLicenseInfo.bLicenseDirtyFlag = true;
                            result.ErrorCode = GPResult.S_OK;
                        }
                        else
                        {
                            // A rejection returns S_FALSE with a message that distinguishes a
                            // valid but unacceptable key from an invalid one.
                            if (bStrValid == true)
                            {
                                result.ErrorCode = GPResult.S_FALSE;
                                result.ErrorMessage = strLicenseKey + " License is not acceptable.";
                            }
                            else
                            {
                                result.ErrorCode = GPResult.S_FALSE;
                                result.ErrorMessage = strLicenseKey + " License is not valid.";
                            }
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage =e.ToString();
            }
            return ( result );
         }
    }
}
