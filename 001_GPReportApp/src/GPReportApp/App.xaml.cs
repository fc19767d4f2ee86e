using System;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MIREVO;
using SolviTec;
using GPReportApp.Properties;

namespace GPReportApp
{
	public partial class App : Application, IDisposable 
	{
        #region Member variables
        private Mutex _mutex;
        private string _singleInstanceMutex = "GPReportAppSingleton";
        #endregion

        #region Application
        /// <summary>
        /// Application Constructor
        /// </summary>
        public App()
        {
            // Set in the constructor so UI resources load in the current culture before any window
            // is created.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            /* Retrieve the log file name */
            string strLogFileName = string.Empty;
            // The result is ignored; on failure the name stays empty and is still assigned to the
            // logger.
            GetLogFileName(out strLogFileName);
            GPLogger.LogFileName = strLogFileName;
        }

        /// <summary>
        /// Retrieves the logfile name
        /// </summary>
        /// <returns>Operation result</returns>
        private static GPResult GetLogFileName(out string strLogFileName)
        {
            GPResult objGPResult = new GPResult();
            strLogFileName = string.Empty;

            try
            {
                string strLogsFolder = string.Empty;
                if (GPResult.FAILED(SolviTec.GPInfo.GetGPFolder(out strLogsFolder)))
                {
                    // Without the product folder, logs go to the temp folder, which already
                    // exists, so no directory is created there.
                    strLogsFolder = Path.GetTempPath();
                }
                else
                {
                    // Assumes the folder from GetGPFolder ends with a separator, since the name is
                    // joined by plain concatenation.
                    strLogsFolder += @"Logs\";
                    /* If it does not exist create the Logs folder */
                    if (!Directory.Exists(strLogsFolder))
                    {
                        Directory.CreateDirectory(strLogsFolder);
                    }
                }

                /* Retrieve the version information */
                string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                /* Make it locale neutral so that it is easy to find in Technical Support and debugging. */
                strLogFileName = strLogsFolder + "gprpdg01." + strVersion + ".elr";
                objGPResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception EX)
            {
                objGPResult.ErrorCode = GPResult.E_EXCEPTION;
                objGPResult.ErrorMessage = "GetLogFileName(...) :- " + EX.ToString();
            }

            return objGPResult;
        }

        /// <summary>
        /// Validates the license and post a message to user in case of errors
        /// </summary>
        /// <returns>returns the operation's result</returns>
        private static GPResult ValidateLicense()
        {
            GPResult objGPResult = new GPResult();
            
            try
            {
                GPLicenseManager objGPLicenseManager = null;
                if (GPResult.FAILED(objGPResult = GPLicenseManager.CreateInstance(out objGPLicenseManager)))
                {
                    MessageBox.Show(GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED,
                        GPStringResource.IDS_GPPREVIEW, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Starts true so that both the corrupted and the expired paths end the
                    // process; only a valid, unexpired licence clears it.
                    bool bTerminate = true;
                    if (GPResult.FAILED(objGPResult = objGPLicenseManager.ValidateLicense(false)))
                    {
                        MessageBox.Show(GPStringResource.IDS_LICENSE_CORRUPTED_MSG,
                            GPStringResource.IDS_GPPREVIEW, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (objGPLicenseManager.IsLicenseExpired)
                    {
                        MessageBox.Show(GPStringResource.IDS_LICENSE_EXPIRED_MSG, 
                            GPStringResource.IDS_GPPREVIEW, MessageBoxButton.OK, MessageBoxImage.Warning);

                        string strConfigAppFullPath = SysInfo.ResolvePath("gpcnfg01.exe");
                        /* If the config (gpcnfg01.exe) application is available then launch it. 
                         * If the config application is not found, then the following process 
                         * creation will fail. */
                        if (string.IsNullOrEmpty(strConfigAppFullPath))
                        {
                            objGPResult.ErrorCode = GPResult.E_FAIL;
                            objGPResult.ErrorMessage = "Config Application missing.";
                        }
                        /* Start the configuration application with register page as argument */
                        Process.Start(strConfigAppFullPath, "@103");
                    }
                    else
                    {
                        bTerminate = false;
                    }

                    if (bTerminate)
                    {
                        /* In case of License Corrupted or Expired Kill the parent(RepMgr) */
                        Process.GetCurrentProcess().Dispose();
                        // Kill ends the process at once, so the S_OK below is set only if Kill
                        // returns without ending it.
                        Process.GetCurrentProcess().Kill();

                        objGPResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception EX)
            {
                objGPResult.ErrorCode = GPResult.E_EXCEPTION;
                objGPResult.ErrorMessage = "ValidateLicense(...) :- " + EX.ToString();
            }

            return objGPResult;
        }

        /// <summary>
        /// Called when start up
        /// </summary>
        /// <param name="e">App Startup Event Args</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            GPResult objGPResult = new GPResult();

            try
            {
                /* handle unhandled exceptions */
                this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

                /* get Single Instance mutex */
                _mutex = new Mutex(false, _singleInstanceMutex);

                // A timeout of zero makes this a non-blocking test: a second copy fails at once
                // instead of waiting for the first to exit.
                if (_mutex.WaitOne(0, false))
                {
                    if (!GPResult.FAILED(objGPResult = ValidateLicense()))
                    {
                        base.OnStartup(e);
                    }
                }
                else
                {
                    Process HostProcess = Process.GetCurrentProcess();
                    Process[] HostProcesses = Process.GetProcessesByName(HostProcess.ProcessName);
                    // Brings forward the first other process with the same name, then exits this
                    // copy.
                    foreach (Process process in HostProcesses)
                    {
                        if (process.Id != HostProcess.Id)
                        {
                            NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                            break;
                        }
                    }
                    Application.Current.Shutdown();
                }
            }
            catch (Exception EX)
            {
                objGPResult.ErrorCode = GPResult.E_EXCEPTION;
                objGPResult.ErrorMessage = "OnStartup() :- " + EX.ToString();
            }
            finally
            {
                // Any failure from licence checking or an exception shuts the app down, so no
                // window opens without a valid licence.
                if (GPResult.FAILED(objGPResult))
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Handled Unhandled exception
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">DispatcherUnhandledException Event Args</param>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            /* Error in ZalviDor code. App Crash! */
            LaunchErrorReportingTool(e.Exception.ToString());
            // Marked handled so WPF does not show its own crash dialog before the process is
            // killed.
            e.Handled = true;

            /* Kill current process to avoid the following exception errors. */
            Process.GetCurrentProcess().Dispose();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Launches GPERRP32.exe or GPERRP64.exe to report the underlying exception
        /// </summary>
        /// <param name="strErrorDetail"></param>
        private static GPResult LaunchErrorReportingTool(string strErrorDetail)
        {
            GPResult objGPResult = new GPResult();

            try
            {
                // Process id, thread id and exception pointer let the reporting tool attach to
                // this process, so it must run while the process is still alive.
                int CONST_PROCESSID = Process.GetCurrentProcess().Id;
                uint CONST_THREADID = NativeMethods.GetCurrentThreadId();
                const string CONST_APTNAME = "gprpdg01";
                const uint CONST_EXCEPTION_TYPE = 2001;
                
                IntPtr exceptionInfo = Marshal.GetExceptionPointers();

                /* Determine the architecture version based on the size of an IntPtr i.e. a pointer type */
                int nIntPtrSize = Marshal.SizeOf(typeof(IntPtr));
                string strErrorReportingToolName = string.Empty;
                // The 64- or 32-bit tool is chosen to match this process, based on pointer size.
                if (8 == nIntPtrSize)
                {
                    strErrorReportingToolName = SysInfo.ResolvePath("GPERRP64.exe");
                }
                else
                {
                    strErrorReportingToolName = SysInfo.ResolvePath("GPERRP32.exe");
                }

                /* Escape quotes and trailing backslashes so that the detail stays a single argument */
                string strQuotedDetail = string.IsNullOrEmpty(strErrorDetail) ? strErrorDetail :
                    Regex.Replace(Regex.Replace(strErrorDetail, @"(\\*)""", @"$1$1\"""), @"(\\+)\z", @"$1$1");

                string strGPErrpArguments = string.Format(CultureInfo.InvariantCulture, 
                        "- {0} {1} {2} {3} {4} \"{5}\"", CONST_APTNAME, 
                        CONST_EXCEPTION_TYPE, CONST_PROCESSID, 
                        CONST_THREADID, exceptionInfo.ToInt64(), strQuotedDetail);
                Process objGPProcess = new Process();
                objGPProcess.StartInfo.FileName = strErrorReportingToolName;
                objGPProcess.StartInfo.Arguments = strGPErrpArguments;

                objGPProcess.Start();
                // Waits until the tool exits so the process is not killed while the report is
                // still being collected.
                objGPProcess.WaitForExit();

                objGPResult.ErrorCode = GPResult.S_OK;
                objGPResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception EX)
            {
                objGPResult.ErrorCode = GPResult.E_EXCEPTION;
                objGPResult.ErrorMessage = "App_LaunchErrorReprtingTool(...) :- " + EX.ToString();
            }

            return objGPResult;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Called when garbage collected. It releases all the memory allotted for the callee
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the mutex object
        /// </summary>
        /// <param name="disposing">bool value</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                if (_mutex != null)
                {
                    // Releases the handle to the mutex; while the process lives it keeps the
                    // single-instance lock.
                    _mutex.Close();
                }
            }
        }
        #endregion
	}
}
