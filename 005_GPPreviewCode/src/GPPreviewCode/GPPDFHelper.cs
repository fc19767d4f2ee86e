using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows.Documents.Serialization;
using System.Windows.Threading;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// Save as PDF: the pages go through the XPS print path of the PDF printer (a host: the first
    /// local queue whose driver is a PDF driver) into the given file; Close raises
    /// SaveAsPDFCompleted on the window's thread.
    /// </summary>
    class GPPDFHelper : GPPrintHelperNative
    {
        public event EventHandler SaveAsPDFCompleted;
        private bool _bCancelled;

        public GPResult Init(string strPDFFileName, Dictionary<string, object> propertyBag, bool bIsPrintAll)
        {
            PrintQueue pqPDF = null;
            using (LocalPrintServer printServer = new LocalPrintServer())
            {
                foreach (PrintQueue pq in printServer.GetPrintQueues())
                {
                    if (0 <= pq.QueueDriver.Name.IndexOf("PDF", StringComparison.OrdinalIgnoreCase))
                    {
                        pqPDF = pq;
                        break;
                    }
                }
            }
            _strOutputFile = strPDFFileName;
            return Open(pqPDF, System.IO.Path.GetFileName(strPDFFileName), propertyBag, bIsPrintAll);
        }

        /// <summary>
        /// The PDF printer's unique name, as the job report holds printers (empty when it is not
        /// one of the listed printers).
        /// </summary>
        public string TargetPrinterUniqueName
        {
            get
            {
                string strUniqueName;
                GPResult.FAILED(SolviTec.GPPrinterCapReader.GetUniqueNameFromPrinterName(_pqTarget.FullName, out strUniqueName));
                return strUniqueName;
            }
        }

        /// <summary>
        /// Stops the PDF: nothing more is written and Close sends nothing.
        /// </summary>
        public GPResult Cancel()
        {
            _bCancelled = true;
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        /// <summary>
        /// The job's pages are the print filter's totals, and every page written counts as
        /// printed, all of them colour pages (a PDF is a colour job).
        /// </summary>
        public GPResult Close(Dispatcher uiDispatcher, int nTotalColorPageCount, int nTotalBWPageCount)
        {
            _nTotalColorPageCount = nTotalColorPageCount + nTotalBWPageCount;
            _nTotalBWPageCount = 0;
            _nPrintedColorPageCount += _nPrintedBWPageCount;
            _nPrintedBWPageCount = 0;
            GPResult gpResult = Finish(!_bCancelled);
            EventHandler handler = SaveAsPDFCompleted;
            if (null != handler)
            {
                WritingCompletedEventArgs args = new WritingCompletedEventArgs(_bCancelled || GPResult.FAILED(gpResult), null, null);
                uiDispatcher.BeginInvoke(handler, this, args);
            }
            return gpResult;
        }

        /// <summary>
        /// After a failure or a cancel: the package is closed and its file removed.
        /// </summary>
        public GPResult ForceCloseHandles()
        {
            return Finish(false);
        }
    }

    /// <summary>
    /// The print filter of Save as PDF: every part as it comes, without the pages the filters
    /// removed (all pages for Print all); no copies, collation or duplex in a file.
    /// </summary>
    class GPPDFPrintFilter : IGPPrintFilter
    {
        private int _nTotalColorPageCount;
        private int _nTotalBWPageCount;

        public int TotalColorPageCount { get { return _nTotalColorPageCount; } }
        public int TotalBWPageCount { get { return _nTotalBWPageCount; } }

        public GPResult StartPrinting(IGPPrintCommunicator igpPrintCommunicator)
        {
            GPResult gpResult;
            IGPQueueReader igpReader;
            IGPQueueWriter igpWriter;
            if (GPResult.FAILED(gpResult = igpPrintCommunicator.RequestReader(out igpReader)) ||
                GPResult.FAILED(gpResult = igpPrintCommunicator.RequestWriter(out igpWriter)))
            {
                return gpResult;
            }
            bool bIsPrintAll = igpPrintCommunicator.PropertyBag.ContainsKey("GPPBPRINTALL") &&
                               Convert.ToBoolean(igpPrintCommunicator.PropertyBag["GPPBPRINTALL"]);
            IGPXPSData igpXPSData;
            while (!GPResult.FAILED(gpResult = igpReader.GetParts(out igpXPSData)) && (null != igpXPSData))
            {
                if (GPXPSPartType.eFDS == igpXPSData.PartType)
                {
                    gpResult = igpWriter.SendFDS((IGPFixedDocumentSequence)igpXPSData.XPSPart);
                }
                else if (GPXPSPartType.eFD == igpXPSData.PartType)
                {
                    gpResult = igpWriter.SendFD((IGPFixedDocument)igpXPSData.XPSPart);
                }
                else
                {
                    IGPFixedPage igpFP = (IGPFixedPage)igpXPSData.XPSPart;
                    if (!GPResult.FAILED(gpResult = igpFP.Refresh()) && (bIsPrintAll || !igpFP.IsPageRemoved))
                    {
                        gpResult = igpWriter.SendFP(igpFP);
                    }
                }
                if (GPResult.FAILED(gpResult))
                {
                    break;
                }
            }
            IGPPrintQueueRWExt igpPrintQueueRWExt = igpReader as IGPPrintQueueRWExt;
            if (null != igpPrintQueueRWExt)
            {
                _nTotalColorPageCount = igpPrintQueueRWExt.TotalColorPageCount;
                _nTotalBWPageCount = igpPrintQueueRWExt.TotalBWPageCount;
            }
            return gpResult;
        }
    }
}
