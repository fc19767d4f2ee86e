using System.Linq;
using GartaTec;
using GartaTec.GPData;
using MIREVO;
using SolviTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// gpcnfg01.exe: what its window loads at the start (C1, C8) and the command-line forms.
    /// </summary>
    public class SettingsTests
    {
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
            PrinterInfoExt colour = printers.Single(p => "Office Colour" == p.FormattedPrinterName);
            PrinterInfoExt mono = printers.Single(p => "Hall Mono on printsrv" == p.FormattedPrinterName);
            Assert.True(colour.ColorCapable && colour.DuplexCapable);
            Assert.False(mono.ColorCapable || mono.DuplexCapable);
            Assert.Contains(printers, p => p.strPUN == configData.PrinterData.strDefaultPUN);
            Assert.False(string.IsNullOrEmpty(configData.AboutData.PreviewVersion));
        }

        [Fact]
        public void CommandLineSetsTheViewOrTheMode()
        {
            Assert.NotNull(Machine.GPFolder);
            Assert.False(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "\"@103\"" })));
            Assert.Equal(103, ConfigApp.ActiveViewID);
            Assert.Equal(ApplicationMode.eUI, ConfigApp.AppMode);

            Assert.False(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "/config" })));
            Assert.Equal(ApplicationMode.eConfig, ConfigApp.AppMode);

            Assert.True(GPResult.FAILED(ConfigApp.ReadCommandLine(new[] { "/bogus" })));
        }
    }
}
