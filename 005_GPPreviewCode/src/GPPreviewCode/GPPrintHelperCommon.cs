/*
 * Packs fonts, images and resource dictionaries from a job folder into XPS fixed pages, and
 * prepares each fixed page for a chosen printer. The static resource helpers call each other
 * recursively: dictionary text is scanned for paths under the job folder, each referenced file is
 * added to the page writer as a font, image or nested dictionary, and the path is replaced with
 * the package URI. ComputeFixedPageToPrint cleans a page, optionally converts it to grayscale,
 * turns the print ticket into a DEVMODE and shrinks the page to the printable area, caching the
 * paper query in instance fields between calls. Every GPResult-returning method catches exceptions
 * and reports them as E_EXCEPTION with the exception text.
 */
using System;
using SafeNativeMethods = MSAPI.SafeNativeMethods;
using System.Text;
using System.IO;
using System.Printing.Interop;
using System.Printing;
using System.Windows.Xps.Packaging;
using System.Xml;

namespace GPPreviewCode
{
    partial class GPPrintHelperCommon
    {
        /// <summary>
        /// Cache key for the last paper query; 0 means no query has run yet. Together with the
        /// orientation below it is compared with the requested DEVMODE so the printer capability
        /// lookup is skipped while size and orientation stay the same.
        /// </summary>
        short _sLastQueriedPaperSizeID = 0;
        short _sLastQueriedPaperOrientation = 1;
        /// <summary>
        /// Printable area of the last queried paper in 96-per-inch units; Empty when the capability
        /// query failed, which turns off shrinking in ComputeFixedPageToPrint.
        /// </summary>
        System.Windows.Rect _rectLastQueriedPaperSizeMargins = System.Windows.Rect.Empty;
        /// <summary>
        /// Whole physical sheet with origin at 0,0, in the same units as the margins rectangle.
        /// </summary>
        System.Windows.Rect _rectLastQueriedPaperSize = System.Windows.Rect.Empty;

        /// <summary>
        /// Used only by GetMediaSizeIDFromPT and must be assigned before that call; while it is
        /// null the call throws and the method returns E_EXCEPTION.
        /// </summary>
        protected PrintTicketConverter _printTicketConverter = null;

        #region static_methods
        private static void WriteToStream(Stream destStream, Uri uri)
        {
            // Reads from uri.LocalPath, so the URI must point to a local file.
            using (Stream sourceStream = System.IO.File.OpenRead(uri.LocalPath))
            {
                CopyStream(sourceStream, destStream);
            }
        }

        private static void WriteFontToStream(Stream destStream, Uri uri)
        {
            using (Stream sourceStream = System.IO.File.OpenRead(uri.LocalPath))
            {
                // The file name without its extension must be a GUID string, otherwise the Guid
                // constructor throws FormatException, which AddFontResource reports as
                // E_EXCEPTION. The GUID keys the XpsFont transform applied to the first bytes.
                CopyFontStream(sourceStream, destStream, new Guid(Path.GetFileNameWithoutExtension(uri.LocalPath)));
            }
        }

        private static MIREVO.GPResult AddFontResource(ref string strFontUri, ref IXpsFixedPageWriter ixpsFPWriter)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_FALSE);
            try
            {
                // The part name keeps only the file name, so the source folder does not appear in
                // the package path.
                string strFontAdd = "/Resources/" + Path.GetFileName(strFontUri);
                using (XpsResource xpsRes = ixpsFPWriter.AddResource(typeof(XpsFont), new Uri(strFontAdd, UriKind.Relative)))
                {
                    Stream stream = xpsRes.GetStream();
                    // When the resource stream already holds data the file is not copied again and
                    // only its URI is taken.
                    if (0 == stream.Length)
                    {
                        WriteFontToStream(xpsRes.GetStream(), new Uri(strFontUri));
                    }
                    // The ref string now carries the package URI, which
                    // ResolveResourceDictionaryResourcePaths splices into the dictionary text in
                    // place of the disk path.
                    strFontUri = xpsRes.Uri.ToString();
                }
                // On an exception this line is skipped and the ref string keeps the original disk
                // path.
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AddFontResource(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private static MIREVO.GPResult AddImageResource(ref string strImageUri, ref IXpsFixedPageWriter ixpsFPWriter)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_FALSE);
            try
            {
                // Same naming scheme as fonts: "/Resources/" plus the bare file name.
                string strResAdd = "/Resources/" + Path.GetFileName(strImageUri);
                using (XpsResource xpsRes = ixpsFPWriter.AddResource(typeof(System.Windows.Xps.Packaging.XpsImage), new Uri(strResAdd, UriKind.Relative)))
                {
                    Stream stream = xpsRes.GetStream();
                    if (0 == stream.Length)
                    {
                        WriteToStream(xpsRes.GetStream(), new Uri(strImageUri));
                    }
                    strImageUri = xpsRes.Uri.ToString();
                }
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AddImageResource(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private static MIREVO.GPResult AddResourceDictionaryResource(ref string strReourceDictionary, ref IXpsFixedPageWriter ixpsFPWriter, string strJobFolder)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_FALSE);
            try
            {
                // Two modes: a string that begins with the job folder is a dictionary file on
                // disk; any other string is taken as dictionary markup and rewritten in place.
                if (strReourceDictionary.StartsWith(strJobFolder))
                {
                    //Check if the resource uri of the form
                    //"Fonts.dict" or "Microsoft.Microsoft.Practices.Composite.Presentation.dll;Component/resources/themes/generic.xaml"
                    //Note that there could be local resource .dicts, that could be and par of the document or otherwise official dicts installed on the machine.
                    //Either case, we will unify it as a part of the print document as such resources cant be referenced.
                    string strResAdd = "/Resources/" + Path.GetFileName(strReourceDictionary);
                    XmlDocument xmlDoc = new XmlDocument();
                    // The file must be well-formed XML or Load throws and the method returns
                    // E_EXCEPTION.
                    xmlDoc.Load(strReourceDictionary);
                    string strContent = xmlDoc.InnerXml;
                    // Recursion: every job-folder path inside this dictionary is added to the
                    // package first, so the dictionary can refer to package URIs.
                    if (MIREVO.GPResult.FAILED(gpResult = ResolveResourceDictionaryResourcePaths(ref strContent, ref ixpsFPWriter, strJobFolder)))
                    {
                        return gpResult;
                    }
                    else
                    {
                        xmlDoc.InnerXml = strContent;
                        // The rewritten XML is saved over the source file before it is copied, so
                        // the package receives the version with package URIs and the file on disk
                        // keeps the rewritten text.
                        xmlDoc.Save(strReourceDictionary);
                        using (XpsResource xpsRes = ixpsFPWriter.AddResource(typeof(System.Windows.Xps.Packaging.XpsResourceDictionary), new Uri(strResAdd.ToString(), UriKind.Relative)))
                        {
                            Stream stream = xpsRes.GetStream();
                            if (0 == stream.Length)
                            {
                                WriteToStream(xpsRes.GetStream(), new Uri(strReourceDictionary));
                            }
                            strReourceDictionary = xpsRes.Uri.ToString();
                        }
                    }
                }
                else if (MIREVO.GPResult.FAILED(gpResult = ResolveResourceDictionaryResourcePaths(ref strReourceDictionary, ref ixpsFPWriter, strJobFolder)))
                {
                    return gpResult;
                }
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AddResourceDictionaryResource(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private static MIREVO.GPResult ResolveResourceDictionaryResourcePaths(ref string strReourceDictionary, ref IXpsFixedPageWriter ixpsFPWriter, string strJobRootFolder)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_FALSE);
            try
            {
                //Check if this .dict itself is a resource dictionary file
                //Add the resource dictionary to Xps document retrieve the new resource uri. Delete the containing folder of the resource dictionary
                //for each item in the resource dictionary add the item the resource dictionary we just added ( for collection dictionary case only).
                System.Text.StringBuilder sbUpdatedResourceDictionary = new StringBuilder();
                // nLocEnd marks the start of text not yet copied to the builder; nLocStart is the
                // next job-folder match, or -1 once none is left.
                int nLocStart = 0;
                int nLocEnd = 0;
                while (-1 < nLocStart)
                {
                    //Match found, let get the resource file and add it to the Xps Doc
                    nLocStart = strReourceDictionary.IndexOf(strJobRootFolder, nLocEnd, StringComparison.InvariantCultureIgnoreCase);
                    if (-1 == nLocStart)
                    {
                        //Add what remains after the last match to the string
                        sbUpdatedResourceDictionary.Append(strReourceDictionary.Substring(nLocEnd));
                        break;
                    }
                    sbUpdatedResourceDictionary.Append(strReourceDictionary.Substring(nLocEnd, nLocStart - nLocEnd));
                    // A path is taken to run from the job folder to the next double quote. With
                    // root C:\Job and text Source="C:\Job\Res\a.ttf", the path is
                    // C:\Job\Res\a.ttf, and the next search starts at the closing quote, so that
                    // quote is kept in the output.
                    nLocEnd = strReourceDictionary.IndexOf("\"", nLocStart, StringComparison.InvariantCultureIgnoreCase);
                    string strResource = strReourceDictionary.Substring(nLocStart, nLocEnd - nLocStart);
                    // The extension is lower-cased so the checks below match regardless of case.
                    string strExtension = Path.GetExtension(strResource).ToLower();
                    // Font extensions are routed to AddFontResource, whose file names must parse
                    // as GUIDs.
                    if ((strExtension == ".odttf") ||
                        (strExtension == ".ttf") ||
                        (strExtension == ".odttc") ||
                        (strExtension == ".ttc") ||
                        (strExtension == ".odotf") ||
                        (strExtension == ".otf"))
                    {
                        if (MIREVO.GPResult.FAILED(gpResult = AddFontResource(ref strResource, ref ixpsFPWriter)))
                        {
                            // On a failed add the error is returned and the ref string is left
                            // as it was.
                            return gpResult;
                        }
                        sbUpdatedResourceDictionary.Append(strResource);
                    }
                    else if ((strExtension == ".jpg") ||
                        (strExtension == ".jpeg") ||
                        (strExtension == ".png") ||
                        (strExtension == ".tiff") ||
                        (strExtension == ".wdp"))
                    {
                        if (MIREVO.GPResult.FAILED(gpResult = AddImageResource(ref strResource, ref ixpsFPWriter)))
                        {
                            return gpResult;
                        }
                        sbUpdatedResourceDictionary.Append(strResource);
                    }
                    else if ((strExtension == ".dict") ||
                        (strExtension == ".xaml"))
                    {
                        // Nested dictionaries recurse through AddResourceDictionaryResource; since
                        // the path starts with the job folder, it is handled in file mode.
                        if (MIREVO.GPResult.FAILED(gpResult = AddResourceDictionaryResource(ref strResource, ref ixpsFPWriter, strJobRootFolder)))
                        {
                            return gpResult;
                        }
                        sbUpdatedResourceDictionary.Append(strResource);
                    }
                }
                // The ref string is replaced only after the whole scan succeeds; an early return
                // leaves it unchanged.
                strReourceDictionary = sbUpdatedResourceDictionary.ToString();

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AddResourceDictionaryResource(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private static Int32 CopyFontStream(Stream srcStream, Stream dstStream, Guid fontGuid)
        {
            Int32 lBytesRead = 0;
            Int32 lBytesWritten = 0;
            // One 64 KB buffer is reused for every read.
            Byte[] fileContent = new Byte[64 * 1024 /*64K*/];

            // Both streams are rewound first, so both must support seeking; the copy always starts
            // at offset 0 of each.
            srcStream.Seek(0, SeekOrigin.Begin);
            dstStream.Seek(0, SeekOrigin.Begin);

            // Only the first read, at most 32 bytes, goes through the GUID-keyed transform;
            // everything after it is copied unchanged by the loop below.
            if ((lBytesRead = srcStream.Read(fileContent, 0, 32)) > 0)
            {
                XpsFont.ObfuscateFontData(fileContent, fontGuid);

                dstStream.Write(fileContent, 0, lBytesRead);

                lBytesWritten += lBytesRead;
            }

            // Copies the rest of the font file; the returned count includes the first block.
            while ((lBytesRead = srcStream.Read(fileContent, 0, 64 * 1024 /*64K*/)) > 0)
            {
                dstStream.Write(fileContent, 0, lBytesRead);

                lBytesWritten += lBytesRead;
            }

            return lBytesWritten;
        }
        
        private static Int32 CopyStream(Stream srcStream, Stream dstStream)
        {
            Int32 lBytesRead = 0;
            Int32 lBytesWritten = 0;
            Byte[] fileContent = new Byte[64 * 1024 /*64K*/];

            srcStream.Seek(0, SeekOrigin.Begin);
            dstStream.Seek(0, SeekOrigin.Begin);

            while ((lBytesRead = srcStream.Read(fileContent, 0, 64 * 1024 /*64K*/)) > 0)
            {
                dstStream.Write(fileContent, 0, lBytesRead);

                lBytesWritten += lBytesRead;
            }

            return lBytesWritten;
        }
        #endregion

        #region protected_methods
        protected MIREVO.GPResult GetMediaSizeIDFromPT(System.Printing.PrintTicket printTicket, out uint unMediaSizeID)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            unMediaSizeID = 1; //Corresponds to "LETTER"
            try
            {
                byte[] devModeData;
                // The ticket is merged over the user-default DEVMODE and returned as raw bytes
                // that are then marshalled into the managed structure.
                devModeData = _printTicketConverter.ConvertPrintTicketToDevMode(printTicket, BaseDevModeType.UserDefault);
                //Create managed memory for above buffer
                SafeNativeMethods.DEVMODE gpDevModeManaged = null;
                object oTempObject = null;
                if (!MIREVO.GPResult.FAILED(gpResult = SolviTec.GPMarshalHelper.ByteArrayToStructure(devModeData, typeof(SafeNativeMethods.DEVMODE), out oTempObject)))
                {
                    gpDevModeManaged = (SafeNativeMethods.DEVMODE)oTempObject;
                    // dmPaperSize is a short cast to uint. If marshalling fails, the ID keeps its
                    // default and the failing result is returned.
                    unMediaSizeID =(uint) gpDevModeManaged.dmPaperSize;
                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetMediaSizeIDFromPT(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        protected MIREVO.GPResult ComputeFixedPageToPrint(MIREVO.IGPFixedPage igpFP, bool bIsPrintAll,
                                        PrintTicketConverter gpPrintTicketConverter,
                                        GPPrinterProperties gpPrinterProperties, ref PrintTicket pt)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            try
            {
                MIREVO.GPFPFixedPage gpFPfixedPage = null;
                if (!MIREVO.GPResult.FAILED(gpResult = ((MIREVO.IGPFixedPageExt)igpFP).GetGPFPFixedPage(out gpFPfixedPage)))
                {
                    // A page counts as an image page when its Uid contains "GRP-"; such pages are
                    // always sent through the grayscale path below.
                    bool bIsImagePage = gpFPfixedPage.Uid.Contains("GRP-");
                    // Cleaning runs before any color or size change, and bIsPrintAll is passed on
                    // to it.
                    if (!MIREVO.GPResult.FAILED(gpResult = CleanFixedPage(gpFPfixedPage, bIsPrintAll)))
                    {
                        //Hadle Grayscale Printing in 2 cases 1) Device Non-Color (2) Printer in Gray Mode Printing
                        if (MIREVO.GPDevmode.EColorMode.eGrayScale == gpPrinterProperties.PrinterColorMode ||
                            bIsImagePage) //Image Pages are not emitted in Xps when Printer in GrayScale Mode! (already)
                        {
                            // pt is passed by ref, so this change is seen by the caller and also
                            // by the DEVMODE conversion below.
                            pt.OutputColor = System.Printing.OutputColor.Grayscale;//This fiels gets converted to shpc:PageHWColorMode
							if (MIREVO.GPResult.FAILED(gpResult = Convert2GrayScale(gpFPfixedPage)))
                            {
                                return gpResult;
                            }
                        }

                        //Need to reset the cleaned and resized page back to FP to use it subsequently
                        if (!MIREVO.GPResult.FAILED(gpResult = ((MIREVO.IGPFixedPageExt)igpFP).SetGPFPFixedPage(gpFPfixedPage)))
                        {
                            byte[] devModeData;

                            // Converted at job scope, so the paper size and orientation read below
                            // come from the job settings of the ticket.
                            devModeData = gpPrintTicketConverter.ConvertPrintTicketToDevMode(pt, BaseDevModeType.UserDefault,
                                                                                    PrintTicketScope.JobScope);
                            //Create managed memory for above buffer
                            SafeNativeMethods.DEVMODE gpcsDevModeSend = null;
                            object oTempObject = null;
                            if (!MIREVO.GPResult.FAILED(gpResult = SolviTec.GPMarshalHelper.ByteArrayToStructure(devModeData, typeof(SafeNativeMethods.DEVMODE), out oTempObject)))
                            {
                                gpcsDevModeSend = (SafeNativeMethods.DEVMODE)oTempObject;

                                //Create managed memory for devmode pointer in gp gpPrinterProperties
                                MIREVO.GPIntPtr gpIntPtr = gpPrinterProperties.UserDevMode;
                                // The printer's current DEVMODE, read from the unmanaged pointer
                                // held in the printer properties; below it serves only as the
                                // fallback paper size.
                                SafeNativeMethods.DEVMODE gpcsDevMode =
                                        (SafeNativeMethods.DEVMODE)System.Runtime.InteropServices.Marshal.PtrToStructure(gpIntPtr.Ptr, typeof(SafeNativeMethods.DEVMODE));

                                // The printer is queried only on the first call or when the
                                // requested size or orientation differs from the cached one;
                                // otherwise the cached rectangles are reused.
                                if (_sLastQueriedPaperSizeID == 0 /* Never Queried Once */||
                                    _sLastQueriedPaperSizeID != gpcsDevModeSend.dmPaperSize ||
                                    _sLastQueriedPaperOrientation != gpcsDevModeSend.dmOrientation)
                                {
                                    //First Check if the printer supports the requested paper size
                                    bool bIsPaperSupported = false;
                                    if (MIREVO.GPResult.FAILED(gpResult = SolviTec.GPTPDCReader.IsPaperSizeSupported(gpPrinterProperties.PrinterFullName, gpcsDevModeSend.dmPaperSize, out bIsPaperSupported)))
                                    {
                                        return gpResult;
                                    }
                                    else
                                    {
                                        // If the printer does not support the requested size, the
                                        // specs are fetched for the printer's current paper size,
                                        // still with the requested orientation.
                                        short sMediaSizeID = gpcsDevModeSend.dmPaperSize;
                                        if (!bIsPaperSupported)
                                        {
                                            //Unsupported paper size, revert to printer's current paper size
                                            sMediaSizeID = gpcsDevMode.dmPaperSize;
                                        }

                                        SolviTec.MEDIASPECS ms;
                                        // A failed spec lookup does not return: it clears both
                                        // rectangles, shrinking is skipped and the method still
                                        // ends with S_OK.
                                        if (MIREVO.GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.GetMediaSpecs(gpPrinterProperties.PrinterUniqueName, sMediaSizeID, gpcsDevModeSend.dmOrientation, out ms)))
                                        {
                                            _rectLastQueriedPaperSizeMargins = System.Windows.Rect.Empty;
                                            _rectLastQueriedPaperSize = System.Windows.Rect.Empty;
                                        }
                                        else
                                        {
                                            // Device units are converted to 96-per-inch units by
                                            // multiplying by 96 and dividing by the resolution, so
                                            // a PhysicalWidth of 5100 at ResolutionX 600 gives
                                            // 5100 * 96 / 600 = 816.
                                            _rectLastQueriedPaperSizeMargins = new System.Windows.Rect(((double)ms.OffsetX * 96) / (double)ms.ResolutionX,
                                                                                ((double)ms.OffsetY * 96) / (double)ms.ResolutionY, ((double)ms.ActualWidth * 96) / (double)ms.ResolutionX,
                                                                                ((double)ms.ActualHeight * 96) / (double)ms.ResolutionY);

                                            _rectLastQueriedPaperSize = new System.Windows.Rect(0, 0, ((double)ms.PhysicalWidth * 96) / (double)ms.ResolutionX,
                                                                ((double)ms.PhysicalHeight * 96) / (double)ms.ResolutionY);
                                        }
                                    }

                                    // The cache stores the requested size, not the fallback, so a
                                    // repeated unsupported request reuses the fallback rectangles
                                    // without querying again.
                                    _sLastQueriedPaperSizeID = gpcsDevModeSend.dmPaperSize;
                                    _sLastQueriedPaperOrientation = gpcsDevModeSend.dmOrientation;
                                }

                                GPFixedPageHelper gpFPHelper;
                                // Shrinking needs both rectangles; if either is Empty the page is
                                // left at its size.
                                if (!_rectLastQueriedPaperSizeMargins.IsEmpty && !_rectLastQueriedPaperSize.IsEmpty)
                                {
                                    gpFPHelper = new GPFixedPageHelper();
                                    if (MIREVO.GPResult.FAILED(gpResult = gpFPHelper.ShrinkPageToPrinterMargin(igpFP, _rectLastQueriedPaperSizeMargins,
                                                                                        _rectLastQueriedPaperSize)))
                                    {
                                        return gpResult;
                                    }
                                }
                                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;

                string strPTInfo;
                // Used only to enrich the error message; its result is ignored, and on failure
                // strPTInfo stays empty.
                MIREVO.GPResult.FAILED(ConvertPrintTicketToString(pt, out strPTInfo));
                gpResult.ErrorMessage = "GPPrintHelper_ComputeFixedPageToPrint(...) :\r\n"
                                        + ex.ToString() + "\r\nPrinter name: " + gpPrinterProperties.PrinterFullName
                                        + "\r\nGPPrintTicket:\r\n" + strPTInfo;
            }
            return gpResult;
        }

        protected static MIREVO.GPResult ConvertPrintTicketToString(PrintTicket printTicket, out string strPTInfo)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            strPTInfo = string.Empty;
            try
            {
                // A null ticket is not an error: the result is S_FALSE and the text is empty.
                if (null == printTicket)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                    return gpResult;
                }
                // The ticket XML is loaded into an XmlDocument and read back through OuterXml to
                // get it as a single string.
                MemoryStream ms = printTicket.GetXmlStream();
                XmlDocument doc = new XmlDocument();
                doc.Load(ms);
                strPTInfo = doc.OuterXml;
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConvertPrintTicketToString(...): " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

        #region public_static_methods
        public static MIREVO.GPResult GetZalviDorPrinterName(out string strPrinterName)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            strPrinterName = string.Empty;
            try
            {
                // Only queues on the local print server are searched, and the full name of the
                // match is returned.
                LocalPrintServer ps = new LocalPrintServer();
                PrintQueueCollection pqc = ps.GetPrintQueues();
                // Only the first queue whose driver name is exactly "ZalviDor" is returned. If
                // none matches, the name is empty and the result keeps its default code.
                foreach (PrintQueue pq in pqc)
                {
                    if ("ZalviDor" == pq.QueueDriver.Name)
                    {
                        strPrinterName = pq.FullName;
                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetZalviDorPrinterName(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public static MIREVO.GPResult GetPrintQueueFromPrinterName(string strPrinterName, out PrintQueue pqRet)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            pqRet = null;
            try
            {
                if (!strPrinterName.StartsWith(@"\\ipp://", StringComparison.OrdinalIgnoreCase))
                {
                    //try look up with net shared printers with share name
                    //node: .NET is not able to resolve paused shared printer names with friendly names
                    PrintServer printServer = null;
                    string strActualPrinterName = string.Empty;
                    if (strPrinterName.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase) &&
                         !strPrinterName.StartsWith(@"\\http://", StringComparison.OrdinalIgnoreCase))
                    {
                        string strServerName = string.Empty;
                        // The server part ends at the first backslash after the leading two: for
                        // \\srv\HP, nLoc is 5, the server is \\srv and the queue name is HP.
                        int nLoc = strPrinterName.IndexOf('\\', 2);
                        if (-1 == nLoc)
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid Network Shared Printer Name";
                            return gpResult;
                        }
                        strServerName = strPrinterName.Substring(0, nLoc);
                        printServer = new PrintServer(strServerName);
                        strActualPrinterName = strPrinterName.Substring(nLoc + 1);
                    }
                    else
                    {
                        printServer = new PrintServer(/*No String Prints to Local Computer*/);
                        strActualPrinterName = strPrinterName;
                    }
                    pqRet = printServer.GetPrintQueue(strActualPrinterName);
                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrintQueueFromPrinterName(.1.) :- " + "'" + strPrinterName + "'" + " - " + ex.ToString();
            }

            try
            {
                //may be source of slow performance, if printing gets slow then remove this logic of block
                if (null == pqRet)
                {
                    //try lookup from local print queues
                    //this is an attempt to resolve localized names for printer respectively
                    using (LocalPrintServer pserver = new LocalPrintServer())
                    {
                        // Runs whenever no queue was found, including after an exception above.
                        // There is no break, so when several queues match, the last one is kept.
                        PrintQueueCollection collection = pserver.GetPrintQueues();
                        foreach (PrintQueue pq in collection)
                        {
                            if (strPrinterName.Equals(pq.FullName, StringComparison.OrdinalIgnoreCase))
                            {
                                pqRet = pq;
                                // S_OK replaces an earlier exception code, but the ErrorMessage
                                // from the first block stays as it was.
                                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrintQueueFromPrinterName(.2.) :- " + ex.ToString();
            }
            return gpResult;
        }

        public static MIREVO.GPResult Convert2GrayScale(MIREVO.GPFPFixedPage gpFPfixedPage)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            try
            {
                // A null page returns E_INVALIDARG without throwing.
                if (null == gpFPfixedPage)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - gpFPfixedPage.";
                }
                else
                {
                    // No new page is returned; the caller keeps using the same page object it
                    // passed in.
                    GPGrayScale.ConvertToGrayScale(gpFPfixedPage);
                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Convert2GrayScale(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion
    }
}
