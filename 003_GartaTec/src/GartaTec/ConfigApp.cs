using System;
using System.IO;
using System.Windows.Forms;
using GartaTec.GPViewController;
using MIREVO;
using SolviTec;

namespace GartaTec
{
    /// <summary>
    /// What the program was started to do; the controller switches on single modes and adds or
    /// removes eUI and eConfig as windows open and close.
    /// </summary>
    [Flags]
    public enum ApplicationMode
    {
        eInit = 0x01,
        eInstall = 0x02,
        eUpgrade = 0x04,
        eRepair = 0x08,
        eUninstall = 0x10,
        eConfig = 0x20,
        eSet = 0x40,
        eUI = 0x80
    }

    /// <summary>
    /// gpcnfg01.exe: the settings program. Its state for the session and the messages other
    /// programs send its window.
    /// </summary>
    public static class ConfigApp
    {
        private const uint WM_APP = 0x8000;
        public const uint WM_CA_SHOWUI = WM_APP + 1;
        public const uint WM_CA_DATA_CHANGE_NOTIFICATION = WM_APP + 2;
        public const uint WM_CA_REQUEST_MODE_NOTIFICATION = WM_APP + 3;
        public const uint WM_CA_WELCOME_SCREEN_SHOWN_NOTIFICATION = WM_APP + 4;
        /// <summary>
        /// COPYDATASTRUCT.dwData of a printer notification from the printer service.
        /// </summary>
        public const uint APP_NOTIFY_PRINTER = 0x5050;

        public const int Signature_SHOWUI = 0x47504131;
        public const int Signature_DATA_CHANGE_NOTIFICATION = 0x47504132;
        public const int Signature_REQUEST_MODE_NOTIFICATION = 0x47504133;
        public const int Signature_WELCOME_SCREEN_SHOWN_NOTIFICATION = 0x47504134;

        private const string SYSTEM_USER_SID = "S-1-5-18";

        public static string UserSID = string.Empty;
        public static ApplicationMode AppMode = ApplicationMode.eUI;
        public static UInt16 ActiveViewID = 0;
        public static bool m_bIsRunningAsSystemUser = false;

        /// <summary>
        /// gpcnfg01.exe [@viewId | /install | /upgrade | /repair | /uninstall | /init | /config | GPSET01 ...]
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            string strGPFolder;
            GPLogger.LogFileName = (GPResult.FAILED(GPInfo.GetGPFolder(out strGPFolder)) ? Path.GetTempPath() : strGPFolder + @"Logs\")
                                   + "gpcnfg01.elr";

            if (GPResult.FAILED(SysInfo.GetProcessUserSID(out UserSID)))
            {
                return 1;
            }
            m_bIsRunningAsSystemUser = (SYSTEM_USER_SID == UserSID);

            if (GPResult.FAILED(ReadCommandLine(args)))
            {
                return 1;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ViewController viewController = new ViewController();
            if (GPResult.FAILED(viewController.Process()))
            {
                return 1;
            }
            // Only the window and the printer-change listener wait for messages; the other modes
            // are done when Process returns.
            if (0 != ((ApplicationMode.eUI | ApplicationMode.eConfig) & AppMode))
            {
                Application.Run();
            }
            return 0;
        }

        /// <summary>
        /// Sets AppMode and ActiveViewID from the command line; no argument opens the window.
        /// </summary>
        public static GPResult ReadCommandLine(string[] args)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            AppMode = ApplicationMode.eUI;
            ActiveViewID = 0;
            if (0 == args.Length)
            {
                return gpResult;
            }
            string strArg = args[0].Trim('"');
            if (strArg.StartsWith("@", StringComparison.Ordinal))
            {
                if (!UInt16.TryParse(strArg.Substring(1), out ActiveViewID))
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                }
            }
            else if (strArg.StartsWith("GPSET01", StringComparison.OrdinalIgnoreCase))
            {
                AppMode = ApplicationMode.eSet;
            }
            else
            {
                switch (strArg.ToLowerInvariant())
                {
                    case "/install": AppMode = ApplicationMode.eInstall; break;
                    case "/upgrade": AppMode = ApplicationMode.eUpgrade; break;
                    case "/repair": AppMode = ApplicationMode.eRepair; break;
                    case "/uninstall": AppMode = ApplicationMode.eUninstall; break;
                    case "/init": AppMode = ApplicationMode.eInit; break;
                    case "/config": AppMode = ApplicationMode.eConfig; break;
                    default: gpResult.ErrorCode = GPResult.E_INVALIDARG; break;
                }
            }
            if (GPResult.FAILED(gpResult))
            {
                gpResult.ErrorMessage = "Invalid command line: " + string.Join(" ", args);
            }
            return gpResult;
        }

        /// <summary>
        /// Shows a network printer "\\srv\lp" as lp, the network-printer text, then srv.
        /// </summary>
        public static GPResult FormatPrinterName(ref string strPrinterName)
        {
            return GPReportApp.GPReportXmlParser.FormatPrinterName(ref strPrinterName);
        }
    }
}
