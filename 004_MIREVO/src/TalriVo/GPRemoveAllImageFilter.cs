/*
 * Passes every document part down the pipeline unchanged while a background cache thread records,
 * for each fixed page, whether it holds an image-brush path and whether that path or the page
 * already has a GPRM_ Uid. These page lists decide whether the toolbar button and the context-menu
 * item offer to remove or to include images for the selection. A click queues the selection for a
 * worker that fades image paths to opacity 0.1 or restores their stored opacity. The worker then
 * notifies GPRemoveAllTextFilter, posts a UI refresh and commits. Escapes from other filters
 * update the same lists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using MIREVO;
using GPUTIL;

namespace TalriVo
{
    /// <summary>
    /// Implements the pipeline, escape and dispose contracts. InititalizeFilter has to run before
    /// StartOperation, and PopulateUIElements before any UI update, because those calls create the
    /// reader, the writer, the button and the menu item that the rest of the class uses directly.
    /// </summary>
    class GPRemoveAllImageFilter : IGPPipelineFilter, IGPEscape, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Set by ShutdownFilter and tested by StartOperation before each read, so the read loop
        /// stops at the next part boundary rather than partway through a part.
        /// </summary>
        private bool _bShutdownFilter = false;
        /// <summary>
        /// Source of document parts for StartOperation, obtained in InititalizeFilter.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        /// <summary>
        /// Receives every part unchanged, so filters further down the pipeline see the same
        /// document.
        /// </summary>
        private IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Gives access to the selected pages, the live document, the UI dispatcher and other
        /// filters' escape interfaces.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator;
        /// <summary>
        /// Holds the action the controls currently offer. ObjectRemovingService means images can be
        /// faded and ObjectIncludingService means they can be restored. The workers flip it after
        /// each request, and UpdatePagesUI recomputes it from the selection.
        /// </summary>
        private FilterServiceType _filterServiceType = FilterServiceType.ObjectRemovingService; //Default service type
        /// <summary>
        /// The eight brushes are built once in PopulateUIElements and are swapped onto the button
        /// background and the menu item Tag as the service type and the enabled state change.
        /// </summary>
        private ImageBrush _brushRemoveImageForCM;                         //Image brush for context menu
        private ImageBrush _brushIncludeImageForCM;                        //Image brush for context menu
        private ImageBrush _brushDisabledRemoveImageForCM;                 //Image brush for disabled context menu
        private ImageBrush _brushDisabledIncludeImageForCM;                //Image brush for disabled context menu
        private ImageBrush _brushRemoveImageAction;                        //Image brush for Actionable control button
        private ImageBrush _brushIncludeImageAction;                       //Image brush for Actionable control button
        private ImageBrush _brushRemoveDisabledImage;                      //Image brush for disabled Actionable control button
        private ImageBrush _brushIncludeDisabledImage;                     //Image brush for disabled Actionable control button
        /// <summary>
        /// A single button whose Click handler is rewired by UpdatePagesUI, so one control serves
        /// both the remove and the include action.
        /// </summary>
        private Button _btnActionableControlImage;                         //Actionable control button for RemoveImage Filter
        /// <summary>
        /// Created on the first remove click and cleared when its loop ends. While it is non-null,
        /// further clicks only queue requests for the running worker.
        /// </summary>
        private Thread _threadRemove;                                      //To serve Removed Image requests from UI
        /// <summary>
        /// Include-side counterpart of _threadRemove, created by OnbuttonEnableImage_Click.
        /// </summary>
        private Thread _threadInclude;                                     //To serve Included Image requests from UI
        /// <summary>
        /// Incremented before use in ProcessFP, so the first page is numbered 1. These numbers are
        /// stored in the page lists and are compared with the page numbers returned by
        /// GetSelectedPages.
        /// </summary>
        private uint _unInitialPageIndex = 0;                              //For Cache Creation only
        /// <summary>
        /// Set by every Escape call and reset to 0 after the public UpdatePagesUI posts a refresh.
        /// That method reads it to decide whether a print-preview update matching _UpdatedPages is
        /// skipped.
        /// </summary>
        private int _nEscapeId = 0;                                        //EscapeID of last escape call
        /// <summary>
        /// Written from objParameters[0] by the filtered-list and thumbnail-restore escapes. When
        /// true, UpdatePagesUI takes _UpdatedPages out of _RemovedPages; when false, it adds them.
        /// </summary>
        private bool _IsIncludeOperation = false;                          //This is to differentiate "Show All" & "Include Image" operations

        /// <summary>
        /// Each entry is one selection captured at click time, and IncludeImageOnThread serves the
        /// entries in click order.
        /// </summary>
        private Queue<List<uint>> _IncludeImageQueue = new Queue<List<uint>>(); //Requests Queue to serve Include Image operations
        /// <summary>
        /// Remove selections wait here for RemoveImageOnThread, in click order.
        /// </summary>
        private Queue<List<uint>> _RemoveImageQueue = new Queue<List<uint>>();  //Requests Queue to serve Remove Image operations
        /// <summary>
        /// The include queue has its own lock. The remove queue shares _LockObject with the cache
        /// lists and the pipeline page queue.
        /// </summary>
        private object _LockIncludeObject = new object();                       //To synchronize write operation to Include Image Q
        /// <summary>
        /// Also guards the page lists, _requestPageQueue and its two flags, so list updates from
        /// the cache thread, the workers and the escapes are serialised.
        /// </summary>
        private object _LockObject = new object();                              //To synchronize write operation to Remove Image Q
        /// <summary>
        /// Signalled while the remove queue is non-empty and reset when it empties, so
        /// RemoveImageOnThread blocks between requests instead of spinning.
        /// </summary>
        private ManualResetEvent _lockRemove = new ManualResetEvent(false);     //To Servie actionable control operations for removing image
        /// <summary>
        /// Include-side counterpart of _lockRemove, toggled only by SyncIncludeRequest.
        /// </summary>
        private ManualResetEvent _lockInclude = new ManualResetEvent(false);    //To Servie actionable control operations for including image
        /// <summary>
        /// Pages that contain an image not yet faded. Membership enables the remove action and is
        /// required before RemoveImageOnThread touches a page.
        /// </summary>
        private List<uint> _IncludedImage = new List<uint>();                   //To track included pages
        /// <summary>
        /// Pages whose first image path already has a GPRM_ Uid, or that were faded here.
        /// Membership enables the include action. A page moves between this list and _IncludedImage
        /// on each successful remove or include.
        /// </summary>
        private List<uint> _RemovedImage = new List<uint>();                    //To track removed pages
        /// <summary>
        /// Pages whose own Uid starts with GPRM_, plus pages merged in from escape notifications.
        /// Any such page in a selection disables both controls.
        /// </summary>
        private List<uint> _RemovedPages = new List<uint>();                    //To track removed pages
        /// <summary>
        /// Replaced wholesale by the filtered-list and thumbnail-restore escapes. UpdatePagesUI
        /// compares the print-preview selection against it index by index.
        /// </summary>
        private List<uint> _UpdatedPages = new List<uint>();                    //To track pages whose opacity is updated by GPRemoveTextFilter

        //For Writer Thread
        private struct QUEUEDATA
        {
            /// <summary>
            /// Page copy taken in ProcessFP. The cache thread disposes it after classification.
            /// </summary>
            public GPFPFixedPage fp;
            /// <summary>
            /// Page number assigned in ProcessFP, counting from 1.
            /// </summary>
            public uint unPageNumber;
        }
        /// <summary>
        /// Hand-off from the pipeline thread in ProcessFP to the cache thread. It is accessed only
        /// through SyncPipelineRequest and set to null when the cache thread exits.
        /// </summary>
        private Queue<QUEUEDATA> _requestPageQueue = new Queue<QUEUEDATA>();
        private Thread _threadCreateCache = null;
        /// <summary>
        /// Operations accepted by SyncPipelineRequest: eAdd comes from ProcessFP, eRemove from the
        /// cache thread and eComplete from FilterFinished.
        /// </summary>
        private enum ERequestType
        {
            eAdd,
            eRemove,
            eComplete
        };
        /// <summary>
        /// Operations for SyncRemoveRequest and SyncIncludeRequest. The AddRequest values come from
        /// the click handlers and the RemoveRequest values from the worker threads.
        /// </summary>
        private enum EActionType
        {
            eRemovedImage_RemoveRequest,
            eRemovedImage_AddRequest,
            eIncludedImage_RemoveRequest,
            eIncludedImage_AddRequest
        };
        /// <summary>
        /// Stays signalled whenever _requestPageQueue holds pages or completion has been flagged,
        /// so CreateFilterCacheList sleeps only while the queue is empty and more pages can still
        /// arrive.
        /// </summary>
        private ManualResetEvent _QueueRWLock = new ManualResetEvent(false);
        /// <summary>
        /// Set once the input stream has ended. From then on, emptying the queue ends the cache
        /// thread instead of resetting the event.
        /// </summary>
        private bool _bRequestQueueComplete = false;
        /// <summary>
        /// Read by the cache thread each time it wakes. True means every queued page has been
        /// classified and the thread should exit.
        /// </summary>
        private bool _bQueueCompleted = false;

        /// <summary>
        /// Fetched by name on first use and then reused by both workers and by
        /// SyncWithRemoveElementFilter.
        /// </summary>
        private IGPEscape _igpRemoveTextEsc = null;                        //Access remove text filter escape interface
        /// <summary>
        /// Its Click handler is attached only by UpdatePagesUI, so the menu item does nothing until
        /// the first enabled refresh.
        /// </summary>
        private MenuItem _miImageFilter;                                   //Context menu item for Remove Image Filter
        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards the document sequence part unchanged. An exception from the writer becomes
        /// E_EXCEPTION with its text, so StartOperation stops its read loop instead of unwinding.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpOperationResult = new GPResult();
            try
            {
                gpOperationResult = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        /// <summary>
        /// The same pass-through as ProcessFDS, for a fixed document part.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpOperationResult = new GPResult();
            try
            {
                gpOperationResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }


        /// <summary>
        /// Creates cache for Remove Image filter from the fixed pages
        /// </summary>
        private void CreateFilterCacheList()
        {
            // Body of the cache thread started by ProcessFP. Each pass waits on _QueueRWLock,
            // takes one page and files its number into at most one of _RemovedImage or
            // _IncludedImage; a page without any image-brush path goes into neither. The result is
            // kept only locally, so a failure just ends the thread and leaves the lists as they
            // were built up to that point.
            GPResult opResult = new GPResult();
            GPFPFixedPage fixedPageObject = null;
            try
            {
                while (true)
                {
                    // Blocks while the queue is empty. SyncPipelineRequest keeps the event set as
                    // long as pages remain or completion has been flagged.
                    _QueueRWLock.WaitOne();

                    //Exit from the cache creation thread on Validate button click.
                    if (_bQueueCompleted)
                    {
                        opResult.ErrorCode = GPResult.S_OK;
                        // The flag is raised only once the queue is empty, so dropping the queue
                        // here loses no page.
                        _requestPageQueue = null;
                        break;
                    }

                    // Both fields are assigned first, because C# requires a struct local to be
                    // fully assigned before it is passed by ref.
                    QUEUEDATA queueData;
                    queueData.fp = null;
                    queueData.unPageNumber = 0;

                    //Dequeue page information.
                    SyncPipelineRequest(ERequestType.eRemove, ref queueData);

                    FilterServiceType serviceType = FilterServiceType.ObjectNotPresent;
                    fixedPageObject = queueData.fp;
                    // A null page ends the thread with E_FAIL, and any pages still queued are then
                    // never classified.
                    if (fixedPageObject == null)
                    {
                        opResult.ErrorCode = GPResult.E_FAIL;
                        opResult.ErrorMessage = "Invalid fixedPageObject.";
                        break;
                    }

                    //Cache already removed pages. The lists are shared with the worker threads,
                    // the escape handler and the UI thread, so they change only under _LockObject.
                    if (fixedPageObject.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                        lock (_LockObject)
                            _RemovedPages.Add(queueData.unPageNumber);

                    GPFPPathElement pageImage = null;
                    bool bIsImagePresent = false;
                    // Searches the page tree and stops at the first image-brush path, which it
                    // returns in pageImage.
                    if (GPResult.FAILED(opResult = CheckImageBrushAvailability(fixedPageObject, ref bIsImagePresent, out pageImage)))
                        break;

                    if (bIsImagePresent)
                    {
                        // Only the first image path found decides the page. With a GPRM_ Uid the
                        // page counts as already faded and gets the include action; otherwise it
                        // gets the remove action. For example, a page whose first image path has
                        // Uid GPRM_x goes to _RemovedImage even if later image paths are unmarked.
                        serviceType = FilterServiceType.ObjectRemovingService;
                        if (pageImage != null && pageImage.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                            serviceType = FilterServiceType.ObjectIncludingService;
                    }

                    //Cache Image pages.
                    lock (_LockObject)
                    {
                        // serviceType stays ObjectNotPresent when no image was found, so neither
                        // list receives the page.
                        if (FilterServiceType.ObjectIncludingService == serviceType)
                            _RemovedImage.Add(queueData.unPageNumber);
                        else if (FilterServiceType.ObjectRemovingService == serviceType)
                            _IncludedImage.Add(queueData.unPageNumber);
                    }

                    // The copy came from GetGPFPFixedPage in ProcessFP and is not used after
                    // classification, so it is disposed here.
                    fixedPageObject.Dispose();
                    fixedPageObject = null;

                    opResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                opResult.ErrorCode = GPResult.E_EXCEPTION;
                opResult.ErrorMessage = "CreateFilterCacheList(...) :- " + ex.ToString();
            }   
        }
        

        /// <summary>
        /// Walks a fixed page depth-first, recursing into canvases, until it finds a path with a
        /// GPFPImageBrush fill. bIsImagePresent is shared by ref across the recursion, so the loop
        /// at every level stops as soon as any nested call finds an image. Once the iterator has
        /// been obtained, the method reports S_OK after the walk, and callers act on
        /// bIsImagePresent and pageImage.
        /// </summary>
        private GPResult CheckImageBrushAvailability(GPFPFixedPage fixedPageObject, ref bool bIsImagePresent, out GPFPPathElement pageImage)
        {
            GPResult gpOperationResult = new GPResult();
            pageImage = null;
            try
            {
                IGPFPIterator iFixedPageIterator;
                if (!GPResult.FAILED(fixedPageObject.GetIterartor(out iFixedPageIterator)))
                {
                    while (true)
                    {
                        if (bIsImagePresent)
                            break;

                        GPFPElement fpElement;
                        if (GPResult.FAILED(gpOperationResult = iFixedPageIterator.GetNextElement(out fpElement)))
                            break;

                        // S_FALSE from GetNextElement marks the end of the elements. It is turned
                        // into S_OK so that S_FALSE is not reported to the caller.
                        if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                        {
                            gpOperationResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                        {
                            if (GPResult.FAILED(gpOperationResult = CheckImageBrushAvailability(fpElement as GPFPCanvasElement, ref bIsImagePresent, out pageImage)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                        {
                            GPFPProperties fpProps;
                            if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                break;

                            GPFPPathProperties pathProp = fpProps as GPFPPathProperties;
                            GPFPFill pathFill = null;
                            if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                break;

                            IGPFPBrush brush = null;
                            if (pathFill != null)
                                if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                    break;

                            // brush stays null for an unfilled path, and the is test is false for
                            // null, so such paths never count as images.
                            if (brush is GPFPImageBrush)
                            {
                                bIsImagePresent = true;
                                pageImage = fpElement as GPFPPathElement;
                                break;
                            }
                        }
                    }
                    gpOperationResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "CheckImageBrushAvailability(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        /// <summary>
        /// Canvas version of the search. Either overload calls it for nested canvases, passing on
        /// the same shared flag and out path.
        /// </summary>
        private GPResult CheckImageBrushAvailability(GPFPCanvasElement pageCanvas, ref bool bIsImagePresent, out GPFPPathElement pageImage)
        {
            GPResult gpOperationResult = new GPResult();
            pageImage = null;
            try
            {
                IGPFPIterator iFixedPageIterator;
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out iFixedPageIterator)))
                {
                    while (true)
                    {
                        if (bIsImagePresent)
                            break;

                        GPFPElement fpElement;
                        if (GPResult.FAILED(gpOperationResult = iFixedPageIterator.GetNextElement(out fpElement)))
                            break;

                        if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                        {
                            gpOperationResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                        {
                            if (GPResult.FAILED(gpOperationResult = CheckImageBrushAvailability(fpElement as GPFPCanvasElement, ref bIsImagePresent, out pageImage)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                        {
                            GPFPProperties fpProps;
                            if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                break;

                            GPFPPathProperties pathProp = fpProps as GPFPPathProperties;
                            GPFPFill pathFill = null;
                            if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                break;

                            IGPFPBrush brush = null;
                            if (pathFill != null)
                                if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                    break;

                            if (brush is GPFPImageBrush)
                            {
                                bIsImagePresent = true;
                                pageImage = fpElement as GPFPPathElement;
                                break;
                            }
                        }
                    }
                    gpOperationResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "CheckImageBrushAvailability(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        
        /// <summary>
        /// Synchronization method to add/remove page request object to page request queue.
        /// </summary>
        /// <param name="eRequest"></param>
        /// <param name="inoutQueueData"></param>
        private void SyncPipelineRequest(ERequestType eRequest, ref QUEUEDATA inoutQueueData)
        {
            // One lock serialises the queue and both flags, so producer, consumer and completion
            // never interleave. Trace: pages 1 and 2 are added, and the event is set on the first.
            // The cache thread takes page 1, then page 2, and, with the stream not finished,
            // resets the event. FilterFinished then flags completion on the empty queue and sets
            // the event. The woken thread sees _bQueueCompleted and exits.
            lock (_LockObject)
            {
                switch (eRequest)
                {
                    case ERequestType.eAdd:
                        _requestPageQueue.Enqueue(inoutQueueData);
                        // The event is set only when the queue goes from empty to one page. While
                        // pages remain it is already set, because eRemove resets it only when the
                        // queue empties.
                        if (1 == _requestPageQueue.Count)
                            _QueueRWLock.Set();
                        break;

                    case ERequestType.eRemove:
                        // Dequeue throws on an empty queue. The consumer reaches this call only
                        // when the event was set by a queued page, since a completed empty queue
                        // makes it exit first.
                        inoutQueueData = _requestPageQueue.Dequeue();
                        if (_requestPageQueue.Count == 0)
                        {
                            // If the stream has already ended, the event is left set, so the
                            // thread wakes once more, sees _bQueueCompleted and exits.
                            if (!_bRequestQueueComplete) 
                                _QueueRWLock.Reset();
                            else                         
                                _bQueueCompleted = true;  //Exit from the cache creation thread only if Validate is clicked & queue is empty.
                        }
                        break;

                    case ERequestType.eComplete:
                        _bRequestQueueComplete = true;  //Validate is clicked.
                        // If pages are still queued, completion is deferred: the consumer raises
                        // _bQueueCompleted itself when it dequeues the last page.
                        if (_requestPageQueue.Count == 0)
                        {
                            _bQueueCompleted = true;    //Set to exit cache creation thread.
                            _QueueRWLock.Set();         //Set to exit cache creation thread.
                        }
                        break;
                }
            }
        }

        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            // Gives each fixed page the next number, sends the original part downstream and then
            // queues a copy for the cache thread. The cache thread is started on the first
            // successfully sent page. The number is taken before SendFP, so a failed send still
            // uses one up.
            GPResult gpOperationResult = new GPResult();
            try
            {
                GPFPFixedPage fpFixedPage;
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;
                // Only pages that expose IGPFixedPageExt can be unpacked into a GPFPFixedPage. Any
                // other page stops the read loop with E_FAIL.
                if (null == igpFPExt)
                {
                    gpOperationResult.ErrorCode = GPResult.E_FAIL;
                    gpOperationResult.ErrorMessage = "GPFPRemovePage: RemovePage :- \r\n" +
                                                     "                            igpFP is not of type IGPFPExt";
                }
                else
                {
                    if (!GPResult.FAILED(gpOperationResult = igpFPExt.GetGPFPFixedPage(out fpFixedPage)))
                    {
                        QUEUEDATA queueData;
                        queueData.fp = fpFixedPage;

                        queueData.unPageNumber = ++_unInitialPageIndex;

                        //Send page to other filters
                        if (!GPResult.FAILED(gpOperationResult = _igpQueueWriter.SendFP(igpFP)))
                        {
                            // The cache thread is created once per filter, as an STA background
                            // thread, so it does not keep the process alive.
                            if (null == _threadCreateCache)
                            {
                                _threadCreateCache = new Thread(new ThreadStart(CreateFilterCacheList));
                                _threadCreateCache.SetApartmentState(ApartmentState.STA);
                                _threadCreateCache.IsBackground = true;
                                _threadCreateCache.Start();
                            }

                            //Enqueue requested page info for cache creation
                            SyncPipelineRequest(ERequestType.eAdd, ref queueData);

                            gpOperationResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        private GPResult FilterFinished(GPResult gpFilterResult)
        {
            // Called once, when StartOperation leaves its read loop. Only a successful result
            // flags the page queue complete. After a failure the cache thread is not told that the
            // stream ended, and it stays blocked once the queue drains.
            GPResult operationResult = new GPResult();
            try
            {
                if (GPResult.SUCCEEDED(gpFilterResult))
                {
                    QUEUEDATA queueData;
                    queueData.fp = null;
                    queueData.unPageNumber = 0;

                    SyncPipelineRequest(ERequestType.eComplete, ref queueData);
                }
                operationResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                operationResult.ErrorCode = GPResult.E_EXCEPTION;
                operationResult.ErrorMessage = "FilterFinished(...) :- " + ex.ToString();
            }
            return operationResult;
        }
        /// <summary>
        /// Removes all the image elements(GPFPPathElement) from the Fixed Page
        /// </summary>
        /// <param name="igpFP"></param>
        /// <returns></returns>
        private GPResult RemoveImage(IGPFixedPage igpFP)
        {
            // Fades every image-brush path on the page that does not already have a GPRM_ Uid. The
            // path's decoded Uid is marked as removed, user request and image, with its current
            // opacity stored in it; the re-encoded Uid is written back and the opacity drops to
            // 0.1. A page whose own Uid starts with GPRM_ is left alone and S_FALSE is returned.
            // On success the number of faded paths is written into the page Uid.
            GPResult gpOperationResult = new GPResult();
            try
            {
                gpOperationResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator igpIter;
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;
                // Passed by ref to the canvas overload, so nested images add to the same total.
                // For example, one image at the top level and two inside canvases give 3.
                int nRemovedImages = 0;

                GPFPFixedPage fpFixedPage;
                if (!GPResult.FAILED(gpOperationResult = igpFPExt.GetGPFPFixedPage(out fpFixedPage)))
                {
                    if (fpFixedPage.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        gpOperationResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else if (!GPResult.FAILED(fpFixedPage.GetIterartor(out igpIter)))
                    {
                        while (true)
                        {
                            GPFPElement fpElement;
                            if (GPResult.FAILED(gpOperationResult = igpIter.GetNextElement(out fpElement)))
                                break;

                            if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                            {
                                gpOperationResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            // Canvases are searched recursively, and a failure in a nested canvas
                            // ends the walk of this page.
                            if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                            {
                                if (GPResult.FAILED(gpOperationResult = RemoveImage(fpElement as GPFPCanvasElement, ref nRemovedImages)))
                                    break;
                            }
                            else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                            {
                                // Paths that already carry a GPRM_ Uid are skipped, so a second
                                // remove neither counts them again nor overwrites the opacity
                                // stored in their Uid with the faded 0.1.
                                if (!fpElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                                {
                                    GPFPProperties fpProps;
                                    if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                        break;

                                    GPFPPathProperties pathProp = fpProps as GPFPPathProperties;
                                    GPFPFill pathFill = null;
                                    if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                        break;

                                    IGPFPBrush brush = null;
                                    if (pathFill != null)
                                    {
                                        if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                            break;
                                    }
                                    if (brush is GPFPImageBrush)
                                    {
                                        nRemovedImages++;

                                        //Encode ElementUid String
                                        GPElementUidStruct uidElement;
                                        // The existing Uid is decoded, so its fields other than
                                        // state, request type, element type and opacity carry over
                                        // into the new encoding.
                                        if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out uidElement)))
                                            break;

                                        uidElement.ElementState = EElementState.eGPRemovedElement;
                                        uidElement.RequestType = EElementRequestType.eUserRequest;
                                        uidElement.ElementType = EElementType.eImage;
                                        double dOpacity;
                                        // The opacity is read before fading, so EnableImage can
                                        // later restore exactly this value from the Uid. For
                                        // example, a path at 0.8 stores 0.8 and is then shown at
                                        // 0.1.
                                        if (GPResult.FAILED(gpOperationResult = pathProp.GetOpacity(false, out dOpacity)))
                                            break;

                                        uidElement.ElementOpacity = dOpacity;

                                        string strEncodedUid;
                                        if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.EncodeElementUid(uidElement, out strEncodedUid)))
                                            break;

                                        fpElement.Uid = strEncodedUid;

                                        // An opacity of 0.1 leaves the image faintly visible
                                        // instead of deleting the element, and keeping the element
                                        // is what makes the later restore possible.
                                        if (GPResult.FAILED(gpOperationResult = pathProp.SetOpacity(0.1)))
                                            break;
                                    }
                                }
                            }
                        }
                        if (!GPResult.FAILED(gpOperationResult))
                        {
                            // The edited page is handed back before the page Uid is rewritten.
                            if (!GPResult.FAILED(gpOperationResult = igpFPExt.SetGPFPFixedPage(fpFixedPage)))
                            {
                                if (fpFixedPage.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                                {
                                    gpOperationResult.ErrorCode = GPResult.S_OK;
                                }
                                else
                                {
                                    GPPageUIDStruct gpStructPage;
                                    // The page Uid is decoded and re-encoded with RemovedImages
                                    // set to this call's count, which replaces any earlier value.
                                    if (!GPResult.FAILED(gpOperationResult = GPPageDecoderEncoder.DecodePageUid(fpFixedPage.Uid, out gpStructPage)))
                                    {
                                        gpStructPage.RemovedImages = nRemovedImages;

                                        string strPageUid;
                                        if (!GPResult.FAILED(gpOperationResult = GPPageDecoderEncoder.EncodePageUid(gpStructPage, out strPageUid)))
                                        {
                                            fpFixedPage.Uid = strPageUid;
                                            gpOperationResult.ErrorCode = GPResult.S_OK;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "GPRemoveAllImageFilter_RemoveImage(.FP) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        private GPResult RemoveImage(GPFPCanvasElement pageCanvas, ref int nRemovedImages)
        {
            // Canvas counterpart of the page-level RemoveImage, applying the same rules to each
            // path. It adds to the caller's nRemovedImages, returns S_OK after a complete walk and
            // leaves the page Uid to the caller.
            GPResult gpOperationResult = new GPResult(); gpOperationResult.ErrorCode = GPResult.S_FALSE;
            try
            {
                gpOperationResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator igpIter;
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out igpIter)))
                {
                    while (true)
                    {
                        GPFPElement fpElement;
                        if (GPResult.FAILED(gpOperationResult = igpIter.GetNextElement(out fpElement)))
                            break;

                        if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                        {
                            gpOperationResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                        {
                            if (GPResult.FAILED(gpOperationResult = RemoveImage(fpElement as GPFPCanvasElement, ref nRemovedImages)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                        {
                            if (!fpElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                            {
                                GPFPProperties fpProps;
                                if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                    break;

                                GPFPPathProperties pathProp = fpProps as GPFPPathProperties;
                                GPFPFill pathFill = null;
                                if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                    break;

                                IGPFPBrush brush = null;
                                if (pathFill != null)
                                {
                                    if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                        break;
                                }

                                if (brush is GPFPImageBrush)
                                {
                                    nRemovedImages++;

                                    //Encode ElementUid String
                                    GPElementUidStruct uidElement;
                                    if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out uidElement)))
                                        break;

                                    uidElement.ElementState = EElementState.eGPRemovedElement;
                                    uidElement.RequestType = EElementRequestType.eUserRequest;
                                    uidElement.ElementType = EElementType.eImage;
                                    double dOpacity;
                                    if (GPResult.FAILED(gpOperationResult = pathProp.GetOpacity(false, out dOpacity)))
                                        break;

                                    uidElement.ElementOpacity = dOpacity;

                                    string strEncodedUid;
                                    if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.EncodeElementUid(uidElement, out strEncodedUid)))
                                        break;

                                    fpElement.Uid = strEncodedUid;

                                    if (GPResult.FAILED(gpOperationResult = pathProp.SetOpacity(0.1)))
                                        break;
                                }
                            }
                        } //done with fpelement
                    }

                    if (!GPResult.FAILED(gpOperationResult))
                    {
                        gpOperationResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "GPRemoveAllImageFilter_RemoveImage(Canvas) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        /// <summary>
        /// Restores image paths on one page. Paths whose decoded Uid reports eGPRemovedElement and
        /// eImage get their stored opacity back and an empty Uid. Like RemoveImage, it returns
        /// S_FALSE with no changes when the page Uid starts with GPRM_.
        /// </summary>
        private GPResult EnableImage(IGPFixedPage igpFP)
        {
            GPResult gpOperationResult = new GPResult();
            try
            {
                gpOperationResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator igpIter;
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;

                GPFPFixedPage fpFixedPage;
                if (!GPResult.FAILED(gpOperationResult = igpFPExt.GetGPFPFixedPage(out fpFixedPage)))
                {
                    if (fpFixedPage.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        gpOperationResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else if (!GPResult.FAILED(fpFixedPage.GetIterartor(out igpIter)))
                    {
                        while (true)
                        {
                            GPFPElement fpElement;
                            if (GPResult.FAILED(gpOperationResult = igpIter.GetNextElement(out fpElement)))
                                break;

                            if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                            {
                                gpOperationResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                            {
                                // Nested canvases are restored by the canvas overload, and a
                                // failure there ends this page's walk.
                                if (GPResult.FAILED(gpOperationResult = EnableImage(fpElement as GPFPCanvasElement)))
                                    break;
                            }
                            else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                            {
                                GPFPProperties fpProps;
                                if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                    break;

                                GPFPPathProperties pathProp = fpProps as GPFPPathProperties;

                                GPFPFill pathFill = null;
                                if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                    break;

                                IGPFPBrush brush = null;
                                if (pathFill != null)
                                {
                                    if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                        break;
                                }

                                // Unlike the canvas overload, this level decodes the Uid of every
                                // path before the brush test. A path whose Uid fails to decode
                                // therefore ends the walk even if it has no image fill.
                                GPElementUidStruct uidElement;
                                if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out uidElement)))
                                    break;

                                if (brush is GPFPImageBrush)
                                {
                                    if (EElementState.eGPRemovedElement == uidElement.ElementState)
                                    {
                                        if (EElementType.eImage == uidElement.ElementType)
                                        {
                                            // Clearing the Uid removes the GPRM_ prefix test
                                            // target, so RemoveImage will process this path again
                                            // on a later request.
                                            fpElement.Uid = string.Empty;

                                            double dOpacity = uidElement.ElementOpacity;

                                            // The opacity stored by RemoveImage is put back. For
                                            // example, a path faded from 0.8 to 0.1 returns to
                                            // 0.8.
                                            pathProp.SetOpacity(dOpacity);
                                        }
                                    }
                                }
                            }
                        }//done with elements

                        if (!GPResult.FAILED(gpOperationResult))
                        {
                            if (!GPResult.FAILED(gpOperationResult = igpFPExt.SetGPFPFixedPage(fpFixedPage)))
                            {
                                GPPageUIDStruct gpStructPage;
                                if (!GPResult.FAILED(gpOperationResult = GPPageDecoderEncoder.DecodePageUid(fpFixedPage.Uid, out gpStructPage)))
                                {
                                    // A page recorded as eGPRemovedPage keeps its page state and
                                    // image count. Any other page becomes eGPEnabledPage with
                                    // RemovedImages reset to 0.
                                    if (EPageState.eGPRemovedPage != gpStructPage.PageState)
                                    {
                                        gpStructPage.PageState = EPageState.eGPEnabledPage;
                                        gpStructPage.RemovedImages = 0;

                                        string strPageUid;
                                        if (!GPResult.FAILED(gpOperationResult = GPPageDecoderEncoder.EncodePageUid(gpStructPage, out strPageUid)))
                                        {
                                            fpFixedPage.Uid = strPageUid;
                                            gpOperationResult.ErrorCode = GPResult.S_OK;
                                        }
                                    }
                                    else
                                    {
                                        gpOperationResult.ErrorCode = GPResult.S_OK;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "GPRemoveAllImageFilter_EnableImage(FixedPage)" + ex.ToString();
            }
            return gpOperationResult;
        }
        private GPResult EnableImage(GPFPCanvasElement pageCanvas)
        {
            // Recursive canvas counterpart that restores removed image paths in the same way. Here
            // only image-filled paths have their Uid decoded, and the page Uid is left to the
            // caller.
            GPResult gpOperationResult = new GPResult();
            try
            {
                gpOperationResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator igpIter;
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out igpIter)))
                {
                    while (true)
                    {
                        GPFPElement fpElement;
                        if (GPResult.FAILED(gpOperationResult = igpIter.GetNextElement(out fpElement)))
                            break;

                        if (GPResult.S_FALSE == gpOperationResult.ErrorCode)
                        {
                            gpOperationResult.ErrorCode = GPResult.S_OK;
                            break;
                        }
                        if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                        {
                            if (GPResult.FAILED(gpOperationResult = EnableImage(fpElement as GPFPCanvasElement)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == fpElement.GetElementType())
                        {
                            GPFPProperties fpProps;
                            if (GPResult.FAILED(gpOperationResult = fpElement.GetProperties(out fpProps)))
                                break;

                            GPFPPathProperties pathProp = fpProps as GPFPPathProperties;

                            GPFPFill pathFill = null;
                            if (GPResult.FAILED(gpOperationResult = pathProp.GetFill(out pathFill)))
                                break;

                            IGPFPBrush brush = null;
                            if (pathFill != null)
                            {
                                if (GPResult.FAILED(gpOperationResult = pathFill.GetBrush(false, out brush)))
                                    break;
                            }
                            if (brush is GPFPImageBrush)
                            {
                                GPElementUidStruct uidElement;
                                if (GPResult.FAILED(gpOperationResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out uidElement)))
                                    break;

                                if (EElementState.eGPRemovedElement == uidElement.ElementState)
                                {
                                    if (EElementType.eImage == uidElement.ElementType)
                                    {
                                        fpElement.Uid = string.Empty;

                                        double dOpacity = uidElement.ElementOpacity;

                                        pathProp.SetOpacity(dOpacity);
                                    }
                                }
                            }
                        } //done with path element
                    }//done with canvas element
                    if (!GPResult.FAILED(gpOperationResult))
                    {
                        gpOperationResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "GPRemoveAllImageFilter_EnableImage(Canvas)" + ex.ToString();
            }
            return gpOperationResult;
        }


        private void OnbuttonEnableImage_Click(Object sender, RoutedEventArgs e)
        {
            // Click handler for the include action, attached by UpdatePagesUI. It takes a snapshot
            // of the current selection, disables the button, starts the include worker if none is
            // running and queues the selection. A null selection queues nothing and leaves the
            // button as it was. The GPResult stays local to this handler.
            GPResult gpResult = new GPResult();
            try
            {
                List<uint> arrSelectedElements;
                if (!GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedElements)))
                {
                    if (null == arrSelectedElements)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid SelectedElements";
                    }
                    else
                    {
                        // Disabled here on the UI thread. The worker re-enables it through
                        // UpdatePagesUI only when its fresh selection is non-empty.
                        _btnActionableControlImage.IsEnabled = false;
                        if (null == _threadInclude)
                        {
                            _threadInclude = new Thread(new ThreadStart(IncludeImageOnThread));
                            _threadInclude.IsBackground = true;
                            _threadInclude.SetApartmentState(ApartmentState.STA);
                            _threadInclude.Start();
                        }
                        SyncIncludeRequest(EActionType.eIncludedImage_AddRequest, ref arrSelectedElements);
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + ex.ToString();
            }
        }
        private void OnbuttonRemoveImage_Click(object sender, RoutedEventArgs e)
        {
            // Remove-action counterpart of OnbuttonEnableImage_Click, attached in
            // PopulateUIElements and by UpdatePagesUI. It feeds RemoveImageOnThread through the
            // remove queue, which shares _LockObject.
            GPResult gpResult = new GPResult();
            try
            {
                List<uint> arrSelectedElements;
                if (!GPResult.FAILED(gpResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedElements)))
                {
                    if (null == arrSelectedElements)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid SelectedElements";
                    }
                    else
                    {
                        _btnActionableControlImage.IsEnabled = false;
                        if (null == _threadRemove)
                        {
                            _threadRemove = new Thread(new ThreadStart(RemoveImageOnThread));
                            _threadRemove.IsBackground = true;
                            _threadRemove.SetApartmentState(ApartmentState.STA);
                            _threadRemove.Start();
                        }
                        SyncRemoveRequest(EActionType.eRemovedImage_AddRequest, ref arrSelectedElements);
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Long-lived worker for remove requests; each pass serves one queued selection. The first
        /// failed result ends the loop and the thread, and the next request starts a new one.
        /// </summary>
        private void RemoveImageOnThread()
        {
            GPResult gpOperationResult = new GPResult();
            try
            {
                do
                {
                    // Waits until a click has queued a selection. SyncRemoveRequest resets the
                    // event when it takes the last queued selection.
                    _lockRemove.WaitOne();
                    List<uint> arrSelectedElements = null;
                    SyncRemoveRequest(EActionType.eRemovedImage_RemoveRequest, ref arrSelectedElements);
                    List<uint> arrPages = new List<uint>(); //Pages for which Image Filter is called

                    // Only pages listed in _IncludedImage are fetched and faded. Other selected
                    // pages, such as pages with no image, are skipped and left out of arrPages. A
                    // break inside this loop leaves only the page loop, so the escape, the UI
                    // refresh and the commit still run for the pages gathered so far.
                    for (int nIndex = 0; nIndex < arrSelectedElements.Count; nIndex++)
                    {
                        uint unPageIndex = (uint)arrSelectedElements[nIndex];

                        //Get the page and pass it to inner method
                        bool bIsIncludedImage = false;
                        lock (_LockObject)
                        {
                            bIsIncludedImage = _IncludedImage.Contains(unPageIndex);
                        }

                        //Remove Image
                        if (bIsIncludedImage)
                        {
                            arrPages.Add(unPageIndex);
                            IGPFixedPage pageFixed = null;
                            uint unPageID = 0;
                            if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.XPSDocument.GetPage(unPageIndex, out pageFixed, out unPageID)))
                                break;

                            if (GPResult.FAILED(gpOperationResult = RemoveImage(pageFixed)))
                                break;

                            // S_FALSE means the page Uid starts with GPRM_ and nothing was
                            // changed, so the document page and the lists stay as they are.
                            if (GPResult.S_FALSE != gpOperationResult.ErrorCode)
                            {
                                if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.XPSDocument.UpdatePage(unPageIndex, pageFixed)))
                                    break;

                                // The page moves from _IncludedImage to _RemovedImage only after
                                // the document update succeeds, so the action offered for it
                                // switches to include.
                                lock(_LockObject)
                                {
                                    _RemovedImage.Add(unPageIndex);
                                    _IncludedImage.Remove(unPageIndex);
                                }
                            }
                        }
                    } //Done with Sync request

                    if (null == _igpRemoveTextEsc)
                    {
                        if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                            break;
                    }

                    // GPRemoveAllTextFilter receives false and the handled page numbers through
                    // its SetSelection escape.
                    object[] objData = new object[2];
                    objData[0] = false;
                    objData[1] = arrPages;
                    if (GPResult.FAILED(gpOperationResult = _igpRemoveTextEsc.Escape((int)EGPEscape.EGPEscape_SetSelection, objData)))
                        break;

                    // The service type is flipped after every request, whatever happened to each
                    // page: remove becomes include and include becomes remove. The refresh posted
                    // below shows that flipped action.
                    if (FilterServiceType.ObjectIncludingService == _filterServiceType)
                    {
                        _filterServiceType = FilterServiceType.ObjectRemovingService;
                    }
                    else
                    {
                        _filterServiceType = FilterServiceType.ObjectIncludingService;
                    }

                    // The selection is read again because it may have changed while pages were
                    // processed. An empty or null selection sends a disabled refresh.
                    if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedElements)))
                        break;

                    bool bReqService = true;
                    if (null == arrSelectedElements || 0 >= arrSelectedElements.Count)
                        bReqService = false;

                    // BeginInvoke posts the refresh to the UI thread without waiting. This worker
                    // does not own the WPF controls and cannot change them directly.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdatePagesUI), _filterServiceType, arrSelectedElements, bReqService);

                    // A failed commit ends the do-while loop and the thread.
                    gpOperationResult = _igpFilterCommunicator.XPSDocument.CommitChanges();

                } while (!GPResult.FAILED(gpOperationResult));
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "RemoveImageOnThread(...) :- " + ex.ToString();
            }
            finally
            {
                // Lets the next remove request start a new worker.
                _threadRemove = null;
            }
        }

        private GPResult SyncWithRemoveElementFilter(uint unPageIndex, bool bIsRemove)
        {
            // Applies a change made by another filter to one page. With bIsRemove true the page is
            // filed under _RemovedImage and the action becomes include; false does the reverse. It
            // then passes the page to GPRemoveAllTextFilter, posts an enabled UI refresh for that
            // page alone and commits. For example, if page 4 was removed elsewhere, it moves from
            // _IncludedImage to _RemovedImage and the button offers include.
            GPResult gpOperationResult = new GPResult();
            try
            {
                if (bIsRemove)
                {
                    lock (_LockObject)
                    {
                        _RemovedImage.Add(unPageIndex);
                        _IncludedImage.Remove(unPageIndex);
                    }
                    _filterServiceType = FilterServiceType.ObjectIncludingService;
                }
                else
                {
                    lock (_LockObject)
                    {
                        _IncludedImage.Add(unPageIndex);
                        _RemovedImage.Remove(unPageIndex);
                    }
                    _filterServiceType = FilterServiceType.ObjectRemovingService;
                }
                //Invalidate Remove Text Filter
                if (null != _igpRemoveTextEsc || !GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                {
                    object[] objData = new object[2];
                    objData[0] = false;
                    List<uint> arrPages = new List<uint>();
                    arrPages.Add(unPageIndex);
                    objData[1] = arrPages;
                    if (!GPResult.FAILED(gpOperationResult = _igpRemoveTextEsc.Escape((int)EGPEscape.EGPEscape_SetSelection, objData)))
                    {
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdatePagesUI), _filterServiceType, arrPages, true);
                        // The commit result is returned to Escape, which then replaces it with
                        // S_OK.
                        GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.XPSDocument.CommitChanges());
                    }
                }
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "SyncWithRemoveElementFilter(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        private void IncludeImageOnThread()
        {
            // Include-side counterpart of RemoveImageOnThread. It waits on _lockInclude, restores
            // pages listed in _RemovedImage through EnableImage and moves them to _IncludedImage.
            // It then runs the same text-filter escape, service flip, UI refresh and commit. Its
            // queue uses _LockIncludeObject, but the page lists still use _LockObject. The thread
            // ends on a failed commit or one of the failures that break out of the do-while loop.
            GPResult gpOperationResult = new GPResult();
            try
            {
                do
                {
                    _lockInclude.WaitOne();
                    List<uint> arrSelectedElements = null;
                    SyncIncludeRequest(EActionType.eIncludedImage_RemoveRequest, ref arrSelectedElements);
                    List<uint> arrPages = new List<uint>(); //Pages for which Image Filter is called

                    for (int nIndex = 0; nIndex < arrSelectedElements.Count; nIndex++)
                    {
                        uint unPageIndex = (uint)arrSelectedElements[nIndex];

                        //Get the page and pass it to inner method
                        bool bIsRemovedImage = false;
                        // Pages not in _RemovedImage, such as pages never faded, are skipped and
                        // are not reported to the text filter.
                        lock (_LockObject)
                        {
                            bIsRemovedImage = _RemovedImage.Contains(unPageIndex);
                        }
                        //Include Image
                        if (bIsRemovedImage)
                        {
                            arrPages.Add(unPageIndex);
                            IGPFixedPage pageFixed = null;
                            uint unPageID = 0;
                            if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.XPSDocument.GetPage(unPageIndex, out pageFixed, out unPageID)))
                                break;
                            if (GPResult.FAILED(gpOperationResult = EnableImage(pageFixed)))
                                break;

                            // S_FALSE comes back for a page whose own Uid starts with GPRM_. Such
                            // a page stays in _RemovedImage.
                            if (GPResult.S_FALSE != gpOperationResult.ErrorCode)
                            {
                                if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.XPSDocument.UpdatePage(unPageIndex, pageFixed)))
                                    break;

                                lock (_LockObject)
                                {
                                    _IncludedImage.Add(unPageIndex);
                                    _RemovedImage.Remove(unPageIndex);
                                }
                            }
                        }
                    } //Done with Sync request

                    if (null == _igpRemoveTextEsc)
                    {
                        if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpRemoveTextEsc)))
                            break;
                    }

                    object[] objData = new object[2];
                    objData[0] = false;
                    objData[1] = arrPages;
                    if (GPResult.FAILED(gpOperationResult = _igpRemoveTextEsc.Escape((int)EGPEscape.EGPEscape_SetSelection, objData)))
                        break;

                    if (FilterServiceType.ObjectIncludingService == _filterServiceType)
                    {
                        _filterServiceType = FilterServiceType.ObjectRemovingService;
                    }
                    else
                    {
                        _filterServiceType = FilterServiceType.ObjectIncludingService;
                    }

                    if (GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetSelectedPages(out arrSelectedElements)))
                        break;

                    bool bReqService = true;
                    if (null == arrSelectedElements || 0 >= arrSelectedElements.Count)
                        bReqService = false;

                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdatePagesUI), _filterServiceType, arrSelectedElements, bReqService);

                    gpOperationResult = _igpFilterCommunicator.XPSDocument.CommitChanges();

                } while (!GPResult.FAILED(gpOperationResult));
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "IncludeImageOnThread(...) :- " + ex.ToString();
            }
            finally
            {
                // Lets the next include request start a new worker.
                _threadInclude = null;
            }
        }
        private void SyncIncludeRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            // Same queue-and-event hand-off as SyncRemoveRequest, with no completion state. Trace:
            // two quick clicks queue A and then B, and the event is set on A. The worker takes A
            // with one selection still left, so the event stays set. It then takes B, the queue is
            // empty, the event is reset and the worker blocks.
            lock (_LockIncludeObject)
            {
                switch (eAction)
                {
                    case EActionType.eIncludedImage_AddRequest:
                        _IncludeImageQueue.Enqueue(inoutSelectedPages);
                        if (1 == _IncludeImageQueue.Count)
                            _lockInclude.Set();
                        break;

                    case EActionType.eIncludedImage_RemoveRequest:
                        inoutSelectedPages = _IncludeImageQueue.Dequeue();
                        // Resetting here and setting only on the first enqueue keeps the event set
                        // exactly while selections are waiting.
                        if (_IncludeImageQueue.Count == 0) // if queue is empty put the lock
                            _lockInclude.Reset();
                        break;
                }
            }
        }

        private void SyncRemoveRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            // Locks _LockObject rather than a queue-specific object, so queueing a remove request
            // waits for any cache-list or page-queue operation in progress.
            lock (_LockObject)
            {
                switch (eAction)
                {
                    case EActionType.eRemovedImage_AddRequest:
                        _RemoveImageQueue.Enqueue(inoutSelectedPages);
                        if (1 == _RemoveImageQueue.Count)
                            _lockRemove.Set();
                        break;

                    case EActionType.eRemovedImage_RemoveRequest:
                        // Dequeue would throw on an empty queue. The worker reaches this call only
                        // after an enqueue has set _lockRemove.
                        inoutSelectedPages = _RemoveImageQueue.Dequeue();
                        if (_RemoveImageQueue.Count == 0) // if queue is empty put the lock
                            _lockRemove.Reset();
                        break;
                }
            }
        }
        //UI Thread
        private GPResult UpdatePagesUI(FilterServiceType serviceType, List<uint> selectedElements, bool bReqService)
        {
            // Runs on the UI thread through UpdateUIDel and applies a service type and enabled
            // state to both controls. With bReqService true it enables them and rewires Click to
            // the matching handler. With false it disables them and swaps only the disabled images
            // and the tooltip, leaving handlers, Uid and header unchanged.
            GPResult gpOperationResult = new GPResult();
            try
            {
                if (bReqService)//if there are any pages selected, then enable the context menu
                {
                    _btnActionableControlImage.IsEnabled = true;
                    _miImageFilter.IsEnabled = true;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlImage.Background = _brushIncludeImageAction;
                            _miImageFilter.Tag = _brushIncludeImageForCM;
                            _btnActionableControlImage.Uid = TalriVo.Properties.Resources.IDS_REMIMGFILTER_INCLUDEIMAGE_TEXT;
                            _btnActionableControlImage.ToolTip = TalriVo.Properties.Resources.IDS_REMIMGFILTER_INCLUDEIMAGE_TEXT;
                            // Both handlers are detached before one is attached. Detaching a
                            // handler that is not attached does nothing, so after any number of
                            // refreshes just one of the two handlers is attached.
                            _btnActionableControlImage.Click -= OnbuttonRemoveImage_Click;
                            _btnActionableControlImage.Click -= OnbuttonEnableImage_Click;
                                  _btnActionableControlImage.Click += OnbuttonEnableImage_Click;
                            _miImageFilter.Header = TalriVo.Properties.Resources.IDS_REMIMGFILTER_INCLUDEIMAGE_TEXT;
                            _miImageFilter.Click -= OnbuttonRemoveImage_Click;
                            _miImageFilter.Click -= OnbuttonEnableImage_Click;
                                  _miImageFilter.Click += OnbuttonEnableImage_Click;

                            break;
                        case FilterServiceType.ObjectRemovingService:
                            _btnActionableControlImage.Background = _brushRemoveImageAction;
                            _miImageFilter.Tag = _brushRemoveImageForCM;
                            _btnActionableControlImage.Uid = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                            _btnActionableControlImage.ToolTip = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                            _btnActionableControlImage.Click -= OnbuttonRemoveImage_Click;
                            _btnActionableControlImage.Click -= OnbuttonEnableImage_Click;
                                  _btnActionableControlImage.Click += OnbuttonRemoveImage_Click;
                            _miImageFilter.Header = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                            _miImageFilter.Click -= OnbuttonRemoveImage_Click;
                            _miImageFilter.Click -= OnbuttonEnableImage_Click;
                                  _miImageFilter.Click += OnbuttonRemoveImage_Click;
                            break;
                    }
                }
                else
                {
                    _btnActionableControlImage.IsEnabled = false;
                    _miImageFilter.IsEnabled = false;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlImage.Background = _brushIncludeDisabledImage;
                            _miImageFilter.Tag = _brushDisabledIncludeImageForCM;
                            _btnActionableControlImage.ToolTip = TalriVo.Properties.Resources.IDS_REMIMGFILTER_INCLUDEIMAGE_TEXT;
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            _btnActionableControlImage.Background = _brushRemoveDisabledImage;
                            _miImageFilter.Tag = _brushDisabledRemoveImageForCM;
                            _btnActionableControlImage.ToolTip = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        private static GPResult GpListCompare(List<uint> rightList, List<uint> leftList)
        {
            // Order-sensitive equality: S_OK only when both lists have the same length and the
            // same value at each index. {1,2} against {1,2} gives S_OK, {1,2} against {2,1} gives
            // E_FAIL, and two empty lists give S_OK.
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.S_OK;

            if (leftList.Count == rightList.Count)
            {
                for (int nIndex = 0; nIndex < rightList.Count; nIndex++)
                {
                    if (leftList[nIndex] != rightList[nIndex])
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        break;
                    }
                }
            }
            else
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            return gpResult;
        }

        #endregion

        #region IGPPipelineFilter Interface Member functions

        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            // Stores the communicator and requests the reader, then the writer only if the reader
            // request worked. The writer's result is what is returned. EnablePagesUINotifyEvents
            // is set whether or not the writer request succeeded. A null communicator returns
            // E_INVALIDARG and leaves every field unset.
            GPResult gpOperationResult = new GPResult();
            try
            {
                if (null == iFilterCommunicator)
                {
                    gpOperationResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpOperationResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpFilterCommunicator = iFilterCommunicator;
                    if (!GPResult.FAILED(gpOperationResult = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                    {
                        gpOperationResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                        iFilterCommunicator.EnablePagesUINotifyEvents = true;//enable Opacity filter's IGPEscape interface function for this filter
                    }
                }
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        public GPResult PopulateUIElements(out List<MIREVO.GPUIElement> uiElementsList)
        {
            // Builds the button and the menu item with their eight image brushes and returns them
            // as two GPUIElement entries: the action button and the context-menu item, both at
            // position 0. They start in the enabled remove state. Only the button is wired to a
            // click handler here; the menu item gets one on the first enabled UpdatePagesUI call.
            GPResult gpOperationResult = new GPResult();
            uiElementsList = null;
            try
            {
                // Pack URIs resolve images that are compiled as resources into the GPPresentation
                // assembly.
                Uri uriRemoveImageCM = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/image-remove.png", UriKind.RelativeOrAbsolute);
                Uri uriIncludeImageCM = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/image-include.png", UriKind.RelativeOrAbsolute);
                Uri uriDisabledRemoveImageCM = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/disabled-image-remove.png", UriKind.RelativeOrAbsolute);
                Uri uriDisabledIncludeImageCM = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/disabled-image-include.png", UriKind.RelativeOrAbsolute);
                Uri uriRemoveImageAction = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/Image-removeActionControl.png", UriKind.RelativeOrAbsolute);
                Uri uriIncludeImageAction = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/Image-includeActionControl.png", UriKind.RelativeOrAbsolute);
                Uri uriRemoveDisabledImage = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/image-remove-disabled.png", UriKind.RelativeOrAbsolute);
                Uri uriIncludeDisabledImage = new Uri(@"Pack://application:,,,/GPPresentation;Component/Images/image-incluce-disabled.png", UriKind.RelativeOrAbsolute);

                uiElementsList = new List<MIREVO.GPUIElement>();

                _btnActionableControlImage = new Button();

                _miImageFilter = new MenuItem();
                _miImageFilter.Header = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;

                /* For Actionable control button*/
                BitmapImage bitmapActionRemoveImage = new BitmapImage();
                // Property changes on a BitmapImage must come between BeginInit and EndInit, and
                // EndInit starts loading from UriSource. Nearest-neighbour scaling and aliased
                // edges keep the small icons sharp.
                bitmapActionRemoveImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapActionRemoveImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapActionRemoveImage, EdgeMode.Aliased);
                // This bitmap and the next load the context-menu images, and they end up in the
                // ForCM brushes, not in the action brushes.
                bitmapActionRemoveImage.UriSource = uriRemoveImageCM;
                bitmapActionRemoveImage.EndInit();

                BitmapImage bitmapActionIncludeImage = new BitmapImage();
                bitmapActionIncludeImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapActionIncludeImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapActionIncludeImage, EdgeMode.Aliased);
                bitmapActionIncludeImage.UriSource = uriIncludeImageCM;
                bitmapActionIncludeImage.EndInit();

                /* For Action button*/
                BitmapImage bitmapRemoveImageActionBtn = new BitmapImage();
                bitmapRemoveImageActionBtn.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapRemoveImageActionBtn, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapRemoveImageActionBtn, EdgeMode.Aliased);
                bitmapRemoveImageActionBtn.UriSource = uriRemoveImageAction;
                bitmapRemoveImageActionBtn.EndInit();

                BitmapImage bitmapIncludeImageActionBtn = new BitmapImage();
                bitmapIncludeImageActionBtn.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapIncludeImageActionBtn, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapIncludeImageActionBtn, EdgeMode.Aliased);
                bitmapIncludeImageActionBtn.UriSource = uriIncludeImageAction;
                bitmapIncludeImageActionBtn.EndInit();

                BitmapImage bitmapDisabledActionRemoveImage = new BitmapImage();
                bitmapDisabledActionRemoveImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapDisabledActionRemoveImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapDisabledActionRemoveImage, EdgeMode.Aliased);
                bitmapDisabledActionRemoveImage.UriSource = uriDisabledRemoveImageCM;
                bitmapDisabledActionRemoveImage.EndInit();

                BitmapImage bitmapDisabledActionIncludeImage = new BitmapImage();
                bitmapDisabledActionIncludeImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapDisabledActionIncludeImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapDisabledActionIncludeImage, EdgeMode.Aliased);
                bitmapDisabledActionIncludeImage.UriSource = uriDisabledIncludeImageCM;
                bitmapDisabledActionIncludeImage.EndInit();

                BitmapImage bitmapRemoveDisabledImage = new BitmapImage();
                bitmapRemoveDisabledImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapRemoveDisabledImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapRemoveDisabledImage, EdgeMode.Aliased);
                bitmapRemoveDisabledImage.UriSource = uriRemoveDisabledImage;
                bitmapRemoveDisabledImage.EndInit();

                BitmapImage bitmapIncludeDisabledImage = new BitmapImage();
                bitmapIncludeDisabledImage.BeginInit();
                RenderOptions.SetBitmapScalingMode(bitmapIncludeDisabledImage, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bitmapIncludeDisabledImage, EdgeMode.Aliased);
                bitmapIncludeDisabledImage.UriSource = uriIncludeDisabledImage;
                bitmapIncludeDisabledImage.EndInit();

                _brushRemoveImageForCM = new ImageBrush(bitmapActionRemoveImage);
                _brushIncludeImageForCM = new ImageBrush(bitmapActionIncludeImage);
                _brushDisabledRemoveImageForCM = new ImageBrush(bitmapDisabledActionRemoveImage);
                _brushDisabledIncludeImageForCM = new ImageBrush(bitmapDisabledActionIncludeImage);

                _brushRemoveImageAction = new ImageBrush(bitmapRemoveImageActionBtn);
                _brushIncludeImageAction = new ImageBrush(bitmapIncludeImageActionBtn);
                _brushRemoveDisabledImage = new ImageBrush(bitmapRemoveDisabledImage);
                _brushIncludeDisabledImage = new ImageBrush(bitmapIncludeDisabledImage);

                // The initial look matches the default ObjectRemovingService value of
                // _filterServiceType.
                _btnActionableControlImage.Background = _brushRemoveImageAction;
                _btnActionableControlImage.ToolTip = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                _miImageFilter.Tag = _brushRemoveImageForCM;

                _btnActionableControlImage.Click += OnbuttonRemoveImage_Click;

                MIREVO.GPUIElement actionControlButton = new MIREVO.GPUIElement();
                actionControlButton.eUILocation = MIREVO.EUIElementsLocation.eHomeViewAction;
                actionControlButton.nPositionIndex = 0;//at zero position
                actionControlButton.nSignature = 5653;
                actionControlButton.strDropDownWindowName = "0x1615";
                actionControlButton.uiElement = _btnActionableControlImage;

                MIREVO.GPUIElement menuIemElement = new MIREVO.GPUIElement();
                menuIemElement.eUILocation = MIREVO.EUIElementsLocation.eHomeViewContextMenu;
                menuIemElement.nPositionIndex = 0;//at zero position
                menuIemElement.strDropDownWindowName = "0x1615";
                menuIemElement.nSignature = 5653;
                menuIemElement.uiElement = _miImageFilter;

                uiElementsList.Add(actionControlButton);
                uiElementsList.Add(menuIemElement);

                gpOperationResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "PopulateUIElements(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }

        public GPResult ShutdownFilter()
        {
            // Only raises the flag. StartOperation finishes its current part and stops before the
            // next read. The workers and the cache thread are not signalled here.
            GPResult gpOperationResult = new GPResult();
            try
            {
                _bShutdownFilter = true;

                gpOperationResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        public GPResult StartOperation()
        {
            // Pipeline-thread loop. It reads parts until shutdown, a failed read, a null part or a
            // failed handler, and passes FDS and FD parts straight on, while pages also go to the
            // cache. FilterFinished then receives the last result, so the cache is completed only
            // when the loop ended without a failure. For example, a read that succeeds with null
            // data ends the loop and completes the cache.
            GPResult gpOperationResult = new GPResult();
            try
            {
                IGPXPSData igpData = null;
                while (!_bShutdownFilter)
                {
                    if (GPResult.FAILED(gpOperationResult = _igpQueueReader.GetParts(out igpData)) || (null == igpData))
                        break;

                    if (GPXPSPartType.eFDS == igpData.PartType)//part is FDS
                    {
                        IGPFixedDocumentSequence iDFS = igpData.XPSPart as IGPFixedDocumentSequence;
                        if (GPResult.FAILED(gpOperationResult = ProcessFDS(iDFS)))
                            break;
                    }
                    else if (GPXPSPartType.eFD == igpData.PartType)//part is FD
                    {
                        IGPFixedDocument iDF = igpData.XPSPart as IGPFixedDocument;
                        if (GPResult.FAILED(gpOperationResult = ProcessFD(iDF)))
                            break;
                    }
                    else if (GPXPSPartType.eFP == igpData.PartType)//part is FP
                    {
                        IGPFixedPage iFP = igpData.XPSPart as IGPFixedPage;
                        if (GPResult.FAILED(gpOperationResult = ProcessFP(iFP)))
                            break;
                    }
                    else
                    {   //Exit on invalid operation
                        // Any other part type stops the loop with E_FAIL, which also keeps the
                        // cache from being marked complete.
                        gpOperationResult.ErrorCode = GPResult.E_FAIL;
                        gpOperationResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    igpData = null;
                }
                FilterFinished(gpOperationResult);
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        //UI thread
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            // Called with the current selection. It works out which action the controls should
            // offer and posts the private UpdatePagesUI to the dispatcher. A removed-image page
            // anywhere in the selection makes include win, and a page in _RemovedPages disables
            // the controls. Trace: for {2,5}, with 2 in _IncludedImage and 5 in _RemovedImage,
            // page 2 gives remove, then page 5 gives include, enabled.
            GPResult gpOperationResult = new GPResult();
            gpOperationResult.ErrorCode = GPResult.S_FALSE;
            bool bReqService = false;

            try
            {
                // An empty or null selection posts a disabled refresh that keeps the current
                // service type.
                if (null == selectedPagesList || 0 >= selectedPagesList.Count)
                {
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdatePagesUI), _filterServiceType, selectedPagesList, bReqService);
                }
                else
                {   //Find out which action to perform on UI buttons for SelectedElements

                    bool bIsInclude = false; //Flag for included pages
                    bool bIsRemovedPage = false;    //Flag for removed pages
                    bool bProceed = true;
                    if (EGPUpdateLocation.EGP_UPDATE_PRINT_PREVIEW == eLocation)//the preview document was updated
                    {
                        // When a print-preview update brings exactly the pages last stored by an
                        // escape, escape ids 3, 5 and 0 suppress the refresh and leave _nEscapeId
                        // as it is. Other ids first merge those pages into _RemovedPages or take
                        // them out of it.
                        if (GPResult.SUCCEEDED(gpOperationResult = GpListCompare(selectedPagesList, _UpdatedPages)))
                        {
                            //For selectAll & IncludeImage control OoO. No page is exempted.
                            if (3 == _nEscapeId || 5 == _nEscapeId || 0 == _nEscapeId)
                            {
                                bProceed = false;
                            }
                            //For ShowAll, Merge _UpdatePages with _RemovedPage
                            else if (!_IsIncludeOperation)
                            {
                                lock (_LockObject)
                                    _RemovedPages.AddRange(_UpdatedPages);
                            }
                            else
                            {
                                //For IncludeImage all Update pages are not removed from _RemovedPages List.
                                lock (_LockObject)
                                    for (int nIndex = 0; nIndex < _UpdatedPages.Count; nIndex++)
                                        _RemovedPages.Remove(_UpdatedPages[nIndex]);
                            }
                        }
                        // For any print-preview update that goes ahead, the selection passed in is
                        // replaced by the communicator's current one.
                        if (bProceed && GPResult.FAILED(gpOperationResult = _igpFilterCommunicator.GetSelectedPages(out selectedPagesList)))
                            bProceed = false;
                    }

                    if (bProceed)
                    {
                        for (int nIndex = 0; nIndex < selectedPagesList.Count; nIndex++)
                        {
                            uint pageNoIndex = (uint)selectedPagesList[nIndex];//get the SelectedElement

                            if (!bIsRemovedPage)
                            {
                                // bIsRemovedPage latches. Once one removed page is seen it stays
                                // true, and it forces bReqService false after the loop.
                                if (_RemovedPages.Contains(pageNoIndex))
                                {
                                    bIsRemovedPage = true;
                                }
                            }

                            // Include beats remove. Once bIsInclude is set, later pages from
                            // _IncludedImage cannot switch the type back.
                            if (_RemovedImage.Contains(pageNoIndex))
                            {
                                _filterServiceType = FilterServiceType.ObjectIncludingService; //include operation is possible
                                bIsInclude = true;
                                bReqService = true; //reqeust the service
                            }
                            else if (!bIsInclude && _IncludedImage.Contains(pageNoIndex))
                            {
                                _filterServiceType = FilterServiceType.ObjectRemovingService; //remove operation is possible
                                bReqService = true; //reqeust the service
                            }
                            else if (!bIsInclude && !_IncludedImage.Contains(pageNoIndex) && !bIsRemovedPage && false == bReqService)
                            {
                                // A page with no known image sets the disabled remove state only
                                // while nothing earlier has enabled a service. For example, {3}
                                // with page 3 in no list gives remove, disabled.
                                _filterServiceType = FilterServiceType.ObjectRemovingService; //remove operation is possible
                                bReqService = false; //UnAvailable Service
                            }
                        }

                        if (bIsRemovedPage)
                            bReqService = false;

                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new UpdateUIDel(UpdatePagesUI), _filterServiceType, selectedPagesList, bReqService);
                        // Reset to 0, which is one of the ids that suppress a matching
                        // print-preview refresh, until the next Escape call records a new id.
                        _nEscapeId = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        public GPResult UpdateElementsUI(MIREVO.GPPageSelectedElements gpSelectedElements)
        {
            // Element-level selection updates are not handled here, and the call always returns
            // E_NOTIMPL.
            GPResult gpOperationResult = new GPResult();
            gpOperationResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpOperationResult;
        }
        #endregion

        #region IGPEscape Interface Member functions
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            // Entry point for other filters. Every call records its id in _nEscapeId, including
            // ids not handled below. The call returns S_OK unless an exception is thrown, so
            // results of the handled cases do not reach the caller. Parameters are cast without
            // checks, so a missing element or a wrong type throws and becomes E_EXCEPTION.
            GPResult gpOperationResult = new GPResult();
            try
            {
                _nEscapeId = nEscapeID; //Save the escapeID
                switch (nEscapeID)
                {
                    case (int)EGPEscape.EGPEscape_GPFilteredList:
                    {
                        // objParameters[1] is the page list, and objParameters[0] is the include
                        // flag that UpdatePagesUI uses on its next print-preview update. The list
                        // reference is stored, not a copy.
                        _UpdatedPages = (List<uint>)objParameters[1];

                        _IsIncludeOperation =  (bool)objParameters[0];

                        break;
                    }
                    case (int)EGPEscape.EGPEscape_ResetTextActionableControl://Include image is performed
                    {
                        // CheckAccess tells whether the caller is on the button's UI thread.
                        // Otherwise Invoke blocks until the dispatcher has run the disable.
                        if (_btnActionableControlImage.CheckAccess())
                        {
                            if (!GPResult.FAILED(gpOperationResult = DisableImageActionableControlButton()))
                                break; //break only when success
                        }
                        else
                        {   //Need to invoke from the UI thread
                            _igpFilterCommunicator.UIDispatcher.Invoke(new DisableUIButton(DisableImageActionableControlButton));
                        }
                        break;
                    }
                    case (int)EGPEscape.EGPEscape_RestorePageThumbnailImage:
                    {
                        _UpdatedPages = (List<uint>)objParameters[1];

                        _IsIncludeOperation = (bool)objParameters[0];
                        break;
                    }
                    case (int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest:
                    {
                        // objParameters[0] must be a boxed uint and objParameters[1] a boxed bool,
                        // because unboxing to any other type throws.
                        uint unPageIndex = (uint)objParameters[0];
                        bool bIsRemove = (bool)objParameters[1];

                        MIREVO.GPResult.FAILED(gpOperationResult = SyncWithRemoveElementFilter(unPageIndex, bIsRemove));
                        break;
                    }
                }
                gpOperationResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                gpOperationResult.ErrorMessage = "Escape(...) :- " + ex.ToString();
            }
            return gpOperationResult;
        }
        private GPResult DisableImageActionableControlButton()
        {
                // Disables both controls and shows the disabled images for the current service
                // type. Unlike the disabled branch of UpdatePagesUI, it also resets the menu
                // header, but it leaves the tooltip and the Click handlers as they were.
                GPResult gpOperationResult = new GPResult();
                try
                {
                    _btnActionableControlImage.IsEnabled = false;
                    _miImageFilter.IsEnabled = false;

                    switch (_filterServiceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlImage.Background = _brushIncludeDisabledImage;
                            _miImageFilter.Tag = _brushDisabledIncludeImageForCM;
                            _miImageFilter.Header = TalriVo.Properties.Resources.IDS_REMIMGFILTER_INCLUDEIMAGE_TEXT;
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            _btnActionableControlImage.Background = _brushRemoveDisabledImage;
                            _miImageFilter.Tag = _brushDisabledRemoveImageForCM;
                            _miImageFilter.Header = TalriVo.Properties.Resources.IDS_REMIMGFILTER_REMOVEIMG_TEXT;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    gpOperationResult.ErrorCode = GPResult.E_EXCEPTION;
                    gpOperationResult.ErrorMessage = "DisableImageActionableControlButton(...) :- " + ex.ToString();
                }
                return gpOperationResult;
        }
        #endregion

        #region IDisposable Interface Member functions
        protected virtual void Dispose(bool disposing)
        {
            // Closes the three ManualResetEvent handles when called through Dispose().
            if (disposing)
            {
                _lockRemove.Close();
                _lockInclude.Close();
                _QueueRWLock.Close();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Matches the private UpdatePagesUI so that it can be posted with BeginInvoke, with the
        /// arguments passed in this order.
        /// </summary>
        private delegate GPResult UpdateUIDel(FilterServiceType serviceType,
                                              /* Service Type */
                                              List<uint> arr 
                                              /* Array(of SelectedElements) for which service is raised & services can be performed. */
                                              , bool bReqService 
                                              /* 
                                               * if this is true, then the UI buttons need
                                               * to be enabled.
                                               * or else they need to be disabled.
                                               */);
        /// <summary>
        /// Lets Escape run DisableImageActionableControlButton synchronously on the UI thread
        /// through Invoke.
        /// </summary>
        private delegate GPResult DisableUIButton();
        #endregion
    }
}
