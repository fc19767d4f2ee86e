/*
 * Builds an XPS package of the previewed job in a temporary file and hands it to a print queue.
 * The expected order of calls is Init, then PrintFDS, PrintFD before each document and PrintFP for
 * each page, then Close. Close commits the open writers, closes the package, sends it, deletes the
 * file and raises PrintingCompleted. Every page goes through WriteFixedPage, which prepares the
 * page, resolves its resources from the job folder and writes its XAML as a page part.
 * GPPrintHelperNative replaces the send step with a raw spooler write of the package bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Printing.Interop;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;
using MIREVO;

namespace GPPreviewCode
{
    partial class GPPrintHelperCommon
    {
        /// <summary>
        /// Writes one page into the print package: cleaned of what the filters removed (and, for
        /// a printer, turned gray and shrunk to its margins by ComputeFixedPageToPrint), with the
        /// fonts and images it takes from the job folder embedded.
        /// </summary>
        protected GPResult WriteFixedPage(IXpsFixedDocumentWriter ixpsFDWriter, IGPFixedPage igpFP, bool bIsPrintAll,
                                          GPPrinterProperties gpPrinterProperties, string strJobFolder, ref PrintTicket pt)
        {
            // Without printer properties the page is only cleaned. It is read out, cleaned and
            // stored back, and the chain stops at the first failing step, with that step's result
            // left in gpResult.
            GPResult gpResult;
            if (null != gpPrinterProperties)
            {
                gpResult = ComputeFixedPageToPrint(igpFP, bIsPrintAll, _printTicketConverter, gpPrinterProperties, ref pt);
            }
            else
            {
                GPFPFixedPage gpFPFixedPage;
                if (!GPResult.FAILED(gpResult = ((IGPFixedPageExt)igpFP).GetGPFPFixedPage(out gpFPFixedPage)) &&
                    !GPResult.FAILED(gpResult = CleanFixedPage(gpFPFixedPage, bIsPrintAll)))
                {
                    gpResult = ((IGPFixedPageExt)igpFP).SetGPFPFixedPage(gpFPFixedPage);
                }
            }

            string strFixedPageXAML;
            // A failure in either branch, or in reading the XAML, returns before any part is
            // added, so the package gets no empty page.
            if (GPResult.FAILED(gpResult) || GPResult.FAILED(gpResult = igpFP.GetFixedPageXAML(out strFixedPageXAML)))
            {
                return gpResult;
            }
            // The page writer must exist before the resource paths are resolved, because
            // ResolveResourceDictionaryResourcePaths receives it. If that call fails, the writer
            // is never committed and the failure is returned.
            IXpsFixedPageWriter ixpsFPWriter = ixpsFDWriter.AddFixedPage();
            ixpsFPWriter.PrintTicket = pt;
            if (!GPResult.FAILED(gpResult = ResolveResourceDictionaryResourcePaths(ref strFixedPageXAML, ref ixpsFPWriter, strJobFolder)))
            {
                // The part writer writes its own XML declaration.
                if (strFixedPageXAML.StartsWith("<?xml", StringComparison.Ordinal))
                {
                    // Skips past the first "?>". For example, "<?xml version=\"1.0\"?><FixedPage
                    // ...>" becomes "<FixedPage ...>", because the two characters of "?>" are
                    // added to its index.
                    strFixedPageXAML = strFixedPageXAML.Substring(strFixedPageXAML.IndexOf("?>", StringComparison.Ordinal) + 2);
                }
                ixpsFPWriter.XmlWriter.WriteRaw(strFixedPageXAML);
                ixpsFPWriter.Commit();
            }
            return gpResult;
        }
    }

    /// <summary>
    /// Prints the previewed job: the print filter's parts are written into an XPS package (page
    /// tickets merged with the printer properties), which Close hands to the printer's queue and
    /// then raises PrintingCompleted.
    /// </summary>
    class GPPrintHelper : GPPrintHelperCommon, IGPPrintHelper
    {
        /// <summary>
        /// This delegate hides System.EventHandler inside the class, so PrintingCompleted handlers
        /// take WritingCompletedEventArgs.
        /// </summary>
        public delegate void EventHandler(object sender, WritingCompletedEventArgs e);
        public event EventHandler PrintingCompleted;

        protected GPPrinterProperties _gpPrinterProperties;
        protected PrintQueue _pqTarget;
        protected string _strJobName = string.Empty;
        protected string _strXPSFile = string.Empty;
        private Dictionary<string, object> _propertyBag;
        private string _strJobFolder = string.Empty;
        private bool _bIsPrintAll;
        private XpsDocument _xpsDocument;
        private IXpsFixedDocumentSequenceWriter _ixpsFDSWriter;
        private IXpsFixedDocumentWriter _ixpsFDWriter;
        /// <summary>
        /// These values stay 1, 1 and false until PrintFDS reads the sequence ticket or PrintFP
        /// reads the first page's ticket.
        /// </summary>
        private uint _unJobPaperSize = 1;
        private uint _unCopies = 1;
        private bool _bCollate;
        /// <summary>
        /// Close sets the totals from the values the caller passes in. PrintFP counts the printed
        /// pages, and only after a page is written successfully.
        /// </summary>
        protected int _nTotalColorPageCount;
        protected int _nTotalBWPageCount;
        protected int _nPrintedColorPageCount;
        protected int _nPrintedBWPageCount;

        public GPResult Init(GPPrinterProperties gpPrinterProperties, string strJobName, Dictionary<string, object> propertyBag, bool bIsPrintAll)
        {
            _gpPrinterProperties = gpPrinterProperties;
            return Open(gpPrinterProperties.PrinterQueue, strJobName, propertyBag, bIsPrintAll);
        }

        protected GPResult Open(PrintQueue pqTarget, string strJobName, Dictionary<string, object> propertyBag, bool bIsPrintAll)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == pqTarget)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "No print queue for the target printer.";
                    return gpResult;
                }
                _pqTarget = pqTarget;
                _strJobName = strJobName;
                _propertyBag = propertyBag;
                _bIsPrintAll = bIsPrintAll;
                // Without the key the job folder stays an empty string. A null property bag throws
                // here and is reported as E_EXCEPTION.
                if (propertyBag.ContainsKey("GPJOBEXTRACTEDFOLDER"))
                {
                    _strJobFolder = (string)propertyBag["GPJOBEXTRACTEDFOLDER"];
                }
                _printTicketConverter = new PrintTicketConverter(pqTarget.FullName, pqTarget.ClientPrintSchemaVersion);
                // The "N" format gives 32 hex digits with no hyphens, so each helper gets its own
                // package file in the temp folder.
                _strXPSFile = Path.Combine(SolviTec.SysInfo.GetTempPathSH(), Guid.NewGuid().ToString("N") + ".xps");
                _xpsDocument = new XpsDocument(_strXPSFile, FileAccess.ReadWrite);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        #region IGPPrintHelper
        public bool IsColorJob
        {
            // With no printer properties the job counts as color.
            get { return (null == _gpPrinterProperties) || (GPDevmode.EColorMode.eColor == _gpPrinterProperties.PrinterColorMode); }
        }

        public bool IsDuplexJob
        {
            get
            {
                return (null != _gpPrinterProperties) &&
                       ((EDuplexMode.eDuplexMode_LongEdge == _gpPrinterProperties.PrinterDuplexMode) ||
                        (EDuplexMode.eDuplexMode_ShortEdge == _gpPrinterProperties.PrinterDuplexMode));
            }
        }

        public uint JobNUp
        {
            get
            {
                GPDevmode gpDevmode = _propertyBag.ContainsKey("GP DEVMODE PROPERTY") ? _propertyBag["GP DEVMODE PROPERTY"] as GPDevmode : null;
                // A missing devmode or an NUp value of 0 gives 1. Any other value is returned as
                // it is, so 4 gives 4.
                return ((null == gpDevmode) || (0 == gpDevmode.Devmode.Features.NUp.eNUp)) ? 1 : (uint)gpDevmode.Devmode.Features.NUp.eNUp;
            }
        }

        /// <summary>
        /// The copies the sequence's ticket asks the printer for: 1 when the print filter makes
        /// the copies itself.
        /// </summary>
        public uint Copies
        {
            get { return _unCopies; }
        }

        public bool Collate
        {
            get { return _bCollate; }
        }

        public uint JobPaperSize
        {
            get { return _unJobPaperSize; }
        }

        public int TotalColorPageCount { get { return _nTotalColorPageCount; } }
        public int TotalBWPageCount { get { return _nTotalBWPageCount; } }
        public int PrintedColorPageCount { get { return _nPrintedColorPageCount; } }
        public int PrintedBWPageCount { get { return _nPrintedBWPageCount; } }

        public PrintQueue TargetPrintQueue
        {
            get { return _pqTarget; }
        }

        /// <summary>
        /// The part's ticket, with the duplexing chosen in the preview, on top of the queue's
        /// defaults; the settings the user chose in the printer properties go on top of both.
        /// </summary>
        public GPResult ResolvePrintTicket(PrintTicket ptSrc, PrintTicketScope eScope, out PrintTicket ptDest)
        {
            GPResult gpResult = new GPResult();
            ptDest = null;
            try
            {
                // Cloning keeps the part's own ticket unchanged. With no source ticket, an empty
                // ticket is used as the delta.
                PrintTicket ptJob = (null == ptSrc) ? new PrintTicket() : ptSrc.Clone();
                if ((PrintTicketScope.JobScope == eScope) && (null != _gpPrinterProperties))
                {
                    // Duplexing is set only at job scope. At other scopes, or for any other duplex
                    // mode, the value from the source ticket is kept.
                    switch (_gpPrinterProperties.PrinterDuplexMode)
                    {
                        case EDuplexMode.eDuplexMode_None: ptJob.Duplexing = Duplexing.OneSided; break;
                        case EDuplexMode.eDuplexMode_LongEdge: ptJob.Duplexing = Duplexing.TwoSidedLongEdge; break;
                        case EDuplexMode.eDuplexMode_ShortEdge: ptJob.Duplexing = Duplexing.TwoSidedShortEdge; break;
                    }
                }
                // The queue's user ticket is the base, with its default ticket used when the user
                // ticket is null. The settings of ptJob override both in the merge.
                ptDest = _pqTarget.MergeAndValidatePrintTicket(_pqTarget.UserPrintTicket ?? _pqTarget.DefaultPrintTicket, ptJob, eScope).ValidatedPrintTicket;
                GPIntPtr gpDevMode = ((null != _gpPrinterProperties) && _gpPrinterProperties.HasUserDevMode) ? _gpPrinterProperties.UserDevMode : null;
                if ((null != gpDevMode) && (IntPtr.Zero != gpDevMode.Ptr))
                {
                    // The header gives only the sizes. The buffer copied is the public part plus
                    // the driver's extra bytes, so a dmSize of 220 with a dmDriverExtra of 1000
                    // copies 1220 bytes.
                    MSAPI.SafeNativeMethods.DEVMODE devMode = (MSAPI.SafeNativeMethods.DEVMODE)System.Runtime.InteropServices.Marshal.PtrToStructure(gpDevMode.Ptr, typeof(MSAPI.SafeNativeMethods.DEVMODE));
                    byte[] byDevMode = new byte[devMode.dmSize + devMode.dmDriverExtra];
                    System.Runtime.InteropServices.Marshal.Copy(gpDevMode.Ptr, byDevMode, 0, byDevMode.Length);
                    ptDest = _pqTarget.MergeAndValidatePrintTicket(ptDest, _printTicketConverter.ConvertDevModeToPrintTicket(byDevMode, eScope), eScope).ValidatedPrintTicket;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ResolvePrintTicket(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult PrintFDS(IGPFixedDocumentSequence igpFDS)
        {
            _ixpsFDSWriter = _xpsDocument.AddFixedDocumentSequence();
            PrintTicket pt = ((IGPXPSCommon)igpFDS).PartPrintTicket;
            _ixpsFDSWriter.PrintTicket = pt;
            if (null != pt)
            {
                // A missing or zero copy count becomes 1, while 3 stays 3. Collate is true only
                // for Collated. A null ticket leaves the earlier values in place.
                _unCopies = (uint)Math.Max(1, pt.CopyCount ?? 1);
                _bCollate = Collation.Collated == pt.Collation;
            }
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        public GPResult PrintFD(IGPFixedDocument igpFD)
        {
            // The previous document is committed before the next one starts, and Finish commits
            // the last one. This method needs PrintFDS to have created the sequence writer first.
            if (null != _ixpsFDWriter)
            {
                _ixpsFDWriter.Commit();
            }
            _ixpsFDWriter = _ixpsFDSWriter.AddFixedDocument();
            _ixpsFDWriter.PrintTicket = ((IGPXPSCommon)igpFD).PartPrintTicket;
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        public GPResult PrintFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();
            try
            {
                PrintTicket pt = ((IGPXPSCommon)igpFP).PartPrintTicket ?? new PrintTicket();
                // The paper size is read while no page has yet been written successfully, so a
                // failed first page lets the next one try again. The lookup's result is discarded.
                if (0 == (_nPrintedColorPageCount + _nPrintedBWPageCount))
                {
                    GPResult.FAILED(GetMediaSizeIDFromPT(pt, out _unJobPaperSize));
                }
                if (!GPResult.FAILED(gpResult = WriteFixedPage(_ixpsFDWriter, igpFP, _bIsPrintAll, _gpPrinterProperties, _strJobFolder, ref pt)))
                {
                    // The page counts as black and white if it is grayscale, if the job is not a
                    // color job, or if its resolved ticket asks for grayscale output.
                    if (igpFP.IsPageGrayScale || !IsColorJob || (OutputColor.Grayscale == pt.OutputColor))
                        _nPrintedBWPageCount++;
                    else
                        _nPrintedColorPageCount++;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrintFP(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

        /// <summary>
        /// Ends the package, hands it to the queue and reports the job (page totals from the print
        /// filter).
        /// </summary>
        public GPResult Close(int nTotalColorPageCount, int nTotalBWPageCount)
        {
            _nTotalColorPageCount = nTotalColorPageCount;
            _nTotalBWPageCount = nTotalBWPageCount;
            // PrintingCompleted is raised even when the send fails. The failure is reported
            // through the Cancelled flag of the event arguments.
            GPResult gpResult = Finish(true);
            EventHandler handler = PrintingCompleted;
            if (null != handler)
            {
                handler(this, new WritingCompletedEventArgs(GPResult.FAILED(gpResult), null, null));
            }
            return gpResult;
        }

        /// <summary>
        /// Closes the package; with bSend, sends it first. The package file is removed either way.
        /// </summary>
        protected GPResult Finish(bool bSend)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // After the first call the package is null, so a second call sends nothing. The
                // pending page writers are committed first, then the sequence writer, and only
                // then is the package closed.
                if (null != _xpsDocument)
                {
                    if (null != _ixpsFDWriter)
                        _ixpsFDWriter.Commit();
                    if (null != _ixpsFDSWriter)
                        _ixpsFDSWriter.Commit();
                    _xpsDocument.Close();
                    _xpsDocument = null;
                    if (bSend)
                        gpResult = SendPackage();
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Close(...) :- " + ex.ToString();
            }
            finally
            {
                // The file is deleted after SendPackage returns, so sending must have finished
                // reading it by then.
                if (File.Exists(_strXPSFile))
                    File.Delete(_strXPSFile);
            }
            return gpResult;
        }

        protected virtual GPResult SendPackage()
        {
            _pqTarget.AddJob(_strJobName, _strXPSFile, false);
            return new GPResult(string.Empty, GPResult.S_OK);
        }
    }

    /// <summary>
    /// The print helper of Windows 7 and later: the package goes to the spooler's XPS print path
    /// as it is (XPS_PASS), optionally into a file instead of the printer.
    /// </summary>
    class GPPrintHelperNative : GPPrintHelper
    {
        protected string _strOutputFile = null;

        protected override GPResult SendPackage()
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            IntPtr hPrinter;
            // If OpenPrinter fails, the method returns E_FAIL before the try block, so
            // ClosePrinter runs only on a handle that was opened.
            if (!NativeMethods.OpenPrinter(_pqTarget.FullName, out hPrinter, IntPtr.Zero))
            {
                return new GPResult("OpenPrinter(...) failed: " + _pqTarget.FullName, GPResult.E_FAIL);
            }
            try
            {
                NativeMethods.DOC_INFO_1 docInfo = new NativeMethods.DOC_INFO_1();
                docInfo.pDocName = _strJobName;
                docInfo.pOutputFile = _strOutputFile;
                // The whole package is read into memory and written in a single WritePrinter call.
                docInfo.pDatatype = "XPS_PASS";
                byte[] byPackage = File.ReadAllBytes(_strXPSFile);
                int nWritten;
                // The conditions short-circuit: a failed StartDocPrinter skips the write and
                // EndDocPrinter. Any failing step gives the same E_FAIL.
                if ((0 == NativeMethods.StartDocPrinter(hPrinter, 1, ref docInfo)) ||
                    !NativeMethods.WritePrinter(hPrinter, byPackage, byPackage.Length, out nWritten) ||
                    !NativeMethods.EndDocPrinter(hPrinter))
                {
                    gpResult = new GPResult("Sending the job to " + _pqTarget.FullName + " failed.", GPResult.E_FAIL);
                }
            }
            finally
            {
                NativeMethods.ClosePrinter(hPrinter);
            }
            return gpResult;
        }
    }
}
