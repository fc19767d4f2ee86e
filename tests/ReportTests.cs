/*
 * Writes a report file into the current user's Report folder, then drives the shared
 * GPReportXmlParser in the order its window uses: LoadXmlFile reads that file, GetReportData
 * filters it to a date range, and ReportSummary holds the totals for that range.
 */
using System;
using System.Data;
using System.IO;
using GPReportApp;
using MIREVO;
using SolviTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// gprpdg01.exe's report as its window gets it: LoadXmlFile, then GetReportData for the
    /// chosen dates, read from ReportSummary.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ReportSumsTheJobsOfTheChosenDates()
        {
            string strUserSID;
            SysInfo.GetProcessUserSID(out strUserSID);
            string strReportFile = Path.Combine(Machine.GPFolder, "Users", strUserSID, "Report", "XReport.XML");
            Directory.CreateDirectory(Path.GetDirectoryName(strReportFile));
            // One job on the network printer: 3 B/W sides printed, 2 saved; one the day before.
            File.WriteAllText(strReportFile,
                "<R><UN N=\"" + strUserSID + "\">" +
                "<DT N=\"12/12/2026\"><PN N=\"@M1\"><TM N=\"09:00\"><JB T=\"GP\"><F>0</F><B>1</B><J>9;0;1;1;0;0</J><C>0.02;0.08;0.03</C><S>0;0;5;5</S></JB></TM></PN></DT>" +
                "<DT N=\"13/12/2026\"><PN N=\"@M1\"><TM N=\"10:30\"><JB T=\"GP\"><F>0</F><B>2</B><J>9;0;1;1;0;0</J><C>0.02;0.08;0.03</C><S>0;0;3;2</S></JB></TM></PN></DT>" +
                "</UN><MACRO Name=\"M1\">HaMo,\\\\printsrv\\Hall Mono,ColorQube 8570N PS</MACRO></R>");

            GPReportXmlParser parser = GPReportXmlParser.Instance;
            Assert.False(GPResult.FAILED(parser.LoadXmlFile()));
            // The range is the single day 13/12/2026, so the 12/12 job is left out; the totals
            // below are that one job's, 3 printed and 2 saved, not the sum of both days.
            Assert.False(GPResult.FAILED(parser.GetReportData(new DateTime(2026, 12, 13), new DateTime(2026, 12, 13))));

            GPReportSummary summary = parser.ReportSummary;
            Assert.Equal(3, summary.PagesPrinted);
            Assert.Equal(2, summary.PagesSaved);
            Assert.Equal(new System.Windows.Point(3, 2), summary.PrintedSavedPieChartData);
            DataRow topPrinter = summary.TopPrintersData.Rows[0];
            // The printer comes through the @M1 macro, whose share path \\printsrv\Hall Mono is
            // shown as the share name on its server.
            Assert.Equal("Hall Mono on printsrv", topPrinter["PrinterName"]);
            Assert.Equal("2", topPrinter["ColorId"].ToString());
        }
    }
}
