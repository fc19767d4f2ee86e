/*
 * Exercises the settings program's data layer against the machine's settings store. LoadSettings
 * builds a ConfigDataRW and takes a GPConfigData from it; tests edit that object, flag the edits
 * dirty and call Set, then load again through a fresh ConfigDataRW to see what was kept.
 * PrintersViewData sits between the window and the settings as a singleton, and ConfigApp holds
 * the user SID, the view and the mode as static state that the tests set and read. Install mode is
 * checked by running the program itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using GPPreviewCode;
using Microsoft.Win32;
using GartaTec;
using GartaTec.GPData;
using GartaTec.GPViewData;
using MIREVO;
using SolviTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// gpcnfg01.exe: what its window loads at the start and the command-line forms.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Sets the static ConfigApp.UserSID from the process user before Init, then Get fills a
        /// new GPConfigData; the ConfigDataRW is handed back so the caller can Set edits or reset
        /// warnings through it.
        /// </summary>
        static GPConfigData LoadSettings(out ConfigDataRW configDataRW)
        {
            Assert.NotNull(Machine.GPFolder);
            SysInfo.GetProcessUserSID(out ConfigApp.UserSID);
            configDataRW = new ConfigDataRW();
            Assert.False(GPResult.FAILED(configDataRW.Init()));
            GPConfigData configData = null;
            configDataRW.Get(ref configData);
            return configData;
        }

        [Fact]
        public void WindowDataHoldsTheListedPrintersAndTheVersions()
        {
            ConfigDataRW configDataRW;
            GPConfigData configData = LoadSettings(out configDataRW);

            var printers = configData.PrinterData.PrinterInfoList;
            // Single fails the test unless exactly one listed printer has each formatted name, so
            // these tests expect that colour printer and the network mono printer to be set up.
            PrinterInfoExt colour = printers.Single(p => "Office Colour" == p.FormattedPrinterName);
            PrinterInfoExt mono = printers.Single(p => "Hall Mono on printsrv" == p.FormattedPrinterName);
            Assert.True(colour.ColorCapable && colour.DuplexCapable);
            Assert.False(mono.ColorCapable || mono.DuplexCapable);
            Assert.Contains(printers, p => p.strPUN == configData.PrinterData.strDefaultPUN);
            Assert.False(string.IsNullOrEmpty(configData.AboutData.PreviewVersion));
        }

        [Fact]
        public void SavedSettingsAreReadBackWhenTheWindowReopens()
        {
            ConfigDataRW configDataRW;
            GPConfigData configData = LoadSettings(out configDataRW);

            // Another target printer; the colour printer overridden to black and white.
            PrinterInfoExt colour = configData.PrinterData.PrinterInfoList.Single(p => "Office Colour" == p.FormattedPrinterName);
            // Taking the printer that is not the colour one with Single needs the list to hold
            // exactly two printers.
            PrinterInfoExt mono = configData.PrinterData.PrinterInfoList.Single(p => p != colour);
            configData.PrinterData.strDefaultPUN = mono.strPUN;
            // Each edit is paired with its dirty flag, as is done for every value this test
            // expects to read back after Set.
            configData.PrinterData.DefaultPrnDirtyFlag = true;
            colour.ColorCapable = false;
            // Sets the USE_COLORINFO bit in byMask, which the check after reloading tests by
            // masking.
            colour.SetColorMaskBit(true);
            colour.bDirtyFlag = true;
            // Black-and-white default, welcome screen and advanced options.
            configData.GPSettings.DefaultBlackWhiteJob = EPreviewColorState.eDefaultBlackAndWhite;
            configData.GPSettings.DefaultBWPrintingDirtyFlag = true;
            configData.GPSettings.DisplayWCScreenOption = EDisplayWelcomeScreenOption.Always;
            configData.GPSettings.DisplayWelcomeScreenDirtyFlag = true;
            configData.GPSettings.HardwareAcceleration = true;
            configData.GPSettings.HardwareAccelerationDirtyFlag = true;
            Assert.False(GPResult.FAILED(configDataRW.Set()));

            // A new ConfigDataRW is loaded, so the values below come from what Set stored and not
            // from the edited objects.
            GPConfigData reopened = LoadSettings(out configDataRW);
            Assert.Equal(mono.strPUN, reopened.PrinterData.strDefaultPUN);
            PrinterInfoExt colourAgain = reopened.PrinterData.PrinterInfoList.Single(p => p.strPUN == colour.strPUN);
            Assert.False(colourAgain.ColorCapable);
            Assert.Equal(PrinterInfoExt.USE_COLORINFO, colourAgain.byMask & PrinterInfoExt.USE_COLORINFO);
            Assert.Equal(EPreviewColorState.eDefaultBlackAndWhite, reopened.GPSettings.DefaultBlackWhiteJob);
            Assert.Equal(EDisplayWelcomeScreenOption.Always, reopened.GPSettings.DisplayWCScreenOption);
            Assert.True(reopened.GPSettings.HardwareAcceleration);

            // The preview reads the same file.
            GPConfigXMLReader previewReader;
            Assert.False(GPResult.FAILED(GPConfigXMLReader.CreateInstance(out previewReader)));
            // HardwareAcceleration saved as true is read by the preview as
            // IsHWAccelerationDisabled true.
            Assert.Equal(EPreviewColorState.eDefaultBlackAndWhite, previewReader.PreviewColorState);
            Assert.True(previewReader.IsHWAccelerationDisabled);

            // The hidden warnings come back.
            using (RegistryKey userKey = Registry.CurrentUser.CreateSubKey(@"Software\ZalviDor"))
            {
                userKey.SetValue("SuppressClosePreview", 1, RegistryValueKind.DWord);
            }
            // The value set to 1 just above reads back as 0 after ResetErrorAndWarnings.
            Assert.False(GPResult.FAILED(configDataRW.ResetErrorAndWarnings()));
            using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(@"Software\ZalviDor"))
            {
                Assert.Equal(0, userKey.GetValue("SuppressClosePreview"));
            }

            // Puts the colour printer back to colour with its mask bit cleared and saves, so other
            // tests still find it colour capable.
            colourAgain.ColorCapable = true;
            colourAgain.SetColorMaskBit(false);
            colourAgain.bDirtyFlag = true;
            Assert.False(GPResult.FAILED(configDataRW.Set()));
        }

        [Fact]
        public void PrinterEditsReachTheSettingsOnlyOnOk()
        {
            ConfigDataRW configDataRW;
            GPConfigData configData = LoadSettings(out configDataRW);
            // Releasing first makes GetInstance build a fresh view initialised from this
            // ConfigDataRW instead of one left by an earlier test.
            PrintersViewData.ReleaseInstance();
            PrintersViewData printersViewData = PrintersViewData.GetInstance;
            Assert.False(GPResult.FAILED(printersViewData.Init(configDataRW)));

            // The colour printer ticked off in the grid, then a printer change refreshes the list.
            PrinterInfoExt colour = printersViewData.PrinterList.Single(p => "Office Colour" == p.FormattedPrinterName);
            colour.ColorCapable = false;
            colour.SetColorMaskBit(true);
            colour.bDirtyFlag = true;
            // After Refresh the view keeps the unsaved edit and its dirty flag, while the settings
            // object still says the printer is colour capable: grid edits stay in the view until
            // saved.
            Assert.False(GPResult.FAILED(printersViewData.Refresh(true)));
            Assert.True(configData.PrinterData.PrinterInfoList.Single(p => p.strPUN == colour.strPUN).ColorCapable);
            PrinterInfoExt colourRefreshed = printersViewData.PrinterList.Single(p => p.strPUN == colour.strPUN);
            Assert.False(colourRefreshed.ColorCapable);
            Assert.True(colourRefreshed.bDirtyFlag);

            // Cancel: the window reloads what the settings hold.
            Assert.False(GPResult.FAILED(printersViewData.ReLoad()));
            // ReLoad drops the view's edit and takes the printer list again from the settings.
            Assert.True(printersViewData.PrinterList.Single(p => p.strPUN == colour.strPUN).ColorCapable);
            PrintersViewData.ReleaseInstance();
        }

        [Fact]
        public void InstallModeRecreatesABrokenConfigFileAndEnds()
        {
            string strUserSID;
            SysInfo.GetProcessUserSID(out strUserSID);
            string strConfigFile = Path.Combine(Machine.GPFolder, "Users", strUserSID, "Config", "XGPConfig.XML");
            Directory.CreateDirectory(Path.GetDirectoryName(strConfigFile));
            // Unterminated XML, which XmlDocument.Load would reject, so the final load only passes
            // if the install run rewrote the file.
            File.WriteAllText(strConfigFile, "<GPCONFIG>broken");

            // gpcnfg01.exe /install, as the installer starts it (here under Mono).
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + SysInfo.ResolvePath("gpcnfg01.exe") + "\" /install");
            // Starts mono directly rather than through the shell.
            startInfo.UseShellExecute = false;
            using (Process configApp = Process.Start(startInfo))
            {
                // Waits at most 60000 ms, one minute; a run still going then fails the test, and
                // exit code 0 means install mode finished without error.
                Assert.True(configApp.WaitForExit(60000));
                Assert.Equal(0, configApp.ExitCode);
            }

            XmlDocument config = new XmlDocument();
            config.Load(strConfigFile);
            Assert.Equal("0", config.SelectSingleNode("/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE").InnerText);
        }

        [Fact]
        public void LicenceCheckRefusesWithoutLicenceData()
        {
            // As the licence view reads it: GPLicenseRW.Get, through the settings' load.
            ConfigDataRW configDataRW;
            GPConfigData configData = LoadSettings(out configDataRW);
            // The licence data is absent here, so the loaded settings report no licence.
            Assert.True(GPLicenseRW.LicenseKeyAbsent);
            Assert.False(configData.GPLicenseInfo.LicenseExist);

            // As the report and preview programs check at their start.
            GPLicenseManager.DeleteInstance();
            GPLicenseManager licenseManager;
            // With the earlier instance deleted, CreateInstance runs its check again, and it
            // fails.
            Assert.True(GPResult.FAILED(GPLicenseManager.CreateInstance(out licenseManager)));
        }

        [Fact]
        public void CommandLineSetsTheViewOrTheMode()
        {
            Assert.NotNull(Machine.GPFolder);
            // The quotes and the @ are stripped from the argument, leaving view 103 in UI mode.
            Assert.False(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "\"@103\"" })));
            Assert.Equal(103, ConfigApp.ActiveViewID);
            Assert.Equal(ApplicationMode.eUI, ConfigApp.AppMode);

            Assert.False(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "/config" })));
            Assert.Equal(ApplicationMode.eConfig, ConfigApp.AppMode);

            Assert.True(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "/bogus" })));
        }
    }
}
