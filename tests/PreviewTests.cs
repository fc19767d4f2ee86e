using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using GPPreviewCode;
using MIREVO;
using SolviTec;
using Xunit;

namespace Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// What GPPreviewWindow.CreatePreviewUI and CreateFilterPipeline build from TalriVo.cfg:
        /// the UI type, then each filter loaded the way the window loads it (LoadFile + type
        /// name); the filters find each other's escapes by those names. No printing path means
        /// the preview's own print filter.
        /// </summary>
        [Fact]
        public void TalriVoCfgNamesTheUIEveryFilterAndThePrintFilter()
        {
            GPFilterXMLReader gpFilterXMLReader;
            Assert.False(GPResult.FAILED(GPFilterXMLReader.CreateInstance(out gpFilterXMLReader)));

            string strAssembly, strType;
            Assert.False(GPResult.FAILED(gpFilterXMLReader.GetUIFrameworkDetails(out strAssembly, out strType)));
            Assert.True(File.Exists(strAssembly), strAssembly);
            Assert.Equal("TalriVo.PreviewUI", strType);

            var filterTypes = new System.Collections.Generic.List<string>();
            gpFilterXMLReader.ResetActionFilters();
            while (gpFilterXMLReader.NextActionFilter())
            {
                Assert.False(GPResult.FAILED(gpFilterXMLReader.GetActionFilterDetails(out strAssembly, out strType)));
                filterTypes.Add(strType);
                Type filterType = Assembly.LoadFile(strAssembly).GetType(strType);
                Assert.True(null != filterType, strType);
                Assert.True(null != filterType.GetInterface(typeof(IGPPipelineFilter).FullName), strType);
                Assert.True(null != filterType.GetInterface(typeof(IGPEscape).FullName), strType);
            }
            Assert.Equal(13, filterTypes.Count);
            // N-up right after optimisation; remove pages is the first filter with an action
            // button (the Delete key clicks the first one).
            Assert.Equal("TalriVo.GPNupFilter", filterTypes[1]);
            Assert.All(new[] { "GPRemoveAllImageFilter", "GPRemoveAllTextFilter", "GPBlackAndWhiteFilter" },
                t => Assert.True(filterTypes.IndexOf("TalriVo.GPRemovePageFilter") < filterTypes.IndexOf("TalriVo." + t), t));

            Assert.Equal(GPResult.S_FALSE, gpFilterXMLReader.GetPrintingFilterDetails(out strAssembly, out strType).ErrorCode);
        }

        /// <summary>
        /// When printing or saving completes, the job report goes to the user's report queue (HKLM ...\XRQ) for
        /// the report service, which reads back what was written.
        /// </summary>
        [Fact]
        public void FinishedJobIsQueuedForTheReportService()
        {
            Assert.NotNull(Machine.GPFolder);
            string strUserSID;
            SysInfo.GetProcessUserSID(out strUserSID);
            string strQueueKey = @"Software\ZalviDor\Azara\Users\" + strUserSID + @"\XRQ";

            TARGETPRINTERJOBINFO jobInfo = new TARGETPRINTERJOBINFO();
            jobInfo.PrinterJobInfo.strPrnUniqueName = "OfCl";
            jobInfo.PrinterJobInfo.bColorJob = true;
            jobInfo.PrinterJobInfo.unCopies = 2;
            jobInfo.strDocumentName = "Quarterly.docx(17)";
            jobInfo.unColorSidesPrinted = 3;
            jobInfo.undwBWSidesSaved = 4;
            string[] before;
            using (RegistryKey queueKey = Registry.LocalMachine.CreateSubKey(strQueueKey))
                before = queueKey.GetValueNames();

            Assert.False(GPResult.FAILED(GPReport.SendGPReport(jobInfo, EJobType.eGPJob, new DateTime(2026, 12, 3, 9, 5, 7))));

            using (RegistryKey queueKey = Registry.LocalMachine.OpenSubKey(strQueueKey, true))
            {
                string strNew = queueKey.GetValueNames().Except(before).Single();
                object objReport;
                Assert.False(GPResult.FAILED(GPMarshalHelper.ByteArrayToStructure((byte[])queueKey.GetValue(strNew), typeof(JOBREPORT), out objReport)));
                JOBREPORT report = (JOBREPORT)objReport;
                Assert.Equal(EJobType.eGPJob, report.eJobType);
                Assert.Equal("03/12/2026", report.strDate);
                Assert.Equal("09:05:07", report.strTime);
                Assert.Equal("OfCl", report.TrgPrnJobInfo.PrinterJobInfo.strPrnUniqueName);
                Assert.Equal(2u, report.TrgPrnJobInfo.PrinterJobInfo.unCopies);
                Assert.Equal("Quarterly.docx(17)", report.TrgPrnJobInfo.strDocumentName);
                Assert.Equal(3u, report.TrgPrnJobInfo.unColorSidesPrinted);
                Assert.Equal(4u, report.TrgPrnJobInfo.undwBWSidesSaved);
                queueKey.DeleteValue(strNew);
            }

            // A job without a printer is not reported.
            Assert.True(GPResult.FAILED(GPReport.SendGPReport(new TARGETPRINTERJOBINFO(), EJobType.eGPJob, DateTime.Now)));
        }

        /// <summary>
        /// The savings are counted with the costs the settings keep in TPIL: a printer's own
        /// record, the defaults for new printers without a name, and none for an unknown printer.
        /// </summary>
        [Fact]
        public void PrinterCostsComeFromEachPrintersSettings()
        {
            Assert.NotNull(Machine.GPFolder);
            string strCurrency = string.Empty;
            double dSheet, dColor, dBW;
            Assert.False(GPResult.FAILED(GPCostSettings.GetPrinterCost("HaMo", ref strCurrency, out dSheet, out dColor, out dBW)));
            Assert.Equal("$", strCurrency);
            Assert.Equal(new[] { 0.02, 0, 0.03 }, new[] { dSheet, dColor, dBW });

            Assert.False(GPResult.FAILED(GPCostSettings.GetPrinterCost(string.Empty, ref strCurrency, out dSheet, out dColor, out dBW)));
            Assert.Equal(new[] { 0.02, 0.08, 0.03 }, new[] { dSheet, dColor, dBW });

            Assert.Equal(GPResult.E_ELEMENTNOTFOUND, GPCostSettings.GetPrinterCost("NoSu", ref strCurrency, out dSheet, out dColor, out dBW).ErrorCode);
        }

        /// <summary>
        /// The help item formats the string table's help address into the web page it
        /// starts.
        /// </summary>
        [Fact]
        public void HelpAddressIsAWebPage()
        {
            string strHelpURL;
            Assert.False(GPResult.FAILED(GPInfo.GetFormattedGPURL(GPPreviewCode.Properties.GPStringResource.IDS_HELP_URL_OBREFEN, out strHelpURL)));
            Assert.StartsWith("http://", strHelpURL);
        }
    }
}
