/*
 * Carries a status code and message between methods, and writes failures to the GPLogger file
 * together with the caller's source location. A negative code means failure and zero or above
 * means success, which FAILED and SUCCEEDED test. Logging happens when a GPResult is built with a
 * negative code or when ErrorMessage is assigned. Each path captures the stack frame one level up,
 * so the log names the calling method, file and line. The entry also records process ID, thread ID
 * and last Win32 error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MIREVO
{
    public class GPResult
    {
        /// <summary>
        /// S_OK and S_FALSE both count as success under SUCCEEDED; every E_ value is negative and
        /// counts as failure.
        /// </summary>
        public static readonly int S_OK = 0;
        public static readonly int S_FALSE = 1;
        public static readonly int E_FAIL = -1;
        public static readonly int E_NOTIMPL = -2;
        public static readonly int E_INVALIDARG = -3;
        public static readonly int E_EXCEPTION = -4;
        public static readonly int E_DISPLAYERROR = -5;
        public static readonly int E_ELEMENTNOTFOUND=-6;
        public static readonly int E_CANCEL = -7;

        private string _strErrorMessage = string.Empty;
        private string _strDisplayErrorMessage = string.Empty;
        /// <summary>
        /// Defaults to failure, so an instance from the parameterless constructor reports FAILED
        /// until a code is set.
        /// </summary>
        private int _nErrorCode = E_FAIL;
        
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint GetCurrentThreadId();

        public string ErrorMessage
        {
            get { return _strErrorMessage; }
            // Keeping the setter out of line keeps it as its own stack frame, so GetFrame(1) is
            // the code that assigned the message.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The "Error : " prefix is added only here, not by the constructor.
                _strErrorMessage = "Error : " + value;

                StackTrace st = new StackTrace(true);
                StackFrame sf = st.GetFrame(1);

                if (E_EXCEPTION == _nErrorCode)
                {
                    LogException(_strErrorMessage, sf);
                }
                else
                {
                    LogError(_strErrorMessage, sf);
                }
            }
        }

        public string DisplayErrorMessage
        {
            get { return _strDisplayErrorMessage; }
            set { _strDisplayErrorMessage = value; }
        }

        public int ErrorCode
        {
            get { return _nErrorCode; }
            set { _nErrorCode = value; }
        }

        public GPResult(string strErrorMessage, int nErrorCode)
        {
            _nErrorCode = nErrorCode;
            _strErrorMessage = strErrorMessage;

            // Only failure codes are logged at construction, and frame 1 is the method that called
            // the constructor.
            if (0 > nErrorCode)
            {
                StackTrace st = new StackTrace(true);
                StackFrame sf = st.GetFrame(1);

                LogError(strErrorMessage, sf);
            }
        }

        public GPResult()
        {
        }

        /// <summary>
        /// gpResult must not be null; the property access throws otherwise.
        /// </summary>
        public static bool FAILED(GPResult gpResult)
        {
            return (0 > gpResult.ErrorCode);
        }

        public static bool SUCCEEDED(GPResult gpResult)
        {
            return (0 <= gpResult.ErrorCode);
        }

        /// <summary>
        /// These public wrappers capture frame 1 themselves, so the log names their caller rather
        /// than this helper.
        /// </summary>
        public static void LogError(string strMessage)
        {
            StackTrace st = new StackTrace(true);
            StackFrame sf = st.GetFrame(1);

            LogError(strMessage, sf);
        }

        public static void LogException(string strMessage)
        {
            StackTrace st = new StackTrace(true);
            StackFrame sf = st.GetFrame(1);

            LogException(strMessage, sf);
        }

        /// <summary>
        /// The location text goes into the logger's stack-report block and the message into the
        /// second block of the same entry.
        /// </summary>
        private static void LogError(string strMessage, StackFrame stackFrame)
        {
            GPLogger gpLogger = GPLogger.CreateInstance();

            string strFileName = stackFrame.GetFileName();
            if (!string.IsNullOrEmpty(strFileName))
            {
                // This keeps the text after the last backslash, so "C:\src\Foo.cs" becomes
                // "Foo.cs", and a name without one is kept whole.
                strFileName = strFileName.Substring(strFileName.LastIndexOf('\\') + 1);
            }
            else
            {
                strFileName = string.Empty;
            }

            // Process and thread IDs let entries from several processes sharing the file be told
            // apart.
            string strMessageStackFrame = "File -[" + strFileName + "]; \nFunction -[" +
                                            stackFrame.GetMethod().Name + "]; Line Number - (" +
                                            stackFrame.GetFileLineNumber() + "); ProcessID - (" +
                                            Process.GetCurrentProcess().Id +
                                            "); ThreadID - (" + GetCurrentThreadId() +
                                            "); GetLastError - (" +
                                            Marshal.GetLastWin32Error() +
                                            ");";

            gpLogger.LogError(strMessageStackFrame, strMessage);
        }

        private static void LogException(string strException, StackFrame stackFrame)
        {
            GPLogger gpLogger = GPLogger.CreateInstance();

            string strFileName = stackFrame.GetFileName();
            if (!string.IsNullOrEmpty(strFileName))
            {
                // The path is trimmed the same way as in LogError.
                strFileName = strFileName.Substring(strFileName.LastIndexOf('\\') + 1);
            }
            else
            {
                strFileName = string.Empty;
            }

            string strExceptionStackFrame = "File -[" + strFileName + "]; \nFunction -[" +
                                            stackFrame.GetMethod().Name + "]; Line Number - (" +
                                            stackFrame.GetFileLineNumber() + "); ProcessID - (" +
                                            Process.GetCurrentProcess().Id +
                                            "); ThreadID - (" + GetCurrentThreadId() +
                                            "); GetLastError - (" +
                                            Marshal.GetLastWin32Error() +
                                            ");";

            gpLogger.LogException(strExceptionStackFrame, strException);
        }
    }
}
