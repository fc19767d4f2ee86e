/*
 * Tracks which page indexes of a scrollable list are visible and tells subscribers which pages to
 * load and which to unload as the view moves. Init hooks the scroll viewer's input and scroll
 * events. Those handlers, ScrollChangeEnd and the debounced wheel path through GPMouseWheelExt all
 * lead into ViewChanged, which pushes a request and keeps one background worker alive. The worker
 * computes the visible range from the zoom value and scroll position, raises Loaded with newly
 * visible pages and posts Unloaded with pages that left the view, skipping the home range. The old
 * start and end indexes carry state between passes, and Init must run before any range is
 * computed.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using MIREVO;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;

namespace TalriVo
{
    /// <summary>
    /// Loaded is raised directly on whichever thread computes the range, while Unloaded is always
    /// posted to the scroll viewer's dispatcher.
    /// </summary>
    public class GPPageListboxViewExt : IGPVisibleViewRender, IDisposable
    {
        #region Defenition

        public event EventHandler<ViewChangedEventArgs> Loaded;
        public event EventHandler<ViewItemsUnloadedEventArgs> Unloaded;
        #endregion Defenition

        /* Data members declarations
        ---------------------------------------------------------------------------- */
        #region DataMembers
        private Stack<int> _RequestStack = new Stack<int>();
        /// <summary>
        /// Signalled while view-change requests are pending. The stack beside it only ever holds 1s
        /// and is emptied on each pop, so many requests between passes collapse into one.
        /// </summary>
        private ManualResetEvent _StackRWLock = new ManualResetEvent(false);
        private object _LockObject = new object();
        private ScrollViewer _scrollViewer;
        private double _verticalOffset;
        /// <summary>
        /// GetVisibleRange uses this as the height of one row of pages; zero makes range
        /// computation return S_FALSE with both indexes 0.
        /// </summary>
        private double _dZoomValue;
        /// <summary>
        /// Set on every ScrollChanged and consumed on mouse-up, so a drag that scrolled triggers
        /// one view change when the button is released.
        /// </summary>
        private bool _bIsScrollChanged = false;
        private bool _bIsMouseDown = false;
        private bool _bIsMouseWheelMove = false;
        private bool _bIsPageViewSizeChanged = false;
        /// <summary>
        /// These hold the last range reported through Loaded; the worker compares each new range
        /// against them to send only the difference.
        /// </summary>
        private int nOldStartIndex = 0;
        private int nOldEndIndex = 0;
        private Thread _workerThread;
        private bool _bInitFlag = false;
        /// <summary>
        /// Set by a push that arrives while a pass is running; the worker uses it to mark that pass
        /// as interrupted.
        /// </summary>
        private bool _bIsStopChangeRef = false;
        /// <summary>
        /// True from the moment the worker pops requests until the end of that pass.
        /// </summary>
        private bool _bIsProcessing = false;
        /// <summary>
        /// Pages in the home range are never included in an unload range.
        /// </summary>
        private int _homeStartIndex = 0;
        private int _homeEndIndex = 0;
        private bool _isBreakLoop = false;
        /// <summary>
        /// Wheel debouncer that calls back into ViewChanged once the wheel has been still for 50
        /// ms.
        /// </summary>
        private GPMouseWheelExt _gpMouseWheelExt = new GPMouseWheelExt();
        private enum EActionType
        {
            push,
            pop
        }
        #endregion DataMembers

        /* Event handler methods
        ---------------------------------------------------------------------------- */
        #region Eventhandler
        /// <summary>
        /// Preview mouse left button handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Remembered so the matching button-up can tell a scroll made by dragging from a plain
            // click.
            _bIsMouseDown = true;
        }
        /// <summary>
        /// Mouse left button up handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void scrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPResult result = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // Acts only when a scroll happened since the button went down; both flags are
                // cleared so the next drag starts fresh.
                if (_bIsScrollChanged && _bIsMouseDown)
                {
                    _bIsScrollChanged = false;
                    _bIsMouseDown = false;
                    result = ViewChanged( EViewChangeAction.eScrollChange);
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "scrollViewer_PreviewMouseWheel(...) :-" + ex.ToString();
            }
        }
        /// <summary>
        /// Mouse wheel event handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the next ScrollChanged as wheel-driven.
            _bIsMouseWheelMove = true;
        }
        /// <summary>
        /// Preview key down event handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void _scrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool repeate = e.IsRepeat;
        }
        /// <summary>
        /// Scroll change completed
        /// </summary>
        /// <param name="viewChangeAction"></param>
        public void ScrollChangeEnd(EViewChangeAction viewChangeAction)
        {
            GPResult result = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // Queues a view change through the same path as the input handlers.
                if (!GPResult.FAILED(result = ViewChanged(viewChangeAction)))
                {
                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ScrollChangeEnd(...) :-" + ex.ToString();
            }
        }
        /// <summary>
        /// Scroll change event handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void scrollChangeBegin(object sender, ScrollChangedEventArgs e)
        {
            GPResult result = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // A wheel notch or a page view size change queues a view change as soon as the
                // scroll position moves. When both flags are set, two requests are pushed, and the
                // worker handles them as one pass.
                if (_bIsMouseWheelMove)
                {
                    _bIsMouseWheelMove = false;
                    result = ViewChanged(EViewChangeAction.eScrollChange);
                }
                if (_bIsPageViewSizeChanged)
                {
                    _bIsPageViewSizeChanged = false;
                    result = ViewChanged( EViewChangeAction.eScrollChange);
                }
                // Every scroll change arms the mouse-up path, including scrolls caused by the
                // wheel or by a size change.
                _bIsScrollChanged = true;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "scrollChangeBegin(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Mouse wheel stop event handler
        /// </summary>
        /// <returns></returns>
        public GPResult MouseWheelStop()
        {
            GPResult result = new GPResult();
            try
            {
                // Passes ViewChanged as the callback, so a wheel burst ends in the same queue as
                // every other trigger, after 50 ms of quiet.
                GPResult.FAILED(result = _gpMouseWheelExt.MouseWheelStop(ViewChanged));
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPListboxViewExt(...) :-" + ex.ToString();
            }
            return result;
        }
        #endregion Eventhandler

        /* Class methods
        ---------------------------------------------------------------------------- */
        #region Methods
        /// <summary>
        /// ViewChanged for stack
        /// </summary>
        /// <returns>Status of GPResult</returns>
        private GPResult ViewChanged(EViewChangeAction viewChangeAction)
        {
            GPResult result = new GPResult();
            try
            {
                // Push the view change request
                Synchronize(EActionType.push);

                // The request is pushed before the thread exists, so its first WaitOne returns at
                // once. One worker serves this object; it is started again only after an error
                // has ended its loop.
                if (_workerThread == null || !_workerThread.IsAlive)
                {
                    _workerThread = new System.Threading.Thread(ViewChangedThreadproc);
                    _workerThread.IsBackground = true;
                    _workerThread.SetApartmentState(System.Threading.ApartmentState.STA);   // Only for STA thread
                    _workerThread.Start();
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPListboxViewExt(...) :-" + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// Synchronize the member
        /// </summary>
        /// <param name="eAction">Enumeration value</param>
        private void Synchronize(EActionType eAction)
        {
            lock (_LockObject)
            {
                switch (eAction)
                {
                    case EActionType.push:
                        _RequestStack.Push(1);
                        _StackRWLock.Set();

                        // A request that arrives mid-pass flags the running pass as interrupted.
                        if (_bIsProcessing)
                        {
                            _bIsStopChangeRef = true;
                        }

                        break;
                    case EActionType.pop:
                        _RequestStack.Pop();
                        _RequestStack.Clear();
                        _StackRWLock.Reset();
                        // Marks a pass as running before the worker reads the range, so any push
                        // from now on sets the interrupt flag.
                        _bIsProcessing = true;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// View change thread proc
        /// </summary>
        private void ViewChangedThreadproc()
        {
            GPResult result = new GPResult();
            try
            {
                int nFirstIndex = 0;
                int nLastIndex = 0;
                Range range;
                range = new Range();        // For while loop Start Index And End Index

                while (true)
                {
                    // Waits for at least one pending request, and the pop discards all of them.
                    // Clearing the interrupt flag here means only pushes made during this pass
                    // count.
                    _StackRWLock.WaitOne();
                    Synchronize(EActionType.pop);
                    _bIsStopChangeRef = false;

                    // If GetVisibleRange reports failure, the loop and the thread end; the next
                    // ViewChanged starts a new worker because this one is no longer alive.
                    if (GPResult.FAILED(GetVisibleRange(out nFirstIndex, out nLastIndex)))
                    {
                        result.ErrorCode = GPResult.S_FALSE;
                        break;
                    }

                    // Range of pages to load in Visible Area
                    var loadRange = new Range
                    {
                        StartingIndex = nFirstIndex,
                        EndingIndex = nLastIndex
                    };

                    // The load range is the new range minus the old one. If it lies wholly inside
                    // the old range it becomes 0..0; overlap at the front trims the start, and
                    // overlap at the back trims the end. With old 1..10 and new 5..14, the second
                    // branch loads 11..14. A new range that wholly contains the old one keeps its
                    // full span.
                    if (nFirstIndex >= nOldStartIndex && nLastIndex <= nOldEndIndex)
                    {
                        loadRange.StartingIndex = 0;
                        loadRange.EndingIndex = 0;
                    }
                    else if (nFirstIndex >= nOldStartIndex && nFirstIndex <= nOldEndIndex)
                    {
                        loadRange.StartingIndex = nOldEndIndex + 1;
                    }
                    else if (nLastIndex >= nOldStartIndex && nLastIndex <= nOldEndIndex)
                    {
                        loadRange.EndingIndex = nOldStartIndex - 1;
                    }

                    // An interrupted pass still reports its range but sets _isBreakLoop, which
                    // later decides how the old indexes are stored.
                    if (_bIsStopChangeRef)
                    {
                        _bIsStopChangeRef = false;
                        _isBreakLoop = true;
                    }

                    var viewChangedEventArgs = new ViewChangedEventArgs();
                    viewChangedEventArgs.Range = loadRange;
                    viewChangedEventArgs.IsThreadStop = _bIsStopChangeRef;
                    // Raised synchronously on this worker thread rather than the UI thread, unlike
                    // Unloaded below, so handlers that touch UI must marshal themselves.
                    Loaded(this, viewChangedEventArgs);
                    
                    range.StartingIndex = nOldStartIndex;
                    range.EndingIndex = nOldEndIndex;

                    // The unload range is the old range minus the new one, using the mirror of the
                    // rules above. With old 1..10 and new 5..14, the end 10 falls inside 5..14, so
                    // the third branch unloads 1..4.
                    if (range.StartingIndex >= nFirstIndex && range.EndingIndex <= nLastIndex)
                    {
                        range.StartingIndex = 0;
                        range.EndingIndex = 0;
                    }
                    else if (range.StartingIndex >= nFirstIndex && range.StartingIndex <= nLastIndex)
                    {
                        range.StartingIndex = nLastIndex + 1;
                    }
                    else if (range.EndingIndex >= nFirstIndex && range.EndingIndex <= nLastIndex)
                    {
                        range.EndingIndex = nFirstIndex - 1;
                    }

                    // Range of pages to unload
                    var unloadRange = new Range();
                    unloadRange.StartingIndex = range.StartingIndex;
                    unloadRange.EndingIndex = range.EndingIndex;

                    // Home pages are removed from the unload range the same way; 1..4 with a home
                    // range of 1..6 becomes 0..0, and nothing is unloaded.
                    if (unloadRange.StartingIndex >= _homeStartIndex && unloadRange.EndingIndex <= _homeEndIndex)
                    {
                        unloadRange.StartingIndex = 0;
                        unloadRange.EndingIndex = 0;
                    }
                    else if (unloadRange.StartingIndex >= _homeStartIndex && unloadRange.StartingIndex <= _homeEndIndex)
                    {
                        unloadRange.StartingIndex = _homeEndIndex + 1;
                    }
                    else if (unloadRange.EndingIndex >= _homeStartIndex && unloadRange.EndingIndex <= _homeEndIndex)
                    {
                        unloadRange.EndingIndex = _homeStartIndex - 1;
                    }

                    if (!_bIsStopChangeRef)
                    {
                        // Raise Unloaded event to unload the previously visible items.
                        var viewItemsUnloadedEventArgs = new ViewItemsUnloadedEventArgs();
                        viewItemsUnloadedEventArgs.UnloadParameters.UnloadRange = unloadRange;
                        viewItemsUnloadedEventArgs.UnloadParameters.StopChangeRef = _bIsStopChangeRef;

                        // Posted asynchronously to the UI dispatcher, so the worker continues
                        // without waiting for the handlers.
                        _scrollViewer.Dispatcher.BeginInvoke(new EventHandler<ViewItemsUnloadedEventArgs>(Unloaded),
                            this, viewItemsUnloadedEventArgs);
                    }

                    // After an interrupted pass both indexes are updated to the range just
                    // reported; the start index is always updated.
                    if (_isBreakLoop)
                    {
                        _isBreakLoop = false;
                        nOldEndIndex = nLastIndex;
                    }
                    else if (!_bIsStopChangeRef)
                    {
                        nOldEndIndex = nLastIndex;
                    }
                    nOldStartIndex = nFirstIndex;
                    
                    result.ErrorCode = GPResult.S_OK;
                    // Clears the running mark; the loop then goes back to wait for the next
                    // request.
                    _bIsProcessing = false;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ViewChangedThreadproc(...) :-" + ex.ToString();
            }
        }
        /// <summary>
        /// View initial page loading
        /// </summary>
        /// <returns>Return status </returns>
        public GPResult PageViewLoading()
        {
            GPResult result = new GPResult();
            try
            {
                int nFirstIndex;
                int nLastIndex;
                bool bIsStopChangeRef = false;
                // Loads the whole visible range and records it as the old range, so the first
                // worker pass loads only pages added since. Here Loaded is raised on the caller's
                // thread.
                if (!GPResult.FAILED(result = GetVisibleRange(out nFirstIndex, out nLastIndex)))
                {
                    // Range of pages to load in Visible Area
                    var loadRange = new Range();
                    loadRange.StartingIndex = nFirstIndex;
                    loadRange.EndingIndex = nLastIndex;
                    nOldStartIndex = loadRange.StartingIndex;
                    nOldEndIndex = loadRange.EndingIndex;

                    var viewChangedEventArgs = new ViewChangedEventArgs();
                    viewChangedEventArgs.Range = loadRange;
                    viewChangedEventArgs.IsThreadStop = bIsStopChangeRef;

                    Loaded(this, viewChangedEventArgs);
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "PageViewLoading(...) :- " + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// View initial page unloading
        /// </summary>
        /// <returns>Return status</returns>
        public GPResult PageViewUnloading()
        {
            GPResult result = new GPResult();
            try
            {
                int nFirstIndex;
                int nLastIndex;
                bool bIsStopChangeRef = false;
                // Unloads every visible page outside the home range, using the same trimming as
                // the worker; the old indexes are left unchanged.
                if (!GPResult.FAILED(result = GetVisibleRange(out nFirstIndex, out nLastIndex)))
                {
                    // Range of pages to unload in Visible Area
                    var unloadRange = new Range();
                    unloadRange.StartingIndex = nFirstIndex;
                    unloadRange.EndingIndex = nLastIndex;

                    if (unloadRange.StartingIndex >= _homeStartIndex && unloadRange.EndingIndex <= _homeEndIndex)
                    {
                        unloadRange.StartingIndex = 0;
                        unloadRange.EndingIndex = 0;
                    }
                    else if (unloadRange.StartingIndex >= _homeStartIndex && unloadRange.StartingIndex <= _homeEndIndex)
                    {
                        unloadRange.StartingIndex = _homeEndIndex + 1;
                    }
                    else if (unloadRange.EndingIndex >= _homeStartIndex && unloadRange.EndingIndex <= _homeEndIndex)
                    {
                        unloadRange.EndingIndex = _homeStartIndex - 1;
                    }

                    // Raise Unloaded event to unload the currently visible items.
                    var viewItemsUnloadedEventArgs = new ViewItemsUnloadedEventArgs();
                    viewItemsUnloadedEventArgs.UnloadParameters.UnloadRange = unloadRange;
                    viewItemsUnloadedEventArgs.UnloadParameters.StopChangeRef = bIsStopChangeRef;

                    _scrollViewer.Dispatcher.BeginInvoke(new EventHandler<ViewItemsUnloadedEventArgs>(Unloaded),
                        this, viewItemsUnloadedEventArgs);
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "PageViewUnloading(...) :- " + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// HomeStartIndex 
        /// </summary>
        public int HomeStartIndex
        {
            get { return _homeStartIndex; }
            set { _homeStartIndex = value; nOldEndIndex = 0; } // If we clear the document, old end index should be zero.
        }
        /// <summary>
        /// HomeEndIndex 
        /// </summary>
        public int HomeEndIndex
        {
            get { return _homeEndIndex; }
            set { _homeEndIndex = value; nOldStartIndex = 0; } // If we clear the document, old start index should be zero.
        }

        /// <summary>
        /// OldEndIndex 
        /// </summary>
        public int OldEndIndex
        {
            get { return nOldEndIndex; }
            set { nOldEndIndex = value; }
        }

        /// <summary>
        /// OldStartIndex 
        /// </summary>
        public int OldStartIndex
        {
            get { return nOldStartIndex; }
            set { nOldStartIndex = value; }
        }
        /// <summary>
        /// Set page view size changed flag
        /// </summary>
        public bool IsPageViewSizeChanged
        {
            // Read by scrollChangeBegin, which clears it and queues a view change on the next
            // scroll change.
            get { return _bIsPageViewSizeChanged; }
            set { _bIsPageViewSizeChanged = value; }
        }
        /// <summary>
        /// GPListboxView Initialization method
        /// </summary>
        /// <param name="scrollListViewer">ScrollViewer of listbox</param>
        /// <returns>To identify any error occurs in the external function</returns>
        public GPResult Init(ScrollViewer scrollListViewer)
        {
            GPResult result = new GPResult();
            try
            {
                // Set the content listbox scroll viewer
                _scrollViewer = scrollListViewer;
                // Each call adds these handlers again; none are removed by this class.
                _scrollViewer.PreviewMouseWheel += scrollViewer_PreviewMouseWheel;
                _scrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollChangeBegin);
                _scrollViewer.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(_scrollViewer_PreviewKeyDown);
                _scrollViewer.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(_scrollViewer_PreviewKeyUp);
                _scrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(scrollViewer_PreviewMouseLeftButtonDown);
                _scrollViewer.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(scrollViewer_PreviewMouseLeftButtonUp);
                // From here on GetVisibleRange computes ranges; before this, every range request
                // fails with E_INVALIDARG.
                _bInitFlag = true;
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// Preview key up event handler
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event argument</param>
        private void _scrollViewer_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs ScrollChangeEnd synchronously on the viewer's dispatcher at Input priority, so
            // releasing a key queues a view change.
            _scrollViewer.Dispatcher.Invoke(new DelegateKeyUp(this.ScrollChangeEnd), System.Windows.Threading.DispatcherPriority.Input, EViewChangeAction.eScrollChange);
        }
        /// <summary>
        /// To check is it visible page
        /// </summary>
        /// <param name="nPageIndex">Page Index</param>
        /// <param name="bIsVisible"></param>
        /// <returns>Return status</returns>
        public GPResult IsPageVisible(int nPageIndex, out bool bIsVisible)
        {
            GPResult result = new GPResult();
            bIsVisible = false;
            try
            {
                int nFirstIndex;
                int nLastIndex;
                if (!GPResult.FAILED(result = GetVisibleRange(out nFirstIndex, out nLastIndex)))
                {
                    // Inclusive at both ends, matching the 1-based indexes GetVisibleRange
                    // produces.
                    if (nPageIndex >= nFirstIndex && nPageIndex <= nLastIndex)
                    {
                        bIsVisible = true;
                    }
                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "IsPageVisible(...) :- " + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// To Get visible range from the page zoom percentage with page height
        /// </summary>
        /// <param name="nFirstIndex">Start visible range index</param>
        /// <param name="nEndIndex">End visible range Index</param>
        /// <returns>To identify any error occurs in the external function</returns>
        private GPResult GetVisibleRange(out int nFirstIndex, out int nEndIndex)
        {
            GPResult result = new GPResult();
            nFirstIndex = 0;
            nEndIndex = 0;
            try
            {
                if (!_bInitFlag)
                {
                    result.ErrorCode = GPResult.E_INVALIDARG;
                    result.ErrorMessage = "Class not initialized";
                }
                else if (0 == _dZoomValue)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    double dTotalPageHeight = 0.0f;
                    double dFirstRowHeight = 0.0f;

                    int rowBorderHeight = 2;

                    // The zoom value is used directly as the row height, with 2 added for the row
                    // border when fitting pages across. For example, zoom 200 and ExtentWidth 1000
                    // give 1000 / 202 ≈ 4.95, floored to 4 pages per row.
                    dTotalPageHeight = _dZoomValue;
                    dFirstRowHeight = rowBorderHeight + _dZoomValue;

                    double dbanner = (int)_scrollViewer.ExtentWidth / Math.Ceiling(dFirstRowHeight);
                    // At least one page per row, even when the extent is narrower than one row.
                    double nBannersInRow = Math.Max(1, (int)Math.Floor(dbanner));
                    _verticalOffset = _scrollViewer.VerticalOffset;
                    if (0 < dTotalPageHeight)
                    {
                        // Indexes are 1-based and span whole rows. With offset 450, height 600,
                        // 200-high rows and 4 per row, first = 2 × 4 + 1 = 9 and end = ceil(1050 /
                        // 200) × 4 = 6 × 4 = 24. The end can exceed the page count, since it fills
                        // the last partly visible row.
                        nFirstIndex = ((int)(Math.Floor(_verticalOffset / dTotalPageHeight) * nBannersInRow)) + 1;
                        nEndIndex = (int)(Math.Ceiling((_verticalOffset + _scrollViewer.ActualHeight) / dTotalPageHeight) * nBannersInRow);
                    }
                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPPageListboxViewExt.GetVisibleRange(...) :- " + ex.ToString();
            }
            return result;
        }
        #endregion Methods

        /* Getter and setter for class properties
        ---------------------------------------------------------------------------- */
        #region Properties
        /// <summary>
        /// Set Zoom value in ListBox class in GPListboxViewExt
        /// </summary>
        public double ZoomPercentage
        {
            // GetVisibleRange reads this as the row height; setting it does not by itself queue a
            // view change.
            set { _dZoomValue = value; }
            get { return _dZoomValue; }
        }
        #endregion Properties

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); 	
        }
        /// <summary>
        /// Closes the request event and disposes the wheel helper; the worker is a background
        /// thread and does not keep the process alive.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_StackRWLock != null)
                    _StackRWLock.Close();
                if (_gpMouseWheelExt != null)
                    _gpMouseWheelExt.Dispose();
            }
        }
    }
}
