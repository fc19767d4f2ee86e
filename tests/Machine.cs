using System;
using System.IO;
using MIREVO;
using SolviTec;

namespace Tests
{
    /// <summary>
    /// Makes what the installer would have made (stubs/GPSetup) once per test run, and points
    /// the log at the data folder's Logs, as the programs do at their start.
    /// </summary>
    static class Machine
    {
        static readonly object _lock = new object();
        static string _strGPFolder;

        public static string GPFolder
        {
            get
            {
                lock (_lock)
                {
                    if (null == _strGPFolder)
                    {
                        // The log is named before anything logs: the logger takes its file at its
                        // first write. Its folder is the one the setup makes.
                        string strLogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZalviDor", "Logs");
                        Directory.CreateDirectory(strLogFolder);
                        GPLogger.LogFileName = Path.Combine(strLogFolder, "Tests.elr");
                        GPSetup.Installer.Main(new string[0]);
                        GPInfo.GetGPFolder(out _strGPFolder);
                    }
                    return _strGPFolder;
                }
            }
        }

        public static string LogFile
        {
            get { return Path.Combine(GPFolder, "Logs", "Tests.elr"); }
        }
    }
}
