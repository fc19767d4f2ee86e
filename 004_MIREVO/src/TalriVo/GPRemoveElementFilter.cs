/*
 * Adds three context-menu items for the current selection (text, graphics, all) and applies them
 * to the selected elements of a fixed page. The same filter passes document sequences, documents
 * and pages from its queue reader to its queue writer unchanged. A click compares the item's
 * header with the removal string to choose between removal and inclusion, then queues the request
 * for one of two worker threads that are started on first use. Removal saves each element's
 * opacity in its Uid and fades the element to 0.1; inclusion restores the saved opacity and clears
 * the Uid; both keep per-page totals in the page Uid. UpdateElementsUI records the selection that
 * later clicks act on, and walks it to set menu headers and enabled states. GetElementsTree files
 * element rectangles into a band-and-segment grid over a page; InititalizeFilter must run before
 * any other path, since they all use the communicator, reader and writer it stores.
 */
using System;
using System.Windows;
using MIREVO;
using System.Windows.Controls;
using System.Collections.Generic;
using GPUTIL;
using System.Globalization;
using System.Windows.Threading;
using System.Threading;

namespace TalriVo
{
    /// <summary>
    /// The instance's state is used from several threads. Click handlers queue requests and the two
    /// worker threads drain them. Status flags written during a selection walk are read later by
    /// handlers posted to the UI dispatcher.
    /// </summary>
    internal class GPRemoveElementFilter : IGPPipelineFilter, IGPEscape, IGPGetElementTree, IDisposable
    {
        /// <summary>
        /// Opacity given to a removed glyph. The glyph's earlier opacity is first encoded into its
        /// Uid, so inclusion can restore it. With 0.1 the text stays on the page but is drawn
        /// faint, instead of being deleted from the tree.
        /// </summary>
        private const double REMOVED_TEXT_OPACITY = 0.1;
        /// <summary>
        /// Opacity given to a removed path, whether it carries an image brush or not. As with
        /// glyphs, the earlier opacity is saved in the element Uid before this value is applied.
        /// </summary>
        private const double REMOVED_GRAPHICS_OPACITY = 0.1;

        /// <summary>
        /// The three items are created in PopulateUIElements. Each Header is both the visible label
        /// and the switch its click handler reads, so UpdateHeader must keep the headers in step
        /// with the last selection walk.
        /// </summary>
        private MenuItem _miTextFilter;
        private MenuItem _miGraphicsFilter;
        private MenuItem _miAllFilter;
        /// <summary>
        /// Stored by InititalizeFilter. It supplies the document (GetPage, UpdatePage), the UI
        /// dispatcher, the shared property bag and named escapes to every other method.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator;
        /// <summary>
        /// StartOperation pulls parts from this reader and hands each one to the writer below
        /// without changing it.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        private IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Set by ShutdownFilter. StartOperation checks it before each read; each worker loop
        /// checks it only after it has handled a request.
        /// </summary>
        private bool _bShutdownFilter;
        private bool _bIsFilterEnabled;
        /// <summary>
        /// Created by the first removal click of any kind and then shared by all three items; later
        /// clicks only queue work for it.
        /// </summary>
        private Thread _threadRemove;
        /// <summary>
        /// Created by the first inclusion click of any kind. It drains a queue separate from the
        /// removal queue, so an inclusion does not wait behind pending removals.
        /// </summary>
        private Thread _threadInclude;
        /// <summary>
        /// Fetched by name on first need and cached, then used by both RemoveElement and
        /// IncludeElement to report that a page gained or lost all of its removed text.
        /// </summary>
        private IGPEscape _igpTextFilter;
        /// <summary>
        /// Cached like the text escape; it is told when a page's count of removed image paths moves
        /// to or from zero.
        /// </summary>
        private IGPEscape _igpImageFilter;
        /// <summary>
        /// The selection last passed to UpdateElementsUI. Each click copies this reference into its
        /// queued request, so the request keeps the selection that was current at click time even
        /// if a later call replaces the field.
        /// </summary>
        private GPPageSelectedElements _gpPageSelectedElements;
        /// <summary>
        /// Reset at the start of each UpdateElementsUI walk. It is set if any selected element, at
        /// any depth, is in the removed state.
        /// </summary>
        private bool _bIsRemovedElementsExists;
        /// <summary>
        /// Set during the walk when a selected glyph is in the enabled state. OnStatusChange* and
        /// SimulateDeleleteKeyOperation read it later on the dispatcher.
        /// </summary>
        private bool _bIsNotRemovedTextExists;
        /// <summary>
        /// Set during the walk when a selected path is in the enabled state. It is read together
        /// with the text flag to decide headers and which items stay enabled.
        /// </summary>
        private bool _bIsNotRemovedGraphicsExists;

        #region GPFilter present interface impelementations     

        /// <summary>
        /// Creates the three items in order (text, graphics, all) at positions 0, 1 and 2 of the
        /// selection context menu. All three share the same window name and signature values. If an
        /// exception occurs partway, the caller gets the items added so far and E_EXCEPTION.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            uiElementsList = null;

            try
            {
                uiElementsList = new List<GPUIElement>();

                _miTextFilter = new MenuItem();
                // The handler is attached before the header is set. The handler never reads the
                // header until a click, so either order works, but the item must exist before
                // UpdateHeader runs.
                _miTextFilter.Click += new RoutedEventHandler(_miTextFilter_Click);
                // Starts on the removal text. _miTextFilter_Click treats exactly this string as a
                // remove request and any other header as an include request.
                _miTextFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;

                GPUIElement miTextFilter = new GPUIElement();
                miTextFilter.eUILocation = EUIElementsLocation.eSelectionContextMenu;
                // Position 0 puts the text item first; the graphics and all items take 1 and 2
                // below.
                miTextFilter.nPositionIndex = 0;
                miTextFilter.strDropDownWindowName = "0x1615";
                miTextFilter.nSignature = 5653;
                miTextFilter.uiElement = _miTextFilter;

                uiElementsList.Add(miTextFilter);


                _miGraphicsFilter = new MenuItem();
                _miGraphicsFilter.Click += new RoutedEventHandler(_miGraphicsFilter_Click);
                // The graphics header works the same way: equality with this removal string means
                // remove, anything else means include.
                _miGraphicsFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVEGRAPHICS_TEXT;

                GPUIElement miGraphicsFilter = new GPUIElement();
                miGraphicsFilter.eUILocation = EUIElementsLocation.eSelectionContextMenu;
                miGraphicsFilter.nPositionIndex = 1;
                miGraphicsFilter.strDropDownWindowName = "0x1615";
                miGraphicsFilter.nSignature = 5653;
                miGraphicsFilter.uiElement = _miGraphicsFilter;

                uiElementsList.Add(miGraphicsFilter);

                //All filter
                _miAllFilter = new MenuItem();
                // The all item follows the same pattern. It is also the item that
                // SimulateDeleleteKeyOperation clicks in code when removal through the delete key
                // is turned on.
                _miAllFilter.Click += new RoutedEventHandler(_miAllFilter_Click);
                _miAllFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVEALL_TEXT;

                GPUIElement miAllFilter = new GPUIElement();
                miAllFilter.eUILocation = EUIElementsLocation.eSelectionContextMenu;
                miAllFilter.nPositionIndex = 2;
                miAllFilter.strDropDownWindowName = "0x1615";
                miAllFilter.nSignature = 5653;
                miAllFilter.uiElement = _miAllFilter;

                uiElementsList.Add(miAllFilter);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PopulateUIElements(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Only raises the flag. StartOperation stops before its next read. A worker stops after
        /// finishing its current request, and a worker waiting on an empty queue stays blocked in
        /// WaitOne.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult rs = new GPResult();

            _bShutdownFilter = true;
            rs.ErrorCode = GPResult.S_OK;

            return rs;
        }

        /// <summary>
        /// Pass-through loop. Each part read is forwarded to the writer method for its type. The
        /// loop ends on shutdown, a failed or null read, a failed send, or an unknown part type,
        /// and the last result is returned.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();

            try
            {
                IGPXPSData iXpsData = null;

                while (!_bShutdownFilter)
                {
                    // A failed read and a null part both end the loop. With a null part after a
                    // successful read, GetParts' own result is what StartOperation returns.
                    if (GPResult.FAILED(gpResult = (_igpQueueReader.GetParts(out iXpsData))) || iXpsData == null)
                        break;

                    if (GPXPSPartType.eFDS == iXpsData.PartType)
                    {
                        // The as cast gives null if XPSPart is not a document sequence, and that
                        // value goes to the writer as it is.
                        IGPFixedDocumentSequence igpfds = iXpsData.XPSPart as IGPFixedDocumentSequence;

                        if (GPResult.FAILED(gpResult = ProcessFDS(igpfds)))
                            break;
                    }
                    else if (iXpsData.PartType == GPXPSPartType.eFD)
                    {
                        IGPFixedDocument igpfd = iXpsData.XPSPart as IGPFixedDocument;

                        if (GPResult.FAILED(gpResult = ProcessFD(igpfd)))
                            break;
                    }
                    else if (GPXPSPartType.eFP == iXpsData.PartType)
                    {
                        IGPFixedPage igpfp = iXpsData.XPSPart as IGPFixedPage;

                        if (GPResult.FAILED(gpResult = ProcessFP(igpfp)))
                            break;                        
                    }
                    else
                    {
                        // Any part type other than sequence, document or page stops the whole
                        // stream with E_FAIL, even though earlier parts were already forwarded.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    iXpsData = null;
                }

                // Reached whenever the loop ends without an exception; an exception skips it and
                // goes straight to the catch.
                FilterFinished(gpResult);

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Forwards a document to the writer unchanged. A writer exception becomes E_EXCEPTION,
        /// which makes StartOperation stop.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Same forwarding for a document sequence. The sequence is not inspected or changed here.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();

            try
            {

                gpResult = _igpQueueWriter.SendFDS(igpFDS);

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Same forwarding for a fixed page. Pages pass through untouched here; element removal
        /// works on the document's pages through GetPage and UpdatePage instead.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = _igpQueueWriter.SendFP(igpFP);

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();

            try
            {
                GPResult.SUCCEEDED(gpFilterResult);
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
        /// Page-level UI updates are not handled by this filter. Every call returns E_NOTIMPL and
        /// leaves the UI as it is.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        /// <summary>
        /// Runs on the UI thread when the text item is clicked. It only queues work; the page is
        /// changed later on a worker thread.
        /// </summary>
        private void _miTextFilter_Click(object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();

            try
            {
                FilterType textType = FilterType.eText;

                // The header decides the action. UpdateHeader shows the include text when the last
                // walk found removed text, so clicking then restores text instead of removing
                // more.
                if (Properties.Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT == _miTextFilter.Header.ToString())
                {
                    // Lazy start of the removal worker, shared with the graphics and all handlers.
                    // This null check runs on the UI thread, which gives at most one removal
                    // worker.
                    if (null == _threadRemove)
                    {
                        _threadRemove = new Thread(new ThreadStart(RemoveElementOnThread));
                        // The worker runs as an STA background thread, so it does not keep the
                        // process alive on exit.
                        _threadRemove.SetApartmentState(ApartmentState.STA);
                        _threadRemove.IsBackground = true;
                        _threadRemove.Start();
                    }

                    // A local struct must have both fields assigned before it is passed by ref.
                    // The copy that is queued is independent of this local.
                    QUEUEDATA queueData;
                    queueData.filterType = textType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements; 

                    // SyncRequest enqueues under the lock and signals the removal worker when the
                    // queue goes from empty to one entry.
                    SyncRequest(EActionType.eAdd_RemoveElement, ref queueData);
                }
                else
                {
                    // Lazy start of the inclusion worker. It has its own queue, so removals and
                    // inclusions are handled independently.
                    if (null == _threadInclude)
                    {
                        _threadInclude = new Thread(new ThreadStart(IncludeElementOnThread));
                        _threadInclude.SetApartmentState(ApartmentState.STA);
                        _threadInclude.IsBackground = true;
                        _threadInclude.Start();
                    }

                    QUEUEDATA queueData;
                    queueData.filterType = textType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements;

                    SyncRequest(EActionType.eAdd_IncludeElement, ref queueData);
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "_miTextFilter_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Same flow as the text handler, but with eGraphics. The request then touches only paths,
        /// whether image-filled or not, and leaves glyphs alone.
        /// </summary>
        private void _miGraphicsFilter_Click(object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();

            try
            {
                FilterType graphicsType = FilterType.eGraphics;

                // Graphics removed in the last walk makes this header show the include text, so
                // the click restores paths instead of removing them.
                if (Properties.Resources.IDS_REMTEXTFILTER_REMOVEGRAPHICS_TEXT == _miGraphicsFilter.Header.ToString())
                {

                    if (null == _threadRemove)
                    {
                        _threadRemove = new Thread(new ThreadStart(RemoveElementOnThread));
                        _threadRemove.SetApartmentState(ApartmentState.STA);
                        _threadRemove.IsBackground = true;
                        _threadRemove.Start();
                    }

                    QUEUEDATA queueData;
                    queueData.filterType = graphicsType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements;

                    SyncRequest(EActionType.eAdd_RemoveElement, ref queueData);
                }
                else
                {
                    if (null == _threadInclude)
                    {
                        _threadInclude = new Thread(new ThreadStart(IncludeElementOnThread));
                        _threadInclude.SetApartmentState(ApartmentState.STA);
                        _threadInclude.IsBackground = true;
                        _threadInclude.Start();
                    }

                    QUEUEDATA queueData;
                    queueData.filterType = graphicsType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements;

                    SyncRequest(EActionType.eAdd_IncludeElement, ref queueData);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "_miGraphicsFilter_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Same flow with eAll, which lets removal handle glyphs and paths together. It also serves
        /// the delete-key path, which raises this item's Click event in code.
        /// </summary>
        private void _miAllFilter_Click(object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();

            try
            {
                FilterType allType = FilterType.eAll;

                // The all header shows the include text whenever either text or graphics were
                // found removed, so a click on a partly removed uniform selection restores rather
                // than removes.
                if (Properties.Resources.IDS_REMTEXTFILTER_REMOVEALL_TEXT == _miAllFilter.Header.ToString())
                {
                    if (null == _threadRemove)
                    {
                        _threadRemove = new Thread(new ThreadStart(RemoveElementOnThread));
                        _threadRemove.SetApartmentState(ApartmentState.STA);
                        _threadRemove.IsBackground = true;
                        _threadRemove.Start();
                    }

                    QUEUEDATA queueData;
                    queueData.filterType = allType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements;

                    SyncRequest(EActionType.eAdd_RemoveElement, ref queueData);
                }
                else
                {
                    if (null == _threadInclude)
                    {
                        _threadInclude = new Thread(new ThreadStart(IncludeElementOnThread));
                        _threadInclude.SetApartmentState(ApartmentState.STA);
                        _threadInclude.IsBackground = true;
                        _threadInclude.Start();
                    }

                    QUEUEDATA queueData;
                    queueData.filterType = allType;
                    queueData.gpPageSelectedElements = _gpPageSelectedElements;

                    SyncRequest(EActionType.eAdd_IncludeElement, ref queueData);
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "_miAllFilter_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Body of the remove worker thread. Each pass waits for the event, takes one request and
        /// applies it. While more requests are queued the event stays set, so WaitOne returns at
        /// once, and requests run one at a time in click order. A failed result ends only that
        /// request; the loop goes on with the next one until the filter shuts down.
        /// </summary>
        private void RemoveElementOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {
                do
                {
                    // Blocks until the removal queue holds a request. The shutdown flag is checked
                    // only after a request, so a thread waiting here stays blocked until another
                    // click arrives.
                    _QueueRWLockRemove.WaitOne();

                    QUEUEDATA queueData;
                    // Placeholder values. SyncRequest overwrites both fields from the dequeued
                    // request before RemoveElement sees them.
                    queueData.filterType = FilterType.eNone;
                    queueData.gpPageSelectedElements = null;

                    SyncRequest(EActionType.eRemove_RemoveElement, ref queueData);

                    // Runs on the worker thread. The page is fetched, changed and saved here, not
                    // on the UI thread.
                    GPResult gpActionResult = RemoveElement(queueData.filterType, queueData.gpPageSelectedElements);

                    gpResult = gpActionResult;

                } while (!_bShutdownFilter);//until the filter shuts down
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemoveElementOnThread(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Body of the inclusion worker, built the same way as the removal worker but draining its
        /// own queue and event. Because the two workers run separately, a removal and an inclusion
        /// queued close together may finish in either order.
        /// </summary>
        private void IncludeElementOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {

                do
                {
                    // Waits on the inclusion event, which SyncRequest keeps set exactly while the
                    // inclusion queue is not empty.
                    _QueueRWLockInclude.WaitOne();

                    QUEUEDATA queueData;
                    queueData.filterType = FilterType.eNone;
                    queueData.gpPageSelectedElements = null;

                    SyncRequest(EActionType.eRemove_IncludeElement, ref queueData);

                    // Restores the elements of one request. A failed result ends only that
                    // request, and the loop continues until shutdown.
                    GPResult gpActionResult = IncludeElement(queueData.filterType, queueData.gpPageSelectedElements);

                    gpResult = gpActionResult;

                } while (!_bShutdownFilter);//until the filter shuts down
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IncludeElementOnThread(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// One lock guards both queues and both events, so a Set or Reset always matches the queue
        /// count it was based on. The events stay set while their queue is not empty. Example: two
        /// quick clicks give count 1 (Set), then count 2 (no change). The worker dequeues to 1,
        /// keeps the event set, returns from WaitOne at once, then dequeues to 0 and Resets.
        /// </summary>
        private void SyncRequest(EActionType eAction, ref QUEUEDATA inoutQueueData)
        {
            lock (_LockObject)
            {
                switch (eAction)
                {
                    case EActionType.eAdd_RemoveElement:
                        _requestQueueRemove.Enqueue(inoutQueueData);
                        // Signal only on the 0-to-1 step. When the queue already held items, the
                        // event is already set.
                        if (1 == _requestQueueRemove.Count)
                        {
                            _QueueRWLockRemove.Set();
                        }
                        break;
                    case EActionType.eAdd_IncludeElement:
                        _requestQueueInclude.Enqueue(inoutQueueData);
                        if (1 == _requestQueueInclude.Count)
                        {
                            _QueueRWLockInclude.Set();
                        }
                        break;
                    case EActionType.eRemove_RemoveElement:
                        // The request comes back through the ref parameter, which is why the
                        // worker passes a local filled with placeholders.
                        inoutQueueData = _requestQueueRemove.Dequeue();
                        if (_requestQueueRemove.Count == 0)
                        {
                            // Reset happens under the same lock as Dequeue. A click enqueuing at
                            // the same moment waits for the lock and then Sets again, so its
                            // signal is not lost.
                            _QueueRWLockRemove.Reset();
                        }
                        break;
                    case EActionType.eRemove_IncludeElement:
                        inoutQueueData = _requestQueueInclude.Dequeue();
                        if (_requestQueueInclude.Count == 0)
                        {
                            _QueueRWLockInclude.Reset();
                        }
                        break;
                    // Any other action value leaves the queues and the ref data unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Applies one removal request to one page. It loads the page and its element tree, starts
        /// the counters from the totals stored in the page Uid, and fades the selected elements. It
        /// then writes the tree back, notifies the escapes, re-encodes the totals and saves the
        /// page with UpdatePage.
        /// </summary>
        private GPResult RemoveElement(FilterType filterType, GPPageSelectedElements gpPageSelectedElements)
        {
            GPResult gpResult = new GPResult();

            try
            {
                IGPFixedPage igpFixedPage;
                uint unPageIndex;
                // The page is located by the selection's PageIndex. The index GetPage returns in
                // unPageIndex is not used further.
                gpResult = _igpFilterCommunicator.XPSDocument.GetPage(gpPageSelectedElements.PageIndex, out igpFixedPage, out unPageIndex);

                if (!GPResult.FAILED(gpResult))
                {

                    // To Access Document Tree on Fixedpage
                    GPFPFixedPage gpFixedPageObject;
                    // The extended interface gives access to the editable element tree behind the
                    // page. SetGPFPFixedPage below writes that tree back after the changes.
                    IGPFixedPageExt igpFixedpageExt = igpFixedPage as IGPFixedPageExt;

                    // To further go deep inside the document tree
                    IGPFPIterator gpFPIterator;
                    // The walk needs both the page object and its top-level iterator. A failure of
                    // either skips all further work, and the page is left unsaved.
                    if (!GPResult.FAILED(gpResult = igpFixedpageExt.GetGPFPFixedPage(out gpFixedPageObject)) && !GPResult.FAILED(gpFixedPageObject.GetIterartor(out gpFPIterator)))
                    {
                        int nCntText = 0;
                        int nCntGI = 0;
                        int nCntGNI = 0;

                        GPPageUIDStruct gpElementUidInfo;
                        // The page Uid carries the running totals of removed text, images and
                        // graphics. If it cannot be decoded, nothing is changed.
                        if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(gpFixedPageObject.Uid, out gpElementUidInfo)))
                        {
                            // Counters start from the stored totals, so after the walk they hold
                            // new totals. Example: 4 removed glyphs stored plus 2 more now gives
                            // nCntText 6.
                            nCntGI = gpElementUidInfo.RemovedImages;
                            nCntGNI = gpElementUidInfo.RemovedGraphics;
                            nCntText = gpElementUidInfo.RemovedText;

                            // Next the selected index tree is walked from its root. Each matched
                            // element is faded and counted. A failed walk skips the write-back,
                            // the escape calls, the Uid update and UpdatePage.
                            int nSkipOverlayCountFP = 1;

                            //Traverse page and change the opacity of the elements
                            if (!GPResult.FAILED(RemoveSubtreeFixedPage(filterType, gpPageSelectedElements.GPElementIndex, gpFPIterator, gpFixedPageObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nSkipOverlayCountFP)) && !(GPResult.FAILED(gpResult)))
                            {
                                // The edited tree is written back before the page Uid is
                                // re-encoded below.
                                if ((!GPResult.FAILED(gpResult = igpFixedpageExt.SetGPFPFixedPage(gpFixedPageObject))))
                                {
                                    // The text escape hears only about the step from zero to some
                                    // removed text. Example: stored 0 and now 3 gives a
                                    // notification; stored 2 and now 3 gives none, unless the page
                                    // Uid is empty.
                                    if ((0 == gpElementUidInfo.RemovedText && 0 < nCntText) || (0 == gpFixedPageObject.Uid.Length && 0 < nCntText))
                                    {
                                        if (null == _igpTextFilter)
                                        {
                                            // The escape is looked up by its name on first use and
                                            // cached in the field. A failed lookup returns at
                                            // once, without saving the page.
                                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpTextFilter)))
                                                return gpResult;
                                        }
                                        // The second argument is true for removal; IncludeElement
                                        // sends false for the same page when its count falls back
                                        // to zero.
                                        if (GPResult.FAILED(gpResult = _igpTextFilter.Escape((int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest, new object[] { gpPageSelectedElements.PageIndex, true })))
                                            return gpResult;
                                    }

                                    // Same zero-to-some rule for paths counted as images. Paths
                                    // counted as graphics are kept in the page total but no escape
                                    // is told about them.
                                    if ((0 == gpElementUidInfo.RemovedImages && 0 < nCntGI) || (0 == gpFixedPageObject.Uid.Length && 0 < nCntGI))
                                    {
                                        if (null == _igpImageFilter)
                                        {
                                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllImageFilter", out _igpImageFilter)))
                                                return gpResult;
                                        }
                                        if (GPResult.FAILED(gpResult = _igpImageFilter.Escape((int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest, new object[] { gpPageSelectedElements.PageIndex, true })))
                                            return gpResult;
                                    }

                                    // Totals are written back into the page Uid unless the page
                                    // itself is marked removed. In that case the element changes
                                    // are still saved but the page Uid keeps its old value.
                                    if (EPageState.eGPRemovedPage != gpElementUidInfo.PageState)
                                    {
                                        gpElementUidInfo.RemovedText = nCntText;
                                        gpElementUidInfo.RemovedImages = nCntGI;
                                        gpElementUidInfo.RemovedGraphics = nCntGNI;

                                        string sEncodedUid;
                                        if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.EncodePageUid(gpElementUidInfo, out sEncodedUid)))
                                            return gpResult;

                                        gpFixedPageObject.Uid = sEncodedUid;
                                    }

                                    // Commits the page to the document at the same index. Success
                                    // is reported as S_OK whatever success code UpdatePage
                                    // returned.
                                    gpResult = _igpFilterCommunicator.XPSDocument.UpdatePage(gpPageSelectedElements.PageIndex, igpFixedPage);
                                    if (!(GPResult.FAILED(gpResult)))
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
                gpResult.ErrorMessage = "RemoveElement(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Mirror of RemoveElement for a restore request. The counters start from the page totals,
        /// fall as elements are restored, trigger escape calls with false when a total reaches
        /// zero, and are re-encoded with the page state set to enabled.
        /// </summary>
        private GPResult IncludeElement(FilterType filterType, GPPageSelectedElements gpPageSelectedElements)
        {
            GPResult gpResult = new GPResult();

            try
            {
                IGPFixedPage igpFixedPage;
                uint unPageIndex;
                // The page is looked up by the PageIndex the request captured at click time, not
                // by the current selection.
                gpResult = _igpFilterCommunicator.XPSDocument.GetPage(gpPageSelectedElements.PageIndex, out igpFixedPage, out unPageIndex);

                if (!GPResult.FAILED(gpResult))
                {
                    // To Access Document Tree on FixedPage
                    GPFPFixedPage gpFixedPageObject;
                    IGPFixedPageExt igpFixedpageExt = igpFixedPage as IGPFixedPageExt;

                    // To further go deep inside the document tree
                    IGPFPIterator gpFPIterator;
                    // Without the page tree and its iterator the request is dropped, and the
                    // failing result ends only this request on the worker.
                    if (!GPResult.FAILED(gpResult = igpFixedpageExt.GetGPFPFixedPage(out gpFixedPageObject)) && !GPResult.FAILED(gpFixedPageObject.GetIterartor(out gpFPIterator)))
                    {
                        int nCntText = 0;
                        int nCntGI = 0;
                        int nCntGNI = 0;

                        GPPageUIDStruct gpElementUidInfo;
                        if (!GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(gpFixedPageObject.Uid, out gpElementUidInfo)))
                        {
                            nCntGI = gpElementUidInfo.RemovedImages;
                            nCntGNI = gpElementUidInfo.RemovedGraphics;
                            // Stored totals seed the counters, so they can only fall from here.
                            // Example: stored 5 with 2 glyphs restored gives 3.
                            nCntText = gpElementUidInfo.RemovedText;

                            // The restore walk covers only the selected index tree, so removed
                            // elements outside the selection keep their faded state and stay
                            // counted.
                            int nSkipOverlayCountFP = 1;

                            if (!GPResult.FAILED(IncludeSubtreeFixedPage(filterType, gpPageSelectedElements.GPElementIndex, gpFPIterator, gpFixedPageObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nSkipOverlayCountFP)) && !(GPResult.FAILED(gpResult)))
                            {
                                if ((!GPResult.FAILED(gpResult = igpFixedpageExt.SetGPFPFixedPage(gpFixedPageObject))))
                                {
                                    // Since && binds tighter than ||, this reads as (total changed
                                    // and is now 0) or (some text remains and the page Uid is
                                    // empty). Example: stored 2, both restored gives 0, which
                                    // differs from 2, so the escape is told false.
                                    if (gpElementUidInfo.RemovedText != nCntText && nCntText == 0 || (0 < nCntText && 0 == gpFixedPageObject.Uid.Length))
                                    {
                                        if (null == _igpTextFilter)
                                        {
                                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllTextFilter", out _igpTextFilter)))
                                                return gpResult;
                                        }

                                        // False tells the text escape the page no longer holds
                                        // removed text, the counterpart of the true sent on
                                        // removal.
                                        if (GPResult.FAILED(gpResult = _igpTextFilter.Escape((int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest, new object[] { gpPageSelectedElements.PageIndex, false })))
                                            return gpResult;
                                    }

                                    // Same test for image paths: notify when the image total drops
                                    // to zero, or when images remain on a page with an empty Uid.
                                    if (gpElementUidInfo.RemovedImages != nCntGI && nCntGI == 0 || (0 == gpFixedPageObject.Uid.Length && 0 < nCntGI))
                                    {
                                        if (null == _igpImageFilter)
                                        {
                                            if (GPResult.FAILED(gpResult = _igpFilterCommunicator.GetEscape("TalriVo.GPRemoveAllImageFilter", out _igpImageFilter)))
                                                return gpResult;
                                        }
                                        if (GPResult.FAILED(gpResult = _igpImageFilter.Escape((int)EGPEscape.EGPEscape_RemoveFilterIncludeRequest, new object[] { gpPageSelectedElements.PageIndex, false })))
                                            return gpResult;
                                    }

                                    // A page not marked removed is set to enabled and given the
                                    // new totals. A removed page keeps its Uid as it was.
                                    if (EPageState.eGPRemovedPage != gpElementUidInfo.PageState)
                                    {
                                        gpElementUidInfo.PageState = EPageState.eGPEnabledPage;
                                        gpElementUidInfo.RemovedText = nCntText;
                                        gpElementUidInfo.RemovedImages = nCntGI;
                                        gpElementUidInfo.RemovedGraphics = nCntGNI;

                                        string sEncodedUid;
                                        if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.EncodePageUid(gpElementUidInfo, out sEncodedUid)))
                                            return gpResult;

                                        gpFixedPageObject.Uid = sEncodedUid;
                                    }

                                    // Saves the restored page back under the same index, as
                                    // RemoveElement does.
                                    gpResult = _igpFilterCommunicator.XPSDocument.UpdatePage(gpPageSelectedElements.PageIndex, igpFixedPage);
                                    if (!(GPResult.FAILED(gpResult)))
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
                gpResult.ErrorMessage = "IncludeElement(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>        
        /// To Traverse subtree
        /// </summary>
        /// <param name="Subtree"></param>
        /// <param name="childIterator"></param>
        /// <param name="fixedPageCustomObj"></param>
        /// <param name="nCntText"></param>
        /// <param name="nCntGI"></param>
        /// <param name="nCntGNI"></param>
        /// <param name="startElementIndex"></param>
        /// <returns></returns>
        private GPResult IncludeSubtreeFixedPage(FilterType filterType, GPElementIndex Subtree, IGPFPIterator childIterator, GPFPFixedPage fixedPageCustomObj, ref int nCntText, ref int nCntGI, ref int nCntGNI, ref int startElementIndex)
        {
            // Restores one node of the selected index tree on the page level, then its children.
            // Only elements whose Uid says removed are changed, and each restored one lowers its
            // counter.
            GPResult igpResult = new GPResult();

            try
            {
                // The root of the index tree has no parent and stands for the page itself, so no
                // element is read for it; only its children are visited.
                if (Subtree.Parent != null)
                {
                    uint nStartElementIndex = (uint)startElementIndex;
                    GPFPElement element = null;
                    // The node's Value is a 1-based position within its container, so the element
                    // is read at Value - 1. Example: Value 3 reads childIterator[2].
                    nStartElementIndex = (uint)Subtree.Value;

                    element = childIterator[nStartElementIndex - 1];

                    GPElementUidStruct uidInfo;
                    // A missing element or an undecodable Uid stops this node and its children.
                    // The decode failure result goes back to the parent, which then skips later
                    // siblings.
                    if (null == element || (GPResult.FAILED(igpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_End;

                    if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        // type == 0 : Text
                        if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eText == uidInfo.ElementType && (FilterType.eText == filterType || FilterType.eAll == filterType))
                        {
                            // Counters never go below zero, even if the page totals were already
                            // lower than the number of removed elements found.
                            if (0 < nCntText)
                                nCntText--;

                            GPFPProperties properties;
                            if (GPResult.FAILED(igpResult = element.GetProperties(out properties)))
                                goto Label_End;

                            GPFPGlyphsProperties gpFPGlyphsProperties = properties as GPFPGlyphsProperties;

                            // The Uid is cleared and the opacity saved at removal time is put
                            // back. Together these undo both visible and recorded removal.
                            element.Uid = string.Empty;
                            gpFPGlyphsProperties.SetOpacity(uidInfo.ElementOpacity);
                        }
                    }
                    else if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        // With eGraphics, a removed path is restored when typed as image or as
                        // graphics, and the matching counter falls.
                        if (FilterType.eGraphics == filterType)
                        {
                            if ((EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eImage == uidInfo.ElementType)) || (EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eGraphics == uidInfo.ElementType)))
                            {
                                if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eImage == uidInfo.ElementType)
                                {
                                    if (0 < nCntGI)
                                        nCntGI--;
                                }
                                else
                                {
                                    if (0 < nCntGNI)
                                        nCntGNI--;
                                }

                                GPFPProperties properties;
                                if (GPResult.FAILED(igpResult = element.GetProperties(out properties)))
                                    goto Label_End;

                                GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                                element.Uid = string.Empty;
                                gpFPPathProperties.SetOpacity(uidInfo.ElementOpacity);
                            }
                        }
                        else if (FilterType.eAll == filterType)
                        {
                            // With eAll, any removed path is restored. A removed path of neither
                            // image nor graphics type lowers the text counter instead.
                            if (EElementState.eGPRemovedElement == uidInfo.ElementState)
                            {
                                if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eImage == uidInfo.ElementType)
                                {
                                    if (0 < nCntGI)
                                        nCntGI--;
                                }
                                else if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eGraphics == uidInfo.ElementType)
                                {
                                    if (0 < nCntGNI)
                                        nCntGNI--;
                                }
                                else
                                {
                                    if (0 < nCntText)
                                        nCntText--;
                                }

                                GPFPProperties properties;
                                if (GPResult.FAILED(igpResult = element.GetProperties(out properties)))
                                    goto Label_End;

                                GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                                element.Uid = string.Empty;
                                gpFPPathProperties.SetOpacity(uidInfo.ElementOpacity);
                            }
                        }
                    }
                    else if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        // A canvas has its own iterator, and its child nodes' Values are positions
                        // inside it. Passing Subtree as both subtree and root makes the canvas
                        // call skip the canvas node and start with its children.
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_End;
                        }
                        int nCanvasStartElementIndex = 1;
                        igpResult = IncludeSubtreeCanvas(filterType, Subtree, Subtree, igpIterator, canvasObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nCanvasStartElementIndex);
                        // The jump skips the children loop below because IncludeSubtreeCanvas
                        // already walked them. It also skips the S_OK line, so the canvas walk's
                        // result is returned.
                        goto Label_End;
                    }
                }

                // Children are visited in order. A failed child stops the remaining siblings, but
                // this level still sets S_OK below.
                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {
                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        // The start index passed on is 1 for the first child and otherwise the
                        // previous sibling's Value plus 1. Each child still finds its element by
                        // its own Value.
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    if (GPResult.FAILED(igpResult = IncludeSubtreeFixedPage(filterType, child, childIterator, fixedPageCustomObj, ref nCntText, ref nCntGI, ref nCntGNI, ref newStartElementIndex)))
                        break;

                    prevChild = child;
                }

                igpResult.ErrorCode = GPResult.S_OK;

            Label_End:
                ;

            }
            catch (Exception ex)
            {
                igpResult.ErrorCode = GPResult.E_EXCEPTION;
                igpResult.ErrorMessage = "IncludeSubtreeFixedPage(...) :- " + ex.ToString();
            }
            return igpResult;
        }

        /// <summary>
        /// Restore walk inside a canvas. The element is read from the canvas iterator, and a node
        /// is treated as the root when it equals RootNode by reference, since canvas nodes have
        /// parents. Nested canvases recurse with their own iterator.
        /// </summary>
        private GPResult IncludeSubtreeCanvas(FilterType filterType, GPElementIndex Subtree, GPElementIndex RootNode, IGPFPIterator childIterator, GPFPCanvasElement pageCanvas, ref int nCntText, ref int nCntGI, ref int nCntGNI, ref int StartElementIndex)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The canvas node itself was passed as RootNode, so it is skipped here and only
                // its children are read from this canvas's iterator.
                if (RootNode != Subtree)
                {
                    uint nStartElementIndex = (uint)StartElementIndex;
                    GPFPElement element = null;
                    nStartElementIndex = (uint)Subtree.Value;
                    // Value is 1-based within this canvas, just as on the page level. Example:
                    // Value 1 reads the canvas's first child.
                    element = childIterator[nStartElementIndex - 1];
                    GPElementUidStruct uidInfo;
                    if (null == element || (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_End;

                    if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        // type == 0 : Text
                        if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eText == uidInfo.ElementType && (FilterType.eText == filterType || FilterType.eAll == filterType))
                        {
                            if (0 < nCntText)
                                nCntText--;

                            GPFPProperties properties;
                            if (GPResult.FAILED(gpResult = element.GetProperties(out properties)))
                                goto Label_End;

                            GPFPGlyphsProperties gpFPGlyphsProperties = properties as GPFPGlyphsProperties;

                            element.Uid = string.Empty;
                            gpFPGlyphsProperties.SetOpacity(uidInfo.ElementOpacity);
                        }
                    }
                    else if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        // As on the page level, only eGraphics and eAll touch paths. The text
                        // filter restores glyphs alone.
                        if (FilterType.eGraphics == filterType)
                        {
                            if ((EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eImage == uidInfo.ElementType)) || (EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eGraphics == uidInfo.ElementType)))
                            {
                                if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eImage == uidInfo.ElementType)
                                {
                                    if (0 < nCntGI)
                                        nCntGI--;
                                }
                                else
                                {
                                    if (0 < nCntGNI)
                                        nCntGNI--;
                                }

                                GPFPProperties properties;
                                if (GPResult.FAILED(gpResult = element.GetProperties(out properties)))
                                    goto Label_End;

                                GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                                element.Uid = string.Empty;
                                gpFPPathProperties.SetOpacity(uidInfo.ElementOpacity);
                            }
                        }
                        else if (FilterType.eAll == filterType)
                        {
                            if (EElementState.eGPRemovedElement == uidInfo.ElementState)
                            {
                                if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eImage == uidInfo.ElementType)
                                {
                                    if (0 < nCntGI)
                                        nCntGI--;
                                }
                                else if (EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eGraphics == uidInfo.ElementType)
                                {
                                    if (0 < nCntGNI)
                                        nCntGNI--;
                                }
                                else
                                {
                                    if (0 < nCntText)
                                        nCntText--;
                                }

                                GPFPProperties properties;
                                if (GPResult.FAILED(gpResult = element.GetProperties(out properties)))
                                    goto Label_End;

                                GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                                element.Uid = string.Empty;
                                gpFPPathProperties.SetOpacity(uidInfo.ElementOpacity);
                            }
                        }
                    }

                    // A canvas node is neither glyph nor path, so it reaches only this test. It
                    // recurses with the nested canvas's iterator and skips the children loop.
                    if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;
                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_End;
                        }
                        int nCanvasStartElementIndex = 1;
                        gpResult = IncludeSubtreeCanvas(filterType, Subtree, Subtree, igpIterator, canvasObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nCanvasStartElementIndex);
                        goto Label_End;
                    }
                }

                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {
                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    // Children are called with this node as RootNode, so none of them equals its
                    // root and each one is processed.
                    if (GPResult.FAILED(gpResult = IncludeSubtreeCanvas(filterType, child, Subtree, childIterator, pageCanvas, ref nCntText, ref nCntGI, ref nCntGNI, ref newStartElementIndex)))
                        break;

                    prevChild = child;
                }

                // S_OK is set even when the loop stopped on a failed child, so a failure deep in a
                // canvas does not stop siblings higher up.
                gpResult.ErrorCode = GPResult.S_OK;

            Label_End:
                ;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IncludeSubtreeCanvas(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>        
        /// To Traverse subtree
        /// </summary>
        /// <param name="Subtree"></param>
        /// <param name="childIterator"></param>
        /// <param name="fixedPageCustomObj"></param>
        /// <param name="nCntText"></param>
        /// <param name="nCntGI"></param>
        /// <param name="nCntGNI"></param>
        /// <param name="startElementIndex"></param>
        /// <returns></returns>
        private GPResult RemoveSubtreeFixedPage(FilterType filterType, GPElementIndex Subtree, IGPFPIterator childIterator, GPFPFixedPage fixedPageCustomObj, ref int nCntText, ref int nCntGI, ref int nCntGNI, ref int startElementIndex)
        {

            // Removal walk on the page level. It fades each selected glyph or path that the filter
            // covers and that is not yet removed, saves its opacity and type in its Uid, and
            // raises the counters. Canvases hand off to RemoveSubtreeCanvas.
            GPResult igpResult = new GPResult();

            try
            {
                // A node without a parent stands for the page; the walk moves straight to its
                // children at Label_End.
                if (Subtree.Parent != null)
                {
                    uint nStartElementIndex = (uint)startElementIndex;
                    GPFPElement element = null;
                    nStartElementIndex = (uint)Subtree.Value;
                    // The node's 1-based Value picks the element. Example: Value 2 reads
                    // childIterator[1].
                    element = childIterator[nStartElementIndex - 1];

                    GPElementUidStruct uidInfo;
                    // A missing element or bad Uid returns at once through Label_Ret. The failing
                    // decode result makes the parent's loop stop.
                    if (null == element || (GPResult.FAILED(igpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_Ret;

                    if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        // type == 0 : Text
                        if ((FilterType.eText != filterType && FilterType.eAll != filterType) || (EElementState.eGPRemovedElement == uidInfo.ElementState))
                            goto Label_End;

                        // Reached only when the filter covers text and the glyph is not already
                        // removed. Removing a selection twice therefore neither dims a glyph twice
                        // nor counts it twice.
                        nCntText++;

                        // Marks the glyph as removed by a user request and typed as text. The
                        // include and traverse walks rely on this state and type.
                        uidInfo.ElementState = EElementState.eGPRemovedElement;
                        uidInfo.RequestType = EElementRequestType.eUserRequest;
                        uidInfo.ElementType = EElementType.eText;

                        GPFPProperties properties;
                        if (GPResult.FAILED(igpResult = element.GetProperties(out properties)))
                            goto Label_Ret;

                        GPFPGlyphsProperties gpFPGlyphsProperties = properties as GPFPGlyphsProperties;

                        double dOpacity;
                        // The current opacity is read before fading so that it can be stored in
                        // the Uid. Inclusion later puts exactly this value back.
                        if (GPResult.FAILED(igpResult = gpFPGlyphsProperties.GetOpacity(false, out dOpacity)))
                            goto Label_Ret;

                        uidInfo.ElementOpacity = dOpacity;

                        string strUid;
                        if (GPResult.FAILED(igpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                            goto Label_Ret;

                        // The Uid is written before the opacity is lowered. If SetOpacity then
                        // fails, the Uid already records the element as removed.
                        element.Uid = strUid;

                        if (GPResult.FAILED(igpResult = gpFPGlyphsProperties.SetOpacity(REMOVED_TEXT_OPACITY)))
                            goto Label_Ret;

                        // After a glyph, the jump leads to the children loop; in practice a glyph
                        // node normally has no children.
                        goto Label_End;

                    }
                    else if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        // A path is skipped when the filter is text only or the path is already
                        // removed. The jump still visits any children.
                        if ((FilterType.eGraphics != filterType && FilterType.eAll != filterType) || (EElementState.eGPRemovedElement == uidInfo.ElementState))
                            goto Label_End;

                        GPFPProperties properties;
                        if (GPResult.FAILED(igpResult = element.GetProperties(out properties)))
                            goto Label_Ret;

                        GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                        GPFPFill gpFPFill = null;
                        // The fill decides the type. A null fill leaves the brush null, and the
                        // path is then counted as graphics.
                        if (GPResult.FAILED(igpResult = gpFPPathProperties.GetFill(out gpFPFill)))
                            goto Label_Ret;

                        IGPFPBrush gpFPBrush = null;
                        if (null != gpFPFill && (GPResult.FAILED(igpResult = gpFPFill.GetBrush(false, out gpFPBrush))))
                            goto Label_Ret;

                        // Only an image brush makes a path an image. Any other brush, or none,
                        // goes to the graphics branch.
                        if (gpFPBrush is GPFPImageBrush)
                        {
                            // The image counter feeds the page's removed-image total, which drives
                            // the image escape in RemoveElement.
                            nCntGI++;

                            uidInfo.ElementState = EElementState.eGPRemovedElement;
                            uidInfo.RequestType = EElementRequestType.eUserRequest;
                            uidInfo.ElementType = EElementType.eImage;

                            double dOpacity;
                            if (GPResult.FAILED(igpResult = gpFPPathProperties.GetOpacity(false, out dOpacity)))
                                goto Label_Ret;

                            uidInfo.ElementOpacity = dOpacity;

                            string strUid;
                            if (GPResult.FAILED(igpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                                goto Label_Ret;

                            element.Uid = strUid;
                        }
                        else
                        {
                            // The graphics counter is kept in the page total but triggers no
                            // escape.
                            nCntGNI++;

                            uidInfo.ElementState = EElementState.eGPRemovedElement;
                            uidInfo.RequestType = EElementRequestType.eUserRequest;
                            uidInfo.ElementType = EElementType.eGraphics;

                            double dOpacity;
                            if (GPResult.FAILED(igpResult = gpFPPathProperties.GetOpacity(false, out dOpacity)))
                                goto Label_Ret;

                            uidInfo.ElementOpacity = dOpacity;

                            string strUid;
                            if (GPResult.FAILED(igpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                                goto Label_Ret;

                            element.Uid = strUid;
                        }

                        // Both branches end here, so image and graphics paths get the same faded
                        // opacity once their Uid holds the saved value.
                        if (GPResult.FAILED(igpResult = gpFPPathProperties.SetOpacity(REMOVED_GRAPHICS_OPACITY)))
                            goto Label_Ret;

                        goto Label_End;
                    }
                    else if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        // A canvas node hands its children to RemoveSubtreeCanvas with the
                        // canvas's own iterator, since their Values are positions inside the
                        // canvas.
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_Ret;
                        }

                        int nCanvasStartElementIndex = 1;

                        igpResult = RemoveSubtreeCanvas(filterType, Subtree, Subtree, igpIterator, canvasObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nCanvasStartElementIndex);
                        // Label_Ret skips both the children loop and the S_OK line, so the canvas
                        // walk's result becomes this node's result.
                        goto Label_Ret;
                    }
                }

            // Reached by the root, by glyphs and paths after processing, and by elements the
            // filter skips. Their children are then walked with the page iterator.
            Label_End:

                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {
                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    // A failed child stops the remaining siblings; this level still reports S_OK
                    // after the loop.
                    if (GPResult.FAILED(igpResult = RemoveSubtreeFixedPage(filterType, child, childIterator, fixedPageCustomObj, ref nCntText, ref nCntGI, ref nCntGNI, ref newStartElementIndex)))
                        break;

                    prevChild = child;
                }

                igpResult.ErrorCode = GPResult.S_OK;

            Label_Ret:
                ;

            }
            catch (Exception ex)
            {
                igpResult.ErrorCode = GPResult.E_EXCEPTION;
                igpResult.ErrorMessage = "RemoveSubtreeFixedPage(...) :- " + ex.ToString();
            }
            return igpResult;
        }
        /// <summary>
        /// Removal walk inside a canvas, with the same marking and counting as
        /// RemoveSubtreeFixedPage. Elements come from the canvas iterator, and the root is
        /// recognised by reference to RootNode. After a glyph or path is handled, control falls to
        /// the nested-canvas test and then to the children loop.
        /// </summary>
        private GPResult RemoveSubtreeCanvas(FilterType filterType, GPElementIndex Subtree, GPElementIndex RootNode, IGPFPIterator childIterator, GPFPCanvasElement pageCanvas, ref int nCntText, ref int nCntGI, ref int nCntGNI, ref int startElementIndex)
        {

            GPResult gpResult = new GPResult();

            try
            {
                // The canvas node passed as RootNode is not itself an element to fade; only nodes
                // under it are read.
                if (RootNode != Subtree)
                {
                    uint nStartElementIndex = (uint)startElementIndex;
                    GPFPElement element = null;
                    nStartElementIndex = (uint)Subtree.Value;
                    // Value is 1-based inside this canvas. Example: a node with Value 4 reads
                    // canvas element [3].
                    element = childIterator[nStartElementIndex - 1];

                    GPElementUidStruct uidInfo;
                    if (null == element || (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_Ret;

                    if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        // type == 0 : Text
                        if ((FilterType.eText != filterType && FilterType.eAll != filterType) || (EElementState.eGPRemovedElement == uidInfo.ElementState))
                            goto Label_End;

                        // As on the page level, only unremoved glyphs under a text or all filter
                        // are counted, so repeat requests leave totals unchanged.
                        nCntText++;

                        uidInfo.ElementState = EElementState.eGPRemovedElement;
                        uidInfo.RequestType = EElementRequestType.eUserRequest;
                        uidInfo.ElementType = EElementType.eText;

                        GPFPProperties properties;
                        if (GPResult.FAILED(gpResult = element.GetProperties(out properties)))
                            goto Label_Ret;

                        GPFPGlyphsProperties gpFPGlyphsProperties = properties as GPFPGlyphsProperties;

                        double dOpacity;
                        if (GPResult.FAILED(gpResult = gpFPGlyphsProperties.GetOpacity(false, out dOpacity)))
                            goto Label_Ret;

                        uidInfo.ElementOpacity = dOpacity;

                        string strUid;
                        if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                            goto Label_Ret;

                        element.Uid = strUid;
                        if (GPResult.FAILED(gpResult = gpFPGlyphsProperties.SetOpacity(REMOVED_TEXT_OPACITY)))
                            goto Label_Ret;

                        goto Label_End;

                    }
                    else if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        // An already removed path, or a text-only filter, jumps to Label_End,
                        // where nested canvases and children are still handled.
                        if ((FilterType.eGraphics != filterType && FilterType.eAll != filterType) || (EElementState.eGPRemovedElement == uidInfo.ElementState))
                            goto Label_End;

                        GPFPProperties properties;
                        if (GPResult.FAILED(gpResult = element.GetProperties(out properties)))
                            goto Label_Ret;

                        GPFPPathProperties gpFPPathProperties = properties as GPFPPathProperties;

                        GPFPFill gpFPFill = null;
                        if (GPResult.FAILED(gpResult = gpFPPathProperties.GetFill(out gpFPFill)))
                            goto Label_Ret;

                        IGPFPBrush gpFPBrush = null;
                        if (null != gpFPFill && (GPResult.FAILED(gpResult = gpFPFill.GetBrush(false, out gpFPBrush))))
                            goto Label_Ret;

                        // A null brush, from a path without a fill, is not an image brush, so such
                        // paths count as graphics.
                        if (gpFPBrush is GPFPImageBrush)
                        {
                            nCntGI++;

                            uidInfo.ElementState = EElementState.eGPRemovedElement;
                            uidInfo.RequestType = EElementRequestType.eUserRequest;
                            uidInfo.ElementType = EElementType.eImage;

                            double dOpacity;
                            if (GPResult.FAILED(gpResult = gpFPPathProperties.GetOpacity(false, out dOpacity)))
                                goto Label_Ret;

                            uidInfo.ElementOpacity = dOpacity;

                            string strUid;
                            if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                                goto Label_Ret;

                            element.Uid = strUid;
                        }
                        else
                        {
                            nCntGNI++;

                            uidInfo.ElementState = EElementState.eGPRemovedElement;
                            uidInfo.RequestType = EElementRequestType.eUserRequest;
                            uidInfo.ElementType = EElementType.eGraphics;

                            double dOpacity;
                            if (GPResult.FAILED(gpResult = gpFPPathProperties.GetOpacity(false, out dOpacity)))
                                goto Label_Ret;

                            uidInfo.ElementOpacity = dOpacity;

                            string strUid;
                            if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.EncodeElementUid(uidInfo, out strUid)))
                                goto Label_Ret;

                            element.Uid = strUid;
                        }

                        // Unlike the page version, there is no jump after this; control falls
                        // through into Label_End just below.
                        if (GPResult.FAILED(gpResult = gpFPPathProperties.SetOpacity(REMOVED_GRAPHICS_OPACITY)))
                            goto Label_Ret;

                    }

                // Every processed or skipped element passes this test. Only a canvas recurses,
                // with its own iterator, and then skips the children loop.
                Label_End:

                    if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_Ret;
                        }

                        int nCanvasStartElementIndex = 1;

                        gpResult = RemoveSubtreeCanvas(filterType, Subtree, Subtree, igpIterator, canvasObject, ref nCntText, ref nCntGI, ref nCntGNI, ref nCanvasStartElementIndex);
                        goto Label_Ret;
                    }
                }

                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {
                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    // Children receive this node as RootNode, so each one is processed instead of
                    // being taken for the root.
                    if (GPResult.FAILED(gpResult = RemoveSubtreeCanvas(filterType, child, Subtree, childIterator, pageCanvas, ref nCntText, ref nCntGI, ref nCntGNI, ref newStartElementIndex)))
                        break;
                    prevChild = child;
                }

                // S_OK is set after the loop whether or not a child failed, so one bad element
                // does not fail the whole removal.
                gpResult.ErrorCode = GPResult.S_OK;

            Label_Ret:
                ;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemoveSubtreeCanvas(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        #endregion GPfilter present interface impelementations

        /// <summary>
        /// Returns S_OK for every escape ID and ignores the parameters.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            try
            {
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
        /// Called with the current selection. It stores it for later clicks, walks it to find
        /// removed and non-removed glyphs and paths, and then sets headers and enabled states on
        /// the dispatcher. Finally it may trigger the delete-key shortcut.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();

            try
            {
                bool bIsTextRemovedFP = false;
                bool bIsGraphicsRemovedFP = false;
                bool bISBreak = false;
                bool bIsPrecessAllFilter = false;
                bool bIsGraphicsEnableFP = false;
                bool bIsTextEnableFP = false;
                bool bIsAllEnableFP = false;

                // Stored before the page lookup, so later clicks use this selection even if the
                // walk below fails.
                _gpPageSelectedElements = gpSelectedElements;

                uint unPageIndex = 0;
                IGPFixedPage igpFixedPage = null;
                // The selection's PageIndex is passed straight to GetPage, as RemoveElement and
                // IncludeElement do.
                gpResult = _igpFilterCommunicator.XPSDocument.GetPage(gpSelectedElements.PageIndex, out igpFixedPage, out unPageIndex);

                if (!GPResult.FAILED(gpResult))
                {
                    // Get gp Custom Object                    
                    GPFPFixedPage gpFPObject;
                    IGPFixedPageExt igpFixedpageExt = igpFixedPage as IGPFixedPageExt;

                    IGPFPIterator gpFPIterator;
                    if (!GPResult.FAILED(gpResult = igpFixedpageExt.GetGPFPFixedPage(out gpFPObject)) && !GPResult.FAILED(gpFPObject.GetIterartor(out gpFPIterator)))
                    {

                        int nSkipOverlayCountFP = 0;

                        int nStartElementIndex = 1;

                        // The three shared flags are cleared just before the walk, so they
                        // describe this selection only.
                        _bIsRemovedElementsExists = false;
                        _bIsNotRemovedTextExists = false;
                        _bIsNotRemovedGraphicsExists = false;
                        // Walks only the selected index tree. The ref flags collect whether any
                        // selected glyph or path is removed, and the walk also posts enable-state
                        // handlers for each glyph and path it meets.
                        if (!GPResult.FAILED(TraverseSubtreeFixedPage(gpSelectedElements.GPElementIndex, gpFPIterator, ref bIsGraphicsRemovedFP, ref bIsTextRemovedFP, ref bIsPrecessAllFilter, ref bISBreak, ref bIsGraphicsEnableFP, ref bIsTextEnableFP, ref bIsAllEnableFP, ref nSkipOverlayCountFP, ref nStartElementIndex)))
                        {
                            // Headers depend on whether the selection mixes removed and
                            // non-removed elements. Example: a removed glyph plus an enabled path
                            // counts as mixed, so all headers show removal and a click removes the
                            // path while leaving the glyph as it is.
                            if (_bIsRemovedElementsExists)
                            {
                                if (_bIsNotRemovedGraphicsExists || _bIsNotRemovedTextExists)
                                {
                                    // These posts run later on the dispatcher and read the shared
                                    // flags at that time. They re-apply enabled states after the
                                    // per-element posts made during the walk.
                                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeAllFilter), null);
                                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeTextFilter), null);
                                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeGraphicsFilter), null);
                                    // Invoke waits for the dispatcher to run UpdateHeader, so the
                                    // headers are set before this method goes on to the delete-key
                                    // step.
                                    _igpFilterCommunicator.UIDispatcher.Invoke(new onUpdateHeaderDelegate(UpdateHeader), false, false);
                                }
                                else
                                {
                                    // Everything selected that has a state is removed, or nothing
                                    // is. Headers follow the per-kind flags, so an all-removed
                                    // text selection shows the include text on the text and all
                                    // items.
                                    _igpFilterCommunicator.UIDispatcher.Invoke(new onUpdateHeaderDelegate(UpdateHeader), bIsTextRemovedFP, bIsGraphicsRemovedFP);
                                }
                            }
                            else
                            {
                                // No removed element was found, so both flags are false and all
                                // three headers go back to the removal text.
                                _igpFilterCommunicator.UIDispatcher.Invoke(new onUpdateHeaderDelegate(UpdateHeader), bIsTextRemovedFP, bIsGraphicsRemovedFP);
                            }

                            // The delete-key option is read from the shared property bag. A
                            // missing key, or a false value, leaves the selection without an
                            // automatic action.
                            if (_igpFilterCommunicator.PropertyBag.ContainsKey("GPElementRemovalThroughDelKey"))
                            {
                                if ((bool)(_igpFilterCommunicator.PropertyBag["GPElementRemovalThroughDelKey"]))
                                {
                                    // Posted at Send priority, which the dispatcher runs ahead of
                                    // lower-priority work. It runs after the headers above,
                                    // because those were set with synchronous Invoke calls.
                                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(DispatcherPriority.Send, new DeleteKeySupportDel(SimulateDeleleteKeyOperation));
                                }
                            }

                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdateElementsUI(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        private delegate GPResult DeleteKeySupportDel();

        /// <summary>
        /// Toggles the whole selection as a delete key would. If nothing selected is unremoved,
        /// headers switch to include and the all click restores everything; otherwise headers
        /// switch to removal and the click fades what is left.
        /// </summary>
        private GPResult SimulateDeleleteKeyOperation()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Example: every selected glyph and path already removed leaves both flags false,
                // so the headers are set to include and the click below queues an include request
                // with eAll.
                if (!_bIsNotRemovedGraphicsExists && !_bIsNotRemovedTextExists)
                {
                    // The header must be set before RaiseEvent, because _miAllFilter_Click picks
                    // removal or inclusion by comparing this header text.
                    _igpFilterCommunicator.UIDispatcher.Invoke(new onUpdateHeaderDelegate(UpdateHeader), true, true);
                }
                else
                {
                    _igpFilterCommunicator.UIDispatcher.Invoke(new onUpdateHeaderDelegate(UpdateHeader), false, false);
                }

                // Raising Click goes through the same handler as a user click, so the request is
                // queued with the stored selection.
                _miAllFilter.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.MenuItem.ClickEvent));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // Failures here are logged and reported as S_FALSE instead of E_EXCEPTION.
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SimulateDelKeyOperation(...): " + ex.ToString());
            }
            return gpResult;
        }

        /// <summary>
        /// The text item is enabled first. It is then disabled only when the last walk found
        /// removed elements and non-removed elements but no non-removed glyph. Example: a removed
        /// glyph plus an enabled path disables it.
        /// </summary>
        private void OnStatusChangeTextFilter()
        {
            if (!_miTextFilter.IsEnabled)
                _miTextFilter.IsEnabled = true;

            // With no non-removed element at all, the item stays enabled, so a fully removed
            // selection can still be restored through it.
            if (_bIsNotRemovedGraphicsExists || _bIsNotRemovedTextExists)
            {
                if (_bIsRemovedElementsExists)
                {
                    if (_bIsNotRemovedTextExists)
                    {
                        _miTextFilter.IsEnabled = true;
                    }
                    else
                    {
                        _miTextFilter.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Enabled first. Whenever some non-removed element exists, the item stays enabled only if
        /// one of them is a path. Example: a selection holding only an enabled glyph disables the
        /// graphics item.
        /// </summary>
        private void OnStatusChangeGraphicsFilter()
        {
            if (!_miGraphicsFilter.IsEnabled)
                _miGraphicsFilter.IsEnabled = true;

            if (_bIsNotRemovedGraphicsExists || _bIsNotRemovedTextExists)
            {
                if (_bIsNotRemovedGraphicsExists)
                {
                    _miGraphicsFilter.IsEnabled = true;
                }
                else
                {
                    _miGraphicsFilter.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Enabled first. When some non-removed element exists, the item stays enabled only if both
        /// an unremoved glyph and an unremoved path exist. Example: an enabled glyph with a removed
        /// path disables it.
        /// </summary>
        private void OnStatusChangeAllFilter()
        {
            if (!_miAllFilter.IsEnabled)
                _miAllFilter.IsEnabled = true;

            if (_bIsNotRemovedGraphicsExists || _bIsNotRemovedTextExists)
            {
                if (_bIsNotRemovedGraphicsExists && _bIsNotRemovedTextExists)
                {
                    _miAllFilter.IsEnabled = true;
                }
                else
                {
                    _miAllFilter.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Maps the two removed flags to the three headers. Example: text removed and graphics not
        /// gives an include text item, a remove graphics item and an include all item, because all
        /// switches when either kind is removed.
        /// </summary>
        private void UpdateHeader(bool bIsTextRemoved, bool bIsGraphicsRemoved)
        {
            if (bIsTextRemoved)
                _miTextFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_INCLUDETEXT_TEXT;
            else
                _miTextFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVETEXT_TEXT;

            if (bIsGraphicsRemoved)
                _miGraphicsFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_INCLUDEGRAPHICS_TEXT;
            else
                _miGraphicsFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVEGRAPHICS_TEXT;

            //All filter
            if (bIsTextRemoved || bIsGraphicsRemoved)
                _miAllFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_INCLUDEALL_TEXT;
            else
                _miAllFilter.Header = Properties.Resources.IDS_REMTEXTFILTER_REMOVEALL_TEXT;
        }

        /// <summary>        
        /// To Traverse subtree
        /// </summary>
        /// <param name="Subtree"></param>
        /// <param name="childIterator"></param>
        /// <param name="bIsGraphicsRemoved"></param>
        /// <param name="bIsTextRemoved"></param>
        /// <param name="bISBreak"></param>
        private GPResult TraverseSubtreeFixedPage(GPElementIndex Subtree, IGPFPIterator childIterator, ref bool bIsGraphicsRemoved, ref bool bIsTextRemoved, ref bool bIsPrecessAllFilter, ref bool bISBreak, ref bool bIsGraphicsEnable, ref bool bIsTextEnable, ref bool bIsAllEnable, ref int nSkipOverlayCountFP, ref int StartElementIndex)
        {
            GPResult igpResult = new GPResult();

            try
            {
                // As in the removal walk, the parentless root stands for the page and is never
                // read as an element.
                if (Subtree.Parent != null)
                {
                    uint nStartElementIndex = (uint)StartElementIndex;
                    GPFPElement element = null;
                    nStartElementIndex = (uint)Subtree.Value;
                    // The element is read at the node's 1-based Value minus one, from the page
                    // iterator.
                    element = childIterator[nStartElementIndex - 1];

                    GPElementUidStruct uidInfo;
                    // A missing element or bad Uid stops this node and returns the failure. The
                    // caller's loop then skips later siblings.
                    if (null == element || (GPResult.FAILED(igpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_End;

                    // If element is removed
                    if (EElementState.eGPRemovedElement == uidInfo.ElementState)
                    {
                        // Any removed element counts here, whatever its kind, including elements
                        // inside canvases, since the canvas walk sets the same field.
                        _bIsRemovedElementsExists = true;
                    }

                    if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        // Posted once per path met, not once per walk. Each post reads the shared
                        // flags whenever the dispatcher runs it.
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeGraphicsFilter), null);
                        bIsGraphicsEnable = true;

                        // The all handler is posted only once per walk: on the first path after a
                        // glyph has been seen, or the other way round below. bIsAllEnable travels
                        // by ref through all levels.
                        if (bIsTextEnable && !bIsAllEnable)
                        {
                            bIsAllEnable = true;
                            _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeAllFilter), null);
                            bIsPrecessAllFilter = true;
                        }

                        if (!bIsGraphicsRemoved)
                        {
                            // Once a removed image or graphics path is found the flag stays true
                            // for the rest of the walk. That gives the graphics item its include
                            // header.
                            if ((EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eImage == uidInfo.ElementType)) || (EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eGraphics == uidInfo.ElementType)))
                            {
                                bIsGraphicsRemoved = true;
                            }
                        }

                        // Only the enabled state marks an unremoved path. A removed path never
                        // clears a flag set by an earlier enabled one.
                        if (EElementState.eGPEnabledElement == uidInfo.ElementState)
                        {
                            _bIsNotRemovedGraphicsExists = true;
                        }

                        if (bIsGraphicsRemoved)
                        {
                            if (bIsTextRemoved)
                            {
                                bIsPrecessAllFilter = false;
                            }
                        }

                    }
                    else if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        // Each glyph posts the text-item handler; like the path posts, it reads
                        // the flags when it runs, not now.
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeTextFilter), null);
                        bIsTextEnable = true;

                        if (bIsGraphicsEnable && !bIsAllEnable)
                        {
                            bIsAllEnable = true;
                            _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeAllFilter), null);
                            bIsPrecessAllFilter = true;
                        }

                        // Only glyphs removed with the text type set the text flag, so the text
                        // item shows the include text after any removed glyph is found.
                        if (!bIsTextRemoved && EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eText == uidInfo.ElementType)
                        {
                            bIsTextRemoved = true;
                        }

                        // An enabled glyph marks unremoved text. This flag, together with the path
                        // flag, is what makes a selection count as mixed in UpdateElementsUI.
                        if (EElementState.eGPEnabledElement == uidInfo.ElementState)
                        {
                            _bIsNotRemovedTextExists = true;
                        }

                        if (bIsGraphicsRemoved)
                        {
                            if (bIsTextRemoved)
                            {
                                bIsPrecessAllFilter = false;
                            }
                        }
                    }

                    // A canvas is walked with its own iterator and fresh local counters, and the
                    // jump skips the page-level children loop. The ref flags still carry results
                    // back up.
                    if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_End;
                        }
                        int nSkipOverlayCount = 0;
                        int nStartElementIndexNew = 1;

                        igpResult = TraverseSubtreeCanvas(Subtree, Subtree, igpIterator, ref bIsGraphicsRemoved, ref bIsTextRemoved, ref bIsPrecessAllFilter, ref bISBreak, ref bIsGraphicsEnable, ref bIsTextEnable, ref bIsAllEnable, ref nSkipOverlayCount, ref nStartElementIndexNew);
                        goto Label_End;
                    }

                }

                // Children are walked in order with the page iterator. Because the flags are
                // passed by ref, later siblings see what earlier ones found.
                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {

                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    if (GPResult.FAILED(igpResult = TraverseSubtreeFixedPage(child, childIterator, ref bIsGraphicsRemoved, ref bIsTextRemoved, ref bIsPrecessAllFilter, ref bISBreak, ref bIsGraphicsEnable, ref bIsTextEnable, ref bIsAllEnable, ref nSkipOverlayCountFP, ref newStartElementIndex)))
                        break;

                    prevChild = child;
                }

                igpResult.ErrorCode = GPResult.S_OK;

            Label_End:
                ;

            }
            catch (Exception ex)
            {
                igpResult.ErrorCode = GPResult.E_EXCEPTION;
                igpResult.ErrorMessage = "TraverseSubtree(...) :- " + ex.ToString();
            }

            return igpResult;
        }

        /// <summary>
        /// Same classification as TraverseSubtreeFixedPage, applied to the children of one canvas,
        /// with elements read from the canvas iterator. The root is recognised by reference to
        /// RootNode, and nested canvases recurse with their own iterator.
        /// </summary>
        private GPResult TraverseSubtreeCanvas(GPElementIndex Subtree, GPElementIndex RootNode, IGPFPIterator childIterator, ref bool bIsGraphicsRemoved, ref bool bIsTextRemoved, ref bool bIsPrecessAllFIler, ref bool bISBreak, ref bool bIsGraphicsEnable, ref bool bIsTextEnable, ref bool bIsAllEnable, ref int nSkipOverlayCanvas, ref int StartElementIndex)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The canvas node, passed as RootNode, was already classified by its parent's
                // walk, so here only its children are read.
                if (RootNode != Subtree)
                {
                    uint nStartElementIndex = (uint)StartElementIndex;
                    GPFPElement element = null;
                    nStartElementIndex = (uint)Subtree.Value;
                    // Value is 1-based inside this canvas, as on the page. Example: Value 2 reads
                    // canvas element [1].
                    element = childIterator[nStartElementIndex - 1];

                    GPElementUidStruct uidInfo;
                    if (null == element || (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo))))
                        goto Label_End;

                    // If element is removed
                    if (EElementState.eGPRemovedElement == uidInfo.ElementState)
                    {
                        _bIsRemovedElementsExists = true;
                    }

                    if (GPFPElementType.GPFPPath == element.GetElementType())
                    {
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeGraphicsFilter), null);
                        bIsGraphicsEnable = true;

                        if (bIsTextEnable && !bIsAllEnable)
                        {
                            bIsAllEnable = true;
                            _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeAllFilter), null);
                            bIsPrecessAllFIler = true;
                        }

                        if (!bIsGraphicsRemoved)
                        {
                            if ((EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eImage == uidInfo.ElementType)) || (EElementState.eGPRemovedElement == uidInfo.ElementState && (EElementType.eGraphics == uidInfo.ElementType)))
                            {
                                bIsGraphicsRemoved = true;
                            }
                        }

                        if (EElementState.eGPEnabledElement == uidInfo.ElementState)
                        {
                            _bIsNotRemovedGraphicsExists = true;
                        }

                        if (bIsGraphicsRemoved)
                        {
                            if (bIsTextRemoved)
                            {
                                bIsPrecessAllFIler = false;
                            }
                        }

                    }
                    else if (GPFPElementType.GPFPGlyph == element.GetElementType())
                    {
                        _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeTextFilter), null);
                        bIsTextEnable = true;

                        if (bIsGraphicsEnable && !bIsAllEnable)
                        {
                            bIsAllEnable = true;
                            _igpFilterCommunicator.UIDispatcher.BeginInvoke(new onStatusChangeDelegate(OnStatusChangeAllFilter), null);
                            bIsPrecessAllFIler = true;
                        }

                        if (!bIsTextRemoved && EElementState.eGPRemovedElement == uidInfo.ElementState && EElementType.eText == uidInfo.ElementType)
                        {
                            bIsTextRemoved = true;
                        }

                        if (EElementState.eGPEnabledElement == uidInfo.ElementState)
                        {
                            _bIsNotRemovedTextExists = true;
                        }

                        // Same test as in the path branch, written in the other order; the flag is
                        // cleared once both kinds are found removed.
                        if (bIsTextRemoved)
                        {
                            if (bIsGraphicsRemoved)
                            {
                                bIsPrecessAllFIler = false;
                            }
                        }
                    }

                    if (GPFPElementType.GPFPCanvas == element.GetElementType())
                    {
                        GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                        IGPFPIterator igpIterator;
                        if (GPResult.FAILED(canvasObject.GetIterartor(out igpIterator)))
                        {
                            goto Label_End;
                        }
                        int nSkipOverlayCount = 0;
                        int nStartElementIndexNew = 1;

                        // A nested canvas gets its own iterator, and the children loop below is
                        // skipped for it.
                        gpResult = TraverseSubtreeCanvas(Subtree, Subtree, igpIterator, ref bIsGraphicsRemoved, ref bIsTextRemoved, ref bIsPrecessAllFIler, ref bISBreak, ref bIsGraphicsEnable, ref bIsTextEnable, ref bIsAllEnable, ref nSkipOverlayCount, ref nStartElementIndexNew);
                        goto Label_End;
                    }

                }
                GPElementIndex prevChild = null;
                foreach (GPElementIndex child in Subtree.Children)
                {

                    int newStartElementIndex;
                    if (null == prevChild)
                    {
                        newStartElementIndex = 1;
                    }
                    else
                    {
                        newStartElementIndex = ((prevChild.Value) + 1);
                    }

                    // Each child is passed this node as RootNode, so it is read as an element, not
                    // taken for a root.
                    if (GPResult.FAILED(gpResult = TraverseSubtreeCanvas(child, Subtree, childIterator, ref bIsGraphicsRemoved, ref bIsTextRemoved, ref bIsPrecessAllFIler, ref bISBreak, ref bIsGraphicsEnable, ref bIsTextEnable, ref bIsAllEnable, ref nSkipOverlayCanvas, ref newStartElementIndex)))
                        break;

                    prevChild = child;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Label_End:
                ;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "TraverseSubtree(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Must run before the other entry points. It stores the communicator, obtains the reader
        /// and writer, turns on element UI notifications and publishes this instance in the
        /// property bag.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();

            try
            {
                _igpFilterCommunicator = iFilterCommunicator;
                // The writer is requested only after the reader succeeds. If the reader fails,
                // none of the later steps run and that failure is returned.
                if (!GPResult.FAILED(gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                {
                    gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);

                    // Element UI notifications are switched on here, which is how selections reach
                    // UpdateElementsUI.
                    iFilterCommunicator.EnableElementsUINotifyEvents = true;
                    // This instance is published in the communicator's property bag under the
                    // removal-tree key.
                    _igpFilterCommunicator.PropertyBag.Add("GPElementRemovalTree", this);
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InititalizeFilter(...) :- " + ex.ToString();
            }
            return gpResult;


        }

        /// <summary>
        /// To build Gp Element Tree
        /// </summary>
        /// <param name="gpElementTreeForTracker">Element Tree structure</param>
        public GPResult GetElementsTree(uint unPageIndex, int nCntBlock, int nCntSegment, out GPFPElementNodes gpElementTreeForTracker, out GPFPElementNodes gpElementTreeForClickedPath, out Point ptFPWidthHeight)
        {
            // Builds two trees for one page. One is a grid of horizontal bands, each split into
            // segments, with each non-white glyph or path filed under the cell that holds its
            // top-left corner. The other is a flat list of every path. Both are created before the
            // try, so callers get empty trees on failure.
            GPResult gpResult = new GPResult();

            gpElementTreeForTracker = new GPFPElementNodes();
            gpElementTreeForClickedPath = new GPFPElementNodes();
            ptFPWidthHeight = new Point();

            try
            {

                // GetPage receives unPageIndex + 1 and writes the index it resolved back into
                // nPageIndex. For unPageIndex 0 the call receives 1.
                uint nPageIndex = unPageIndex + 1;
                IGPFixedPage igpFixedPage = null;

                if (!GPResult.FAILED(gpResult = _igpFilterCommunicator.XPSDocument.GetPage(nPageIndex, out igpFixedPage, out nPageIndex)))
                {
                    GPFPFixedPage gpFPObject;
                    IGPFixedPageExt igpFixedpageExt = igpFixedPage as IGPFixedPageExt;
                    if (!GPResult.FAILED(gpResult = igpFixedpageExt.GetGPFPFixedPage(out gpFPObject)))
                    {
                        // The page size is handed back to the caller and used as the extent of the
                        // root node and the grid below.
                        ptFPWidthHeight = new Point(gpFPObject.FixedPageWidth, gpFPObject.FixedPageHeight);

                        //Build Fixed Page Root as Tree Node
                        ElementNodeClass rootFixedPageNode = new ElementNodeClass();
                        StructPathFigureRect node;
                        // The root rectangle covers the whole page, with corners at (0,0) and
                        // (width,height), and has address "1".
                        node.pTopLeft = new Point(0, 0);
                        node.pTopRight = new Point(gpFPObject.FixedPageWidth, 0);
                        node.pBottomRight = new Point(gpFPObject.FixedPageWidth, gpFPObject.FixedPageHeight);
                        node.pBottomLeft = new Point(0, gpFPObject.FixedPageHeight);
                        rootFixedPageNode.structPathFigureRect = node;
                        rootFixedPageNode.strAddress = "1";
                        gpElementTreeForTracker.Value = rootFixedPageNode;


                        //Build Child Node For Tracker                     
                        double dHeight = gpFPObject.FixedPageHeight / nCntBlock;
                        // Bands are stacked from the top. Example: height 1000 and nCntBlock 4
                        // give dHeight 250 and bands 0-250, 250-500, 500-750 and 750-1000, with
                        // addresses "1" to "4".
                        double dTopLeftY = 0;

                        for (int i = 0; i < nCntBlock; i++)
                        {
                            ElementNodeClass gpUTILStructChild = new ElementNodeClass();

                            StructPathFigureRect childNode;
                            childNode.pTopLeft = new Point(0, dTopLeftY);
                            childNode.pTopRight = new Point(gpFPObject.FixedPageWidth, dTopLeftY);
                            childNode.pBottomRight = new Point(gpFPObject.FixedPageWidth, dHeight + dTopLeftY);
                            childNode.pBottomLeft = new Point(0, dHeight + dTopLeftY);

                            gpUTILStructChild.structPathFigureRect = childNode;
                            // Band addresses are 1-based position strings; segments below restart
                            // at "1" within each band.
                            gpUTILStructChild.strAddress = (i + 1).ToString();

                            dTopLeftY += dHeight;
                            gpElementTreeForTracker.Children.Add(gpUTILStructChild);
                        }

                        // Build Segments
                        double dWidth = gpFPObject.FixedPageWidth / nCntSegment;

                        // Each band is split into nCntSegment columns. Example: width 800 and
                        // nCntSegment 2 give columns 0-400 and 400-800 in every band.
                        for (int j = 0; j < gpElementTreeForTracker.Children.Count; j++)
                        {
                            GPFPElementNodes gpUTILStructChildren = gpElementTreeForTracker.Children[j];
                            // dTopLeftY is reused here as the running X of the column's left edge,
                            // reset to 0 for each band.
                            dTopLeftY = 0;

                            for (int i = 0; i < nCntSegment; i++)
                            {
                                ElementNodeClass gpUTILStructildrenOfChildren = new ElementNodeClass();

                                StructPathFigureRect childOfChildNode;
                                // Each segment takes its top and bottom from the band it belongs
                                // to, so cells tile the page without gaps.
                                childOfChildNode.pTopLeft = new Point(dTopLeftY, (gpUTILStructChildren.Value).structPathFigureRect.pTopLeft.Y);
                                childOfChildNode.pTopRight = new Point(dWidth + dTopLeftY, gpUTILStructChildren.Value.structPathFigureRect.pTopLeft.Y);
                                childOfChildNode.pBottomRight = new Point(dWidth + dTopLeftY, gpUTILStructChildren.Value.structPathFigureRect.pBottomLeft.Y);
                                childOfChildNode.pBottomLeft = new Point(dTopLeftY, gpUTILStructChildren.Value.structPathFigureRect.pBottomLeft.Y);

                                gpUTILStructildrenOfChildren.structPathFigureRect = childOfChildNode;
                                gpUTILStructildrenOfChildren.strAddress = (i + 1).ToString();

                                dTopLeftY += dWidth;
                                gpUTILStructChildren.Children.Add(gpUTILStructildrenOfChildren);
                            }
                        }

                        // Address prefix for top-level elements. It is passed by ref, so canvas
                        // walks can extend it and trim it back.
                        string strId = "1.";
                        // Fills the segment nodes and the clicked-path list from the page's
                        // elements. Only when that succeeds is S_OK returned.
                        if (!GPResult.FAILED(gpResult = BuildMeshTreeFixedpage(gpFPObject, gpElementTreeForTracker, gpElementTreeForClickedPath, 1, nCntBlock, nCntSegment, gpFPObject.FixedPageWidth, gpFPObject.FixedPageHeight, ref strId)))
                            gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetElementsTree(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// To Build Mesh For Canvas
        /// </summary>
        /// <param name="gpFPCanvasObject"></param>
        /// <param name="Subtree"></param>
        /// <param name="SubtreeForClickedPath"></param>
        /// <param name="nCntOfElements"></param>
        /// <param name="nCntBlock"></param>
        /// <param name="nCntSegment"></param>
        /// <param name="dFixedpageWidth"></param>
        /// <param name="dFixedpageHeight"></param>
        /// <param name="strId"></param>
        public static GPResult BuildMeshTreeCanvas(GPFPCanvasElement gpFPCanvasObject, GPFPElementNodes Subtree, GPFPElementNodes SubtreeForClickedPath, int nCntOfElements, int nCntBlock, int nCntSegment, double dFixedpageWidth, double dFixedpageHeight, ref string strId)
        {
            // Walks one canvas with its own iterator in the same way BuildMeshTreeFixedpage walks
            // the page. On entry, strId already ends with this canvas's position and a dot; on
            // exit, it has been trimmed back to the parent's prefix.
            GPResult gpResult = new GPResult();
            // Both counters start at nCntOfElements, which both callers pass as 1, and move on for
            // every element, so positions are 1-based and canvases and other types also take a
            // number.
            int nCurrentElementNoTemp = nCntOfElements;
            int i = nCntOfElements;
            try
            {
                IGPFPIterator gpFPIterator;
                if (!GPResult.FAILED(gpResult = gpFPCanvasObject.GetIterartor(out gpFPIterator)))
                {
                    GPFPElement element;
                    while (true)
                    {
                        // A failed GetNextElement ends the walk and that failure is returned.
                        if (GPResult.FAILED(gpResult = gpFPIterator.GetNextElement(out element)))
                        {
                            break;
                        }

                        // S_FALSE marks the end of the canvas; it is turned into S_OK before
                        // leaving the loop.
                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == element.GetElementType())
                        {
                            // The prefix is extended before recursing. Example: "1.2." with this
                            // canvas element at position 4 becomes "1.2.4.", and the nested call
                            // trims it back when it finishes.
                            strId = strId + i.ToString() + ".";
                            GPFPCanvasElement canvasObject = element as GPFPCanvasElement;

                            if (GPResult.FAILED(gpResult = BuildMeshTreeCanvas(canvasObject, Subtree, SubtreeForClickedPath, 1, nCntBlock, nCntSegment, dFixedpageWidth, dFixedpageHeight, ref strId)))
                            {
                                break;
                            }
                        }

                        // Only glyphs and paths get a rectangle and an address. Other element
                        // types are skipped but still advance the position counters.
                        if (GPFPElementType.GPFPGlyph == element.GetElementType() || GPFPElementType.GPFPPath == element.GetElementType())
                        {
                            StructPathFigureRect node_struct;
                            node_struct.pTopLeft = new Point(0, 0);
                            node_struct.pTopRight = new Point(0, 0);
                            node_struct.pBottomLeft = new Point(0, 0);
                            node_struct.pBottomRight = new Point(0, 0);

                            if (GPFPElementType.GPFPGlyph == element.GetElementType())
                            {
                                GPFPGlyphElement mGpFPGlyphElement;
                                mGpFPGlyphElement = element as GPFPGlyphElement;

                                // Fills node_struct with the glyph's rectangle corners; the zero
                                // points set above are used only if neither helper runs.
                                UIElementManager.GetGPFPGlyphRectFigurePoints(mGpFPGlyphElement, out node_struct);
                            }
                            else if (GPFPElementType.GPFPPath == element.GetElementType())
                            {
                                GPFPPathElement mGpFPPathElement;
                                mGpFPPathElement = element as GPFPPathElement;

                                UIElementManager.GetGPFPPathRectFigurePoints(mGpFPPathElement, out node_struct);
                            }

                            ElementNodeClass _Child_struct_1 = new ElementNodeClass();
                            _Child_struct_1.structPathFigureRect = node_struct;
                            _Child_struct_1.strAddress = strId + nCurrentElementNoTemp.ToString(CultureInfo.InvariantCulture);

                            GPUTIL.GPElementUidStruct uidInfo;
                            // An undecodable Uid stops this canvas's walk, and the failure is kept
                            // for the caller, which then breaks its own loop.
                            if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out uidInfo)))
                                break;

                            // Only non-white elements are filed into the grid. Every path is still
                            // added to the clicked-path list below, whatever its color.
                            if (uidInfo.IsNonWhiteElement)
                            {
                                Point topLeft = node_struct.pTopLeft;
                                double dHeight = dFixedpageHeight / nCntBlock;
                                int x1;
                                // The band index is the ceiling of Y divided by the band height.
                                // Example: dHeight 250 and Y 600 leave a remainder of 100, so x1
                                // is 2 + 1 = 3 (band 500-750). Y 500 leaves no remainder, so x1 is
                                // 2 (band 250-500).
                                double x11 = topLeft.Y % dHeight;

                                if (x11 > 0.0)
                                {
                                    x1 = (int)((topLeft.Y) / dHeight) + 1;
                                }
                                else
                                {
                                    x1 = (int)((topLeft.Y) / dHeight);
                                }

                                // Y 0, or a negative Y whose remainder is not positive, gives 0
                                // here and is moved into band 1.
                                if (x1 <= 0) x1 = 1;

                                // An element starting below the page bottom is filed in the last
                                // band instead of indexing past the list.
                                if (x1 > Subtree.Children.Count)
                                {
                                    x1 = Subtree.Children.Count;
                                }

                                GPFPElementNodes BlockTreeNode = Subtree.Children[x1 - 1];

                                double dWidth = dFixedpageWidth / nCntSegment;

                                int x2;
                                // Columns use the same ceiling rule on X with dWidth. Example:
                                // dWidth 400 and X 400 give x2 1; X 401 gives x2 2.
                                double x12 = topLeft.X % dWidth;

                                if (x12 > 0.0)
                                {
                                    x2 = (int)((topLeft.X) / dWidth) + 1;
                                }
                                else
                                {
                                    x2 = (int)((topLeft.X) / dWidth);
                                }

                                if (x2 <= 0) x2 = 1;

                                if (x2 > BlockTreeNode.Children.Count)
                                {
                                    x2 = BlockTreeNode.Children.Count;
                                }

                                // The element node is added under the chosen segment, so cells
                                // collect elements by their top-left corners only.
                                GPFPElementNodes SegmentTreeNode = BlockTreeNode.Children[x2 - 1];

                                SegmentTreeNode.Children.Add(_Child_struct_1);
                            }

                            // Every path is added to the flat list, including paths left out of
                            // the grid as white.
                            if (GPFPElementType.GPFPPath == element.GetElementType())
                            {
                                SubtreeForClickedPath.Children.Add(_Child_struct_1);
                            }

                        }
                        // Advanced for every element, not just glyphs and paths, so addresses
                        // match element positions inside the canvas.
                        ++nCurrentElementNoTemp;
                        ++i;
                    }

                    // Drops the last prefix level. Example: "1.2.4." becomes "1.2.4" and then
                    // "1.2.", giving the parent walk its own prefix back.
                    string strTemp = strId.Remove(strId.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                    strId = strId.Remove(strTemp.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) + 1);


                    // Unlike the page version, a failure from the loop is kept; only a successful
                    // walk is reported as S_OK.
                    if (!(GPResult.FAILED(gpResult)))
                        gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BuildMeshTreeCanvas :-" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// To Build Mesh For Fixedpage
        /// </summary>
        /// <param name="gpFPObject"></param>
        /// <param name="Subtree"></param>
        /// <param name="SubtreeForClickedPath"></param>
        /// <param name="nCntOfElements"></param>
        /// <param name="nCntBlock"></param>
        /// <param name="nCntSegment"></param>
        /// <param name="dFixedpageWidth"></param>
        /// <param name="dFixedpageHeight"></param>
        /// <param name="strId"></param>
        private static GPResult BuildMeshTreeFixedpage(GPFPFixedPage gpFPObject, GPFPElementNodes Subtree, GPFPElementNodes SubtreeForClickedPath, int nCntOfElements, int nCntBlock, int nCntSegment, double dFixedpageWidth, double dFixedpageHeight, ref string strId)
        {
            // The position counters start at nCntOfElements (1 from GetElementsTree) and rise for
            // every top-level element, giving 1-based positions for addresses.
            GPResult gpResult = new GPResult();
            int nCurrentElementNoTemp = nCntOfElements;
            int i = nCntOfElements;

            try
            {
                IGPFPIterator gpFPIterator = null;

                if (!GPResult.FAILED(gpResult = gpFPObject.GetIterartor(out gpFPIterator)))
                {
                    GPFPElement gpFPElement;
                    while (true)
                    {
                        // The page iterator ends with S_FALSE, which is treated as a normal end;
                        // any failure also ends the loop.
                        if (GPResult.FAILED(gpResult = gpFPIterator.GetNextElement(out gpFPElement)))
                        {
                            break;
                        }

                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
                        {
                            // Example: prefix "1." with a canvas at position 2 becomes "1.2." for
                            // the canvas walk, which trims it back to "1." when it returns.
                            strId = strId + i.ToString() + ".";

                            GPFPCanvasElement gpFPCanvasElement = gpFPElement as GPFPCanvasElement;
                            if (GPResult.FAILED(gpResult = BuildMeshTreeCanvas(gpFPCanvasElement, Subtree, SubtreeForClickedPath, 1, nCntBlock, nCntSegment, dFixedpageWidth, dFixedpageHeight, ref strId)))
                            {
                                break;
                            }
                        }

                        if (GPFPElementType.GPFPGlyph == gpFPElement.GetElementType() || GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                        {
                            StructPathFigureRect node_struct;
                            node_struct.pTopLeft = new Point(0, 0);
                            node_struct.pTopRight = new Point(0, 0);
                            node_struct.pBottomLeft = new Point(0, 0);
                            node_struct.pBottomRight = new Point(0, 0);

                            if (GPFPElementType.GPFPGlyph == gpFPElement.GetElementType())
                            {
                                GPFPGlyphElement mGpFPGlyphElement = gpFPElement as GPFPGlyphElement;

                                UIElementManager.GetGPFPGlyphRectFigurePoints(mGpFPGlyphElement, out node_struct);
                            }
                            else if (GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                            {
                                GPFPPathElement mGpFPPathElement = gpFPElement as GPFPPathElement;

                                UIElementManager.GetGPFPPathRectFigurePoints(mGpFPPathElement, out node_struct);
                            }

                            ElementNodeClass _Child_struct_1 = new ElementNodeClass();
                            _Child_struct_1.structPathFigureRect = node_struct;
                            // Example: prefix "1." and a glyph at position 5 give address "1.5".
                            _Child_struct_1.strAddress = strId + nCurrentElementNoTemp.ToString();

                            GPUTIL.GPElementUidStruct uidInfo;
                            if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out uidInfo)))
                                break;

                            // Same grid placement as in BuildMeshTreeCanvas: ceiling of the
                            // top-left Y over band height and X over column width, each clamped
                            // between 1 and the node count.
                            if (uidInfo.IsNonWhiteElement)
                            {
                                //calculate the block/Segment the element falls into

                                Point topLeft = node_struct.pTopLeft;
                                double dHeight = dFixedpageHeight / nCntBlock;
                                int x1;
                                double x11 = topLeft.Y % dHeight;

                                if (x11 > 0.0)
                                {
                                    x1 = (int)((topLeft.Y) / dHeight) + 1;
                                }
                                else
                                {
                                    x1 = (int)((topLeft.Y) / dHeight);
                                }

                                if (x1 <= 0) x1 = 1;

                                if (x1 > Subtree.Children.Count)
                                {
                                    x1 = Subtree.Children.Count;
                                }

                                GPFPElementNodes BlockTreeNode = Subtree.Children[x1 - 1];

                                double dWidth = dFixedpageWidth / nCntSegment;

                                int x2;
                                double x12 = topLeft.X % dWidth;

                                if (x12 > 0.0)
                                {
                                    x2 = (int)((topLeft.X) / dWidth) + 1;
                                }
                                else
                                {
                                    x2 = (int)((topLeft.X) / dWidth);
                                }

                                if (x2 <= 0) x2 = 1;

                                if (x2 > BlockTreeNode.Children.Count)
                                {
                                    x2 = BlockTreeNode.Children.Count;
                                }

                                GPFPElementNodes SegmentTreeNode = BlockTreeNode.Children[x2 - 1];

                                SegmentTreeNode.Children.Add(_Child_struct_1);
                            }

                            if (GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                            {
                                SubtreeForClickedPath.Children.Add(_Child_struct_1);
                            }

                        }

                        // Advanced for every element, including canvases and other types, so
                        // addresses keep element positions on the page.
                        ++nCurrentElementNoTemp;
                        ++i;

                    }

                    // Trims the last level from the prefix. At page level "1." becomes "", so the
                    // caller's strId comes back empty.
                    string strTemp = strId.Remove(strId.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                    strId = strId.Remove(strTemp.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) + 1);

                    // Set once the walk finishes, including when the loop ended on a failed Uid
                    // decode or a failed canvas call.
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BuildMeshTreeFixedpage(...) :- " + ex.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Closes the two queue events when disposing. The worker threads and the queues are left
        /// as they are, and with disposing false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _QueueRWLockRemove.Close();
                _QueueRWLockInclude.Close();
            }
        }

        /// <summary>
        /// Runs Dispose(true) and then tells the garbage collector not to finalize this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Kind of elements a request targets. Text affects glyphs, graphics affects paths, and all
        /// affects both.
        /// </summary>
        private enum FilterType : int
        {
            eText = 0,
            eGraphics = 1,
            eAll = 2,
            eReset = 3,
            /// <summary>
            /// Placeholder the workers put in a request before SyncRequest fills it from the queue.
            /// </summary>
            eNone = 4
        }

        /// <summary>
        /// The Add actions enqueue a click's request; the Remove actions take one off for a worker.
        /// Each pair acts on its own queue and event.
        /// </summary>
        private enum EActionType : int
        {
            eRemove_RemoveElement = 0,
            eAdd_RemoveElement = 1,
            eRemove_IncludeElement = 2,
            eAdd_IncludeElement = 3
        }

        /// <summary>
        /// One queued request: the selection captured at click time and the element kind to act on.
        /// Being a struct, it is copied into the queue.
        /// </summary>
        private struct QUEUEDATA
        {
            public GPPageSelectedElements gpPageSelectedElements;
            public FilterType filterType;
        };

        /// <summary>
        /// Signature of the enable-state handlers posted to the UI dispatcher without arguments.
        /// </summary>
        private delegate void onStatusChangeDelegate();
        /// <summary>
        /// Signature of UpdateHeader, which is passed the text and graphics flags through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void onUpdateHeaderDelegate(bool bIsTextRemoved, bool bIsGraphicsRemoved);

        /// <summary>
        /// Guards both queues and the Set and Reset of both events, so counts and signals change
        /// together.
        /// </summary>
        private object _LockObject = new object();
        /// <summary>
        /// Manual-reset and starting unsignaled. SyncRequest keeps it set exactly while the removal
        /// queue holds requests, so the worker wakes once per request without missing any.
        /// </summary>
        private ManualResetEvent _QueueRWLockRemove = new ManualResetEvent(false);
        /// <summary>
        /// Same rule for the inclusion queue: set at the first queued request, and reset when the
        /// last one is taken.
        /// </summary>
        private ManualResetEvent _QueueRWLockInclude = new ManualResetEvent(false);

        /// <summary>
        /// First-in first-out, so removal requests run in the order they were clicked.
        /// </summary>
        private Queue<QUEUEDATA> _requestQueueRemove = new Queue<QUEUEDATA>();
        /// <summary>
        /// Inclusion requests run in click order as well, independently of the removal queue.
        /// </summary>
        private Queue<QUEUEDATA> _requestQueueInclude = new Queue<QUEUEDATA>();
    }
}
