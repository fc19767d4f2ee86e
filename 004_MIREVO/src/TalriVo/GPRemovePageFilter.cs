/*
 * Marks pages of an XPS pipeline as removed or included by rewriting each page's encoded Uid, and
 * drives the button and two menu items that trigger this. StartOperation reads parts from the
 * pipeline reader and forwards each one to the writer; every fixed page is also numbered from 1
 * and queued for a background thread that files the number into _IncludedPages or _RemovedPages by
 * the "GPRM_" Uid prefix. Clicks queue the selected page numbers for one of two lazily started
 * worker threads, which flip the Uid through GPPageDecoderEncoder, update and commit the document,
 * notify three other filters through their escapes and post a control update to the UI dispatcher.
 * UpdatePagesUI picks remove or include mode from the filed lists whenever the selection changes.
 * InititalizeFilter must run before StartOperation, and PopulateUIElements before any handler or
 * UI update touches the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;

using MIREVO;
using GPUTIL; 

namespace TalriVo
{
    /// <summary>
    /// Up to three threads besides the pipeline and UI threads can run over one instance: the cache
    /// builder and the remove and include workers. _LockObject guards the two page lists, the
    /// pipeline page queue and the remove queue, while _LockIncludeObject guards only the include
    /// queue.
    /// </summary>
    class GPRemovePageFilter : IGPPipelineFilter, IGPEscape, IDisposable
    {
        #region IGPPipelineFilter Members

        #region Members
        /// <summary>
        /// Set by ShutdownFilter and tested only at the top of the StartOperation read loop, so a
        /// GetParts call already in progress finishes before the loop stops.
        /// </summary>
        private bool _bShutdownFilter;
        /// <summary>
        /// Source of parts for StartOperation; obtained in InititalizeFilter, which must therefore
        /// run first.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        /// <summary>
        /// Every document sequence, document and page that is read is sent on through this writer,
        /// so the filter passes all parts downstream and only adds bookkeeping.
        /// </summary>
        private IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Also supplies the selected pages, other filters' escapes, the XPS document and the UI
        /// dispatcher; both worker threads use it as well as the UI thread.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator; // To communicate with the pipeline
        /// <summary>
        /// Created in PopulateUIElements; UpdateFilterControlState swaps its Click handler between
        /// the remove and the include handler.
        /// </summary>
        private Button _btnActionableControlPage; // The Button in the Page Actionable Control area, Supposed to contain remove page functionality
        private ImageBrush brushEnablePage; // Brush for Actional Control When in Removing state
        private ImageBrush brushRemovePage; // Brush for Actional Control When in Enabling state
        /// <summary>
        /// The two action brushes are only ever assigned to the button background; the two page
        /// brushes above only go into the menu items' Tag.
        /// </summary>
        private ImageBrush _brushIncludePageAction; // Brush for Mid Level actions (menu item actions), Contains Enabling state support
        private ImageBrush _brushRemovePageAction; // Brush for Mid Level actions (menu item actions), Contains Removing state support
        /// <summary>
        /// This and the view menu item get a Click handler only once UpdateFilterControlState runs
        /// with bReqService set; until then only the button reacts to clicks.
        /// </summary>
        private MenuItem _miPageFilter; // Sub menu item in the Page Filter Category from Filter Menu
        private MenuItem _miPageViewFilter; // Sub menu item in the Page Filter Category from View Ribbon

        /// <summary>
        /// Remove worker; started on the first remove click that gets past the escape calls and
        /// cleared in its own finally block when its loop ends.
        /// </summary>
        private Thread _threadRemove;
        /// <summary>
        /// Include worker, started and cleared the same way as _threadRemove but fed from its own
        /// queue and event.
        /// </summary>
        private Thread _threadInclude;
        /// <summary>
        /// Pre-incremented in ProcessFP before use, so the first page read is numbered 1, the
        /// second 2 and the tenth 10.
        /// </summary>
        private uint _unInitialPageIndex = 0; // Index to page which is being processed

        private bool _bRequestQueueComplete; // flag to indicate that all pages have been queued
        /// <summary>
        /// Set inside SyncPipelineRequest under _LockObject and read by CreateFilterCacheList after
        /// each wake to decide whether to exit.
        /// </summary>
        private bool _bQueueCompleted; // flag to indicate that all pages in the queue have been processed
        /// <summary>
        /// Created by the first ProcessFP call; runs CreateFilterCacheList until the page queue
        /// reports completion.
        /// </summary>
        private Thread _threadCreateCache;
        /// <summary>
        /// Escape handles of other filters, looked up by name through the communicator on first use
        /// and then kept; text and image are used by the remove click and both workers, gray scale
        /// only by the workers.
        /// </summary>
        private IGPEscape _igpRemoveTextEsc;
        private IGPEscape _igpGrayScaleEsc;
        private IGPEscape _igpRemoveImageEsc;

        /// <summary>
        /// Mode the controls currently offer. It starts as removing to match the initial button
        /// look set in PopulateUIElements, is recomputed by UpdatePagesUI and toggled at the end of
        /// every completed worker pass.
        /// </summary>
        FilterServiceType _filterServiceType = FilterServiceType.ObjectRemovingService;
        #endregion

        #region Processing
        /// <summary>
        /// Passes the document sequence to the writer unchanged; an exception becomes an
        /// E_EXCEPTION result whose message carries the exception text, so StartOperation only ever
        /// sees a GPResult.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult result = new GPResult();
            try
            {
                //Process fixed document sequence here and return
                result = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ProcessFDS(...) :- " + except.ToString();
            }

            return result;
        }

        /// <summary>
        /// Same pass-through as ProcessFDS, for a fixed document.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult result = new GPResult();
            try
            {
                //Process fixed document here and return
                result = _igpQueueWriter.SendFD(igpFD);
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ProcessFD(...) :- " + except.ToString();
            }
            return result;
        }

        /// <summary>
        /// Body of the cache thread. Each wake dequeues one page, classifies it by its Uid prefix
        /// and files its number into one of the two page lists, so selection changes and clicks can
        /// decide on a page without reopening its contents. The loop ends on completion, on a null
        /// page or on an exception.
        /// </summary>
        private void CreateFilterCacheList()
        {
            GPResult gpResult = new GPResult();

            try 
            {
                // Context: This method is called when pages are discovered through the pipeline, but are not yet committed(Not yet rendered in GP)

                while (true)
                {
                    // Context: This reset event is notified when the queue contains atleast one item.
                    // If there are no items in the queue at this point, then this signifies that
                    // it is time for this thread to end and commit changes to the document at a later time from main thread.
                    _QueueRWLock.WaitOne();

                    // Checked before dequeuing: once SyncPipelineRequest has set this flag it
                    // leaves the event signalled, so this check is reached with an empty queue.
                    // Example: pages 1 and 2 are queued and completion arrives with 2 still
                    // waiting; dequeuing 2 sets the flag, page 2 is filed, the next WaitOne
                    // returns at once and this exit is taken.
                    if (_bQueueCompleted)
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                        break;
                    }
                    
                    // We need to process this page and decide whether it was active or not
                    // After processing this page, we should be adding it a _IncludedPages or 
                    // _RemovedPages list
                    
                    // So first dequeue this queue item
                    QUEUEDATA queueData;
                    // Both fields must be assigned before the struct can be passed by ref; the
                    // eRemove request then replaces the whole value with the dequeued item.
                    queueData.fp = null;
                    queueData.unPageNumber = 0;
                    SyncPipelineRequest(ERequestType.eRemove, ref queueData);

                    // This should not be null, because we made sure that queue is not empty and within lock
                    if (queueData.fp == null)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid fixedPageObject.";
                        break;
                    }

                    // Do a very quick operation here to determine if this is active of not because
                    // we dont have all the elements in the page
                    bool bRemovedPage = false;
                    // Check if the page is marked for removal
                    if (queueData.fp.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        bRemovedPage = true;
                    }

                    // Now Create a cache list to speed up the operation for the next time
                    lock (_LockObject)
                    {
                        // Filed under _LockObject, the same lock the workers take for their
                        // Contains checks and list moves, so this Add cannot interleave with a
                        // worker moving a page between the lists.
                        if (bRemovedPage)
                        {
                            // A page whose Uid starts with "GPRM_", compared ignoring case, counts
                            // as removed; every other page counts as included. The number is the
                            // 1-based one assigned in ProcessFP.
                            _RemovedPages.Add((uint)queueData.unPageNumber);
                        }
                        else
                        {
                            _IncludedPages.Add((uint)queueData.unPageNumber);
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateFilterCacheList(...) :- " + except.ToString();
            }
        }

        // Synchronized requests to local page maintaining variables
        private void SyncPipelineRequest(ERequestType eRequest, ref QUEUEDATA inoutQueueData)
        {
            // All three requests share one lock with the page lists. eAdd signals the event on the
            // step from empty to one item, eRemove resets it when the queue drains unless
            // completion was already requested, and eComplete marks the queue finished. Example:
            // add page 1 (count 1, event set), add page 2 (count 2, already set), remove twice
            // (count 0, event reset while the pipeline is still reading).
            lock (_LockObject)
            {
                //...Lock Protected...
                switch (eRequest)
                {
                    case ERequestType.eAdd:
                        _requestPageQueue.Enqueue(inoutQueueData);
                        if (1 == _requestPageQueue.Count)
                        {
                            // Only the empty-to-one step needs to set the event: with more items
                            // it is already set, because eRemove resets it only when the count
                            // reaches zero.
                            _QueueRWLock.Set();
                        }
                        break;
                    case ERequestType.eRemove:
                        // Only the cache thread sends eRemove, after the event woke it;
                        // Queue.Dequeue throws InvalidOperationException on an empty queue.
                        inoutQueueData = _requestPageQueue.Dequeue();
                        if (_requestPageQueue.Count == 0)
                        {
                            if (!_bRequestQueueComplete)
                            {
                                // Resetting makes the cache thread block until the next page is
                                // added or completion is requested.
                                _QueueRWLock.Reset();
                            }
                            else
                            {
                                // The event is left set here so the waiting thread wakes once more
                                // after filing this page and finds the finished flag.
                                _bQueueCompleted = true;
                            }
                        }
                        break;
                    case ERequestType.eComplete:
                        _bRequestQueueComplete = true;
                        if (_requestPageQueue.Count == 0)
                        {
                            // With nothing queued the cache thread may already be waiting, so the
                            // event is set to let it see the finished flag; if pages remain,
                            // eRemove sets the flag after the last one instead.
                            _bQueueCompleted = true;
                            _QueueRWLock.Set();
                        }
                        break;
                }
                //...Lock Protected...
            }
        }

        /// <summary>
        /// Per-page path: fetch the extended page data, number the page, send the page on, then
        /// queue the data and number for the cache thread. The page is sent downstream before it is
        /// queued, so filing lags behind the pipeline; a page not yet filed counts as removed when
        /// UpdatePagesUI picks the mode.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult result = new GPResult();
            try
            {
                GPFPFixedPage fp;
                // Only pages that also implement IGPFixedPageExt carry the data holding the Uid;
                // any other page fails the call with E_FAIL, which ends StartOperation's loop.
                IGPFixedPageExt fpExt = igpFP as IGPFixedPageExt;

                if (fpExt == null)
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "GPRemovePage: ProcessFP :- \r\n                            igpFP is not of type IGPFPExt";
                    return result;
                }

                if (GPResult.FAILED(result = fpExt.GetGPFPFixedPage(out fp)))
                {
                    return result;
                }

                // Remember the page Number for this page
                QUEUEDATA queueData;
                queueData.fp = fp;
                // Example: with three pages read, they are queued as 1, 2 and 3 in reading order,
                // the same order the cache thread files them.
                queueData.unPageNumber = ++_unInitialPageIndex;

                // Send the page first
                if (GPResult.FAILED(result = _igpQueueWriter.SendFP(igpFP)))
                {
                    return result;
                }

                // Before this object is released, create a cachelist in which we store 
                // List indexes of RemovedPages and IncludedPages so that we dont need
                // to scan through its content again.
                if (_threadCreateCache == null)
                {
                    _threadCreateCache = new Thread(new ThreadStart(CreateFilterCacheList));
                    // STA apartment and background flag; a background thread does not keep the
                    // process alive on exit.
                    _threadCreateCache.SetApartmentState(ApartmentState.STA);
                    _threadCreateCache.IsBackground = true;
                    _threadCreateCache.Start();
                }

                // ManualResetEvent keeps its signal, so queueing after Start works even if the new
                // thread has not yet reached WaitOne.
                SyncPipelineRequest(ERequestType.eAdd, ref queueData);
                result.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ProcessFP(...) :- " + except.ToString();
            }
            return result;
        }

        /// <summary>
        /// Called after StartOperation's loop ends. Only a successful loop result sends eComplete;
        /// after a failed loop nothing is sent from here and the page queue stays open.
        /// </summary>
        private GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult result = new GPResult();
            try
            {
                // For optimization purposes, let the thread which is creating the pagepresence table know
                // that the operation is complete because the writers have been shut down
                if (GPResult.SUCCEEDED(gpFilterResult))
                {
                    // Placeholder value; eComplete ignores its contents, but a ref argument must
                    // be fully assigned.
                    QUEUEDATA queueData;
                    queueData.fp = null;
                    queueData.unPageNumber = 0;
                    SyncPipelineRequest(ERequestType.eComplete, ref queueData);
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "FilterFinished(...) :- " + except.ToString();
            }

            return result;
        }

        /// <summary>
        /// Static and free of shared state: turns one page into a removed page by decoding its Uid,
        /// setting the page state to eGPRemovedPage, re-encoding it and writing the page data back
        /// through IGPFixedPageExt. It changes only the in-memory page, so the caller must still
        /// call UpdatePage on the document.
        /// </summary>
        static private GPResult RemovePage(IGPFixedPage igpFP)
        {
            GPResult result = new GPResult();
            try
            {
                result.ErrorCode = GPResult.S_FALSE; // no action to indicate no action
                GPFPFixedPage fp;
                IGPFixedPageExt fpExt = igpFP as IGPFixedPageExt;

                if (fpExt == null)
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "GPFPRemovePage: RemovePage :- igfp is not of type IGPFPExt";
                    return result;
                }

                if (GPResult.FAILED(result = fpExt.GetGPFPFixedPage(out fp)))
                {
                    return result;
                }

                // If this page is already marked as removed, do nothing
                if (fp.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }

                // Set new Uid for fp and Update the page data back
                GPPageUIDStruct pageUIDStruct;
                // Decode and encode form a round trip in which only PageState changes, so every
                // other field carried in the Uid is kept as it was.
                if (GPResult.FAILED(result = GPPageDecoderEncoder.DecodePageUid(fp.Uid, out pageUIDStruct)))
                {
                    return result;
                }

                pageUIDStruct.PageState = EPageState.eGPRemovedPage;

                string szEncodedUid;
                if (GPResult.FAILED(result = GPPageDecoderEncoder.EncodePageUid(pageUIDStruct, out szEncodedUid)))
                {
                    return result;
                }

                fp.Uid = szEncodedUid;
                // The description is cleared before the page data is written back, for every page
                // that reaches this point.
                igpFP.PageRemovedDescription = string.Empty;
                if (GPResult.FAILED(result = fpExt.SetGPFPFixedPage(fp)))
                {
                    return result;
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPRemovePageFilter_RemovePage(...) :- " + except.ToString();
            }

            return result;
        }

        /// <summary>
        /// Mirror of RemovePage: a page without the "GPRM_" prefix is returned untouched, and a
        /// prefixed one is decoded, set to eGPEnabledPage, re-encoded and written back. Here the
        /// description is cleared after SetGPFPFixedPage succeeds.
        /// </summary>
        static private GPResult EnablePage(IGPFixedPage igpFP)
        {
            GPResult result = new GPResult();
            try
            {
                result.ErrorCode = GPResult.S_FALSE; // no action to indicate no action
                GPFPFixedPage fp;
                IGPFixedPageExt fpExt = igpFP as IGPFixedPageExt;

                if (fpExt == null)
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "GPFPRemovePage: RemovePage :- igfp is not of type IGPFPExt";
                    return result;
                }

                if (GPResult.FAILED(result = fpExt.GetGPFPFixedPage(out fp)))
                {
                    return result;
                }

                // Inverted test compared with RemovePage: only a page that carries the prefix
                // needs work.
                if (!fp.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }

                // Set new Uid for fp and Update the page data back
                GPPageUIDStruct pageUIDStruct;
                if (GPResult.FAILED(result = GPPageDecoderEncoder.DecodePageUid(fp.Uid, out pageUIDStruct)))
                {
                    return result;
                }

                pageUIDStruct.PageState = EPageState.eGPEnabledPage;

                string szEncodedUid;
                if (GPResult.FAILED(result = GPPageDecoderEncoder.EncodePageUid(pageUIDStruct,out szEncodedUid)))
                {
                    return result;
                }

                fp.Uid = szEncodedUid;
                if (GPResult.FAILED(result = fpExt.SetGPFPFixedPage(fp)))
                {
                    return result;
                }
                igpFP.PageRemovedDescription = string.Empty;
                result.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPRemovePageFilter_EnablePage(...) :- " + except.ToString();
            }

            return result;
        }

        /// <summary>
        /// UI-thread handler for include mode. It takes the current selection, disables the button
        /// and hands the list to the include worker, so no page is rewritten on the UI thread.
        /// </summary>
        private void OnbuttonEnablePage_Click(object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                List<uint> arrSelectedPagesList = null;

                // A failed selection query returns before the button is disabled, so the control
                // stays usable.
                if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedPagesList)))
                {
                    return;
                }

                if (arrSelectedPagesList == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Selected Pages";
                    return;
                }

                // Disable the Page Actionable control to prevent any click actions
                _btnActionableControlPage.IsEnabled = false;
                // From here the button stays disabled until UpdateFilterControlState runs on the
                // UI thread. That happens from the worker after its pass, or from UpdatePagesUI on
                // a new selection. The thread is created on the first include request and then
                // reused, until a failure ends it.
                if (_threadInclude == null)
                {
                    _threadInclude = new Thread(new ThreadStart(IncludePageOnThread));
                    _threadInclude.IsBackground = true;
                    _threadInclude.SetApartmentState(ApartmentState.STA);
                    _threadInclude.Start();
                }
                // The selection list object itself is queued; the worker reads it later, after
                // this handler has returned.
                SyncIncludeRequest(EActionType.eIncludedPage_AddRequest, ref arrSelectedPagesList);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonEnablePage_Click(...) :- " + except.ToString();
            }
        }

        /// <summary>
        /// UI-thread handler for remove mode. Before queueing the selection like the include
        /// handler, it calls escape 4 with {false, null} on the text and image filters, and returns
        /// if either lookup or either call fails.
        /// </summary>
        private void OnbuttonRemovePage_Click(object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                List<uint> arrSelectedPagesList = null;

                if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedPagesList)))
                {
                    return;
                }

                if (arrSelectedPagesList == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Selected Pages";
                    return;
                }

                // Disable the Page Actionable control to prevent any click actions
                _btnActionableControlPage.IsEnabled = false;

                // Query the other filters for changes made
                if (_igpRemoveTextEsc == null &&
                    GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                {
                    return;
                }

                // The same {false, null} array goes to both filters; the escape handles fetched
                // here by name stay cached in the fields for the workers.
                object[] inParams = { false, null };
                if (GPResult.FAILED(gpResult = _igpRemoveTextEsc.Escape(4, inParams)))
                {
                    return;
                }

                if (_igpRemoveImageEsc == null &&
                    GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllImageFilter", out _igpRemoveImageEsc)))
                {
                    return;
                }

                if (GPResult.FAILED(gpResult = _igpRemoveImageEsc.Escape(4, inParams)))
                {
                    return;
                }
                
                // Same lazy start as _threadInclude; the remove worker has its own queue and
                // event.
                if (_threadRemove == null)
                {
                    _threadRemove = new Thread(new ThreadStart(RemovePageOnThread));
                    _threadRemove.IsBackground = true;
                    _threadRemove.SetApartmentState(ApartmentState.STA);
                    _threadRemove.Start();
                }
                // Queued under _LockObject; the first list into an empty queue signals _lockRemove
                // and wakes the worker.
                SyncRemoveRequest(EActionType.eRemovedPage_AddRequest, ref arrSelectedPagesList);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + except.ToString();
            }
        }

        /// <summary>
        /// Remove worker loop. Each wake takes one queued selection, marks every selected page
        /// found in _IncludedPages as removed, writes it to the document and moves its number to
        /// _RemovedPages, then sends the candidate list to three other filters, flips the mode,
        /// posts a UI update and commits. It loops while the commit does not fail, taking one
        /// queued list per pass.
        /// </summary>
        private void RemovePageOnThread()
        {
            GPResult gpResult = new GPResult();
            try
            {
                do
                {
                    // Blocks until a list is queued; the event stays set while more lists wait.
                    // Example: two clicks queue two lists, the first dequeue leaves one and keeps
                    // the event set, and the second empties the queue and resets it, so the third
                    // WaitOne blocks.
                    _lockRemove.WaitOne();

                    List<uint> arrSelectedPagesList = null;
                    SyncRemoveRequest(EActionType.eRemovedPage_RemoveRequest, ref arrSelectedPagesList);

                    // Collects every selected page that was in _IncludedPages, added before the
                    // page is touched, and goes to the other filters after the loop.
                    List<uint> arrSavedChangesPaged = new List<uint>();

                    for (int i = 0; i < arrSelectedPagesList.Count; i++)
                    {
                        uint unPageNumber = arrSelectedPagesList[i];
                        bool bIncluded = false;

                        // Apply removal/Inclusion filter on selected    
                        lock (_LockObject)
                        {
                            // Pages in neither list, such as pages the cache thread has not filed
                            // yet, are skipped.
                            bIncluded = _IncludedPages.Contains(unPageNumber);
                        }

                        if (bIncluded)
                        {
                            arrSavedChangesPaged.Add(unPageNumber);

                            IGPFixedPage igpFixedPage = null;
                            uint unPageIndex = 0;
                            // Loads the page by its 1-based number from the communicator's
                            // document.
                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.XPSDocument.GetPage(unPageNumber, out igpFixedPage, out unPageIndex)))
                            {
                                break;
                            }

                            if (GPResult.FAILED(gpResult = RemovePage(igpFixedPage)))
                            {
                                break;
                            }
                            // If Page was already marked as removed, then no need to update XPS Document
                            if (gpResult.ErrorCode != GPResult.S_FALSE)
                            {
                                // UpdatePage writes the changed page back before the lists change,
                                // so a number moves only after the document took the page.
                                if (GPResult.FAILED(gpResult = _igpFilterCommunicator.XPSDocument.UpdatePage(unPageNumber, igpFixedPage)))
                                {
                                    break;
                                }

                                // Add this page to removed pages storage
                                lock (_LockObject)
                                {
                                    // Add and Remove happen in one lock section, so a reader
                                    // taking _LockObject sees the move as one step.
                                    _RemovedPages.Add(unPageNumber);
                                    _IncludedPages.Remove(unPageNumber);
                                }
                            }
                        }
                    }

                    // Clear the photo filter caches on other filters also.
                    if (_igpRemoveTextEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                        {
                            break;
                        }
                    }

                    // The first element is false on this remove pass and true on the include pass;
                    // the second is the candidate list, which is empty when no selected page
                    // qualified.
                    object[] inParams = { false, arrSavedChangesPaged };
                    if (GPResult.FAILED(gpResult = _igpRemoveTextEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    if (_igpRemoveImageEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllImageFilter", out _igpRemoveImageEsc)))
                        {
                            break;
                        }
                    }

                    if (GPResult.FAILED(gpResult = _igpRemoveImageEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    if (_igpGrayScaleEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPBlackAndWhiteFilter", out _igpGrayScaleEsc)))
                        {
                            break;
                        }
                    }

                    if (GPResult.FAILED(gpResult = _igpGrayScaleEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    // Update Selected pages from Main thread
                    if (_filterServiceType == FilterServiceType.ObjectRemovingService)
                        _filterServiceType = FilterServiceType.ObjectIncludingService;
                    else
                        _filterServiceType = FilterServiceType.ObjectRemovingService;

                    // ReAquire selected pages for update (UI update)
                    if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedPagesList)))
                    {
                        break;
                    }

                    // The mode was flipped above without rechecking the pages: after a remove pass
                    // the controls offer include. The selection is read again so the label matches
                    // its current size; an empty or null selection makes the update disable the
                    // button.
                    bool bReqService = true;
                    if (arrSelectedPagesList == null || 0 >= arrSelectedPagesList.Count)
                    {
                        bReqService = false;
                    }

                    // BeginInvoke queues the call on the UI thread and returns at once with the
                    // mode value current now, because WPF controls may only be touched from the
                    // thread that created them.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdateFilterControlState), new object[3] { _filterServiceType, arrSelectedPagesList, bReqService });
                    
                    // Check FD status
                    gpResult = _igpFilterCommunicator.XPSDocument.CommitChanges();
                    
                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemovePageOnThread(...) :- " + except.ToString();
            }
            finally
            {
                // Lets the next remove request start a new worker.
                _threadRemove = null;
            }
        }

        /// <summary>
        /// Request kinds for the two click queues: SyncRemoveRequest handles only the two
        /// removed-page kinds and SyncIncludeRequest only the two include kinds; a kind a method
        /// does not handle falls through its switch without effect.
        /// </summary>
        private enum EActionType
        {
            eRemovedPage_RemoveRequest,
            eRemovedPage_AddRequest,
            eIncludePaged_RemoveRequest,
            eIncludedPage_AddRequest
        }

        /// <summary>
        /// Each queued item is one click's whole selection list, taken in one piece by a worker.
        /// </summary>
        private Queue<List<uint>> _IncludePagesQueue = new Queue<List<uint>>();
        private Queue<List<uint>> _RemovePagesQueue = new Queue<List<uint>>();
        /// <summary>
        /// Guards the page lists, the pipeline page queue and the remove queue.
        /// </summary>
        private object _LockObject = new object();
        /// <summary>
        /// Guards only the include queue.
        /// </summary>
        private object _LockIncludeObject = new object();
        /// <summary>
        /// Manual-reset and initially unsignalled; set when its queue gets a first list, reset when
        /// a dequeue empties it.
        /// </summary>
        private ManualResetEvent _lockRemove = new ManualResetEvent(false);
        private ManualResetEvent _lockInclude = new ManualResetEvent(false);

        /// <summary>
        /// Include worker, the mirror of RemovePageOnThread: candidates are selected pages in
        /// _RemovedPages, EnablePage rewrites them and accepted pages move back to _IncludedPages.
        /// It sends true as the first escape parameter and otherwise keeps the same wake, notify,
        /// toggle, post and commit order.
        /// </summary>
        private void IncludePageOnThread()
        {
            GPResult gpResult = new GPResult();
            try
            {
                do
                {
                    // Waits on its own event, so an include pass and a remove pass can run at the
                    // same time on different threads.
                    _lockInclude.WaitOne();

                    List<uint> arrSelectedPagesList = null;
                    SyncIncludeRequest(EActionType.eIncludePaged_RemoveRequest, ref arrSelectedPagesList);

                    List<uint> arrSavedChangesPaged = new List<uint>();

                    for (int i = 0; i < arrSelectedPagesList.Count; i++)
                    {
                        uint unPageNumber = arrSelectedPagesList[i];
                        bool bRemoved = false;

                        // Apply removal/Inclusion filter on selected    
                        lock (_LockObject)
                        {
                            bRemoved = _RemovedPages.Contains(unPageNumber);
                        }

                        if (bRemoved)
                        {
                            arrSavedChangesPaged.Add(unPageNumber);

                            IGPFixedPage igpFixedPage = null;
                            uint unPageIndex = 0;
                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.XPSDocument.GetPage(unPageNumber, out igpFixedPage, out unPageIndex)))
                            {
                                break;
                            }

                            if (GPResult.FAILED(gpResult = EnablePage(igpFixedPage)))
                            {
                                break;
                            }

                            // If Page was already enabled, then no need to update XPS Document
                            if (gpResult.ErrorCode != GPResult.S_FALSE)
                            {
                                if (GPResult.FAILED(gpResult = _igpFilterCommunicator.XPSDocument.UpdatePage(unPageNumber, igpFixedPage)))
                                {
                                    break;
                                }

                                // Add this page to included pages storage
                                lock (_LockObject)
                                {
                                    // Same single-lock move as in the remove worker, in the
                                    // opposite direction.
                                    _IncludedPages.Add(unPageNumber);
                                    _RemovedPages.Remove(unPageNumber);
                                }
                            }
                        }
                    }

                    // Clear the photo filter caches on other filters also.
                    if (_igpRemoveTextEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                        {
                            break;
                        }
                    }

                    // Differs from the remove worker only in this first element, true here.
                    object[] inParams = { true , arrSavedChangesPaged };
                    if (GPResult.FAILED(gpResult = _igpRemoveTextEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    if (_igpRemoveImageEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllImageFilter", out _igpRemoveImageEsc)))
                        {
                            break;
                        }
                    }

                    if (GPResult.FAILED(gpResult = _igpRemoveImageEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    if (_igpGrayScaleEsc == null)
                    {
                        if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPBlackAndWhiteFilter", out _igpGrayScaleEsc)))
                        {
                            break;
                        }
                    }

                    if (GPResult.FAILED(gpResult = _igpGrayScaleEsc.Escape(1, inParams)))
                    {
                        break;
                    }

                    // Update Selected pages from Main thread
                    if (_filterServiceType == FilterServiceType.ObjectRemovingService)
                        _filterServiceType = FilterServiceType.ObjectIncludingService;
                    else
                        _filterServiceType = FilterServiceType.ObjectRemovingService;

                    // ReAquire selected pages for update (UI update)
                    if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedPagesList)))
                    {
                        break;
                    }

                    bool bReqService = true;
                    if (arrSelectedPagesList == null || 0 >= arrSelectedPagesList.Count)
                    {
                        bReqService = false;
                    }

                    // Same deferred UI update as the remove worker, with the toggled mode and the
                    // freshly read selection.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdateFilterControlState), new object[3] { _filterServiceType, arrSelectedPagesList, bReqService });

                    // Check FD status
                    gpResult = _igpFilterCommunicator.XPSDocument.CommitChanges();

                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IncludePageOnThread(...) :- " + except.ToString();
            }
            finally
            {
                // Lets the next include request start a new worker.
                _threadInclude = null;
            }
        }
        #endregion

        #region Access to synchronized shared variables
        /// <summary>
        /// Pairs a page's extended data with its number for the trip from ProcessFP to the cache
        /// thread; as a struct it is copied into and out of the queue.
        /// </summary>
        private struct QUEUEDATA
        {
            public GPFPFixedPage fp;
            public uint unPageNumber; // Never 0, 1 based Indexing System
        }
        /// <summary>
        /// eAdd is sent by ProcessFP, eRemove by the cache thread and eComplete by FilterFinished.
        /// </summary>
        private enum ERequestType
        {
            eAdd,
            eRemove,
            eComplete
        }
        /// <summary>
        /// Pages waiting for the cache thread, guarded by _LockObject.
        /// </summary>
        private Queue<QUEUEDATA> _requestPageQueue = new Queue<QUEUEDATA>();
        /// <summary>
        /// Signalled while the page queue holds items, and kept signalled once completion is
        /// reached so the cache thread can exit.
        /// </summary>
        private ManualResetEvent _QueueRWLock = new ManualResetEvent(false);
        /// <summary>
        /// Page numbers filed as included or removed; the cache thread adds to them and the workers
        /// move numbers between them, under _LockObject.
        /// </summary>
        private List<uint> _IncludedPages = new List<uint>();
        private List<uint> _RemovedPages = new List<uint>();

        /// <summary>
        /// Same queue-and-event rules as SyncRemoveRequest, for the include worker and under its
        /// own lock. There is no completion state here: the event is reset whenever the queue
        /// empties.
        /// </summary>
        private void SyncIncludeRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            lock (_LockIncludeObject)
            {
                //...Lock Protected...
                switch (eAction)
                {
                    case EActionType.eIncludedPage_AddRequest:
                        _IncludePagesQueue.Enqueue(inoutSelectedPages);
                        if (1 == _IncludePagesQueue.Count)
                        {
                            _lockInclude.Set();
                        }
                        break;
                    case EActionType.eIncludePaged_RemoveRequest:
                        // Dequeue throws on an empty queue, so this kind is only sent by the
                        // worker after its event woke it.
                        inoutSelectedPages = _IncludePagesQueue.Dequeue();
                        if (_IncludePagesQueue.Count == 0)
                        {
                            _lockInclude.Reset();
                        }
                        break;
                }
                //...Lock Protected...
            }
        }

        /// <summary>
        /// Hands click selections to the remove worker. Enqueueing into an empty queue sets
        /// _lockRemove and dequeuing the last list resets it. It shares _LockObject with the page
        /// lists, so a dequeue waits while the cache thread files a page.
        /// </summary>
        private void SyncRemoveRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            lock (_LockObject)
            {
                //...Lock Protected...
                switch (eAction)
                {
                    case EActionType.eRemovedPage_AddRequest:
                        _RemovePagesQueue.Enqueue(inoutSelectedPages);
                        if (1 == _RemovePagesQueue.Count)
                        {
                            _lockRemove.Set();
                        }
                        break;
                    case EActionType.eRemovedPage_RemoveRequest:
                        inoutSelectedPages = _RemovePagesQueue.Dequeue();
                        if (_RemovePagesQueue.Count == 0)
                        {
                            _lockRemove.Reset();
                        }
                        break;
                }
                //...Lock Protected...
            }
        }

        /// <summary>
        /// Signature used with Dispatcher.BeginInvoke to run UpdateFilterControlState on the UI
        /// thread with the mode, selection and enabled flag passed as an object array.
        /// </summary>
        private delegate GPResult UpdateUIDel(FilterServiceType serviceType, List<uint> arrSelectedPagesList, bool bReqService);
        /// <summary>
        /// Runs on the UI thread. With bReqService set it enables the button and rewires the button
        /// and both menu items for the given mode; without it the button is disabled and only its
        /// background and Uid change, and selectedPages is not read, so null is accepted in that
        /// branch.
        /// </summary>
        private GPResult UpdateFilterControlState(FilterServiceType serviceType, List<uint> selectedPages, bool bReqService)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (bReqService)
                {// Set the actionable control state to enabled
                    _btnActionableControlPage.IsEnabled = true;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            {
                                _btnActionableControlPage.Background = _brushIncludePageAction;
                                _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                                _miPageFilter.Tag = brushEnablePage;
                                _miPageViewFilter.Tag = brushEnablePage;

                                // Each handler is removed before one is added, so every control
                                // ends with exactly one Click handler whatever its previous mode;
                                // removing a handler that is not attached does nothing.
                                _btnActionableControlPage.Click -= OnbuttonRemovePage_Click;
                                _btnActionableControlPage.Click -= OnbuttonEnablePage_Click;
                                _btnActionableControlPage.Click += OnbuttonEnablePage_Click;

                                _miPageFilter.Click -= OnbuttonRemovePage_Click;
                                _miPageFilter.Click -= OnbuttonEnablePage_Click;
                                _miPageFilter.Click += OnbuttonEnablePage_Click;

                                _miPageViewFilter.Click -= OnbuttonRemovePage_Click;
                                _miPageViewFilter.Click -= OnbuttonEnablePage_Click;
                                _miPageViewFilter.Click += OnbuttonEnablePage_Click;

                                // More than one selected page switches to the plural texts: 1 page
                                // gives the single-page text, 3 pages the plural one.
                                // selectedPages must not be null in this branch.
                                if (selectedPages.Count > 1)
                                {
                                    _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGES_TEXT;
                                    _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGES_TEXT;
                                    _miPageFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGES_TEXT;
                                    _miPageViewFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGES_TEXT;
                                }
                                else
                                {
                                    _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                                    _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                                    _miPageFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                                    _miPageViewFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                                }
                            }
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            {
                                _btnActionableControlPage.Background = _brushRemovePageAction;
                                _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                                _miPageFilter.Tag = brushRemovePage;
                                _miPageViewFilter.Tag = brushRemovePage;

                                _btnActionableControlPage.Click -= OnbuttonRemovePage_Click;
                                _btnActionableControlPage.Click -= OnbuttonEnablePage_Click;
                                _btnActionableControlPage.Click += OnbuttonRemovePage_Click;

                                _miPageFilter.Click -= OnbuttonRemovePage_Click;
                                _miPageFilter.Click -= OnbuttonEnablePage_Click;
                                _miPageFilter.Click += OnbuttonRemovePage_Click;

                                _miPageViewFilter.Click -= OnbuttonRemovePage_Click;
                                _miPageViewFilter.Click -= OnbuttonEnablePage_Click;
                                _miPageViewFilter.Click += OnbuttonRemovePage_Click;

                                if (selectedPages.Count > 1)
                                {
                                    _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT;
                                    _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT;
                                    _miPageFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT;
                                    _miPageViewFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT;
                                }
                                else
                                {
                                    _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                                    _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                                    _miPageFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                                    _miPageViewFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Disabled branch: the Uid gets the single-page text, while the tooltip,
                    // handlers and menu items keep their last values.
                    _btnActionableControlPage.IsEnabled = false;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            {
                                _btnActionableControlPage.Background = _brushIncludePageAction;
                                _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_INCLUDEPAGE_TEXT;
                            }
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            {
                                _btnActionableControlPage.Background = _brushRemovePageAction;
                                _btnActionableControlPage.Uid = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + e.ToString();
            }
            return gpResult;
        }
        #endregion

        #region IGPPipelineFilter Members

        /// <summary>
        /// Must run before StartOperation and before any click: it stores the communicator every
        /// other path uses and requests the reader and writer. The reader is requested first, and a
        /// failure there returns before a writer is requested.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (iFilterCommunicator == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                    return gpResult;
                }

                // Set internal variables to the provided interfaces
                _igpFilterCommunicator = iFilterCommunicator;
                // Turned on before the reader and writer requests, so it stays on even when one of
                // them fails.
                iFilterCommunicator.EnablePagesUINotifyEvents = true;

                // Request a reader and writer
                if (GPResult.FAILED(gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                {
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter)))
                {
                    return gpResult;
                }
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + except.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Creates the button and the two menu items, builds four image brushes from pack URIs,
        /// gives the controls the initial remove look and returns three GPUIElement entries in this
        /// order: action button, home view context menu, page view context menu. Only the button
        /// gets a Click handler here.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            uiElementsList = null;
            try
            {

                // Pack URIs into the GPPresentation assembly; each is assigned between BeginInit
                // and EndInit, as BitmapImage requires for UriSource.
                Uri uriEnablePage = new Uri("Pack://application:,,,/GPPresentation;Component/Images/page-remove.png", UriKind.RelativeOrAbsolute);               
                Uri uriRemovePage = new Uri("Pack://application:,,,/GPPresentation;Component/Images/page-include.png", UriKind.RelativeOrAbsolute);

                // For action bar control
                Uri uriIncludePageAction = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Page-removeActionControl.png", UriKind.RelativeOrAbsolute);
                Uri uriRemovePageAction = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Page-includeActionControl.png", UriKind.RelativeOrAbsolute);

                uiElementsList = new List<GPUIElement>();

                // Create the button to attach to Actionable control
                _btnActionableControlPage = new Button();

                // Create the menu items to be placed in Menus
                _miPageFilter = new MenuItem();
                _miPageFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT; 
                _miPageViewFilter = new MenuItem();
                _miPageViewFilter.Header = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGES_TEXT; 

                BitmapImage bmpEnablePage = new BitmapImage();
                bmpEnablePage.BeginInit();
                // Signal for the pixel scaling mode.
                RenderOptions.SetBitmapScalingMode(bmpEnablePage, BitmapScalingMode.NearestNeighbor);
                // Signal for the interpolation mode.
                RenderOptions.SetEdgeMode(bmpEnablePage, EdgeMode.Aliased);
                bmpEnablePage.UriSource = uriEnablePage;
                bmpEnablePage.EndInit();

                BitmapImage bmpRemovePage = new BitmapImage();
                bmpRemovePage.BeginInit();
                // Signal for the pixel scaling mode.
                RenderOptions.SetBitmapScalingMode(bmpRemovePage, BitmapScalingMode.NearestNeighbor);
                // Signal for the interpolation mode.
                RenderOptions.SetEdgeMode(bmpRemovePage, EdgeMode.Aliased);                                
                bmpRemovePage.UriSource = uriRemovePage;
                bmpRemovePage.EndInit();

                BitmapImage bmpIncludePageAction = new BitmapImage();
                bmpIncludePageAction.BeginInit();
                // Signal for the pixel scaling mode.
                RenderOptions.SetBitmapScalingMode(bmpIncludePageAction, BitmapScalingMode.NearestNeighbor);
                // Signal for the interpolation mode.
                RenderOptions.SetEdgeMode(bmpIncludePageAction, EdgeMode.Aliased);
                bmpIncludePageAction.UriSource = uriIncludePageAction;
                bmpIncludePageAction.EndInit();

                BitmapImage bmpRemovePageAction = new BitmapImage();
                bmpRemovePageAction.BeginInit();
                // Signal for the pixel scaling mode.
                RenderOptions.SetBitmapScalingMode(bmpRemovePageAction, BitmapScalingMode.NearestNeighbor);
                // Signal for the interpolation mode.
                RenderOptions.SetEdgeMode(bmpRemovePageAction, EdgeMode.Aliased);
                bmpRemovePageAction.UriSource = uriRemovePageAction;
                bmpRemovePageAction.EndInit();

                // Each brush wraps one of the bitmaps built above; this pairing decides which
                // picture each mode shows.
                brushEnablePage = new ImageBrush(bmpRemovePage);
                brushRemovePage = new ImageBrush(bmpEnablePage);

                _brushIncludePageAction = new ImageBrush(bmpRemovePageAction);
                _brushRemovePageAction = new ImageBrush(bmpIncludePageAction);

                // The initial look is the removing one, which matches _filterServiceType's
                // starting value until UpdatePagesUI or a worker changes it.
                _btnActionableControlPage.Background = _brushRemovePageAction;
                _btnActionableControlPage.ToolTip = Properties.Resources.IDS_REMPAGEFILTER_REMOVEPAGE_TEXT;
                _miPageFilter.Tag = brushRemovePage;
                _miPageViewFilter.Tag = brushRemovePage;

                // Attach an event handler to it
                _btnActionableControlPage.Click += OnbuttonRemovePage_Click;

                // Create and populate the GPUIElement structure
                GPUIElement gpUIElement = new GPUIElement();
                // All three entries share the same signature, drop-down window name and position
                // index 0; only the location and the element differ.
                gpUIElement.eUILocation = EUIElementsLocation.eHomeViewAction;
                gpUIElement.nSignature = 5653;
                gpUIElement.strDropDownWindowName = "0x1615";
                gpUIElement.nPositionIndex = 0;
                gpUIElement.uiElement = _btnActionableControlPage;

                GPUIElement gpUIMenuElement = new GPUIElement();
                gpUIMenuElement.eUILocation = EUIElementsLocation.eHomeViewContextMenu;
                gpUIMenuElement.nPositionIndex = 0;
                gpUIMenuElement.strDropDownWindowName = "0x1615";
                gpUIMenuElement.nSignature = 5653;                
                gpUIMenuElement.uiElement = _miPageFilter;

                GPUIElement gpUIViewMenuElement = new GPUIElement();
                gpUIViewMenuElement.nPositionIndex = 0;
                gpUIViewMenuElement.strDropDownWindowName = "0x1615";
                gpUIViewMenuElement.nSignature = 5653;
                gpUIViewMenuElement.uiElement = _miPageViewFilter;
                gpUIViewMenuElement.eUILocation = EUIElementsLocation.ePageViewContextMenu;


                // Add the Page Actionable Control UIElement to the list
                uiElementsList.Add(gpUIElement);

                // Add the Filter Menu - Page Filter (Sub menu) UIElement to the list
                uiElementsList.Add(gpUIMenuElement);

                // Add the view Ribbon - Page Filter (Sub menu) UIElement to the list
                uiElementsList.Add(gpUIViewMenuElement);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PopulateUIElements(...) :- " + except.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Only sets the flag; it does not wait for StartOperation and does not stop the cache or
        /// worker threads.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            // Set a flag that filtering is done and remove all buffered data and leave
            GPResult gpResult = new GPResult();
            try
            {
                _bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + except.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Pipeline loop: reads parts until shutdown is requested, the reader fails or returns
        /// null, or a part handler fails, sending each part to its handler by type. When the loop
        /// ends without an exception, FilterFinished runs with the loop's result, so a successful
        /// end lets the cache thread finish.
        /// </summary>
        public GPResult StartOperation()
        {
            // Begin the filtering process
            GPResult gpResult = new GPResult();
            try
            {
                IGPXPSData igpXPSData = null;
                
                while (!_bShutdownFilter)
                {
                    if (GPResult.FAILED(gpResult = _igpQueueReader.GetParts(out igpXPSData)))
                    {
                        break;
                    }

                    // A null part after a successful read ends the stream with a successful
                    // result.
                    if (igpXPSData == null)
                    {
                        break;
                    }

                    if (igpXPSData.PartType == GPXPSPartType.eFDS)
                    {
                        IGPFixedDocumentSequence iFDS = igpXPSData.XPSPart as IGPFixedDocumentSequence;
                        if (GPResult.FAILED(gpResult = ProcessFDS(iFDS)))
                        {
                            break;
                        }
                    }
                    else if (igpXPSData.PartType == GPXPSPartType.eFD)
                    {
                        IGPFixedDocument iFD = igpXPSData.XPSPart as IGPFixedDocument;
                        if (GPResult.FAILED(gpResult = ProcessFD(iFD)))
                        {
                            break;
                        }
                    }
                    else if (igpXPSData.PartType == GPXPSPartType.eFP)
                    {
                        // The cast gives null for a part that is not an IGPFixedPage; ProcessFP
                        // then returns E_FAIL, ending the loop.
                        IGPFixedPage iFP = igpXPSData.XPSPart as IGPFixedPage;

                        if (GPResult.FAILED(gpResult = ProcessFP(iFP)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Any other part type stops the loop with E_FAIL.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    igpXPSData = null;
                }

                // The method still returns the loop's result, not FilterFinished's.
                GPResult.FAILED(FilterFinished(gpResult));
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemovePageFilter.StartOperation(...) :- " + except.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Called on selection changes; it picks the mode here and leaves every control change to
        /// UpdateFilterControlState on the UI thread. Only EGP_UPDATE_SELECTED_PAGES is acted on;
        /// other locations return S_OK without changes.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            // Called when the selection of pages changes in the pipeline.

            // This filter should enable the actionable control and change
            // its state from remove page to enable page or vice-versa.
            // For this, this method should clear previous selection if any
            // and recompute on which page(s) removal can be applies 
            GPResult gpResult = new GPResult();
            try
            {
                if (eLocation == EGPUpdateLocation.EGP_UPDATE_SELECTED_PAGES)
                {
                    bool bReqService = true;
                    if (selectedPagesList == null || 0 >= selectedPagesList.Count)
                    {
                        bReqService = false;
                        // Null or empty selection: the mode is kept and the posted update disables
                        // the button.
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdateFilterControlState), new object[3] { _filterServiceType, selectedPagesList, bReqService });
                        gpResult.ErrorCode = GPResult.S_OK;
                        return gpResult;
                    }
                    
                    // Defaults to including and switches to removing if any selected page is in
                    // _IncludedPages. Example: selection {3, 5} with 3 removed and 5 included
                    // gives removing; {3} alone gives including, as does a selection of pages not
                    // filed yet.
                    _filterServiceType = FilterServiceType.ObjectIncludingService;

                    // If the selectedPagesList is not completely inside
                    // _removePages List then set the Actionable control into remove text mode in its tooltip
                    for (int index = 0; index < selectedPagesList.Count; ++index)
                    {
                        uint unPageIndex = selectedPagesList[index];
                        if (_IncludedPages.Contains(unPageIndex))
                        {
                            _filterServiceType = FilterServiceType.ObjectRemovingService;
                            break;
                        }
                    }

                    // Set the actionable control state to enabled
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdateFilterControlState), new object[3] { _filterServiceType, selectedPagesList, bReqService });
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception except)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + except.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Element selection is not handled; the result is E_NOTIMPL.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            // Element Selection unsupported here
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }
        #endregion

        #endregion

        #region IGPEscape Members

        /// <summary>
        /// Every escape id gets E_NOTIMPL, so other filters receive no service through this entry
        /// point.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the three ManualResetEvent handles when disposing is true; the false path does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _lockRemove.Close();
                _lockInclude.Close();
                _QueueRWLock.Close();
            }
        }

        /// <summary>
        /// Runs the disposing path and then tells the garbage collector to skip finalization for
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
