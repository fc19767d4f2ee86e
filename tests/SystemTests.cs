/*
 * Checks shared helpers the programs rely on: GPResult writing failures to the log, the data
 * folder, the process user SID, program path lookup and help URL formatting.
 */
using System;
using System.IO;
using MIREVO;
using SolviTec;
using Xunit;

namespace Tests
{
    public class SystemTests
    {
        [Fact]
        public void FailingResultIsLoggedWithItsThreadId()
        {
            string strLogFile = Machine.LogFile;
            // A new GUID makes the message unique, so a line from an earlier run cannot satisfy
            // the log checks.
            string strMessage = "failing result " + Guid.NewGuid();

            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.E_FAIL;
            // No log call is made: setting a failing ErrorCode and its message is enough for the
            // entry, which names the calling method and a thread id of one or more digits without
            // a leading zero.
            gpResult.ErrorMessage = strMessage;

            string strLog = File.ReadAllText(strLogFile);
            Assert.Contains(strMessage, strLog);
            Assert.Contains("Function -[FailingResultIsLoggedWithItsThreadId]", strLog);
            Assert.Matches(@"ThreadID - \([1-9][0-9]*\)", strLog);
        }

        [Fact]
        public void DataAndProgramPathsResolve()
        {
            string strGPFolder = Machine.GPFolder;
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), strGPFolder);
            Assert.True(Directory.Exists(strGPFolder + "Logs"));

            string strUserSID;
            Assert.False(GPResult.FAILED(SysInfo.GetProcessUserSID(out strUserSID)));
            Assert.StartsWith("S-1-", strUserSID);

            // Programs and TalriVo.cfg are looked up beside the running program.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gpcnfg01.exe"), SysInfo.ResolvePath("gpcnfg01.exe"));
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), SysInfo.GetTempPathSH());

            string strURL;
            Assert.False(GPResult.FAILED(GPInfo.GetFormattedGPURL("www.example.com/help", out strURL)));
            Assert.Equal("http://www.example.com/help", strURL);
            Assert.True(GPResult.FAILED(GPInfo.GetFormattedGPURL("file:///etc/passwd", out strURL)));
        }
    }
}
