using MIREVO;
using SolviTec;
using System;

namespace GPPreviewCode
{
    /// <summary>
    /// Adds one operation to the base queue: it appends a marshaled job report as a registry value
    /// and signals the queue event.
    /// </summary>
    internal class ReportRegQueueClient : ReportRegQueueBase
    {
        /// <summary>
        /// Notify the report registry queue data to the server.
        /// </summary>
        /// <param name="jobReport">Structure holding the job report</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult NotifyReportData(JOBREPORT jobReport)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (!_bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Class not initialized.";
                    return gpResult;
                }

                byte[] byteArray = null;
                // If marshaling fails, its result is returned and nothing is written or signaled.
                if (GPResult.SUCCEEDED(gpResult = GPMarshalHelper.StructureToByteArray(jobReport, out byteArray)))
                {
                    // A fresh GUID gives each report its own value name, so queued reports never
                    // overwrite each other.
                    string strBinaryName = Guid.NewGuid().ToString();
                    _RRQRegKey.SetValue(strBinaryName, byteArray, Microsoft.Win32.RegistryValueKind.Binary);
                    // The event is set only after the value is written, so a waiter that wakes
                    // finds the new entry.
                    if (false == _ReportRegQueueEvent.Set())
                    {
                        gpResult.ErrorMessage = "Failed to Set Report Reg Queue Event.";
                    }

                    // A failed Set only leaves a message, and the code still returns S_OK because
                    // the data was already queued.
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "NotifyReportData(...) :- " + ex.ToString();

            }

            return gpResult;
        }
    }
}
