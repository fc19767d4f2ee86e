/*
 * Appends error and exception entries to one shared log file, using a process-wide singleton and a
 * named OS mutex so that threads and processes take turns writing. Callers set LogFileName first.
 * The setter moves an oversized file aside, and the constructor reads the name once to name the
 * mutex, so LogFileName must be set before the first CreateInstance call. Each LogError or
 * LogException call takes the mutex, opens the file for append, and writes two framed blocks. It
 * then closes the file and releases the mutex. Failures while writing are swallowed, so logging
 * never throws to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MIREVO
{
    public class GPLogger
    {
        /// <summary>
        /// Each block header stamps the UTC time with this pattern, down to milliseconds.
        /// </summary>
        private const string LOG_DATE_FORMAT = "dd/MM/yyyy HH:mm:ss:fff";
        /// <summary>
        /// 3 * 1024 * 1024 = 3,145,728 bytes; a file strictly larger than this is moved aside when
        /// LogFileName is set.
        /// </summary>
        private const int MAX_LOGFILE_SIZE = 3 * 1024 * 1024;  //File Size 3MB

        private string m_strLogDateFormat = LOG_DATE_FORMAT;

        private static readonly object _SyncLock = new object();        
        /// <summary>
        /// The single instance, created lazily under _SyncLock and handed to every caller.
        /// </summary>
        private static GPLogger _gpLogger;
        /// <summary>
        /// Shared by all writers: the constructor reads it once to name the mutex, and each write
        /// reads it again to open the file.
        /// </summary>
        private static string _strErrorLogFileName = string.Empty;
        /// <summary>
        /// Stays null if no file name was set when the singleton was built.
        /// </summary>
        private Mutex _gpLogMutex;

        // static properties
        public static string LogFileName
        {
            // Rotation is checked only here, not while writing, so the file can grow past the
            // limit until the name is set again. Exceptions from File.Move reach the caller of the
            // setter.
            set
            {
                _strErrorLogFileName = value;

                // move the file if it is more than 3mb in size
                if (File.Exists(_strErrorLogFileName))
                {
                    FileInfo fi = new FileInfo(_strErrorLogFileName);
                    if (MAX_LOGFILE_SIZE < fi.Length)
                    {
                        // For example, "app.log" becomes "app.log " followed by the UTC stamp, so
                        // the next append starts a new file under the original name.
                        string strErrorLog = string.Format("{0} {1}", _strErrorLogFileName, DateTime.UtcNow.ToString("dd_MM_yyyy HH_mm_ss_fff"));
                        File.Move(_strErrorLogFileName, strErrorLog);
                    }
                }
            }
        }

        public static GPLogger CreateInstance()
        {
            // The lock makes the null check and the creation one step, so concurrent first callers
            // all get the same instance.
            lock (_SyncLock)
            {
                try
                {
                    if (_gpLogger == null)
                    {
                        _gpLogger = new GPLogger();
                    }
                }
                catch (Exception)
                {
                    //No handling for exception as we have to do nothing
                }
            }
 
            return _gpLogger;
        }

        private GPLogger()
        {
            if (string.IsNullOrEmpty(_strErrorLogFileName))
            {
                return;
            }

            // Only the file-name part names the mutex, so logs with the same name in different
            // folders share one lock across all processes.
            string strMutexName = Path.GetFileName(_strErrorLogFileName);
            // Passing false means creating the mutex does not take it; each write acquires and
            // releases it.
            _gpLogMutex = new Mutex(false, strMutexName);
        }

        private void WaitForLogMutex()
        {
            try
            {
                _gpLogMutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The wait still completed and this thread now owns the mutex.
            }
        }

        public void LogError(string strStackReport, string strErrorMessage)
        {
            TextWriter tw = null;

            bool bLockAcquired = false;
            try
            {
                WaitForLogMutex();
                // The flag is set only once this thread owns the mutex, so finally releases only a
                // mutex this thread owns. ReleaseMutex from a non-owner throws.
                bLockAcquired = true;

                // AppendText creates the file if it is missing, and the file is reopened and
                // closed on every entry, so no handle is held between writes.
                tw = TextWriter.Synchronized(File.AppendText(_strErrorLogFileName));

                if (null != tw)
                {
                    // Two blocks are written, the stack report first and then the message, each
                    // with its own start line and timestamp.
                    tw.WriteLine("---------------- Error Start - Date:[" + DateTime.UtcNow.ToString(m_strLogDateFormat) + "] ");
                    // Log the Stack Trace info here
                    tw.WriteLine(strStackReport);
                    tw.WriteLine("---------------- Error End ----------------");

                    tw.WriteLine("---------------- Error Start - Date:[" + DateTime.UtcNow.ToString(m_strLogDateFormat) + "] ");
                    // Log the Stack Write message
                    tw.WriteLine(strErrorMessage);
                    tw.WriteLine("---------------- Error End ----------------");
                }
            }
            catch (Exception)
            {
                // ignore errors in logging
            }
            finally
            {
                try
                {
                    if (null != tw)
                    {
                        // The writer is closed before the mutex is released, so the whole entry is
                        // flushed before another writer can append.
                        tw.Close();
                    }

                    if (bLockAcquired)
                    {
                        _gpLogMutex.ReleaseMutex();
                    }
                }
                catch (Exception)
                {
                    //Ignore exception as we have to do nothing
                }
            }
        }

        public void LogException(string strStackReport, string strErrormessage)
        {
            TextWriter tw = null;

            bool bLockAcquired = false;
            try
            {
                WaitForLogMutex();
                bLockAcquired = true;
                // Same sequence as LogError; only the marker text of the frames differs.
                tw = TextWriter.Synchronized(File.AppendText(_strErrorLogFileName));

                if (null != tw)
                {
                    tw.WriteLine("---------------- Exception Start - Date:[" + DateTime.UtcNow.ToString(m_strLogDateFormat) + "] ");
                    // Log the Stack Trace info here
                    tw.WriteLine(strStackReport);
                    tw.WriteLine("---------------- Exception End ------------------");

                    tw.WriteLine("---------------- Exception Start - Date:[" + DateTime.UtcNow.ToString(m_strLogDateFormat) + "] ");
                    // Log the Stack Write message
                    tw.WriteLine(strErrormessage);
                    tw.WriteLine("---------------- Exception End ------------------");
                }
            }
            catch (Exception)
            {
                // ignore errors in logging
            }
            finally
            {
                try
                {
                    if (null != tw)
                    {
                        tw.Close();
                    }

                    if (bLockAcquired)
                    {
                        _gpLogMutex.ReleaseMutex();
                    }
                }
                catch (Exception)
                {
                    // ignore errors in logging
                }
            }
        }
    }
}
