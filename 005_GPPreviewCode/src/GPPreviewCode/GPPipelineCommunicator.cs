/*
 * Gives each filter of the preview pipeline its view of the preview, runs it, and closes its
 * output queue when it ends. GPPipelineCommunicator keeps the preview window, the UI communicator
 * and the two queue ends passed to Init. Most of its members read through the stored window or UI
 * communicator without a null check, so Init must succeed first. Page edits go to the window's
 * document data, and only UpdatePage and CommitChanges pass the communicator along with them.
 * GPCustomQ wraps one GPQueueReaderWriter, which serves as both the reading end and the writing
 * end of a queue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Xml;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// What one filter of the pipeline sees of the preview: its input and output queues, the
    /// window's property bag and dispatcher, the other filters' escapes, the page selection and the
    /// document, whose edits it tags with this communicator.
    /// </summary>
    class GPPipelineCommunicator : IGPPipelineCommunicator, IGPPipelineCommunicatorExt, IGPXPSDocument
    {
        private GPPreviewWindow _gpPreviewWindow;
        private GPUICommunicator _gpUICommunicator;
        private IGPQueueReader _igpQueueReader;
        private IGPQueueWriter _igpQueueWriter;

        /// <summary>
        /// The source has no reader and the sink no writer.
        /// </summary>
        public GPResult Init(GPPreviewWindow gpPreviewWindow, GPUICommunicator gpUICommunicator,
                             IGPQueueReader igpQueueReader, IGPQueueWriter igpQueueWriter, XmlNode nodeConfigData)
        {
            GPResult gpResult = new GPResult();
            // Only the window and the UI communicator are checked. A null queue end is stored as
            // it is, and RequestReader or RequestWriter later reports it as E_FAIL.
            if ((null == gpPreviewWindow) || (null == gpUICommunicator))
            {
                gpResult.ErrorCode = GPResult.E_INVALIDARG;
                gpResult.ErrorMessage = "Invalid Init(...) parameters";
                return gpResult;
            }
            _gpPreviewWindow = gpPreviewWindow;
            _gpUICommunicator = gpUICommunicator;
            _igpQueueReader = igpQueueReader;
            _igpQueueWriter = igpQueueWriter;
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }

        public GPPreviewWindow PreviewWindow
        {
            get { return _gpPreviewWindow; }
        }

        #region IGPPipelineCommunicator
        public Dictionary<string, object> PropertyBag
        {
            get { return _gpPreviewWindow.PropertyBag; }
        }

        public IGPXPSDocument XPSDocument
        {
            get { return this; }
        }

        public Dispatcher UIDispatcher
        {
            get { return _gpPreviewWindow.UIDispatcher; }
        }

        public bool EnablePagesUINotifyEvents { get; set; }

        public bool EnableElementsUINotifyEvents { get; set; }

        public GPResult RequestReader(out IGPQueueReader igpQueueReader)
        {
            igpQueueReader = _igpQueueReader;
            // The out value is set before the check, so a failed request hands back null together
            // with E_FAIL.
            return new GPResult(String.Empty, (null == igpQueueReader) ? GPResult.E_FAIL : GPResult.S_OK);
        }

        public GPResult RequestWriter(out IGPQueueWriter igpQueueWriter)
        {
            igpQueueWriter = _igpQueueWriter;
            return new GPResult(String.Empty, (null == igpQueueWriter) ? GPResult.E_FAIL : GPResult.S_OK);
        }

        /// <summary>
        /// The escape of the pipeline's filter with that full type name; null when there is none.
        /// </summary>
        public GPResult GetEscape(string strFilterFullName, out IGPEscape igpEscape)
        {
            igpEscape = null;
            foreach (GPFilterData gpFilterData in _gpPreviewWindow.FiltersList)
            {
                // Filters are matched on the exact, case-sensitive full name of their runtime
                // type, and the first match ends the search. A matching filter that is not an
                // IGPEscape yields null, and so does no match. The result is S_OK in every case,
                // so callers must test the escape for null.
                if ((null != gpFilterData.igpFilter) && (strFilterFullName == gpFilterData.igpFilter.GetType().FullName))
                {
                    igpEscape = gpFilterData.igpFilter as IGPEscape;
                    break;
                }
            }
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public GPResult GetSelectedPages(out List<uint> selectedPagesList)
        {
            // Returns a new list, so the caller can change it without touching the UI's selection.
            // A null selection becomes an empty list.
            selectedPagesList = (null == _gpUICommunicator.SelectedPages) ? new List<uint>() : new List<uint>(_gpUICommunicator.SelectedPages);
            return new GPResult(String.Empty, GPResult.S_OK);
        }

        public IGPFixedDocumentSequence GetNewIGPFixedDocumentSequence()
        {
            // Each of these factories returns a fresh object that is not yet part of the document.
            // It enters the document only through InsertPage or UpdatePage.
            return new GPFixedDocumentSequence();
        }

        public IGPFixedDocument GetNewIGPFixedDocument()
        {
            return new GPFixedDocument();
        }

        public IGPFixedPage GetNewIGPFixedPage()
        {
            return new GPFixedPage();
        }
        #endregion

        #region IGPPipelineCommunicatorExt
        public IGPXPSDocumentData XPSDocumentData
        {
            get { return _gpPreviewWindow.XPSDocument; }
        }

        /// <summary>
        /// Runs the filter on this thread; when it returns, its output queue is completed (or
        /// aborted, on failure) so the next filter's reader stops waiting.
        /// </summary>
        public GPResult ProcessStartOperation(IGPPipelineFilter igpFilter)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // If StartOperation throws, gpResult keeps the object created above, with its code
                // set to E_EXCEPTION below.
                gpResult = igpFilter.StartOperation();
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessStartOperation(...) :- " + ex.ToString();
            }
            finally
            {
                // For the sink the writer is null, so the cast gives null and no queue is closed.
                // The same happens for a writer that does not implement IGPQueueRWExt.
                IGPQueueRWExt igpQueueRWExt = _igpQueueWriter as IGPQueueRWExt;
                if (null != igpQueueRWExt)
                {
                    // A failed or throwing filter aborts its queue, and any other outcome
                    // completes it. The queue call's own result is discarded and never replaces
                    // the filter's result.
                    GPResult.FAILED(GPResult.FAILED(gpResult) ? igpQueueRWExt.QueueAbort() : igpQueueRWExt.QueueCompleted());
                }
            }
            return gpResult;
        }
        #endregion

        #region IGPXPSDocument: the filter's edits, tagged with this communicator
        public GPResult GetPage(uint unDocNo, uint unPageNo, out IGPFixedPage igpFP)
        {
            return XPSDocumentData.GetPage(unDocNo, unPageNo, out igpFP);
        }

        public GPResult GetPage(uint unPageIndex, out IGPFixedPage igpFP, out uint unDocNo)
        {
            return XPSDocumentData.GetPage(unPageIndex, out igpFP, out unDocNo);
        }

        public GPResult UpdatePage(uint unPageIndex, IGPFixedPage igpFP)
        {
            // Passing this tags the update with the communicator that made it. The delete and
            // insert calls below go through untagged.
            return XPSDocumentData.UpdatePage(unPageIndex, igpFP, this);
        }

        public GPResult DeletePage(uint unDocNo, uint unPageNo)
        {
            return XPSDocumentData.DeletePage(unDocNo, unPageNo);
        }

        public GPResult DeletePage(uint unPageIndex)
        {
            return XPSDocumentData.DeletePage(unPageIndex);
        }

        public GPResult InsertPage(uint unDocNo, uint unPageNo, IGPFixedPage igpFP)
        {
            return XPSDocumentData.InsertPage(unDocNo, unPageNo, igpFP);
        }

        public GPResult InsertPage(uint unPageIndex, IGPFixedPage igpFP)
        {
            return XPSDocumentData.InsertPage(unPageIndex, igpFP);
        }

        public GPResult CommitChanges()
        {
            return XPSDocumentData.CommitChanges(this);
        }
        #endregion
    }

    /// <summary>
    /// One queue between two neighbouring filters of the pipeline.
    /// </summary>
    class GPCustomQ : IGPCustomQ
    {
        /// <summary>
        /// The same object is returned as both the reader and the writer. Create runs its Init.
        /// </summary>
        private readonly GPQueueReaderWriter _gpQueueReaderWriter = new GPQueueReaderWriter();

        public GPResult Create()
        {
            return _gpQueueReaderWriter.Init();
        }

        public IGPQueueReader QueueReader
        {
            get { return _gpQueueReaderWriter; }
        }

        public IGPQueueWriter QueueWriter
        {
            get { return _gpQueueReaderWriter; }
        }
    }
}
