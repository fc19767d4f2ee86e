/*
 * Sends a usage report for one printer job. It first checks the printer unique name, then fills a
 * JOBREPORT with zero tries, the job info and type, and the submission date and time as text. Next
 * it gets the SID of the process user and uses it to set up a report queue client, which receives
 * the data. Each step returns its own failing result at once. Any exception becomes E_EXCEPTION,
 * with the exception text in the message.
 */
using System;
using System.Globalization;

namespace GPPreviewCode
{
    public sealed class GPReport
    {
        private const Int32 GPRPCDSIGNATURE = 0x50525047; //"GPRP" in reverse order
        /// <summary>
        /// The private constructor stops callers from creating instances, so the class is used only
        /// through its static method.
        /// </summary>
        private GPReport() { }       

        public static MIREVO.GPResult SendGPReport(TARGETPRINTERJOBINFO TargetPrinterJobInfo, EJobType eJobType, DateTime dtJobSubmittedTime)
        {
            MIREVO.GPResult Result = new MIREVO.GPResult();
            try
            {
                if (String.IsNullOrEmpty(TargetPrinterJobInfo.PrinterJobInfo.strPrnUniqueName) == true)
                {
                    Result.ErrorCode = MIREVO.GPResult.E_FAIL;
                    Result.ErrorMessage = "Invalid Printer Unique Name.";
                    return Result;
                }
                JOBREPORT oJobReport;
                oJobReport.sNoOfTries = 0;
                oJobReport.TrgPrnJobInfo = TargetPrinterJobInfo;
                oJobReport.eJobType = eJobType;
                // Invariant culture keeps the "/" and ":" separators fixed, whatever the culture
                // of the current thread.
                oJobReport.strDate = dtJobSubmittedTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);//eg. "21/01/2013"
                oJobReport.strTime = dtJobSubmittedTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);//eg. "21:00:11"

                String strSIDStr = String.Empty;
                // Each step assigns its result to Result, so a fully successful run returns the
                // result of NotifyReportData.
                if (MIREVO.GPResult.FAILED(Result = SolviTec.SysInfo.GetProcessUserSID(out strSIDStr)) == true)
                {
                    return Result;
                }

                // Leaving the using block disposes the client, and this also happens on both early
                // returns.
                using (ReportRegQueueClient objReportRegistration = new ReportRegQueueClient())
                {
                    if (MIREVO.GPResult.FAILED(Result = objReportRegistration.Init(strSIDStr)) == true)
                    {
                        return Result;
                    }
                    if (MIREVO.GPResult.FAILED(Result = objReportRegistration.NotifyReportData(oJobReport)) == true)
                    {
                        return Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // This overwrites any success already stored in Result by an earlier step.
                Result.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                Result.ErrorMessage = "SendReport(...) :- " + ex.ToString();
            }
            return Result;
        }
    }
}
