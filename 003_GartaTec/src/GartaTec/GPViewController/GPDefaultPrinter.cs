using System;
using System.Printing;
using GartaTec.GPData;
using MIREVO;

namespace GartaTec.GPViewController
{
    /// <summary>
    /// Makes the product's printer (the queue whose driver is "ZalviDor") the user's Windows
    /// default printer.
    /// </summary>
    public class GPDefaultPrinter
    {
        /// <summary>
        /// At logon (init mode): sets the product's printer as default when the user's option
        /// asks for it on start-up or always.
        /// </summary>
        public GPResult ExecuteDefaultPrinter()
        {
            EGPDefaultOption eGPDefaultOption;
            GPResult hr = new GPInfoReader().GetGPAsDefaultPrinterOptions(out eGPDefaultOption);
            if (!GPResult.FAILED(hr) && EGPDefaultOption.NotDefaultForFirstTime != eGPDefaultOption)
            {
                hr = SetGPAsDefaultPrinter();
            }
            return hr;
        }

        public GPResult SetGPAsDefaultPrinter()
        {
            GPResult hr = new GPResult();
            try
            {
                hr.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                hr.ErrorMessage = "No printer with the ZalviDor driver.";
                foreach (PrintQueue pq in new LocalPrintServer().GetPrintQueues())
                {
                    if ("ZalviDor" == pq.QueueDriver.Name)
                    {
                        hr = NativeMethods.SetDefaultPrinter(pq.FullName)
                            ? new GPResult(string.Empty, GPResult.S_OK)
                            : new GPResult("SetDefaultPrinter(...) failed.", GPResult.E_FAIL);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SetGPAsDefaultPrinter() :- " + e.ToString();
            }
            return hr;
        }
    }
}
