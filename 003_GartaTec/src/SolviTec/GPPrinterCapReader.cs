/*
 * Answers capability and naming queries about a printer identified by a unique name, handing each
 * answer back through an out parameter next to a GPResult. The duplex and color checks call TPILRW
 * directly. The other queries each create a GPTPDCReader through CreateInstance and, only when
 * that creation does not fail, call the reader method of the same name; the class keeps no reader
 * of its own between calls. Every method sets its out value to a default first, returns the last
 * GPResult it obtained, and turns any thrown exception into E_EXCEPTION with the exception text.
 */
using System;
using System.Collections.Generic;
using SolviTec;
using MIREVO;

namespace SolviTec
{
    class GPPrinterCapReader
    {
        /// <summary>
        /// The private constructor keeps outside code from creating instances, so callers use only
        /// the static methods.
        /// </summary>
        private GPPrinterCapReader()
        { }

        /// <summary>
        /// Looks only for the capability. Printer may be offline.
        /// </summary>
        /// <param name="strUniqueName"></param>
        /// <param name="bIsDuplexSupported"></param>
        /// <returns></returns>
        public static GPResult IsPrinterDuplexSupported(string strUniqueName, out bool bIsDuplexSupported)
        {
            GPResult gpRes = new GPResult();
            // An out parameter must be assigned on every path, the catch path included, so a call
            // that throws hands the caller false.
            bIsDuplexSupported = false;

            try
            {
                // gpRes is replaced by whatever TPILRW returns, so its code and message reach the
                // caller unchanged.
                gpRes = TPILRW.IsPrinterDuplexSupported(strUniqueName, out bIsDuplexSupported);
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterDuplexSupported(...) :- " + e.ToString();
            }

            return gpRes;
        }//IsPrinterDuplexSupported()

        //
        // Looks only for the capability. Printer may be offline.
        //
        public static GPResult IsPrinterColorSupported(string strUniqueName, out bool bIsColorSupported)
        {
            GPResult gpRes = new GPResult();
            bIsColorSupported = false;

            try
            {
                gpRes = TPILRW.IsPrinterColorSupported(strUniqueName, out bIsColorSupported);
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterColorSupported(...) :- " + e.ToString();
            }

            return gpRes;
        }//IsPrinterColorSupported()

        //
        // Return the printerName given uniqueName
        //
        public static GPResult GetPrinterNameFromUniqueName(string strUniqueName, out string strPrinterName)
        {
            GPResult gpRes = new GPResult();

            // init the printer name
            strPrinterName = String.Empty;

            try
            {
                GPTPDCReader gpTpdcReader;
                // The assignment inside FAILED keeps the creation result in gpRes; if creation
                // fails, that failure is returned and strPrinterName stays empty.
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    // gpRes now holds the lookup result and is returned whether or not it failed,
                    // so callers must check it before trusting strPrinterName.
                    GPResult.FAILED(gpRes = gpTpdcReader.GetPrinterNameFromUniqueName(strUniqueName, out strPrinterName));
                }
            }
            catch (Exception e)
            {
                // The exception text appended here includes its stack trace, which can make these
                // messages long.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }


            return gpRes;
        }//GetPrinterNameFromUniqueName()

        //
        // Return the driverName given uniqueName
        //
        public static GPResult GetDriverNameFromUniqueName(string strUniqueName, out string strDriverName)
        {
            GPResult gpRes = new GPResult();

            // init the driver name
            strDriverName = String.Empty;

            try
            {
                GPTPDCReader gpTpdcReader;
                // The same pattern is used as in the printer-name lookup: a failed CreateInstance
                // returns its own result and leaves strDriverName empty.
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    GPResult.FAILED(gpRes = gpTpdcReader.GetDriverNameFromUniqueName(strUniqueName, out strDriverName));
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }


            return gpRes;
        }//GetDriverNameFromUniqueName()

        //
        // Return the UniqueName given printerName
        //
        public static GPResult GetUniqueNameFromPrinterName(string strPrinterName, out string strUniqueName)
        {
            GPResult gpRes = new GPResult();

            // init the unique name
            strUniqueName = String.Empty;

            try
            {
                GPTPDCReader gpTpdcReader;
                // The reverse lookup follows the same two steps, with the printer name as input
                // and an empty unique name if either step fails.
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    GPResult.FAILED(gpRes = gpTpdcReader.GetUniqueNameFromPrinterName(strPrinterName, out strUniqueName));
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetUniqueNameFromPrinterName(...) :- " + e.ToString();
            }


            return gpRes;
        }//GetUniqueNameFromPrinterName()

        //
        // Return the Printer Max Copies
        //
        public static GPResult GetPrinterMaxCopies(string strUniqueName, out int nMaxCopies)
        {
            GPResult gpRes = new GPResult();

            // init the max copies
            nMaxCopies = 0;

            // nMaxCopies is 0 after any failure, so a 0 here should be read together with gpRes
            // rather than as a real limit.
            try
            {
                GPTPDCReader gpTpdcReader;
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    GPResult.FAILED(gpRes = gpTpdcReader.GetPrinterMaxCopies(strUniqueName, out nMaxCopies));
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterMaxCopies(...) :- " + e.ToString();
            }


            return gpRes;
        }//GetPrinterMaxCopies()

        //
        // Looks only for the capability. Printer may be offline.
        //
        public static GPResult IsPrinterCollateSupported(string strUniqueName, out bool bIsCollateSupported)
        {
            GPResult gpRes = new GPResult();
            bIsCollateSupported = false;

            try
            {
                GPTPDCReader gpTpdcReader;
                // bIsCollateSupported keeps false unless the reader call assigns it.
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    GPResult.FAILED(gpRes = gpTpdcReader.IsPrinterCollateSupported(strUniqueName, out bIsCollateSupported));
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterCollateSupported(...) :- " + e.ToString();
            }

            return gpRes;
        }//IsPrinterCollateSupported()

        //
        // Return the printers List
        //
        public static GPResult GetPrinters(bool bRefresh, out Dictionary<string, string> printersList)
        {
            GPResult gpRes = new GPResult();

            // init the printers list
            printersList = null;

            try
            {
                GPTPDCReader gpTpdcReader;
                // printersList stays null if CreateInstance fails, so callers must not enumerate
                // it without checking gpRes.
                if (!(GPResult.FAILED(gpRes = GPTPDCReader.CreateInstance(out gpTpdcReader))))
                {
                    // Short-circuit order matters: with bRefresh false, Refresh is never called
                    // and the current list is read; with bRefresh true, Refresh runs first, and if
                    // it fails gpRes keeps its failure and GetPrinters is skipped, leaving
                    // printersList null.
                    if (!bRefresh || !GPResult.FAILED(gpRes = gpTpdcReader.Refresh()))
                    {
                        // On success the dictionary comes straight from the reader; its key and
                        // value meaning is set there.
                        GPResult.FAILED(gpRes = gpTpdcReader.GetPrinters(out printersList));
                    }
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }


            return gpRes;
        }//GetPrinters()
    }//GPPrinterCapReader
}
