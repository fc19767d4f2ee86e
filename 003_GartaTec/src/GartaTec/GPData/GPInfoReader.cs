/*
 * Reads and writes print-preview user settings, keeping some in per-user registry keys reached
 * through GPRegHelper from ConfigApp.UserSID and others as nodes of the singleton ConfigXMLRW XML
 * file. Validate fills a GPConfigData from those stores in a fixed order and then adds driver and
 * preview version strings, stopping at the first step whose GPResult fails. Set walks the settings
 * the other way, writing only those whose dirty flag is set and clearing each flag once its write
 * has succeeded. Validate can raise the welcome-screen flag itself when no stored value exists, so
 * a later Set persists the default. Apart from OnActivate, each method catches exceptions and
 * returns them as an E_EXCEPTION result instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Printing;

using MIREVO;
using GPPreviewCode;
using SolviTec;

namespace GartaTec.GPData
{
    public class GPInfoReader
    {
        /// <summary>
        /// Any outcome of Init, including a caught exception, stays in a local result; construction
        /// does not throw from here and reports nothing to the caller.
        /// </summary>
        public GPInfoReader()
        {
            GPResult r = new GPResult();
            try
            {
                if (!GPResult.FAILED(Init()))
                {
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "GetData(...) :- " + e.ToString();

            }
        }

        /// <summary>
        /// Has no setup work: it only sets S_OK, and the catch turns an exception into E_EXCEPTION
        /// with the exception text.
        /// </summary>
        public GPResult Init()
        {

            GPResult r = new GPResult();
            try
            {
                r.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "GetData(...) :- " + e.ToString();

            }

            return r;
        }

        /// <summary>
        /// Returns S_FALSE with an empty message and leaves configData as it is.
        /// </summary>
        public GPResult OnActivate(ref GPConfigData configData)
        {
            return new GPResult("", GPResult.S_FALSE);
        }


        /// <summary>
        /// Runs the five setters in order and stops at the first whose result fails, keeping that
        /// result's code and replacing its message with the step's name. Each setter returns
        /// S_FALSE without writing when its dirty flag is clear. When no step fails, the returned
        /// result is the one from the last setter, so it can carry S_FALSE rather than S_OK if the
        /// wait-on-network-jobs setting was not dirty.
        /// </summary>
        public GPResult Set(ref GPConfigData ConfigData)
        {
            GPResult r = new GPResult();
            try
            {
                if (GPResult.FAILED((r = SetWelcomeScreenOption(ref ConfigData.GPSettings))))
                {
                    r.ErrorMessage = "SetWelcomeScreenOption(...) failed.";
                }
                else if (GPResult.FAILED((r = SetOptionalSavingData(ref ConfigData.GPSettings))))
                {
                    r.ErrorMessage = "SetOptionalSavingData(...) failed.";
                }
                else if (GPResult.FAILED((r = SetPreviewColorState(ref ConfigData.GPSettings))))
                {
                    r.ErrorMessage = "SetPreviewColorState(...) failed.";
                }
                else if (GPResult.FAILED((r = SetHWAccelerationOption(ref ConfigData.GPSettings))))
                {
                    r.ErrorMessage = "SetHWAccelerationOption(...) failed.";
                }
                else if (GPResult.FAILED((r = SetWaitOnNWPrinterJobsSettings(ref ConfigData.GPSettings))))
                {
                    r.ErrorMessage = "SetWaitOnNWPrinterJobsSettings(...) failed.";
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Fills configData step by step: welcome screen from the registry, then four XML flags,
        /// then version details into AboutData. The first step that fails ends the chain; its error
        /// code is kept and its message is replaced with that step's name, so earlier steps'
        /// changes to configData remain. Only when all six pass is the result forced to S_OK.
        /// </summary>
        public GPResult Validate(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                if (GPResult.FAILED((r = ValidateWelcomeScreen(ref configData))))
                {
                    r.ErrorMessage = "ValidateWelcomeScreen(...) failed.";
                }
                else if (GPResult.FAILED((r = ValidateOptionalSavingsFlag(ref configData))))
                {
                    r.ErrorMessage = "ValidateOptionalSavingsFlag(...) failed.";
                }
                else if (GPResult.FAILED((r = ValidateDiableHWAccelerationFlag(ref configData))))
                {
                    r.ErrorMessage = "ValidateDiableHWAccelerationFlag(...) failed.";
                }
                else if (GPResult.FAILED((r = ValidatePreviewColorState(ref configData))))
                {
                    r.ErrorMessage = "ValidatePreviewColorState(...) failed.";
                }
                else if (GPResult.FAILED((r = ValidateWaitOnNWPrinterJobsFlag(ref configData))))
                {
                    r.ErrorMessage = "ValidateWaitOnNWPrinterJobsFlag(...) failed.";
                }
                else if (GPResult.FAILED((r = GetVersionDetails(ref configData.AboutData))))
                {
                    r.ErrorMessage = "GetVersionDetails(...) failed.";
                }
                else
                {
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "Validate(...) :- " + e.ToString();

            }
            return r;
        }

        /// <summary>
        /// Looks up XShowWelcomeScreen in the current user's key and, if it is absent, in the
        /// S-1-5-18 (LocalSystem) key. The -1 default of GetValue marks a missing value. If neither
        /// key holds one, the option becomes OnFirstLogIn and S_FALSE is returned so callers can
        /// tell a default from a stored value. A missing key gives E_ELEMENTNOTFOUND, with .U. or
        /// .S. in the message naming which lookup failed.
        /// </summary>
        public GPResult GetWelcomeScreenOptionFromReg(ref EDisplayWelcomeScreenOption eWelcomeScreenOption)
        {
            GPResult r = new GPResult();

            try
            {
                int nWelcomeOption = 0;
                using (RegistryKey hKeyZalviDor = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl, false))
                {
                    if (null == hKeyZalviDor)
                    {
                        r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                        r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(.U.) failed.";
                        return r;
                    }

                    // Convert.ToInt32 accepts the boxed DWord, and a string value would be parsed;
                    // a non-numeric string throws and ends in E_EXCEPTION.
                    nWelcomeOption = Convert.ToInt32(hKeyZalviDor.GetValue("XShowWelcomeScreen", -1), System.Globalization.CultureInfo.InvariantCulture);
                    if (-1 == nWelcomeOption)
                    {
                        // Reached only when the user key exists but has no value; the user key
                        // stays open inside the outer using while this one is read.
                        using (RegistryKey hKeyZalviDorForSystemUser = GPRegHelper.GetAzaraUserSIDKey("S-1-5-18", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl, false))
                        {
                            if (null == hKeyZalviDorForSystemUser)
                            {
                                r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                                r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(.S.) failed.";
                                return r;
                            }
                            nWelcomeOption = Convert.ToInt32(hKeyZalviDorForSystemUser.GetValue("XShowWelcomeScreen", -1), System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (-1 == nWelcomeOption)
                {
                    eWelcomeScreenOption = EDisplayWelcomeScreenOption.OnFirstLogIn;
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // The stored integer is cast straight to the enum, so for example a stored 5
                    // yields (EDisplayWelcomeScreenOption)5 whether or not that name exists.
                    eWelcomeScreenOption = (EDisplayWelcomeScreenOption)nWelcomeOption;
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "GetWelcomeScreenOptionFromReg():- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Writes the option as a DWord to XShowWelcomeScreen in the current user's key only, never
        /// the LocalSystem key used as a read fallback.
        /// </summary>
        public GPResult SetWelcomeScreenToReg(EDisplayWelcomeScreenOption eWelcomeScreenOption)
        {
            GPResult r = new GPResult();
            try
            {
                using (RegistryKey hKeyZalviDor = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                {
                    if (null == hKeyZalviDor)
                    {

                        r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                        r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                        return r;
                    }
                    hKeyZalviDor.SetValue("XShowWelcomeScreen", eWelcomeScreenOption, RegistryValueKind.DWord);
                }
                r.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetWelcomeScreenToReg():- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Turns OnFirstLogIn into Never in the user's key and leaves any other option untouched.
        /// Because the reader reports OnFirstLogIn when nothing is stored, a user with no value in
        /// either key also gets Never written. A failed read is returned as is and nothing is
        /// written.
        /// </summary>
        public GPResult UpdateWelcomeScreenOption()
        {
            GPResult r = new GPResult();
            try
            {
                // This start value is overwritten by every non-failing path of
                // GetWelcomeScreenOptionFromReg, so it does not decide the outcome.
                EDisplayWelcomeScreenOption eWelcomeOption = EDisplayWelcomeScreenOption.Never;
                if (!GPResult.FAILED((r = GetWelcomeScreenOptionFromReg(ref eWelcomeOption))))
                {
                    if (EDisplayWelcomeScreenOption.OnFirstLogIn != eWelcomeOption)
                    {
                        r.ErrorCode = GPResult.S_OK;
                    }
                    else if (!GPResult.FAILED((r = SetWelcomeScreenToReg(EDisplayWelcomeScreenOption.Never))))
                    {
                        r.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "UpdateWelcomeScreenOption():- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Reads PREVIEWCOLORSTATE from the XML config into DefaultBlackWhiteJob. An empty or
        /// missing text gives eDefault; a number outside EPreviewColorState gives E_FAIL and leaves
        /// the setting unchanged; non-numeric text throws inside Convert.ToInt32 and becomes
        /// E_EXCEPTION. If GetNodeValue itself fails, its result is returned and the setting is not
        /// touched.
        /// </summary>
        GPResult ValidatePreviewColorState(ref GPConfigData configData)
        {

            GPResult r = new GPResult();
            try
            {
                int nBWJobVal = -1;
                string bwJobVal;
                ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                if (!GPResult.FAILED((r = configXMLFile.GetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE", out bwJobVal))))
                {
                    if (!string.IsNullOrEmpty(bwJobVal))
                    {
                        nBWJobVal = Convert.ToInt32(bwJobVal, System.Globalization.CultureInfo.InvariantCulture);
                        // Example: text "1" passes only if 1 is a defined EPreviewColorState
                        // value; any other integer returns E_FAIL here before the setting is
                        // assigned.
                        if (!Enum.IsDefined(typeof(EPreviewColorState), nBWJobVal))
                        {
                            r.ErrorCode = GPResult.E_FAIL;
                            r.ErrorMessage = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE" + bwJobVal + " value is invalid.";
                            return r;
                        }
                        configData.GPSettings.DefaultBlackWhiteJob = (EPreviewColorState)nBWJobVal;
                    }
                    else
                    {
                        configData.GPSettings.DefaultBlackWhiteJob = EPreviewColorState.eDefault;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidatePreviewColorState(...) :- " + e.ToString();

            }
            return r;
        }

        /// <summary>
        /// Reads WAITONNWPRINTERJOBS into WaitOnPrintJob: text is parsed as an integer and any
        /// nonzero value means true, so "0" gives false while "1" or "2" give true. Empty text
        /// gives false; non-numeric text throws and becomes E_EXCEPTION.
        /// </summary>
        GPResult ValidateWaitOnNWPrinterJobsFlag(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                string waitOnNWJobs;
                ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                if (!GPResult.FAILED((r = configXMLFile.GetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/WAITONNWPRINTERJOBS", out waitOnNWJobs))))
                {
                    if (!string.IsNullOrEmpty(waitOnNWJobs))
                    {
                        configData.GPSettings.WaitOnPrintJob = Convert.ToBoolean(Convert.ToInt32(waitOnNWJobs, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        configData.GPSettings.WaitOnPrintJob = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidateWaitOnNWPrinterJobsFlag(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Reads the DISABLEHWACCELRATION node into HardwareAcceleration with the same
        /// integer-to-bool rule, "0" false and any other number true, and false when the text is
        /// empty. SetHWAccelerationOption writes this same field back to the same node, so the
        /// value round-trips unchanged.
        /// </summary>
        GPResult ValidateDiableHWAccelerationFlag(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                string disableHWAcl;
                ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                if (!GPResult.FAILED((r = configXMLFile.GetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/DISABLEHWACCELRATION", out disableHWAcl))))
                {
                    if (!string.IsNullOrEmpty(disableHWAcl))
                    {
                        configData.GPSettings.HardwareAcceleration = Convert.ToBoolean(Convert.ToInt32(disableHWAcl, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        configData.GPSettings.HardwareAcceleration = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidateDiableHWAccelerationFlag(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Reads OPTIONALSAVING into OptionalSaving with the integer-to-bool rule; unlike the other
        /// XML flags here, empty text defaults to true.
        /// </summary>
        GPResult ValidateOptionalSavingsFlag(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                string optionalSaving;
                ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                if (!GPResult.FAILED((r = configXMLFile.GetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/OPTIONALSAVING", out optionalSaving))))
                {
                    if (!string.IsNullOrEmpty(optionalSaving))
                    {
                        configData.GPSettings.OptionalSaving = Convert.ToBoolean(Convert.ToInt32(optionalSaving, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        configData.GPSettings.OptionalSaving = true;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidateOptionalSavingsFlag(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Fills each empty version string in AboutData and keeps any value already there, so
        /// repeated calls do not overwrite. Driver versions come from the ProductVersion of
        /// mxdwdrv.dll and GPDRUI01.dll in the local printer driver directory; the preview version
        /// comes from the running assembly. A missing file leaves its string empty and still yields
        /// S_OK.
        /// </summary>
        GPResult GetVersionDetails(ref ABOUTDATA AboutData)
        {
            GPResult r = new GPResult();

            try
            {
                // The buffer is given its capacity as the size limit; on a too-small buffer the
                // API returns false and sizeNeeded holds the required size, which is not retried
                // here.
                StringBuilder sbXPSdrvPath = new StringBuilder(200);
                int sizeNeeded = 0;
                // Without a printer driver directory (no spooler) the driver versions stay empty,
                // as for an absent file; the preview version is still shown.
                bool bDriverDirectory = NativeMethods.GetPrinterDriverDirectory(string.Empty, string.Empty, 1, sbXPSdrvPath, sbXPSdrvPath.Capacity, ref sizeNeeded);
                // Appended even when the call failed, but the path is only used when
                // bDriverDirectory is true.
                sbXPSdrvPath.Append("\\3\\");
                if (bDriverDirectory && string.IsNullOrEmpty(AboutData.XPSDRVVersion))
                {
                    // Without wildcards the pattern matches only that file name in this one
                    // folder, so the array has zero or one entry.
                    string[] XPSFilePath = Directory.GetFiles(sbXPSdrvPath.ToString(), "mxdwdrv.dll");
                    if (XPSFilePath.Length > 0)
                    {
                        string path = XPSFilePath[0];
                        FileVersionInfo PSDRVInfo = FileVersionInfo.GetVersionInfo(path);
                        AboutData.XPSDRVVersion = PSDRVInfo.ProductVersion;
                    }
                }
                if (bDriverDirectory && string.IsNullOrEmpty(AboutData.DriverVersion))
                {
                    string[] DriverFilePath = Directory.GetFiles(sbXPSdrvPath.ToString(), "GPDRUI01.dll");
                    if (0 < DriverFilePath.Length)
                    {
                        string path = DriverFilePath[0];
                        FileVersionInfo DriverInfo = FileVersionInfo.GetVersionInfo(path);
                        AboutData.DriverVersion = DriverInfo.ProductVersion;
                    }
                }
                if (string.IsNullOrEmpty(AboutData.PreviewVersion))
                {
                    AboutData.PreviewVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                r.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "GetVersionDetails().. " + e.ToString();
            }

            return r;
        }

        /// <summary>
        /// Sets SuppressClosePreview and SuppressDefaultBWColor to 0 under HKCU Software\ZalviDor,
        /// opened writable. If the key does not exist nothing is written and S_OK is still
        /// returned; only an exception, such as denied access, gives E_EXCEPTION.
        /// </summary>
        public GPResult ResetErrorAndWarnings()
        {
            GPResult r = new GPResult();
            try
            {
                RegistryKey sessionKey = null;
                using (sessionKey = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
                {
                    if (null != sessionKey)
                    {
                        sessionKey.SetValue("SuppressClosePreview", 0, RegistryValueKind.DWord);
                        sessionKey.SetValue("SuppressDefaultBWColor", 0, RegistryValueKind.DWord);
                    }
                }
                r.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Writes OptionalSaving to the OPTIONALSAVING XML node as "1" or "0" when its dirty flag
        /// is set. The user's registry key is opened only as a precondition: if it is missing,
        /// E_ELEMENTNOTFOUND is returned before the XML is changed. The flag is cleared only after
        /// SetNodeValue succeeds, so a failed write keeps it set for the next Set.
        /// </summary>
        GPResult SetOptionalSavingData(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.OptionalSavingDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                    {
                        if (null == gpUserSubKey)
                        {
                            r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                            return r;
                        }
                        ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                        // Convert.ToInt32 turns true into 1 and false into 0, which the reader
                        // parses back with the same rule.
                        if (GPResult.FAILED((r = configXMLFile.SetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/OPTIONALSAVING", Convert.ToString(Convert.ToInt32(GPSettingsData.OptionalSaving), System.Globalization.CultureInfo.InvariantCulture)))))
                        {
                            r.ErrorMessage = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/OPTIONALSAVING SetNodeValue(...) failed.";
                            return r;
                        }
                        GPSettingsData.OptionalSavingDirtyFlag = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetOptionalSavingData(...) :- " + e.ToString();
            }
            return r;
        }


        /// <summary>
        /// Writes DefaultBlackWhiteJob as its integer value to PREVIEWCOLORSTATE when
        /// DefaultBWPrintingDirtyFlag is set. It follows the same pattern as SetOptionalSavingData:
        /// the registry key must open, and the flag clears only after a successful XML write.
        /// </summary>
        GPResult SetPreviewColorState(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.DefaultBWPrintingDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                    {
                        if (null == gpUserSubKey)
                        {
                            r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                            return r;
                        }
                        ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                        if (GPResult.FAILED((r = configXMLFile.SetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE", Convert.ToString((int)GPSettingsData.DefaultBlackWhiteJob, System.Globalization.CultureInfo.InvariantCulture)))))
                        {
                            r.ErrorMessage = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE SetNodeValue(...) failed.";
                            return r;
                        }
                        GPSettingsData.DefaultBWPrintingDirtyFlag = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetPreviewColorState(...) :- " + e.ToString();
            }
            return r;
        }


        /// <summary>
        /// Writes HardwareAcceleration as "1" or "0" to the DISABLEHWACCELRATION node when its
        /// dirty flag is set. The registry key must open first, and the flag clears only after a
        /// successful write.
        /// </summary>
        GPResult SetHWAccelerationOption(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.HardwareAccelerationDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                    {
                        if (null == gpUserSubKey)
                        {
                            r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                            return r;
                        }
                        ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                        if (GPResult.FAILED((r = configXMLFile.SetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/DISABLEHWACCELRATION", Convert.ToString(Convert.ToInt32(GPSettingsData.HardwareAcceleration, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture)))))
                        {
                            r.ErrorMessage = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/DISABLEHWACCELRATION SetNodeValue(...) failed.";
                            return r;
                        }
                        GPSettingsData.HardwareAccelerationDirtyFlag = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetHWAccelerationOption(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Writes WaitOnPrintJob as "1" or "0" to WAITONNWPRINTERJOBS when its dirty flag is set.
        /// As with the other XML setters, a missing registry key or a failed SetNodeValue returns
        /// early with the flag still set.
        /// </summary>
        GPResult SetWaitOnNWPrinterJobsSettings(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.WaitOnPrintJobDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                    {
                        if (null == gpUserSubKey)
                        {
                            r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                            return r;
                        }
                        ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                        if (GPResult.FAILED((r = configXMLFile.SetNodeValue("/GPCONFIG/WEBCONFIGINPUT/GENERAL/WAITONNWPRINTERJOBS", Convert.ToString(Convert.ToInt32(GPSettingsData.WaitOnPrintJob), System.Globalization.CultureInfo.InvariantCulture)))))
                        {
                            r.ErrorMessage = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/WAITONNWPRINTERJOBS SetNodeValue(...) failed.";
                            return r;
                        }
                        GPSettingsData.WaitOnPrintJobDirtyFlag = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetWaitOnNWPrinterJobsSettings(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Reads XGPAsDefaultPrinter from the user's key. A missing value gives
        /// NotDefaultForFirstTime with S_OK; a stored integer is cast to the enum as is.
        /// </summary>
        public GPResult GetGPAsDefaultPrinterOptions(out EGPDefaultOption eGPDefaultOption)
        {
            GPResult r = new GPResult();
            // Assigned before the try so the out parameter holds a value on every return path,
            // including the missing-key and exception results.
            eGPDefaultOption = EGPDefaultOption.NotDefaultForFirstTime;
            try
            {
                ConfigXMLRW configXMLFile = ConfigXMLRW.Instance;
                int nDefaultValue = -1;
                using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues, false))
                {
                    if (null == gpUserSubKey)
                    {
                        r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                        r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                        return r;
                    }

                    if (null == gpUserSubKey.GetValue("XGPAsDefaultPrinter"))
                    {
                        eGPDefaultOption = EGPDefaultOption.NotDefaultForFirstTime;
                    }
                    else
                    {
                        nDefaultValue = Convert.ToInt32(gpUserSubKey.GetValue("XGPAsDefaultPrinter"), System.Globalization.CultureInfo.InvariantCulture);
                        eGPDefaultOption = (EGPDefaultOption)nDefaultValue;
                    }
                }
                r.ErrorCode = GPResult.S_OK;

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "GetGPAsDefaultPrinterOptions " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Loads XGPAsDefaultPrinter into SetZalviDorDefaultOption. When the value is absent it
        /// uses OnStartUp, not the NotDefaultForFirstTime that GetGPAsDefaultPrinterOptions
        /// reports, and raises GPasDefaultDirtyFlag so SetGPAsDefaultPrinterOption will store it.
        /// </summary>
        GPResult ValidateGPAsDefaultPrinterOption(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues, false))
                {
                    if (null == gpUserSubKey)
                    {
                        r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                        r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                        return r;
                    }

                    int nGPDefaultVal = -1;
                    if (gpUserSubKey.GetValue("XGPAsDefaultPrinter") == null)
                    {
                        configData.GPSettings.SetZalviDorDefaultOption = EGPDefaultOption.OnStartUp;
                        configData.GPSettings.GPasDefaultDirtyFlag = true;
                    }
                    else
                    {
                        nGPDefaultVal = Convert.ToInt32(gpUserSubKey.GetValue("XGPAsDefaultPrinter"), System.Globalization.CultureInfo.InvariantCulture);
                        configData.GPSettings.SetZalviDorDefaultOption = (EGPDefaultOption)nGPDefaultVal;
                    }
                }

                r.ErrorCode = GPResult.S_OK;

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidateGPAsDefaultPrinterOption(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Copies the welcome-screen option from the registry into the settings. An S_FALSE read
        /// means no value was stored and OnFirstLogIn was assumed, so the dirty flag is raised to
        /// have Set write that default to the user key; the result is then normalised to S_OK. A
        /// failing read passes through with the settings unchanged.
        /// </summary>
        GPResult ValidateWelcomeScreen(ref GPConfigData configData)
        {
            GPResult r = new GPResult();
            try
            {
                EDisplayWelcomeScreenOption eWelcomeOption = EDisplayWelcomeScreenOption.OnFirstLogIn;
                r = GetWelcomeScreenOptionFromReg(ref eWelcomeOption);
                if (!GPResult.FAILED(r))
                {
                    configData.GPSettings.DisplayWCScreenOption = eWelcomeOption;
                    // This check runs only after FAILED has let the result through, which is how a
                    // defaulted read is told apart from a stored one.
                    if (GPResult.S_FALSE == r.ErrorCode)
                    {
                        configData.GPSettings.DisplayWelcomeScreenDirtyFlag = true;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "ValidateWelcomeScreen(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Writes SetZalviDorDefaultOption straight to the registry value XGPAsDefaultPrinter as a
        /// DWord, not to the XML file, when GPasDefaultDirtyFlag is set. The flag is cleared right
        /// after SetValue; an exception from SetValue skips the clear and returns E_EXCEPTION.
        /// </summary>
        GPResult SetGPAsDefaultPrinterOption(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.GPasDefaultDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    using (RegistryKey gpUserSubKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, true))
                    {
                        if (null == gpUserSubKey)
                        {
                            r.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            r.ErrorMessage = "GPRegHelper_GetAzaraUserSID(...) failed.";
                            return r;
                        }
                        gpUserSubKey.SetValue("XGPAsDefaultPrinter", GPSettingsData.SetZalviDorDefaultOption, RegistryValueKind.DWord);
                        GPSettingsData.GPasDefaultDirtyFlag = false;
                    }
                    r.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetGPAsDefaultPrinterOption(...) :- " + e.ToString();
            }
            return r;
        }

        /// <summary>
        /// Delegates the write to SetWelcomeScreenToReg when DisplayWelcomeScreenDirtyFlag is set
        /// and clears the flag only when that call does not fail. On failure the result from
        /// SetWelcomeScreenToReg is returned with its code and message, and the flag stays set.
        /// </summary>
        GPResult SetWelcomeScreenOption(ref GPSETTINGSDATA GPSettingsData)
        {
            GPResult r = new GPResult();

            try
            {
                if (!GPSettingsData.DisplayWelcomeScreenDirtyFlag)
                {
                    r.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (!GPResult.FAILED((r = SetWelcomeScreenToReg(GPSettingsData.DisplayWCScreenOption))))
                    {
                        GPSettingsData.DisplayWelcomeScreenDirtyFlag = false;
                        r.ErrorCode = GPResult.S_OK;
                    }
                }

            }
            catch (Exception e)
            {
                r.ErrorCode = GPResult.E_EXCEPTION;
                r.ErrorMessage = "SetWelcomeScreenOption(...) :- " + e.ToString();
            }
            return r;
        }
    }
}
