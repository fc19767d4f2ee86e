/*
 * Starts the preview application. The constructor points the logger at a versioned log file. The
 * Startup handler then checks licensing, hands focus to an already running instance when launched
 * without arguments, and reads the first argument to choose execute mode and whether to show the
 * splash screen. Finally it builds the preview window and runs it. Failures from startup and from
 * both global exception hooks go through the GPReportError setter. Under a lock and only for the
 * first failure, the setter shows a message or launches an external error reporting tool, then
 * kills the process. Shutdown is explicit, so these paths end the process themselves.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using MIREVO;
using System.Diagnostics;
using GPPreviewCode.Properties;
using System.Threading;
using System.Globalization;
using System.IO;

using System.Reflection;

using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Threading;

using SolviTec;

namespace GPPreviewCode
{
    public class App : Application
    {
        //
        // Application entry point.
        //
        #region Fields
        private static string[] _Args = null;
        /// <summary>
        /// Set once in App_Startup from the first argument's trailing colon and read through
        /// IsPPExecuteMode.
        /// </summary>
        private static bool _bIsPPExecuteMode = false;
        /// <summary>
        /// Created in App_Startup; it stays null if startup fails before that point, which is why
        /// the error paths check it before using the window.
        /// </summary>
        static GPPreviewWindow _gpPreviewWindow = null;
        /// <summary>
        /// Guards GPReportError so that failures arriving on different threads decide the
        /// first-report flag one at a time.
        /// </summary>
        static Object _LockSync = new Object();
        /// <summary>
        /// Set by the first failed result that reaches GPReportError; later failures are still
        /// logged but show nothing.
        /// </summary>
        static bool _bErrorReported = false;

        /// <summary>
        /// Signature matching PreviewWindowMessageBox, needed to marshal that call through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void PreviewWindowMessageBoxDel(Window ownerWindow, string strMessage, string strTitle);

        public static string[] Arguments
        {
            get
            {
                // Holds the command-line arguments after App_Startup has removed execute mode's
                // trailing colon; it is null until startup assigns it.
                return _Args;
            }
        }

        //Determine whether application is run in GPPreviewExecute mode
        public static bool IsPPExecuteMode
        {
            get
            {
                return _bIsPPExecuteMode;
            }
        }

        private const string _AppPublicKey = "d54d4ad4644d5d15";
        public static string PublicTokenKey
        {
            get
            {
                return _AppPublicKey;
            }
        }
        #endregion

        #region Constructor
        public App()
        {
            // Startup is raised once Main calls Run, so the handler below does all of the launch
            // work.
            Startup += new StartupEventHandler(App_Startup);
            // Closing the last window does not end the application on its own; the paths here end
            // the process through Kill.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            //Initialize the log utility with the log file path
            GPLogger.LogFileName = GetLogFileName();
        }

        private static string GetLogFileName()
        {
            string strLogFileName = String.Empty;
            string strPath = String.Empty;

            GPResult gpResult = SolviTec.GPInfo.GetGPFolder(out strPath);

            if (GPResult.FAILED(gpResult))
            {
                strPath = Path.GetTempPath();
            }
            else
            {
                strPath += "Logs" + "\\";
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
            }

            string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            strLogFileName = strPath  + @"GPPreview" + "." + strVersion + ".elr";

            return strLogFileName;
        }
        #endregion

        #region Application Level Event Handlers
        /// <summary>
        /// The result starts as a fresh GPResult and is passed to GPReportError in finally. A
        /// startup exception or a failed Process() result is therefore reported once here, and a
        /// successful result is ignored by the setter.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            GPResult gpResult = new GPResult();
            
            try
            {
                // The hooks are attached first so that anything thrown later during startup, on
                // the dispatcher or another thread, is reported.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

                // Create GPLincseManager instance
                SolviTec.GPLicenseManager gpLicenseManager = null;
                gpResult = SolviTec.GPLicenseManager.CreateInstance(out gpLicenseManager);
                if (GPResult.FAILED(gpResult))
                {
                    // On a licensing failure the user sees the message, and the process is then
                    // killed before any window is created.
                    GPMessageBox msgBox = new GPMessageBox(GPPreviewCode.Properties.GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED, GPPreviewCode.Properties.GPStringResource.IDS_GPPREVIEW, GPMessageBoxButton.OK, false, GPMessageBoxImage.Exclamation);
                    msgBox.ShowDialog();

                    Process.GetCurrentProcess().Dispose();
                    // Kill ends the process, so no code after it on this branch runs.
                    Process.GetCurrentProcess().Kill();
                }

                // Enable setting focus to the app
                NativeMethods.AllowSetForegroundWindow(-1);
                
                // With no arguments the launch only brings an existing instance to the front. This
                // branch always ends in Kill, so the argument reads below only run when there is
                // at least one argument.
                if (e.Args.Length == 0)
                {
                    // The identity is built as domain\name from the environment variables. With
                    // only the name present it becomes \name, and with neither present it stays
                    // empty.
                    String strCurrentUser = String.Empty;
                    if(Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("userdomain"))
                    {
                        strCurrentUser = Process.GetCurrentProcess().StartInfo.EnvironmentVariables["userdomain"];
                    }

                    if(Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("username"))
                    {
                        strCurrentUser = strCurrentUser + @"\" + Process.GetCurrentProcess().StartInfo.EnvironmentVariables["username"];
                    }
                
                    //Procteses that have same name as current process
                    Process[] GPPreviewProcesses = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    
                    //Foreground the original instance of GPPreview.
                    foreach(Process gpPreviewProc in GPPreviewProcesses)
                    {
                        String strUser = String.Empty;
                        
                        if(gpPreviewProc.StartInfo.EnvironmentVariables.ContainsKey("userdomain"))
                        {
                            strUser = gpPreviewProc.StartInfo.EnvironmentVariables["userdomain"];
                        }

                        if(gpPreviewProc.StartInfo.EnvironmentVariables.ContainsKey("username"))
                        {
                            strUser = strUser + @"\" + gpPreviewProc.StartInfo.EnvironmentVariables["username"];
                        }
                        
                        // Only a process whose domain\name string matches exactly is treated as
                        // the running instance; two empty strings also match.
                        if (strCurrentUser == strUser)  //compare users (if it is null means don't check)
                        {
                        // Skips this process itself, since GetProcessesByName also returns it.
                        if (gpPreviewProc.Id != Process.GetCurrentProcess().Id)  //Another process of similar name found and not our current process ID
                        {
                            int processAtTopId = 0;
                            // Thread of the current foreground window. It is attached to this
                            // thread below so that both share input state and SetForegroundWindow
                            // can take effect.
                            uint topThreadId = (uint)NativeMethods.GetWindowThreadProcessId(new HandleRef(this, NativeMethods.GetForegroundWindow()), out processAtTopId);
                            uint currentThreadId = NativeMethods.GetCurrentThreadId();

                            // Force main window to foreground
                            NativeMethods.AttachThreadInput(topThreadId, currentThreadId, true);
                            // Up to three attempts are made, and the result of the last one is not
                            // checked.
                            if (!NativeMethods.SetForegroundWindow(gpPreviewProc.MainWindowHandle))
                            {
                                // Retry by getting loader-lock - hack but it work.
                                if (!NativeMethods.SetForegroundWindow(gpPreviewProc.MainWindowHandle))
                                    NativeMethods.SetForegroundWindow(gpPreviewProc.MainWindowHandle);
                            }                             

                            NativeMethods.SetFocus(gpPreviewProc.MainWindowHandle);
                            // Detaches the input state attached above once focus has moved.
                            NativeMethods.AttachThreadInput(topThreadId, currentThreadId, false);

                            // Only the first matching instance is brought forward.
                            break;
                        }
                    }
                    }
                    //Gracefully terminate GPPreview here
                    Process.GetCurrentProcess().Dispose();
                    // Reached whether or not another instance was found.
                    Process.GetCurrentProcess().Kill();
                }

                //Check if application is run in GPPreviewExecute mode
                _bIsPPExecuteMode = e.Args[0].EndsWith(":", false, CultureInfo.InvariantCulture);

                // A second character of ':' marks a drive-letter path such as C:\doc.xps, and the
                // splash screen shows only for such a path outside execute mode. In execute mode
                // the argument ends in ':' instead, so C:\doc.xps: becomes C:\doc.xps below.
                if(e.Args[0][1] == ':' && !_bIsPPExecuteMode)
                {
                    GPSplashScreen gpSplashScreen = new GPSplashScreen("Images/"+GPPreviewCode.Properties.GPStringResource.IDS_SPLASHSCREEN_PATH);
                    gpSplashScreen.Show(true);
                }

                // _Args is the same array as e.Args, so removing the colon below changes e.Args
                // too.
                _Args = e.Args;
            
                //gpPreviewWindow takes in parameters, so lets just strip the ':' that we appended in GPExecuter.exe
                if (_bIsPPExecuteMode)
                {
                    // Drops only the last character, which is the ':' that set execute mode.
                    _Args[0] = _Args[0].Remove(_Args[0].Length - 1);
                }

                //Set the current culture
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
                
                // The window is stored in the static field before Process runs, so errors raised
                // during Process can give their message box this window as owner.
                _gpPreviewWindow = new GPPreviewWindow();
                
                //Fire the preview window
                GPResult.FAILED(gpResult = _gpPreviewWindow.Process());
            }
            catch (Exception exp)
            {
                // An exception anywhere above becomes an E_EXCEPTION result carrying the full
                // exception text.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "App_Startup(...) :- " + exp.ToString();
            }
            finally
            {
                // Runs on success and failure alike; the setter acts only on failed results.
                GPReportError = gpResult;
            }
        }

        /// <summary>
        /// Target for Invoke when the message box has to be shown from the preview window's
        /// own thread.
        /// </summary>
        private static void PreviewWindowMessageBox(Window ownerWindow, string strMessage, string strTitle)
        {
           // Blocks until the box is dismissed, and Dispatcher.Invoke waits on it, so the
           // reporting thread waits as well.
           MessageBox.Show(ownerWindow, strMessage, strTitle);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// GPReport Property to capture any internal error with GPPreview / GPDriver and report
        /// to the user
        /// </summary>
        public static GPResult GPReportError
        {
            // Write-only: assigning a result reports it. Every failed result is logged, but only
            // the first one shows anything.
            set
            {
                lock(_LockSync)
                {
                    if (GPResult.FAILED(value))
                    {
                        // Logging comes before the first-report check, so repeated failures still
                        // reach the log.
                        GPResult.LogError(value.ErrorMessage);

                        if (!_bErrorReported)    //First error (or warning) so place to prevent further message box pop-ups
                        {
                            _bErrorReported = true;

                            //Error By default
                            string strErrorMsg = value.ErrorMessage;
                            string strTitle = GPPreviewCode.Properties.GPStringResource.IDS_GPPREVIEW;

                            // A display error with a display message shows that message and kills
                            // the process. A display error with an empty display message shows
                            // nothing, yet it still sets the reported flag.
                            if (GPResult.E_DISPLAYERROR == value.ErrorCode)  //Its a display error and the preview window should be closed
                            {
                                if (!String.IsNullOrEmpty(value.DisplayErrorMessage))
                                {
                                    strErrorMsg = value.DisplayErrorMessage;
                                    
                                    if (null != _gpPreviewWindow)
                                    {
                                        // Message box to be displayed as modal on top of gpPreviewWindow
                                        // gpPreviewWindow may not be created, and hence password dialog might 
                                        // be on top of main preview window 
                                        if (_gpPreviewWindow.Dispatcher.CheckAccess() == true)
                                        {
                                            // Already on the window's thread, so the window can
                                            // own the box directly.
                                            System.Windows.MessageBox.Show(_gpPreviewWindow, strErrorMsg, strTitle);
                                        }
                                        else // Switch to the preview thread
                                        {
                                            // A window can serve as a message box owner only on
                                            // its own dispatcher thread, so the call runs there
                                            // and is waited on.
                                            _gpPreviewWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                                    new PreviewWindowMessageBoxDel(PreviewWindowMessageBox),
                                                                                    _gpPreviewWindow,
                                                                                    strErrorMsg,
                                                                                    strTitle);
                                        }
                                    }       
                                    else
                                    {
                                        // No window exists yet, so the box is shown without an
                                        // owner.
                                        System.Windows.MessageBox.Show(strErrorMsg, strTitle);
                                    }

                                    Process.GetCurrentProcess().Dispose();
                                    // Runs after the box is dismissed, ending the process for
                                    // every display error that showed a message.
                                    Process.GetCurrentProcess().Kill();
                                }
                            }
                            else // Non-fatal application error. Report it
                            {
                                if (null != _gpPreviewWindow)
                                {
                                    // BeginInvoke queues ReportError on the window's UI thread and
                                    // returns at once. The lock is therefore released before the
                                    // window is hidden and the tool is launched.
                                    _gpPreviewWindow.UIDispatcher.BeginInvoke(new ReportErrorDelegate(ReportError),
                                                                               DispatcherPriority.Normal,
                                                                               new object[] { strErrorMsg });
                                }
                                else
                                {
                                    // Without a window, reporting runs synchronously on the
                                    // calling thread.
                                    ReportError(strErrorMsg);                                    
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Final path for non-display failures. It logs a termination marker, hides the window,
        /// waits for the error tool to exit, then kills the process.
        /// </summary>
        private static void ReportError(string strError)
        {
            GPResult.LogError("-------Application Terminated-------");

            if (null != _gpPreviewWindow)
            {
                _gpPreviewWindow.Hide();
            }

            // The tool's result is not used, so the process is killed below whether or not the
            // tool started.
            LaunchErrorReportingTool(strError);

            Process.GetCurrentProcess().Dispose();
            Process.GetCurrentProcess().Kill();
            
        }

        /// <summary>
        /// Starts the external reporting tool that matches this process's bitness and waits for it
        /// to exit. Exceptions, such as a missing executable, come back as an E_EXCEPTION result
        /// instead of propagating.
        /// </summary>
        private static GPResult LaunchErrorReportingTool(string strErrorDetail)
        {
            GPResult gpResult = new GPResult();

            try
            {
                int nProcessID = Process.GetCurrentProcess().Id;
                uint nThreadID = NativeMethods.GetCurrentThreadId();
                string strEventName = "GPPreview";
                uint nTimeOut = 2000;
                // Pointer to the information for the exception currently being handled, passed as
                // a number on the command line.
                IntPtr pExceptionRecord = Marshal.GetExceptionPointers();
                int nSize = Marshal.SizeOf(typeof(IntPtr));
                String strExecutableName = String.Empty;

                // IntPtr is 8 bytes in a 64-bit process and 4 in a 32-bit one.
                if (8 == nSize)     // 64 Bit
                {
                    strExecutableName = SysInfo.ResolvePath("GPERRP64.exe");
                }
                else    // 32-Bit
                {
                    strExecutableName = SysInfo.ResolvePath("GPERRP32.exe");
                }

                // Double quotes become single quotes so the detail stays inside the one quoted
                // argument it is placed in; null becomes empty.
                string strSafeErrorDetail = (strErrorDetail ?? String.Empty).Replace("\"", "'");

                // For process 1234 and thread 5678 this gives - GPPreview 2000 1234 5678 <pointer>
                // "detail". Invariant culture keeps the numbers free of culture-specific
                // formatting.
                String strArgs = String.Format(CultureInfo.InvariantCulture, "- {0} {1} {2} {3} {4} \"{5}\"",
                                                                                strEventName,
                                                                                nTimeOut,
                                                                                nProcessID,
                                                                                nThreadID,
                                                                                pExceptionRecord,
                                                                                strSafeErrorDetail);

                Process gpErrorReport = new Process();

                gpErrorReport.StartInfo.FileName = strExecutableName;
                gpErrorReport.StartInfo.Arguments = strArgs;
                // With UseShellExecute false, the executable is started directly from the resolved
                // path.
                gpErrorReport.StartInfo.UseShellExecute = false;

                gpErrorReport.Start();
                // Blocks with no timeout, so the termination in ReportError waits until the tool
                // exits.
                gpErrorReport.WaitForExit();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "LaunchErrorReportingTool(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        //
        // Global exception handlers
        //
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops the dispatcher from rethrowing it, leaving the
            // report and termination to GPReportError.
            e.Handled = true;
            GPReportError = new GPResult() { ErrorCode = GPResult.E_EXCEPTION, ErrorMessage = e.Exception.ToString() };
        }

        private delegate void ReportErrorDelegate(string strError); 

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event cannot mark the exception handled; it only gets the chance to report
            // before the runtime ends the process.
            GPReportError = new GPResult() { ErrorCode = GPResult.E_EXCEPTION, ErrorMessage = e.ExceptionObject.ToString() };
        }

        /// <summary>
        /// WPF requires its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        [DebuggerNonUserCode()]
        public static void Main()
        {
            App app = new App();
            // Run starts the dispatcher loop and raises Startup.
            app.Run();
        }
        #endregion
    }
}
