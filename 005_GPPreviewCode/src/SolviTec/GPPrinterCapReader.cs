/*
 * Static lookups of printer capabilities and printer records, each forwarding to TPILRW or to a
 * reader obtained from GPTPDCReader.CreateInstance and returning a GPResult. Every public method
 * sets its out value to a default before the try, so a call that fails before filling it leaves
 * false, zero, empty, null or a default MEDIASPECS, and any exception becomes E_EXCEPTION carrying
 * its text. The GPPrinterInfo-building paths run through PopulateGPPrinterInfo, which joins the
 * TPILRW record with a color mode state from GetPrinterColorMode and the preview configuration.
 * GetActualPrinterInfo skips that configuration and derives the state from capability alone.
 */
using System;
using System.Collections.Generic;
using MIREVO;
using System.Printing;




namespace SolviTec
{
    public class GPPrinterCapReader
    {
        /// <summary>
        /// The private constructor keeps the type from being instantiated; all its methods are
        /// static.
        /// </summary>
        private GPPrinterCapReader(){}

        /// <summary>
        /// Forwards to TPILRW and returns its result; the out value stays false if that call
        /// throws.
        /// </summary>
        public static GPResult IsPrinterDuplexSupported(string strUniqueName, out bool bIsDuplexSupported)
        {
            GPResult result = new GPResult();
            bIsDuplexSupported = false;

            try
            {
                result = TPILRW.IsPrinterDuplexSupported(strUniqueName, out bIsDuplexSupported);
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "IsPrinterDuplexSupported(...) :- " + e.ToString();
            }
            return result;
        }

        public static GPResult IsPrinterColorSupported(string strUniqueName, out bool bIsColorSupported)
        {
            GPResult result = new GPResult();
            bIsColorSupported = false;

            try
            {
                result = TPILRW.IsPrinterColorSupported(strUniqueName, out bIsColorSupported);
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "IsPrinterColorSupported(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Maps a unique name to the printer name that GPPrinterProperties passes to
        /// DocumentProperties and the PrintQueue lookup. The reader is queried only when
        /// CreateInstance succeeds, and whichever call fails first supplies the returned result,
        /// with the name left empty.
        /// </summary>
        public static GPResult GetPrinterNameFromUniqueName(string strUniqueName,out string strPrinterName)
        {
            GPResult result = new GPResult();
            strPrinterName = string.Empty;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!GPResult.FAILED(result = tpdcReader.GetPrinterNameFromUniqueName(strUniqueName, out strPrinterName)))
                    {
                        //OK
                    }

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Same shape as the printer-name lookup, asking the reader for the driver name instead.
        /// </summary>
        public static GPResult GetDriverNameFromUniqueName(string strUniqueName, out string strDriverName)
        {
            GPResult result = new GPResult();
            strDriverName = string.Empty;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!GPResult.FAILED(result = tpdcReader.GetDriverNameFromUniqueName(strUniqueName, out strDriverName)))
                    {
                        //OK
                    }

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Reverse lookup from printer name to unique name; the out value stays empty if the reader
        /// cannot be created.
        /// </summary>
        public static GPResult GetUniqueNameFromPrinterName(string strPrinterName, out string strUniqueName)
        {
            GPResult result = new GPResult();
            strUniqueName = string.Empty;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!GPResult.FAILED(result = tpdcReader.GetUniqueNameFromPrinterName(strPrinterName, out strUniqueName)))
                    {
                        //OK
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetUniqueNameFromPrinterName(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// The copy limit stays 0 when the reader cannot be created or throws.
        /// </summary>
        public static GPResult GetPrinterMaxCopies(String strUniqueName, out int nMaxCopies)
        {
            GPResult result = new GPResult();
            nMaxCopies = 0;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!GPResult.FAILED(result = tpdcReader.GetPrinterMaxCopies(strUniqueName, out nMaxCopies)))
                    {
                        //OK
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetPrinterMaxCopies(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Collate support defaults to false and is otherwise whatever the reader reports.
        /// </summary>
        public static GPResult IsPrinterCollateSupported(string strUniqueName, out bool bIsCollateSupported)
        {
            GPResult result = new GPResult();
            bIsCollateSupported = false;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!GPResult.FAILED(result = tpdcReader.IsPrinterCollateSupported(strUniqueName, out bIsCollateSupported)))
                    {
                        //OK
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "IsPrinterCollateSupported(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Fills printersList from the reader. Its values are the printers' unique names, as the
        /// GPPrinterInfo overload uses them.
        /// </summary>
        public static GPResult GetPrinters(bool bRefresh, out Dictionary<string,string> printersList)
        {
            GPResult result = new GPResult();
            printersList = null;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    // With bRefresh false the || short-circuits and Refresh is skipped. With true,
                    // a failing Refresh is returned and the list stays null.
                    if (!bRefresh || !GPResult.FAILED(result = tpdcReader.Refresh()))
                    {
                        if (!GPResult.FAILED(result = tpdcReader.GetPrinters(out printersList)))
                        {
                            //OK
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Derives how the preview may use color for one printer from its color capability and the
        /// configured preview color state. If the config reader or the capability query fails, the
        /// state stays None and that failure is returned.
        /// </summary>
        static GPResult GetPrinterColorMode(string strPrinterUniqueName, out EColorModeState eColorModeState)
        {
            GPResult result = new GPResult();

            eColorModeState = EColorModeState.eColorModeState_None;

            try
            {
                GPPreviewCode.GPConfigXMLReader cfgXmlReader = null;
                if (!GPResult.FAILED(result = GPPreviewCode.GPConfigXMLReader.CreateInstance(out cfgXmlReader)))
                {
                    bool bIsColorCapable = false;
                    if (!GPResult.FAILED(result = GPPrinterCapReader.IsPrinterColorSupported(strPrinterUniqueName, out bIsColorCapable)))
                    {
                        // A printer without color, or a configuration with no color support, gives
                        // ReadOnly. Otherwise the configured black-and-white default gives
                        // GPBlackAndWhite, and anything else gives GPColor. For example, a color
                        // printer with eDefaultBlackAndWhite configured yields GPBlackAndWhite.
                        if (!bIsColorCapable || GPPreviewCode.EPreviewColorState.eNoColorSupport == cfgXmlReader.PreviewColorState)
                        {
                            eColorModeState = EColorModeState.eColorModeState_ReadOnly;
                        }
                        else if (GPPreviewCode.EPreviewColorState.eDefaultBlackAndWhite == cfgXmlReader.PreviewColorState)
                        {
                            eColorModeState = EColorModeState.eColorModeState_GPBlackAndWhite;
                        }
                        else
                        {
                            eColorModeState = EColorModeState.eColorModeState_GPColor;
                        }
                        result.ErrorCode = GPResult.S_OK;
                    }
                }

            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetPrinterColorMode(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Fills a GPPrinterInfo whose unique name is already set, using the TPILRW record for that
        /// name. Duplex capability becomes long-edge duplex, otherwise no duplex. If the color mode
        /// lookup fails, the unique name and duplex mode are already written, the fields after that
        /// lookup stay unset, and its failure is returned.
        /// </summary>
        static GPResult PopulateGPPrinterInfo(ref GPPrinterInfo gpPrinterInfo)
        {
            GPResult result = new GPResult();
            try
            {
                PrinterInfo info = new PrinterInfo();
                info.strPUN = gpPrinterInfo.strPrinterUniqueName;
                if (!GPResult.FAILED(result = TPILRW.GetPrinterInfo(info)))
                {
                    // The unique name is read back from the record after the call, so whatever
                    // TPILRW leaves in strPUN replaces the value passed in.
                    gpPrinterInfo.strPrinterUniqueName = info.strPUN;

                    if (info.bDuplexCapability)
                    {
                        gpPrinterInfo.eDuplexMode = EDuplexMode.eDuplexMode_LongEdge;
                    }
                    else
                    {
                        gpPrinterInfo.eDuplexMode = EDuplexMode.eDuplexMode_None;
                    }

                    // The out argument writes the color state straight into the record; TPILRW's
                    // own color capability feeds bIsColorCapable separately below.
                    if (!GPResult.FAILED(result = GetPrinterColorMode(gpPrinterInfo.strPrinterUniqueName, out gpPrinterInfo.eColorModeState)))
                    {
                        gpPrinterInfo.eColorId = info.ColorId;
                        if (!info.bFilePrinter)
                        {
                            gpPrinterInfo.dSheetCost = info.dSheetCost;
                            gpPrinterInfo.dColorInkCost = info.dColorInkCost;
                            gpPrinterInfo.dBWInkCost = info.dBWInkCost;
                        }
                        else
                        {
                            gpPrinterInfo.dSheetCost = 0.0;
                            gpPrinterInfo.dBWInkCost = 0.0;
                            gpPrinterInfo.dColorInkCost = 0.0;
                        }
                        gpPrinterInfo.bIsColorCapable = info.bColorCapability;
                        gpPrinterInfo.bIsFilePrinter = info.bFilePrinter;
                        result.ErrorCode = GPResult.S_OK;
                    }

                }

            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetGPPrinterInfo(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Passes printer, media id and orientation straight to the reader and returns its result.
        /// The out value is a default MEDIASPECS when the reader cannot be created.
        /// </summary>
        public static GPResult GetMediaSpecs(string strPrinterUniqueName, int nId, int nOrientation, out MEDIASPECS mediaSpecs)
        {
            GPResult result = new GPResult();
            mediaSpecs = new MEDIASPECS();
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    result = tpdcReader.GetMediaSpecs(strPrinterUniqueName, nId, nOrientation, out mediaSpecs);
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPPrinterCapReader_GetMediaSpecs(...) :- " + e.ToString();
            }
            
            return result;
        }    

        /// <summary>
        /// Builds a GPPrinterInfo for each printer from the unique names the reader returns, keyed
        /// by the reader's own keys. A printer whose record cannot be populated is left out without
        /// changing the result, so a success can come with fewer entries than the reader listed, or
        /// with an empty dictionary.
        /// </summary>
        public static GPResult GetPrinters(bool bRefresh, out Dictionary<string, GPPrinterInfo> printersList)
        {
            GPResult result = new GPResult();
            printersList = null;
            try
            {
                GPTPDCReader tpdcReader = null;
                if (!GPResult.FAILED(result = GPTPDCReader.CreateInstance(out tpdcReader)))
                {
                    if (!bRefresh || !GPResult.FAILED(result = tpdcReader.Refresh()))
                    {
                        Dictionary<string, string> tpdcPrintersList = null;
                        if (!GPResult.FAILED(result = tpdcReader.GetPrinters(out tpdcPrintersList)))
                        {
                            // The dictionary is created only after the reader's list arrives, so
                            // printersList stays null on any earlier failure.
                            printersList = new Dictionary<string, GPPrinterInfo>();
                            GPPrinterInfo gpPrinterInfo;
                            foreach (KeyValuePair<string, string> printer in tpdcPrintersList)
                            {
                                gpPrinterInfo = new GPPrinterInfo();
                                gpPrinterInfo.strPrinterUniqueName = printer.Value;
                                if (!GPResult.FAILED(PopulateGPPrinterInfo(ref gpPrinterInfo)))
                                {
                                    printersList.Add(printer.Key, gpPrinterInfo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }
            return result;
        }


        /// <summary>
        /// Matches the signature of GetPrinterInfo and GetActualPrinterInfo, so either can be
        /// passed where this delegate is expected.
        /// </summary>
        public delegate GPResult GetPrinterInfoDel(string strUniqueName, out GPPrinterInfo gpPrinterInfo);
        /// <summary>
        /// Returns the configuration-aware record. gpPrinterInfo is created before population, so
        /// on failure the caller still gets an object holding the unique name and whatever fields
        /// were filled before the failing step.
        /// </summary>
        public static GPResult GetPrinterInfo(string strUniqueName, out GPPrinterInfo gpPrinterInfo)
        {
            GPResult result = new GPResult();
            gpPrinterInfo = null;

            try
            {
                gpPrinterInfo = new GPPrinterInfo();
                gpPrinterInfo.strPrinterUniqueName = strUniqueName;

                if (!GPResult.FAILED(result = PopulateGPPrinterInfo(ref gpPrinterInfo)))
                {
                    result.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }

            return result;
        }


        /// <summary>
        /// Builds the record from TPILRW alone, without the preview configuration. Color capability
        /// gives GPColor and its absence gives BlackAndWhite, never ReadOnly or GPBlackAndWhite.
        /// gpPrinterInfo stays null unless the TPILRW call succeeds.
        /// </summary>
        public static GPResult GetActualPrinterInfo(string strUniqueName, out GPPrinterInfo gpPrinterInfo)
        {
            GPResult result = new GPResult();
            gpPrinterInfo = null;

            try
            {
                PrinterInfo info = new PrinterInfo();
                info.strPUN = strUniqueName;
                if (!GPResult.FAILED(result = TPILRW.GetPrinterInfo(info)))
                {
                    gpPrinterInfo = new GPPrinterInfo();
                    gpPrinterInfo.strPrinterUniqueName = info.strPUN;
                    gpPrinterInfo.eDuplexMode = info.bDuplexCapability ? EDuplexMode.eDuplexMode_LongEdge : EDuplexMode.eDuplexMode_None;
                    gpPrinterInfo.bIsColorCapable = info.bColorCapability;
                    gpPrinterInfo.eColorModeState = (info.bColorCapability) ? EColorModeState.eColorModeState_GPColor : EColorModeState.eColorModeState_BlackAndWhite;
                    gpPrinterInfo.eColorId = info.ColorId;
                    // As in PopulateGPPrinterInfo, a file printer reports zero sheet and ink
                    // costs.
                    if (!info.bFilePrinter)
                    {
                        gpPrinterInfo.dSheetCost = info.dSheetCost;
                        gpPrinterInfo.dColorInkCost = info.dColorInkCost;
                        gpPrinterInfo.dBWInkCost = info.dBWInkCost;
                    }
                    else
                    {
                        gpPrinterInfo.dSheetCost = 0.0;
                        gpPrinterInfo.dBWInkCost = 0.0;
                        gpPrinterInfo.dColorInkCost = 0.0;
                    }
                    result.ErrorCode = GPResult.S_OK;
                }

                
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString();
            }

            return result;


        }
    }

}
