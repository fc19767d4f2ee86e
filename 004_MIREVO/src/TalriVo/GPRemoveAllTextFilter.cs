/*
 * Passes XPS document parts through a pipeline unchanged while recording the text state of each
 * page, and adds a toolbar button and a context-menu item that mark the text glyphs of the
 * selected pages as removed (opacity 0.1) or restore them. StartOperation reads parts from the
 * queue reader and forwards FDS, FD and FP parts to the writer. Each forwarded page is also queued
 * to a background thread, CreateFilterCacheList, which sorts page numbers into _IncludedText,
 * _RemovedText and _RemovedPages. A click queues the selected page list to a remove or include
 * worker thread. The worker rewrites glyph Uids and opacity through RemoveText or EnableText,
 * updates and commits the document, restores thumbnails through the image filter's escape, and
 * posts UpdatePagesUI to the UI dispatcher. The page lists, the pipeline queue and the remove
 * queue share _LockObject, and the code relies on InititalizeFilter running before StartOperation
 * and on PopulateUIElements running before any UI update.
 */
namespace TalriVo
{
    #region Usage
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using MIREVO;
    using GPUTIL;
    using System.Threading;
    using TalriVo.Properties;
    #endregion

    /// <summary>
    /// This filter extends the GPPipelineFilter
    /// </summary>
    internal class GPRemoveAllTextFilter : IGPPipelineFilter, IGPEscape, IDisposable
    {
        /// <summary>
        /// Holds the action the button and menu item currently offer: ObjectRemovingService means
        /// remove text and ObjectIncludingService means include text. It starts at removing to
        /// match the controls built in PopulateUIElements, and it is switched by the worker
        /// threads, by SyncWithRemoveElementFilter and by the public UpdatePagesUI.
        /// </summary>
        private FilterServiceType _filterServiceType = FilterServiceType.ObjectRemovingService;
        /// <summary>
        /// Set by ShutdownFilter. StartOperation checks it only between parts, so a GetParts call
        /// that is blocked is not interrupted.
        /// </summary>
        private bool _bShutdownFilter;
        #region PipelinedDataInterfaces
        /// <summary>
        /// Both are obtained in InititalizeFilter. StartOperation reads parts from the reader, and
        /// the Process methods forward them through the writer.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        private IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Host communicator, used for the selected pages, the XPS document, the UI dispatcher and
        /// the escape interfaces of other filters.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator;
        #endregion

        #region Private methods
        /// <summary>
        /// Set to true by EnableText whenever it restores a removed text glyph. EnableText returns
        /// S_FALSE while this is false.
        /// </summary>
        private bool _bIsChanged;
        /// <summary>
        /// The ForCM brushes go into the menu item's Tag, and the Action and DesabledText brushes
        /// become the button background. All of them are built in PopulateUIElements.
        /// </summary>
        private ImageBrush _brushRemoveTextForCM;
        private ImageBrush _brushIncludeTextForCM;
        private ImageBrush _brushDisabledRemoveTextForCM;
        private ImageBrush _brushDisabledIncludeTextForCM;
        private ImageBrush _brushRemoveTextAction;
        private ImageBrush _brushIncludeTextAction;
        private ImageBrush _brushRemoveDesabledText;
        private ImageBrush _brushIncludeDesabledText;

        /// <summary>
        /// Created in PopulateUIElements. Worker threads change these controls through the UI
        /// dispatcher rather than directly.
        /// </summary>
        private Button _btnActionableControlText;
        private MenuItem _miPageFilter;

        /// <summary>
        /// Worker threads for the two click actions. Each one is created lazily by its click
        /// handler and set back to null in the worker's finally block when its loop ends.
        /// </summary>
        private Thread _threadRemove;
        private Thread _threadInclude;
        /// <summary>
        /// Page lists waiting from include clicks. The queue is guarded by _LockIncludeObject and
        /// drained by IncludeTextOnThread.
        /// </summary>
        private Queue<List<uint>> _IncludeTextQueue = new Queue<List<uint>>();
        /// <summary>
        /// Page lists waiting from remove clicks. The queue is guarded by _LockObject and drained
        /// by RemoveTextOnThread.
        /// </summary>
        private Queue<List<uint>> _RemoveTextQueue = new Queue<List<uint>>();
        private object _LockIncludeObject = new object();
        /// <summary>
        /// Shared lock for the page-state lists, the remove queue and the pipeline page queue.
        /// </summary>
        private object _LockObject = new object();
        /// <summary>
        /// Signalled while _RemoveTextQueue holds entries: it is set when the queue goes from empty
        /// to one entry and reset when the last entry is taken. _lockInclude does the same for the
        /// include queue.
        /// </summary>
        private ManualResetEvent _lockRemove = new ManualResetEvent(false);
        private ManualResetEvent _lockInclude = new ManualResetEvent(false);
        /// <summary>
        /// Page numbers, counted from 1 as in ProcessFP, whose first glyph found does not carry a
        /// GPRM_ Uid. RemoveTextOnThread acts only on pages listed here.
        /// </summary>
        private List<uint> _IncludedText = new List<uint>();
        /// <summary>
        /// Page numbers whose text is marked removed; IncludeTextOnThread acts only on pages listed
        /// here. A page moves between this list and _IncludedText whenever a worker or
        /// SyncWithRemoveElementFilter changes it. Pages without any glyph appear in neither list.
        /// </summary>
        private List<uint> _RemovedText = new List<uint>();
        /// <summary>
        /// Page numbers whose page Uid starts with GPRM_, plus pages added by print-preview
        /// updates. If any selected page is listed here, the public UpdatePagesUI disables the
        /// controls.
        /// </summary>
        private List<uint> _RemovedPages = new List<uint>();
        /// <summary>
        /// Page list last handed over through Escape. In print-preview updates it is compared with
        /// the current selection.
        /// </summary>
        private List<uint> _UpdatedPages = new List<uint>();
        /// <summary>
        /// Running page counter. ProcessFP increments it before use, so the first page is numbered
        /// 1.
        /// </summary>
        private uint _unInitialPageIndex;
        /// <summary>
        /// Id of the last Escape call. It is reset to 0 after each UI update that the public
        /// UpdatePagesUI completes.
        /// </summary>
        private int _nEscapeId;
        /// <summary>
        /// Include flag from the last GPFilteredList or SetSelection escape. It decides whether
        /// matching print-preview pages are added to _RemovedPages or removed from it.
        /// </summary>
        private bool _IsIncludeOperation;

        /// <summary>
        /// Request kinds for SyncRemoveRequest and SyncIncludeRequest: an Add request queues a page
        /// list from a click, and a Remove request takes one off the queue on the worker thread.
        /// </summary>
        private enum EActionType
        {
            eRemovedText_RemoveRequest,
            eRemovedText_AddRequest,
            eIncludedText_RemoveRequest,
            eIncludedText_AddRequest
        }

        /// <summary>
        /// Signature of the private UpdatePagesUI overload, so that it can be posted to the UI
        /// dispatcher.
        /// </summary>
        private delegate GPResult UpdateUIDel(FilterServiceType serviceType, List<uint> arr, bool bReqService);

        /// <summary>
        /// Used by Escape to run DisableTextActionableControlButton synchronously on the UI
        /// dispatcher.
        /// </summary>
        private delegate GPResult DisableUIButton();
        #endregion

        #region Filter Services
        /// <summary>
        /// Process FixedDocumentSequence
        /// </summary>
        /// <param name="igpFDS">GPFixedDocumentSequence interface</param>
        /// <returns>GPResult</returns>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The part goes downstream unchanged. Any exception from the writer becomes
                // E_EXCEPTION, with the exception text in the message.
                gpResult = this._igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Process FixedDocument
        /// </summary>
        /// <param name="igpFD">GPFixedDocument interface</param>
        /// <returns>GPResult</returns>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Same pass-through as ProcessFDS, for a fixed document.
                gpResult = this._igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Background consumer of _requestPageQueue, started by ProcessFP. Each pass waits on
        /// _QueueRWLock and exits once SyncPipelineRequest has marked the queue completed;
        /// otherwise it takes one page and records its text state. A page with a GPRM_ page Uid
        /// goes to _RemovedPages. A page whose first glyph found has a GPRM_ Uid goes to
        /// _RemovedText, and any other page with a glyph goes to _IncludedText. A null page or a
        /// failed glyph search ends the thread, and the result stays local.
        /// </summary>
        private void CreateFilterCacheList()
        {
            GPResult gpResult = new GPResult();
            GPFPFixedPage oFP = null;

            try
            {
                while (true)
                {
                    this._QueueRWLock.WaitOne();

                    // This check comes before the dequeue because a completion signal can leave
                    // the event set while the queue is empty, and dequeuing then would throw.
                    if (this._bQueueCompleted)
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                        // Once every page has been taken, the queue object is dropped.
                        this._requestPageQueue = null;
                        break;
                    }

                    QUEUEDATA data;
                    data.fp = null;
                    data.unPageNumber = 0;
                    this.SyncPipelineRequest(ERequestType.eRemove, ref data);
                    // Stays ObjectNotPresent when the page has no glyph, and then the page is
                    // added to neither text list.
                    FilterServiceType fType = FilterServiceType.ObjectNotPresent;
                    oFP = data.fp;

                    if (null == oFP)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid fixedPageObject.";
                        break;
                    }

                    // Check if GP removed the pages
                    if (oFP.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        // Page-level removal is recorded apart from the text state; the same page
                        // still goes through the glyph check below.
                        lock (this._LockObject)
                        {
                            this._RemovedPages.Add(data.unPageNumber);
                        }
                    }

                    GPFPGlyphElement pageGlyph = null;
                    bool bIsGlpyhPresent = false;
                    // Only the first glyph in depth-first order decides the page's state. For
                    // example, a page whose first glyph has a GPRM_ Uid goes to _RemovedText even
                    // if later glyphs are unmarked.
                    if (GPResult.FAILED(gpResult = this.CheckGlyphAvailability(oFP, ref bIsGlpyhPresent, out pageGlyph)))
                    {
                        break;
                    }

                    if (bIsGlpyhPresent)
                    {
                        fType = FilterServiceType.ObjectRemovingService;
                        if (null != pageGlyph)
                        {
                            if (pageGlyph.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                            {
                                fType = FilterServiceType.ObjectIncludingService;
                            }
                        }
                    }

                    lock (this._LockObject)
                    {
                        if (FilterServiceType.ObjectIncludingService == fType)
                        {
                            this._RemovedText.Add(data.unPageNumber);
                        }
                        else if (FilterServiceType.ObjectRemovingService == fType)
                        {
                            this._IncludedText.Add(data.unPageNumber);
                        }
                    }

                    // The page object obtained in ProcessFP is disposed here once the page has
                    // been classified.
                    oFP.Dispose();
                    oFP = null;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateFilterCacheList(...) :- " + ex.ToString();
            }
        }        

        /// <summary>
        /// Checks for glyph object recursively
        /// </summary>
        /// <param name="fixedPageObject">GPFixedPage object</param>
        /// <param name="bIsGlpyhPresent">indicates whether GP Glyph element is present</param>
        /// <param name="pageGlyph">out page glyph element</param>
        /// <returns></returns>
        private GPResult CheckGlyphAvailability(GPFPFixedPage fixedPageObject,
            ref bool bIsGlpyhPresent,
            out GPFPGlyphElement pageGlyph)
        {
            // Depth-first search for the first glyph on the page, going into canvases through the
            // canvas overload. bIsGlpyhPresent is checked at the top of each pass, so once any
            // nested call finds a glyph every level stops. When an iterator was obtained the
            // method reports S_OK, and callers learn the outcome only through bIsGlpyhPresent and
            // pageGlyph.
            GPResult gpResult = new GPResult();
            pageGlyph = null;

            try
            {
                IGPFPIterator oIterator;
                if (!GPResult.FAILED(fixedPageObject.GetIterartor(out oIterator)))
                {
                    while (true)
                    {
                        GPFPElement pageElem;

                        if (bIsGlpyhPresent || GPResult.FAILED(gpResult = oIterator.GetNextElement(out pageElem)))
                        {
                            break;
                        }

                        // S_FALSE from GetNextElement marks the end of the elements. It is turned
                        // into S_OK so that the loop ends normally; the other walks below handle
                        // it the same way.
                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pageElem.GetElementType())
                        {
                            // pageGlyph is an out parameter of the nested call, so every canvas
                            // visited overwrites it. It keeps a glyph only when that call found
                            // one, and the next pass then breaks.
                            if (!GPResult.FAILED(gpResult = this.CheckGlyphAvailability((pageElem as GPFPCanvasElement), ref bIsGlpyhPresent, out pageGlyph)))
                            {
                                continue;
                            }

                            break;
                        }
                        else if (GPFPElementType.GPFPGlyph == pageElem.GetElementType())
                        {
                            bIsGlpyhPresent = true;
                            pageGlyph = (pageElem as GPFPGlyphElement);
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CheckForGlyphAvailability(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same search as the page overload, but over the children of a canvas. It calls itself for
        /// nested canvases.
        /// </summary>
        private GPResult CheckGlyphAvailability(GPFPCanvasElement pageCanvas,
             ref bool bIsGlpyhPresent,
             out GPFPGlyphElement pageGlyph)
        {
            GPResult gpResult = new GPResult();
            pageGlyph = null;

            try
            {
                IGPFPIterator oIterator;
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out oIterator)))
                {
                    while (true)
                    {
                        GPFPElement pageElem = null;

                        if (bIsGlpyhPresent || GPResult.FAILED(gpResult = oIterator.GetNextElement(out pageElem)))
                        {
                            break;
                        }

                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pageElem.GetElementType())
                        {
                            if (!GPResult.FAILED(gpResult = this.CheckGlyphAvailability((pageElem as GPFPCanvasElement), ref bIsGlpyhPresent, out pageGlyph)))
                            {
                                continue;
                            }

                            break;
                        }
                        else if (GPFPElementType.GPFPGlyph == pageElem.GetElementType())
                        {
                            bIsGlpyhPresent = true;
                            pageGlyph = (pageElem as GPFPGlyphElement);
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CheckForGlyphAvailability(...) :- " + ex.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Operations on the pipeline page queue, handled by SyncPipelineRequest.
        /// </summary>
        private enum ERequestType
        {
            eAdd,
            eRemove,
            eComplete
        }
        /// <summary>
        /// Pages forwarded by ProcessFP that are waiting to be classified by CreateFilterCacheList.
        /// The queue is guarded by _LockObject and set to null when the consumer finishes.
        /// </summary>
        private Queue<QUEUEDATA> _requestPageQueue = new Queue<QUEUEDATA>();
        /// <summary>
        /// Set while the page queue has entries or once completion is posted. Reset when the queue
        /// empties before completion.
        /// </summary>
        private ManualResetEvent _QueueRWLock = new ManualResetEvent(false);


        /// <summary>
        /// One queued page: the page object and its pipeline number, counted from 1.
        /// </summary>
        struct QUEUEDATA
        {
            public GPFPFixedPage fp;
            public uint unPageNumber;
        }

        /// <summary>
        /// Serves both sides of the page queue, all under _LockObject. Add sets the event when the
        /// queue goes from empty to one entry. Remove resets the event when the queue empties,
        /// unless completion was requested, in which case it marks the queue completed and leaves
        /// the event set. Complete marks the queue completed at once only if it is already empty.
        /// Example: pages 1 and 2 are added; the consumer takes page 1 with the event still set,
        /// then takes page 2, which empties the queue and resets the event, and waits. Complete
        /// then sets the event, and the consumer exits.
        /// </summary>
        private void SyncPipelineRequest(ERequestType eRequest, ref QUEUEDATA inoutQueueData)
        {
            lock (this._LockObject)
            {
                switch (eRequest)
                {
                    case ERequestType.eAdd:

                        this._requestPageQueue.Enqueue(inoutQueueData);

                        if (1 == this._requestPageQueue.Count)
                        {
                            this._QueueRWLock.Set();
                        }

                        break;

                    case ERequestType.eRemove:

                        // Dequeue would throw on an empty queue. The consumer gets here only after
                        // the event signalled an entry and the queue was not yet marked completed.
                        inoutQueueData = this._requestPageQueue.Dequeue();

                        if (this._requestPageQueue.Count == 0)
                        {
                            // If completion was requested while entries remained, the last dequeue
                            // marks the queue completed. The event stays set, so the consumer
                            // wakes once more and exits.
                            if (!this._bRequestQueueComplete)
                            {
                                this._QueueRWLock.Reset();
                            }
                            else
                            {
                                this._bQueueCompleted = true;
                            }
                        }

                        break;

                    case ERequestType.eComplete:

                        this._bRequestQueueComplete = true;

                        if (this._requestPageQueue.Count == 0)
                        {
                            this._bQueueCompleted = true;
                            // Wakes a consumer that is waiting on an empty queue, so that it sees
                            // the completed flag.
                            this._QueueRWLock.Set();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Process FixedPage
        /// </summary>
        /// <param name="igpFP">GPFixedPage interface</param>
        /// <returns>GPResult</returns>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only pages that expose IGPFixedPageExt can be cached. Any other page gets
                // E_FAIL, which ends StartOperation's loop.
                IGPFixedPageExt igpFpExt = igpFP as IGPFixedPageExt;
                if (null == igpFpExt)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPFPRemovePage: RemovePage :- igpfp is not of type IGPFPExt";
                    return gpResult;
                }

                GPFPFixedPage oFixedPage;
                if (!GPResult.FAILED(gpResult = igpFpExt.GetGPFPFixedPage(out oFixedPage)))
                {
                    QUEUEDATA data;
                    data.fp = oFixedPage;
                    // Numbers follow the order in which pages arrive, starting at 1.
                    data.unPageNumber = ++this._unInitialPageIndex;

                    // The page is forwarded downstream before it is queued; if sending fails, it
                    // is not queued for classification.
                    if (!GPResult.FAILED(gpResult = this._igpQueueWriter.SendFP(igpFP)))
                    {
                        // The cache thread starts on the first page sent successfully, as an STA
                        // background thread so that it does not keep the process alive.
                        if (null == this._threadCreateCache)
                        {
                            this._threadCreateCache = new Thread(this.CreateFilterCacheList);
                            this._threadCreateCache.SetApartmentState(ApartmentState.STA);
                            this._threadCreateCache.IsBackground = true;
                            this._threadCreateCache.Start();
                        }

                        this.SyncPipelineRequest(ERequestType.eAdd, ref data);
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Notify filter Finished
        /// </summary>
        /// <param name="gpFilterResult"></param>
        /// <returns></returns>
        private GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();

            // Inform end of queue to terminate local thread pipe operation
            try
            {
                // Completion is posted only when the run succeeded. After a failure nothing is
                // posted, and the cache thread keeps waiting on its event.
                if (GPResult.SUCCEEDED(gpFilterResult))
                {
                    QUEUEDATA data;
                    data.fp = null;
                    data.unPageNumber = 0;
                    this.SyncPipelineRequest(ERequestType.eComplete, ref data);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Marks each unmarked text glyph on the page as removed. For each glyph whose Uid does not
        /// start with GPRM_, the Uid is decoded, set to removed state, user request and text type
        /// with the current opacity saved, and re-encoded; the glyph's opacity then drops to 0.1.
        /// The number of glyphs changed is written as RemovedText in the page Uid. Example: a page
        /// with three glyphs, one of them already GPRM_-marked, ends with a count of 2 and two
        /// glyphs at 0.1. A page whose own Uid starts with GPRM_ returns S_FALSE, which callers
        /// take to mean nothing to update.
        /// </summary>
        private GPResult RemoveText(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;

                IGPFPIterator fpIterator;
                int nRemovedGlyphCount = 0;
                GPFPFixedPage igpFPCopy;
                IGPFixedPageExt igpFixedPageExt = igpFP as IGPFixedPageExt;

                // The page object comes from the IGPFixedPageExt view. Changes are written back
                // with SetGPFPFixedPage after the walk.
                if (!GPResult.FAILED(gpResult = igpFixedPageExt.GetGPFPFixedPage(out igpFPCopy)))
                {
                    if (igpFPCopy.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else if (!GPResult.FAILED(igpFPCopy.GetIterartor(out fpIterator)))
                    {
                        while (true)
                        {
                            GPFPElement fpElement = null;

                            if (GPResult.FAILED(gpResult = fpIterator.GetNextElement(out fpElement)))
                            {
                                break;
                            }

                            if (GPResult.S_FALSE == gpResult.ErrorCode)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                            {
                                if (!GPResult.FAILED(gpResult = this.RemoveText((fpElement as GPFPCanvasElement), ref nRemovedGlyphCount)))
                                {
                                    continue;
                                }

                                break;
                            }
                            else if (GPFPElementType.GPFPGlyph == fpElement.GetElementType())
                            {
                                // Glyphs whose Uid already starts with GPRM_ are left untouched
                                // and are not counted.
                                if (!fpElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                                {
                                    nRemovedGlyphCount = nRemovedGlyphCount + 1;

                                    GPFPProperties propertyObject;
                                    if (GPResult.FAILED(gpResult = fpElement.GetProperties(out propertyObject)))
                                    {
                                        break;
                                    }

                                    GPFPGlyphsProperties prop = propertyObject as GPFPGlyphsProperties;

                                    GPElementUidStruct elementUidObject;
                                    if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out elementUidObject)))
                                    {
                                        break; ;
                                    }
                                    elementUidObject.ElementState = EElementState.eGPRemovedElement;
                                    elementUidObject.RequestType = EElementRequestType.eUserRequest;
                                    elementUidObject.ElementType = EElementType.eText;


                                    double dOpacity;
                                    // The opacity read here is stored in the element Uid so that
                                    // EnableText can restore it. The glyph itself is then set to
                                    // 0.1.
                                    if (GPResult.FAILED(gpResult = prop.GetOpacity(false, out dOpacity)))
                                    {
                                        break;
                                    }

                                    elementUidObject.ElementOpacity = dOpacity;

                                    string strElementUID;
                                    if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.EncodeElementUid(elementUidObject, out strElementUID)))
                                    {
                                        break;
                                    }

                                    fpElement.Uid = strElementUID;
                                    if (GPResult.FAILED(gpResult = prop.SetOpacity(0.1)))
                                    {
                                        break;
                                    }
                                }

                            }
                        } // End loop over page elements

                        // Changes are written back only if the walk ended without a failure.
                        if (!GPResult.FAILED(gpResult))
                        {

                            if (!GPResult.FAILED(gpResult = (igpFP as IGPFixedPageExt)
                                .SetGPFPFixedPage(igpFPCopy)))
                            {

                                // Modify the UID of the GP Consistent Page. For GP Removed Pages do not modify the Uid.[Indicates to CM tool that the page is removed].
                                if (!igpFPCopy.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                                {
                                    GPPageUIDStruct pageUIDObject = new GPPageUIDStruct();
                                    if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(igpFPCopy.Uid, out pageUIDObject)))
                                    {
                                        // The page Uid records how many glyphs this call marked.
                                        // The count starts at 0 on each call, so it is not a total
                                        // across calls.
                                        pageUIDObject.RemovedText = nRemovedGlyphCount;

                                        string strGpPageUID;
                                        if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.EncodePageUid(pageUIDObject, out strGpPageUID)))
                                        {
                                            igpFPCopy.Uid = strGpPageUID;
                                        }
                                    }
                                }

                                if (!GPResult.FAILED(gpResult))
                                {
                                    gpResult.ErrorCode = GPResult.S_OK;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPRemoveAllTextFilter_RemoveText(FP)" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Canvas part of RemoveText. It applies the same marking to glyphs under the canvas,
        /// recurses into nested canvases, and adds to the caller's count through
        /// nRemovedGlyphCount. A canvas without an iterator returns S_FALSE, which the caller does
        /// not treat as a failure, so the walk moves on.
        /// </summary>
        private GPResult RemoveText(GPFPCanvasElement pageCanvas,
            ref int nRemovedGlyphCount)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator canvasIterator;
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out canvasIterator)))
                {
                    while (true)
                    {
                        GPFPElement canvasElement;

                        if (GPResult.FAILED(gpResult = canvasIterator.GetNextElement(out canvasElement)))
                        {
                            break;
                        }

                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == canvasElement.GetElementType())
                        {
                            if (!GPResult.FAILED(gpResult = this.RemoveText((canvasElement as GPFPCanvasElement), ref nRemovedGlyphCount)))
                            {
                                continue;
                            }

                            break;
                        }
                        else if (GPFPElementType.GPFPGlyph == canvasElement.GetElementType())
                        {
                            if (!canvasElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                            {
                                nRemovedGlyphCount = nRemovedGlyphCount + 1;

                                GPFPProperties propertyObject;
                                if (GPResult.FAILED(gpResult = canvasElement.GetProperties(out propertyObject)))
                                {
                                    break;
                                }

                                GPFPGlyphsProperties prop = propertyObject as GPFPGlyphsProperties;

                                GPElementUidStruct elementUidObject;
                                if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(canvasElement.Uid, out elementUidObject)))
                                {
                                    break; ;
                                }
                                elementUidObject.ElementState = EElementState.eGPRemovedElement;
                                elementUidObject.RequestType = EElementRequestType.eUserRequest;
                                elementUidObject.ElementType = EElementType.eText;

                                double dOpacity;
                                if (GPResult.FAILED(gpResult = prop.GetOpacity(false, out dOpacity)))
                                {
                                    break;
                                }

                                elementUidObject.ElementOpacity = dOpacity;

                                string strElementUID;
                                if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.EncodeElementUid(elementUidObject, out strElementUID)))
                                {
                                    break;
                                }

                                canvasElement.Uid = strElementUID;
                                if (GPResult.FAILED(gpResult = prop.SetOpacity(0.1)))
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }

                    }
                    if (!GPResult.FAILED(gpResult))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPRemoveAllTextFilter_RemoveText(Canvas)" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Reverses RemoveText. Every glyph whose decoded Uid says removed text gets an empty Uid
        /// and its saved opacity back, and the page Uid's RemovedText is set to 0. It returns
        /// S_FALSE for a page whose own Uid starts with GPRM_, and also when _bIsChanged is still
        /// false after the walk; in that case the page is not written back.
        /// </summary>
        private GPResult EnableText(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;

                IGPFPIterator fpIterator;
                GPFPFixedPage igpFPCopy;
                IGPFixedPageExt igpFixedPageExt = igpFP as IGPFixedPageExt;

                if (!GPResult.FAILED(gpResult = igpFixedPageExt.GetGPFPFixedPage(out igpFPCopy)))
                {
                    if (igpFPCopy.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else if (!GPResult.FAILED(igpFPCopy.GetIterartor(out fpIterator)))
                    {
                        while (true)
                        {
                            GPFPElement fpElement;

                            if (GPResult.FAILED(gpResult = fpIterator.GetNextElement(out fpElement)))
                            {
                                break;
                            }

                            if (GPResult.S_FALSE == gpResult.ErrorCode)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            GPElementUidStruct elementUidObject;
                            // Every element's Uid is decoded before its type is checked. A Uid
                            // that fails to decode therefore ends the walk, even on a canvas or a
                            // non-glyph element.
                            if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(fpElement.Uid, out elementUidObject)))
                            {
                                break; ;
                            }

                            if (GPFPElementType.GPFPCanvas == fpElement.GetElementType())
                            {
                                if (!GPResult.FAILED(gpResult = this.EnableText((fpElement as GPFPCanvasElement))))
                                {
                                    continue;
                                }

                                break;
                            }
                            else if (GPFPElementType.GPFPGlyph == fpElement.GetElementType())
                            {
                                if ((elementUidObject.ElementState == EElementState.eGPRemovedElement) && (elementUidObject.ElementType == EElementType.eText))
                                {
                                    GPFPProperties propertyObject;
                                    if (GPResult.FAILED(gpResult = fpElement.GetProperties(out propertyObject)))
                                    {
                                        break;
                                    }

                                    GPFPGlyphsProperties prop = propertyObject as GPFPGlyphsProperties;

                                    // With the Uid cleared, a later RemoveText no longer skips
                                    // this glyph as GPRM_-marked, and it saves the restored
                                    // opacity again.
                                    fpElement.Uid = string.Empty;
                                    prop.SetOpacity(elementUidObject.ElementOpacity);
                                    this._bIsChanged = true;
                                }
                            }
                            else
                            {
                                continue;
                            }

                        }// End while loop
                        if (!GPResult.FAILED(gpResult))
                        {
                            // S_FALSE here tells the worker to skip UpdatePage and leave the page
                            // in _RemovedText.
                            if (!this._bIsChanged)
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                            }
                            else if (!GPResult.FAILED(gpResult = (igpFP as IGPFixedPageExt)
                                .SetGPFPFixedPage(igpFPCopy)))
                            {

                                // Modify the UID of the GP Consistent Page. For GP Removed Pages do not modify the Uid.[Indicates to CM tool that the page is removed].
                                if (!igpFPCopy.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                                {
                                    GPPageUIDStruct pageUIDObject = new GPPageUIDStruct();
                                    if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(igpFPCopy.Uid, out pageUIDObject)))
                                    {
                                        // The page's RemovedText count goes back to 0.
                                        pageUIDObject.RemovedText = 0;

                                        string strGpPageUID;
                                        if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.EncodePageUid(pageUIDObject, out strGpPageUID)))
                                        {
                                            igpFPCopy.Uid = strGpPageUID;
                                        }
                                    }
                                }

                                if (!GPResult.FAILED(gpResult))
                                {
                                    gpResult.ErrorCode = GPResult.S_OK;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPRemoveAllTextFilter_EnableText(FP)" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Canvas part of EnableText; it recurses into nested canvases. Its S_OK or S_FALSE follows
        /// _bIsChanged, which an earlier element or page may already have set, so the result does
        /// not show whether this canvas itself changed.
        /// </summary>
        private GPResult EnableText(GPFPCanvasElement pageCanvas)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator canvasIterator;
                if (!GPResult.FAILED(gpResult = pageCanvas.GetIterartor(out canvasIterator)))
                {
                    while (true)
                    {
                        GPFPElement canvasElement;

                        if (GPResult.FAILED(gpResult = canvasIterator.GetNextElement(out canvasElement)))
                        {
                            break;
                        }

                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        GPElementUidStruct elementUidObject;
                        if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(canvasElement.Uid, out elementUidObject)))
                        {
                            break; ;
                        }

                        if (GPFPElementType.GPFPCanvas == canvasElement.GetElementType())
                        {
                            if (!GPResult.FAILED(gpResult = this.EnableText((canvasElement as GPFPCanvasElement))))
                            {
                                continue;
                            }

                            break;
                        }
                        else if (GPFPElementType.GPFPGlyph == canvasElement.GetElementType())
                        {
                            if ((elementUidObject.ElementState == EElementState.eGPRemovedElement)
                                        && (elementUidObject.ElementType == EElementType.eText))
                            {
                                GPFPProperties propertyObject;
                                if (GPResult.FAILED(gpResult = canvasElement.GetProperties(out propertyObject)))
                                {
                                    break;
                                }

                                GPFPGlyphsProperties prop = propertyObject as GPFPGlyphsProperties;

                                canvasElement.Uid = string.Empty;
                                prop.SetOpacity(elementUidObject.ElementOpacity);
                                this._bIsChanged = true;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    if (!GPResult.FAILED(gpResult))
                    {
                        if (!this._bIsChanged)
                        {
                            gpResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPRemoveAllTextFilter_EnableText(Canvas)" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Equality that depends on order: the same count and the same value at each position give
        /// S_OK, and anything else gives E_FAIL. Example: [1,2] against [1,2] gives S_OK; against
        /// [2,1] or [1,2,3] it gives E_FAIL. Two empty lists count as equal.
        /// </summary>
        private static GPResult GpListCompare(List<uint> rightList, List<uint> leftList)
        {
            GPResult rc = new GPResult();
            rc.ErrorCode = GPResult.S_OK;

            if (leftList.Count == rightList.Count)
            {
                for (int i = 0; i < rightList.Count; i++)
                {
                    if (leftList[i] != rightList[i])
                    {
                        rc.ErrorCode = GPResult.E_FAIL;
                        break;
                    }
                }
            }
            else
            {
                rc.ErrorCode = GPResult.E_FAIL;
            }

            return rc;
        }

        #region Actionable Control
        #region Actionable control Button Event Handlers
        #region Initialize and Populate
        /// <summary>
        /// Initialize filter
        /// </summary>
        /// <param name="iFilterCommunicator">IGPFilterCommunicator interface</param>
        /// <returns>GPResult</returns>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A null communicator is rejected before anything is stored.
                if (null == iFilterCommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                    return gpResult;
                }

                // Store filter communicator interface
                this._igpFilterCommunicator = iFilterCommunicator;
                // Set before the reader and writer are requested, and it stays set even if those
                // requests fail.
                iFilterCommunicator.EnablePagesUINotifyEvents = true;

                // The writer is requested only after the reader succeeds. The method returns the
                // result of whichever call ran last.
                if (!GPResult.FAILED(gpResult = iFilterCommunicator.RequestReader(out this._igpQueueReader)))
                {
                    gpResult = iFilterCommunicator.RequestWriter(out this._igpQueueWriter);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            uiElementsList = null;

            try
            {

                #region Uri mapping using pack URI

                // Eight images are loaded from the GPPresentation assembly through pack URIs.
                // Nearest-neighbour scaling and aliased edges are set on each BitmapImage between
                // BeginInit and EndInit.
                Uri ImageUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/text-remove.png",
                                                UriKind.RelativeOrAbsolute);
                var bmpi = new BitmapImage();
                bmpi.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmpi, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmpi, EdgeMode.Aliased);
                bmpi.UriSource = ImageUri;
                bmpi.EndInit();

                Uri ImageTextIncUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/text-include.png",
                                                UriKind.RelativeOrAbsolute);

                var bmptinc = new BitmapImage();
                bmptinc.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmptinc, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmptinc, EdgeMode.Aliased);
                bmptinc.UriSource = ImageTextIncUri;
                bmptinc.EndInit();

                Uri ImageTextDesRemUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/disabled-text-remove.png",
                UriKind.RelativeOrAbsolute);

                var bmptdisrem = new BitmapImage();
                bmptdisrem.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmptdisrem, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmptdisrem, EdgeMode.Aliased);
                bmptdisrem.UriSource = ImageTextDesRemUri;
                bmptdisrem.EndInit();

                Uri ImageTextDesIncUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/disabled-text-include.png",
                UriKind.RelativeOrAbsolute);

                var bmptdisinc = new BitmapImage();
                bmptdisinc.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmptdisinc, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmptdisinc, EdgeMode.Aliased);
                bmptdisinc.UriSource = ImageTextDesIncUri;
                bmptdisinc.EndInit();

                Uri ImageActRevm = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Text-removeActionControl.png",
                UriKind.RelativeOrAbsolute);

                var bmptActRemove = new BitmapImage();
                bmptActRemove.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmptActRemove, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmptActRemove, EdgeMode.Aliased);
                bmptActRemove.UriSource = ImageActRevm;
                bmptActRemove.EndInit();

                Uri ImageActInc = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Text-includeActionControl.png",
                UriKind.RelativeOrAbsolute);

                var bmptActInc = new BitmapImage();
                bmptActInc.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(bmptActInc, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(bmptActInc, EdgeMode.Aliased);
                bmptActInc.UriSource = ImageActInc;
                bmptActInc.EndInit();

                Uri ImageDesActRevm = new Uri("Pack://application:,,,/GPPresentation;Component/Images/text-remove-disabled.png",
                UriKind.RelativeOrAbsolute);

                var desbmptActRemove = new BitmapImage();
                desbmptActRemove.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(desbmptActRemove, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(desbmptActRemove, EdgeMode.Aliased);
                desbmptActRemove.UriSource = ImageDesActRevm;
                desbmptActRemove.EndInit();

                Uri ImageDesActInc = new Uri("Pack://application:,,,/GPPresentation;Component/Images/text-include-disabled.png",
                UriKind.RelativeOrAbsolute);

                var desbmptActInc = new BitmapImage();
                desbmptActInc.BeginInit();
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(desbmptActInc, BitmapScalingMode.NearestNeighbor);
                System.Windows.Media.RenderOptions.SetEdgeMode(desbmptActInc, EdgeMode.Aliased);
                desbmptActInc.UriSource = ImageDesActInc;
                desbmptActInc.EndInit();

                // The brushes are kept in fields so that UpdatePagesUI and
                // DisableTextActionableControlButton can change how the controls look without
                // reloading images.
                this._brushRemoveTextForCM = new ImageBrush(bmpi);
                this._brushIncludeTextForCM = new ImageBrush(bmptinc);
                this._brushDisabledRemoveTextForCM = new ImageBrush(bmptdisrem);
                this._brushDisabledIncludeTextForCM = new ImageBrush(bmptdisinc);
                this._brushIncludeTextForCM = new ImageBrush(bmptinc);
                this._brushRemoveTextAction = new ImageBrush(bmptActRemove);
                this._brushIncludeTextAction = new ImageBrush(bmptActInc);
                this._brushRemoveDesabledText = new ImageBrush(desbmptActRemove);
                this._brushIncludeDesabledText = new ImageBrush(desbmptActInc); 

                #endregion

                //
                // Populate the page UI elements to the WIN32 App
                uiElementsList = new List<GPUIElement>();
                this._btnActionableControlText = new Button();
                // The button starts disabled. It is first enabled by an UpdatePagesUI call with
                // bReqService true.
                this._btnActionableControlText.IsEnabled = false;

                this._miPageFilter = new MenuItem();
                this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;

                //
                // [CMWN] Provide device independent icon images
                this._btnActionableControlText.Background = this._brushRemoveTextAction;
                this._btnActionableControlText.ToolTip = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT; 
                this._miPageFilter.Tag = this._brushRemoveTextForCM;

               
                // Only the button gets a click handler here. The menu item's Click is first wired
                // when UpdatePagesUI enables the controls.
                this._btnActionableControlText.Click += new RoutedEventHandler(
                    this.OnbuttonRemoveText_Click);

                // The button and the menu entry share position index, window name and signature;
                // they differ only in location and control.
                GPUIElement uiButton = new GPUIElement
                {
                    eUILocation = EUIElementsLocation.eHomeViewAction,
                    nPositionIndex = 0,
                    strDropDownWindowName = "0x1615",
                    nSignature = 5653,
                    uiElement = this._btnActionableControlText
                };

                GPUIElement uiCMMenu = new GPUIElement
                {
                    eUILocation = EUIElementsLocation.eHomeViewContextMenu,
                    nPositionIndex = 0,
                    strDropDownWindowName = "0x1615",
                    nSignature = 5653,
                    uiElement = this._miPageFilter
                };

                uiElementsList.Add(uiButton);
                uiElementsList.Add(uiCMMenu);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PopulateUIElements(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        #endregion
                /// <summary>
        /// Include Text Element Button Event Handler
        /// </summary>
        /// <param name="sender">Parent of the button</param>
        /// <param name="e">Event RoutedEventArgs</param>
        private void OnbuttonEnableText_Click(object sender, RoutedEventArgs e)
        {
            GPResult rc = new GPResult();

            try
            {
                List<uint> selectedPageList = null;
                if (!GPResult.FAILED(rc = this._igpFilterCommunicator.GetSelectedPages(out selectedPageList)))
                {
                    if (null == selectedPageList)
                    {
                        rc.ErrorCode = GPResult.E_FAIL;
                        rc.ErrorMessage = "Invalid SelectedElements";
                        return;
                    }

                    // Both controls stay disabled until the worker posts UpdatePagesUI. A failure
                    // that ends the worker before that post leaves them disabled until the host's
                    // next UpdatePagesUI call.
                    this._btnActionableControlText.IsEnabled = false;
                    this._miPageFilter.IsEnabled = false;

                    // The worker thread is created on the first click and reused after that, until
                    // a failure ends it. Later clicks only queue their page list.
                    if (null == this._threadInclude)
                    {
                        this._threadInclude = new Thread(this.IncludeTextOnThread);
                        this._threadInclude.IsBackground = true;
                        this._threadInclude.SetApartmentState(ApartmentState.STA);
                        this._threadInclude.Start();
                    }

                    // Queued after the thread is started. The worker blocks on _lockInclude until
                    // this call signals it.
                    this.SyncIncludeRequest(EActionType.eIncludedText_AddRequest, ref selectedPageList);
                    rc.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                rc.ErrorCode = GPResult.E_EXCEPTION;
                rc.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Remove Text Element Button Event Handler
        /// </summary>
        /// <param name="sender">Parent of the button</param>
        /// <param name="e">Event RoutedEventArgs</param>
        private void OnbuttonRemoveText_Click(object sender, RoutedEventArgs e)
        {
            GPResult rc = new GPResult();

            try
            {
                List<uint> selectedPageList = null;
                if (!GPResult.FAILED(rc = this._igpFilterCommunicator.GetSelectedPages(out selectedPageList)))
                {
                    if (null == selectedPageList)
                    {
                        rc.ErrorCode = GPResult.E_FAIL;
                        rc.ErrorMessage = "Invalid SelectedElements";
                        return;
                    }

                    this._btnActionableControlText.IsEnabled = false;
                    this._miPageFilter.IsEnabled = false;

                    // Started on the first click, and again after a failure ended it. Later clicks
                    // only queue pages for it.
                    if (null == this._threadRemove)
                    {
                        this._threadRemove = new Thread(this.RemoveTextOnThread);
                        this._threadRemove.IsBackground = true;
                        this._threadRemove.SetApartmentState(ApartmentState.STA);
                        this._threadRemove.Start();
                    }

                    // Same hand-off as the include handler, through the remove queue and
                    // _lockRemove.
                    this.SyncRemoveRequest(EActionType.eRemovedText_AddRequest, ref selectedPageList);
                    rc.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                rc.ErrorCode = GPResult.E_EXCEPTION;
                rc.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + ex.ToString();
            }
        }

        #endregion

        #region Interfilter Communication Implementation
        /// <summary>
        /// Runs one pass per queued click. It waits for _lockRemove, takes one page list, and marks
        /// text removed on each listed page that is still in _IncludedText, updating the document
        /// and moving the page to _RemovedText. It then has the image filter restore the thumbnails
        /// of those pages, switches the offered action to include, posts a UI update for the
        /// current selection and commits. The loop, and the thread, end at the first failing call
        /// after the page loop, or when CommitChanges fails.
        /// </summary>
        private void RemoveTextOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {
                do
                {
                    this._lockRemove.WaitOne();

                    List<uint> selectedPages = null;
                    this.SyncRemoveRequest(EActionType.eRemovedText_RemoveRequest, ref selectedPages);
                    List<uint> updatedSelectedPages = new List<uint>();
                    // A break inside this loop leaves only the for loop. The remaining pages of
                    // this request are skipped, and the escape calls below then replace gpResult.
                    for (int i = 0; i < selectedPages.Count; i++)
                    {
                        uint index = selectedPages[i];

                        bool bHasIndex = false;
                        lock (this._LockObject)
                        {
                            bHasIndex = this._IncludedText.Contains(index);
                        }

                        // Pages not in _IncludedText, whether already removed or without glyphs,
                        // are skipped and are not sent for a thumbnail restore.
                        if (true == bHasIndex)
                        {
                            updatedSelectedPages.Add(index);
                            IGPFixedPage fp = null;
                            uint nActualPageIndex = 0;
                            if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.XPSDocument.GetPage(
                                index, out fp, out nActualPageIndex)))
                            {
                                break;
                            }

                            if (GPResult.FAILED(gpResult = this.RemoveText(fp)))
                            {
                                break;
                            }
                            // S_FALSE means the page's own Uid is GPRM_-marked. The page is
                            // neither updated nor moved between lists, but its thumbnail is still
                            // restored because it was added to the list above.
                            if (GPResult.S_FALSE != gpResult.ErrorCode)
                            {
                                if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.XPSDocument.UpdatePage(index, fp)))
                                {
                                    break;
                                }
                                lock (this._LockObject)
                                {
                                    this._RemovedText.Add(index);
                                    this._IncludedText.Remove(index);
                                }
                            }
                        }
                    }

                    if (null == this._igpRemoveImageEsc)
                    {
                        if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetEscape(
                            "TalriVo.GPRemoveAllImageFilter", out this._igpRemoveImageEsc)))
                        {
                            // break here ends the do loop and with it the worker thread, which
                            // clears _threadRemove on its way out.
                            break;
                        }
                    }

                    object[] objParameters = new object[2];
                    // Parameters for the image filter's thumbnail escape: false, then the pages
                    // this request went through.
                    objParameters[0] = false;
                    objParameters[1] = updatedSelectedPages;
                    if (GPResult.FAILED(gpResult = this._igpRemoveImageEsc.Escape(
                        (int)EGPEscape.EGPEscape_RestorePageThumbnailImage, objParameters)))
                    {
                        break;
                    }

                    // Update the selectedPages required by this function.
                    if (FilterServiceType.ObjectRemovingService == this._filterServiceType)
                    {
                        this._filterServiceType = FilterServiceType.ObjectIncludingService;
                    }

                    if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetSelectedPages(out selectedPages)))
                    {
                        break;
                    }

                    bool bService1 = true;
                    // With nothing selected, the update is posted with bReqService false, which
                    // disables both controls.
                    if ((null == selectedPages) || (0 >= selectedPages.Count))
                    {
                        bService1 = false;
                    }

                    // BeginInvoke returns at once, so CommitChanges below can run before the UI
                    // has been updated.
                    this._igpFilterCommunicator.UIDispatcher.BeginInvoke(
                            new UpdateUIDel(this.UpdatePagesUI),
                            this._filterServiceType,
                            selectedPages,
                            bService1
                            );

                    // The commit result is the loop condition, so a failed commit ends the worker.
                    gpResult = this._igpFilterCommunicator.XPSDocument.CommitChanges();
                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemovePageOnThread(...) :- " + ex.ToString();
            }
            finally
            {
                // Lets the next remove click start a new worker.
                this._threadRemove = null;
            }
        }

        /// <summary>
        /// Reached through the RemoveFilterIncludeRequest escape to mirror a change for one page.
        /// It moves the page between _IncludedText and _RemovedText without changing any page
        /// content, and sets the offered action to the reverse. It then restores that page's
        /// thumbnail through the image filter's escape, posts an enabled UI update for that page
        /// alone, and commits.
        /// </summary>
        private GPResult SyncWithRemoveElementFilter(uint unPageIndex, bool bIsRemove)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Add index to remove text.
                if (true == bIsRemove)
                {
                    lock (this._LockObject)
                    {
                        // List.Add does not check for an existing entry, so the same page number
                        // can appear twice, and Remove drops only the first occurrence.
                        this._RemovedText.Add(unPageIndex);
                        this._IncludedText.Remove(unPageIndex);
                    }
                    this._filterServiceType = FilterServiceType.ObjectIncludingService;
                }
                else
                {
                    lock (this._LockObject)
                    {
                        this._IncludedText.Add(unPageIndex);
                        this._RemovedText.Remove(unPageIndex);
                    }
                    this._filterServiceType = FilterServiceType.ObjectRemovingService;
                }

                // The cached escape is reused. GetEscape runs only when none is cached yet, and if
                // it fails, the thumbnail, UI and commit steps are skipped.
                if (null != this._igpRemoveImageEsc || !GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetEscape(
                            "TalriVo.GPRemoveAllImageFilter", out this._igpRemoveImageEsc)))
                {
                    object[] objParameters = new object[2];
                    objParameters[0] = false;
                    List<uint> updatedSelectedPages = new List<uint>();
                    updatedSelectedPages.Add(unPageIndex);
                    objParameters[1] = updatedSelectedPages;
                    if (!GPResult.FAILED(gpResult = this._igpRemoveImageEsc.Escape(
                        (int)EGPEscape.EGPEscape_RestorePageThumbnailImage, objParameters)))
                    {
                        this._igpFilterCommunicator.UIDispatcher.BeginInvoke(
                            new UpdateUIDel(this.UpdatePagesUI),
                            this._filterServiceType,
                            updatedSelectedPages,
                            true
                            );

                        // The commit result becomes this method's result, though Escape then
                        // replaces it with S_OK.
                        GPResult.FAILED(gpResult = this._igpFilterCommunicator.XPSDocument.CommitChanges());
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SyncWithRemoveElementFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Mirror of RemoveTextOnThread over _RemovedText. Each listed page still in _RemovedText
        /// has its text restored by EnableText, is written back, and moves to _IncludedText;
        /// afterwards the offered action switches to remove. The same break, escape, UI post and
        /// commit sequence applies, and the finally block clears _threadInclude.
        /// </summary>
        private void IncludeTextOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {
                do
                {
                    this._lockInclude.WaitOne();

                    List<uint> selectedPages = null;
                    this.SyncIncludeRequest(EActionType.eIncludedText_RemoveRequest, ref selectedPages);
                    List<uint> updatedSelectedPages = new List<uint>();
                    for (int i = 0; i < selectedPages.Count; i++)
                    {
                        uint index = selectedPages[i];
                        bool bHasIndex = false;
                        lock (this._LockObject)
                        {
                            bHasIndex = this._RemovedText.Contains(index);
                        }

                        if (bHasIndex)
                        {
                            updatedSelectedPages.Add(index);
                            IGPFixedPage fp = null;
                            uint nActualPageIndex = 0;
                            if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.XPSDocument.GetPage(
                                index, out fp, out nActualPageIndex)))
                            {
                                break;
                            }

                            if (GPResult.FAILED(gpResult = this.EnableText(fp)))
                            {
                                break;
                            }
                            // S_FALSE from EnableText covers both a GPRM_-marked page and a walk
                            // that left _bIsChanged false. In either case the page is not updated
                            // and stays in _RemovedText.
                            if (GPResult.S_FALSE != gpResult.ErrorCode)
                            {
                                if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.XPSDocument.UpdatePage(index, fp)))
                                {
                                    break;
                                }
                                lock (this._LockObject)
                                {
                                    this._IncludedText.Add(index);
                                    this._RemovedText.Remove(index);
                                }
                            }
                        }
                    }

                    if (null == this._igpRemoveImageEsc)
                    {
                        if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetEscape(
                            "TalriVo.GPRemoveAllImageFilter", out this._igpRemoveImageEsc)))
                        {
                            break;
                        }
                    }

                    object[] objParameters = new object[2];
                    objParameters[0] = false;
                    objParameters[1] = updatedSelectedPages;
                    if (GPResult.FAILED(gpResult = this._igpRemoveImageEsc.Escape(
                        (int)EGPEscape.EGPEscape_RestorePageThumbnailImage, objParameters)))
                    {
                        break;
                    }

                    // After any include request the controls offer remove.
                    if (FilterServiceType.ObjectIncludingService == this._filterServiceType)
                    {
                        this._filterServiceType = FilterServiceType.ObjectRemovingService;
                    }

                    // Update the selectedPages required by this function.
                    if (GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetSelectedPages(out selectedPages)))
                    {
                        break;
                    }

                    bool bService = true;
                    if ((null == selectedPages) || (0 >= selectedPages.Count))
                    {
                        bService = false;
                    }

                    this._igpFilterCommunicator.UIDispatcher.BeginInvoke(
                            new UpdateUIDel(this.UpdatePagesUI),
                            this._filterServiceType,
                            selectedPages,
                            bService
                            );

                    gpResult = this._igpFilterCommunicator.XPSDocument.CommitChanges();
                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IncludePageOnThread(...) :- " + ex.ToString();
            }
            finally
            {
                // Lets the next include click start a new worker.
                this._threadInclude = null;
            }
        }

        /// <summary>
        /// Same queue-and-event hand-off as SyncRemoveRequest, but under its own lock, so it does
        /// not contend with _LockObject. Example: two quick clicks queue A, then B. The first Add
        /// sets _lockInclude. The worker takes A with the event still set, then takes B, which
        /// empties the queue and resets the event before the worker waits again.
        /// </summary>
        private void SyncIncludeRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            lock (this._LockIncludeObject)
            {
                switch (eAction)
                {
                    case EActionType.eIncludedText_AddRequest:

                        this._IncludeTextQueue.Enqueue(inoutSelectedPages);

                        // Only the change from empty to one entry sets the event; later entries
                        // find it already set.
                        if (1 == this._IncludeTextQueue.Count)
                        {
                            this._lockInclude.Set();
                        }

                        break;

                    case EActionType.eIncludedText_RemoveRequest:

                        inoutSelectedPages = this._IncludeTextQueue.Dequeue();

                        if (0 == this._IncludeTextQueue.Count)
                        {
                            this._lockInclude.Reset();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Remove-side hand-off. It shares _LockObject with the page lists and the pipeline queue.
        /// </summary>
        private void SyncRemoveRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            lock (this._LockObject)
            {
                switch (eAction)
                {
                    case EActionType.eRemovedText_AddRequest:

                        this._RemoveTextQueue.Enqueue(inoutSelectedPages);

                        if (1 == this._RemoveTextQueue.Count)
                        {
                            this._lockRemove.Set();
                        }

                        break;

                    case EActionType.eRemovedText_RemoveRequest:

                        // Dequeue throws on an empty queue. The worker calls this only after
                        // _lockRemove was set; Add sets it only when an entry exists, and it is
                        // reset here when the last entry is taken.
                        inoutSelectedPages = this._RemoveTextQueue.Dequeue();

                        if (0 == this._RemoveTextQueue.Count)
                        {
                            this._lockRemove.Reset();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, posted by the workers, by SyncWithRemoveElementFilter and by the
        /// public UpdatePagesUI. bReqService true enables both controls and shows the action that
        /// serviceType names; false disables them and shows the matching disabled images. The
        /// dispatcher callers do not read the returned result.
        /// </summary>
        private GPResult UpdatePagesUI(FilterServiceType serviceType, List<uint> selectedElements, bool bReqService)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (bReqService)
                {
                    this._btnActionableControlText.IsEnabled = true;
                    this._miPageFilter.IsEnabled = true;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            this._btnActionableControlText.Background = this._brushIncludeTextAction;
                            this._btnActionableControlText.ToolTip = Resources.IDS_REMTEXTFILTER_INCLUDETEXT_TEXT; 
                            this._miPageFilter.Tag = this._brushIncludeTextForCM;
                            this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_INCLUDETEXT_TEXT;
                            // Both handlers are detached before one is attached, so no matter how
                            // often this runs, each control keeps one Click handler from this
                            // class. Removing a handler that is not attached does nothing.
                            this._btnActionableControlText.Click -= new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            this._btnActionableControlText.Click -= new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            this._btnActionableControlText.Click += new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            this._miPageFilter.Click -= new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            this._miPageFilter.Click -= new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            this._miPageFilter.Click += new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            break;

                        case FilterServiceType.ObjectRemovingService:
                            this._btnActionableControlText.Background =this._brushRemoveTextAction;
                            this._btnActionableControlText.ToolTip = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT; 
                            this._btnActionableControlText.Uid = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;
                            this._miPageFilter.Tag = this._brushRemoveTextForCM;
                            this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;
                            this._btnActionableControlText.Click -= new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            this._btnActionableControlText.Click -= new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            this._btnActionableControlText.Click += new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            this._miPageFilter.Click -= new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            this._miPageFilter.Click -= new RoutedEventHandler(this.OnbuttonEnableText_Click);
                            this._miPageFilter.Click += new RoutedEventHandler(this.OnbuttonRemoveText_Click);
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Handlers stay as they are while disabled; the next call that enables the
                    // controls rewires them.
                    this._btnActionableControlText.IsEnabled = false;
                    this._miPageFilter.IsEnabled = false;

                    // Service types other than the two handled here keep the controls' current
                    // images and header.
                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            this._btnActionableControlText.Background = this._brushIncludeDesabledText;
                            this._miPageFilter.Tag = _brushDisabledIncludeTextForCM;
                            this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_INCLUDETEXT_TEXT;
                            break;

                        case FilterServiceType.ObjectRemovingService:
                            this._btnActionableControlText.Background = _brushRemoveDesabledText;
                            this._miPageFilter.Tag = this._brushDisabledRemoveTextForCM;
                            this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        #endregion

        #region IGPPipeline
        /// <summary>
        /// Shut down the filter
        /// </summary>
        /// <returns>GPResult</returns>
        public GPResult ShutdownFilter()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only raises the flag. StartOperation sees it before its next GetParts call, and
                // the worker and cache threads are not stopped here.
                this._bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        #endregion

        #region IGPPipelineExt
        /// <summary>
        /// Starts filter execution
        /// </summary>
        /// <returns>GPResult</returns>
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();

            try
            {
                IGPXPSData igpProcessPartData = null;

                // Reads parts until shutdown, a failed or null read, or a part that fails. FDS, FD
                // and FP parts go to their Process methods, and any other part type ends the loop
                // with E_FAIL.
                while (false == this._bShutdownFilter)
                {
                    // Get queue items one by one
                    if (GPResult.FAILED(gpResult = this._igpQueueReader.GetParts(out igpProcessPartData)) ||
                        (null == igpProcessPartData))
                    {
                        break;
                    }

                    if (GPXPSPartType.eFDS == igpProcessPartData.PartType)
                    {
                        IGPFixedDocumentSequence igpFDS =
                            igpProcessPartData.XPSPart as IGPFixedDocumentSequence;

                        // Process the FDS part
                        if (GPResult.FAILED(gpResult = this.ProcessFDS(igpFDS)))
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFD == igpProcessPartData.PartType)
                    {
                        IGPFixedDocument igpFD =
                            igpProcessPartData.XPSPart as IGPFixedDocument;

                        // Process the FD part
                        if (GPResult.FAILED(gpResult = this.ProcessFD(igpFD)))
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFP == igpProcessPartData.PartType)
                    {
                        // If the part is not an IGPFixedPage, the cast gives null, and ProcessFP
                        // returns E_FAIL from its interface check.
                        IGPFixedPage igpFP =
                            igpProcessPartData.XPSPart as IGPFixedPage;

                        // Process the FP part   
                        if (GPResult.FAILED(gpResult = this.ProcessFP(igpFP)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    igpProcessPartData = null;
                }

                // The loop's result decides whether the cache thread is told that the page stream
                // is complete. FilterFinished's own result is not returned.
                GPResult.FAILED(this.FilterFinished(gpResult));
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Decides, from the current selection, which action the controls offer and whether they
        /// are enabled. The control changes themselves are posted to the UI dispatcher.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList,
            EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();
            // Stays S_FALSE unless the print-preview path assigns a result, so an ordinary
            // selection change returns S_FALSE.
            gpResult.ErrorCode = GPResult.S_FALSE;
            bool bReqService = false;
            try
            {
                if (null == selectedPagesList || (0 >= selectedPagesList.Count)) //no page selected
                {
                    this._igpFilterCommunicator.UIDispatcher.BeginInvoke(
                                new UpdateUIDel(this.UpdatePagesUI),
                                this._filterServiceType,
                                selectedPagesList,
                                bReqService
                                );
                }
                else
                {
                    //Enable or Disable
                    bool bRemovedPage = false;
                    bool bSkipUpdate = false;
                    // In print preview, when the selection equals the list last handed over
                    // through Escape, that list updates _RemovedPages. With the last escape id 2,
                    // 5 or 0 the update is skipped entirely. Otherwise the pages are added when
                    // the escape was not an include operation and removed when it was.
                    if (EGPUpdateLocation.EGP_UPDATE_PRINT_PREVIEW == eLocation)
                    {
                        if (GPResult.SUCCEEDED(gpResult = GpListCompare(selectedPagesList, this._UpdatedPages)))
                        {
                            if (2 == this._nEscapeId ||
                                5 == this._nEscapeId ||
                                0 == this._nEscapeId)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                bSkipUpdate = true;
                            }
                            else if (!this._IsIncludeOperation)
                            {
                                this._RemovedPages.AddRange(this._UpdatedPages);
                            }
                            else
                            {
                                for (int i = 0; i < this._UpdatedPages.Count; i++)
                                {
                                    this._RemovedPages.Remove(this._UpdatedPages[i]);
                                }
                            }
                        }

                        // The list passed in is replaced by the communicator's current selection,
                        // even when the compare failed.
                        if (!bSkipUpdate && GPResult.FAILED(gpResult = this._igpFilterCommunicator.GetSelectedPages(
                            out selectedPagesList)))
                        {
                            bSkipUpdate = true;
                        }
                    }

                    if (!bSkipUpdate)
                    {
                        bool bIncludedText = false;
                        // Removed text takes priority over included text: once any selected page
                        // is in _RemovedText the action is include, and later pages cannot switch
                        // it back. Example: with selection [3,7], 3 in _IncludedText and 7 in
                        // _RemovedText, page 3 sets remove and enabled, then page 7 sets include,
                        // so include is offered enabled. A lone page in neither list, such as a
                        // page without glyphs, gives remove with the controls disabled.
                        for (int i = 0; i < selectedPagesList.Count; i++)
                        {
                            uint nIndex = selectedPagesList[i];

                            if (!bRemovedPage && this._RemovedPages.Contains(nIndex))
                            {
                                bRemovedPage = true;
                            }

                            if (this._RemovedText.Contains(nIndex))
                            {
                                this._filterServiceType = FilterServiceType.ObjectIncludingService;
                                bIncludedText = true;
                                bReqService = true;
                            }
                            else if (!bIncludedText && this._IncludedText.Contains(nIndex))
                            {
                                this._filterServiceType = FilterServiceType.ObjectRemovingService;
                                bReqService = true;
                            }
                            else if (!bIncludedText && !this._IncludedText.Contains(nIndex)
                                && !bRemovedPage && !bReqService)
                            {
                                this._filterServiceType = FilterServiceType.ObjectRemovingService;
                                bReqService = false;
                            }
                        }
                        // A selected page whose own Uid marks it removed disables the controls,
                        // whatever the text state of the other pages.
                        if (bRemovedPage)
                        {
                            bReqService = false;
                        }

                        this._igpFilterCommunicator.UIDispatcher.BeginInvoke(
                                new UpdateUIDel(this.UpdatePagesUI),
                                this._filterServiceType,
                                selectedPagesList,
                                bReqService
                                );

                        // Resets the recorded id to 0, one of the ids that make a later matching
                        // print-preview update skip.
                        this._nEscapeId = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();
            // Selections at element level are not handled; the method always reports E_NOTIMPL.
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }
        #endregion

        #region IGPEscape
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The id is stored for every call, including ids this switch does not handle,
                // because the public UpdatePagesUI reads it to decide whether to skip a
                // print-preview update.
                this._nEscapeId = nEscapeID;

                switch (nEscapeID)
                {
                    case (int)EGPEscape.EGPEscape_GPFilteredList:
                        {
                            // Both escapes store the same pair: parameter 0 is the include flag
                            // and parameter 1 the page list. A value of the wrong type throws and
                            // is reported as E_EXCEPTION.
                            this._UpdatedPages = (List<uint>)objParameters[1];
                            this._IsIncludeOperation = (bool)objParameters[0];
                        }
                        break;

                    case (int)EGPEscape.EGPEscape_SetSelection:
                        {
                            this._UpdatedPages = (List<uint>)objParameters[1];
                            this._IsIncludeOperation = (bool)objParameters[0];
                        }
                        break;

                    case (int)EGPEscape.EGPEscape_ResetTextActionableControl:
                        // The controls can be changed directly only from their own thread. From
                        // another thread the reset runs through a synchronous Invoke, which waits
                        // until it has finished.
                        if (this._btnActionableControlText.CheckAccess())
                        {
                            if (!GPResult.FAILED(gpResult = this.DisableTextActionableControlButton()))
                            {
                                break;
                            }
                        }
                        else
                        {
                            this._igpFilterCommunicator.UIDispatcher.Invoke(
                                new DisableUIButton(this.DisableTextActionableControlButton));
                        }

                        break;

                    case (int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest:
                        // Parameter 0 must be a boxed uint and parameter 1 a boxed bool. Unboxing
                        // any other type throws, and the call returns E_EXCEPTION.
                        uint pageIndex = (uint)objParameters[0];
                        bool bIsRemove = (bool)objParameters[1];

                        GPResult.FAILED(gpResult = this.SyncWithRemoveElementFilter(pageIndex, bIsRemove));
                        break;
                }

                // Every call that does not throw returns S_OK, so the results of the handled cases
                // do not reach the caller.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Escape(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Disables both controls and shows the disabled images for the current action, the same
        /// look as the private UpdatePagesUI with bReqService false. Click handlers stay attached.
        /// </summary>
        private GPResult DisableTextActionableControlButton() 
        { 
            GPResult gpResult = new GPResult(); 
            try  
            { 
                this._btnActionableControlText.IsEnabled = false;
                this._miPageFilter.IsEnabled = false;
                switch (this._filterServiceType)  
                { 
                    case FilterServiceType.ObjectIncludingService: 
                        this._btnActionableControlText.Background = this._brushIncludeDesabledText;
                        this._miPageFilter.Tag = this._brushDisabledIncludeTextForCM; 
                        this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_INCLUDETEXT_TEXT;
                        break; 


                    case FilterServiceType.ObjectRemovingService:
                        this._btnActionableControlText.Background = _brushRemoveDesabledText; 
                        this._miPageFilter.Tag = this._brushDisabledRemoveTextForCM;
                        this._miPageFilter.Header = Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;
                        break; 
                }     
            } 
            catch (Exception ex) 
            { 
                gpResult.ErrorCode = GPResult.E_EXCEPTION; 
                gpResult.ErrorMessage = "DisableTextActionableControlButton(...) :- " + ex.ToString();
            }  

            return gpResult; 
        }

        #endregion

        #endregion

        /// <summary>
        /// Closes the three events that hand work to the cache and worker threads; the threads
        /// themselves are not stopped here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._lockRemove.Close();
                this._lockInclude.Close();
                this._QueueRWLock.Close();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Escape interface of the filter registered as TalriVo.GPRemoveAllImageFilter. It is
        /// fetched the first time it is needed and reused for thumbnail restores.
        /// </summary>
        private IGPEscape _igpRemoveImageEsc;

        /// <summary>
        /// Set once FilterFinished posts completion. From then on, the dequeue that empties the
        /// page queue marks it completed.
        /// </summary>
        private bool _bRequestQueueComplete;
        /// <summary>
        /// Read by CreateFilterCacheList before each dequeue; when it is true, the thread exits.
        /// </summary>
        private bool _bQueueCompleted;
        /// <summary>
        /// Cache thread started by ProcessFP for the first page it sends. It is not set back to
        /// null, so at most one cache thread starts per filter instance.
        /// </summary>
        private Thread _threadCreateCache;

        #endregion
    }
}
