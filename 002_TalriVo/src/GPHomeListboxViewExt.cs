/*
 * Tracks which items of a zoomable, row-wrapped grid inside a WPF ScrollViewer are on screen, and
 * reports the indices that come into view and those that leave it. Scroll, mouse, key and
 * zoom-slider handlers, plus MouseWheelStop, end up in ViewChanged. ViewChanged pushes a request
 * onto a locked stack and starts a background STA worker if none is running. The worker waits on a
 * reset event and takes only the newest request. It computes the 1-based visible range from the
 * vertical offset and the zoom-based item size, then compares that range with the one it reported
 * last. It then raises Loaded or DPIChanged and posts Unloaded for indices that left the view.
 * Init must run first; flags set by the handlers decide whether GetVisibleRange recomputes or
 * returns its cached range.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using MIREVO;

namespace TalriVo
{
    public class GPHomeListboxViewExt : IGPVisibleViewRender, IDisposable
    {
        /// <summary>
        /// Added to the zoom value to give the column width in GetVisibleRange and
        /// GetDefaultVisibleRange; for example, a zoom of 66 gives 100-pixel columns.
        /// </summary>
        private const int _visibleItemWidth = 34;
        /// <summary>
        /// Added once to the zoom for the row height in GetVisibleRange and GetDefaultVisibleRange,
        /// and twice, for both width and height, in GetIntersectInfo and GetTrackerRange.
        /// </summary>
        private const int _margin = 5;

        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Vertical offset at the last full computation in GetVisibleRange; an unchanged offset
        /// lets it return its cached range.
        /// </summary>
        private double _dVerticalOffset;
        private GPSlider _sliderZoom = null;
        private double _dZoomValue;
        /// <summary>
        /// Slider value taken in Init and on zoom changes; GetDefaultVisibleRange returns S_FALSE
        /// while it is zero.
        /// </summary>
        private double _dZoomDefaultPercentage;
        private bool _bIsZoomValueSet = false;
        private bool _bIsTrackerOn = false;
        /// <summary>
        /// Set by a zoom change so the next GetVisibleRange recomputes even when the offset has not
        /// moved; that call clears it after the cache check.
        /// </summary>
        private bool _bIsZoomValueSetAuto = false;
        /// <summary>
        /// While true, Onzoomslider_ValueChanging does nothing.
        /// </summary>
        private bool _bIsMinZoomValueSet = false;
        /// <summary>
        /// Set on every ScrollChanged; the next left-button release turns it into one eScrollChange
        /// request.
        /// </summary>
        private bool _bIsScrollChanged = false;
        private bool _bIsMouseDown = false;
        private bool _bIsHomeViewSizeChanged = false;
        /// <summary>
        /// Starts true and is set again through IsHomeViewSizeChanged; while true, the next
        /// GetVisibleRange skips its cache and clears the flag.
        /// </summary>
        private bool _bIsRestoreWindow = true;
        /// <summary>
        /// Set when a newer request arrived during a worker pass, so that pass leaves _nOldEndIndex
        /// unchanged.
        /// </summary>
        private bool _isBreakLoop = false;

        /// <summary>
        /// Range the worker reported last; both zero means there is no range yet, so the worker
        /// seeds them from GetDefaultVisibleRange.
        /// </summary>
        private int _nOldStartIndex = 0;
        private int _nOldEndIndex = 0;
        /// <summary>
        /// Range and items per row from the last full computation, handed back unchanged when
        /// GetVisibleRange takes its cached path.
        /// </summary>
        private int _nFirstVisibleIndex = 0;
        private int _nLastVisibleIndex = 0;
        private int _nChildPerRow;

        /// <summary>
        /// Pending requests; the worker pops the newest and clears the rest, so a burst of events
        /// becomes a single pass.
        /// </summary>
        private Stack<EViewChangeAction> _RequestStack = new Stack<EViewChangeAction>();
        private Thread _workerThread;
        /// <summary>
        /// Signalled on each push and reset on each pop, so WaitOne blocks the worker while nothing
        /// is pending.
        /// </summary>
        private ManualResetEvent _StackRWLock = new ManualResetEvent(false);
        private object _LockObject = new object();
        private bool _bInitFlag;
        /// <summary>
        /// Set when a request is pushed while a pass is running; the worker clears it and marks
        /// _isBreakLoop.
        /// </summary>
        private bool _bIsStopChangeRef;
        private readonly GPMouseWheelExt _gpMouseWheelExt = new GPMouseWheelExt();
        /// <summary>
        /// True from the pop in Synchronize until the end of that worker pass.
        /// </summary>
        private bool _bIsProcessing;
        private bool _bIsHomeView = false;
        /// <summary>
        /// Zoom at the last ViewChanged call; ZoomValueChanged only requests a pass when the zoom
        /// differs from it.
        /// </summary>
        private double _dPrevBtnClickZoomValue;


        /// <summary>
        /// While the button is held and the tracker is off, GetVisibleRange keeps returning its
        /// cached range.
        /// </summary>
        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _bIsMouseDown = true;
        }

        private void scrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                if (_bIsMouseDown)
                {
                    _bIsMouseDown = false;
                }
                // A scroll made while dragging is reported once, on release, as a single
                // eScrollChange request.
                if (_bIsScrollChanged)
                {
                    _bIsScrollChanged = false;
                    gpResult = ViewChanged(EViewChangeAction.eScrollChange);
                }

            }
            catch (Exception ex)
            {
                // The exception is kept in the local result and not rethrown, so the UI event is
                // not interrupted.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "scrollViewer_PreviewMouseLeftButtonUp(...) :-" + ex.ToString();
              
            }
        }

        /// <summary>
        /// Called on changing of Value of zoom slider 
        /// </summary>
        private void ZoomValueChanged(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // Ignored outside the home view and when the zoom equals the value captured at the
                // last request, so a repeated notification adds no pass.
                if (_bIsHomeView && _dPrevBtnClickZoomValue != _dZoomValue)
                {
                    // Forces GetVisibleRange to recompute although the offset is unchanged; the
                    // worker clears it at the end of its pass.
                    _bIsZoomValueSet = true;
                    // Queued at Input priority instead of run inline; eDPIChange makes the worker
                    // report the whole visible range through DPIChanged.
                    _scrollViewer.Dispatcher.BeginInvoke(new DelegateKeyUp(ScrollChangeEnd), DispatcherPriority.Input, EViewChangeAction.eDPIChange);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Onzoomslider_PreviewMouseLeftButtonUp(...) :- " + ex.ToString();
              
            }
        }

        /// <summary>
        /// This method call when zoom take place
        /// </summary>
        private void Onzoomslider_ValueChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The whole handler is skipped while MinZoomValueSet is true.
            if (!_bIsMinZoomValueSet)
            {
                // Outside the home view _dZoomValue keeps its previous value, so the range maths
                // does not follow the slider.
                if (_bIsHomeView)
                {
                    _dZoomValue = _sliderZoom.ZoomValue;
                }

                // Left Ctrl held without Right Ctrl ends the handler here, before the auto-zoom
                // flag is set.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }

                // A left-button drag on the slider is ignored unless a restore or size change is
                // pending.
                if (Mouse.LeftButton == MouseButtonState.Pressed && !_bIsRestoreWindow)
                {
                    return;
                }

                // Marks the zoom as changed so the next GetVisibleRange skips its cached range.
                _dZoomDefaultPercentage = _sliderZoom.ZoomValue;
                _bIsZoomValueSetAuto = true;

                // A navigation key held during the change also sets ZoomValueSet.
                if (Keyboard.IsKeyDown(Key.Home) 
                || Keyboard.IsKeyDown(Key.End) 
                || Keyboard.IsKeyDown(Key.Up) 
                || Keyboard.IsKeyDown(Key.Down) 
                || Keyboard.IsKeyDown(Key.Right) 
                || Keyboard.IsKeyDown(Key.Left) 
                || Keyboard.IsKeyDown(Key.Prior) 
                || Keyboard.IsKeyDown(Key.Next))
                {
                    ZoomValueSet = true;
                }
            }
        }

        /// <summary>
        /// Called on ScrollViewer's Scroll Begin
        /// </summary>
        private void scrollChangeBegin(object sender, ScrollChangedEventArgs e)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // After a size change, the first scroll notification requests a pass at once
                // instead of waiting for a button release.
                if (_bIsHomeViewSizeChanged)
                {
                    _bIsHomeViewSizeChanged = false;
                    gpResult = ViewChanged(EViewChangeAction.eScrollChange);
                }
                _bIsScrollChanged = true;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "scrollChangeBegin(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Called on ScrollViewer's Scroll End
        /// </summary>
        public void ScrollChangeEnd(EViewChangeAction eViewChangeAction)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // The result is not used further; ViewChanged only queues the request, so success
                // means the request was queued, not that the range was computed.
                if(GPResult.FAILED(gpResult =ViewChanged(eViewChangeAction)))
                {
                    return;
                }
                    
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "scrollChangeBegin(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Passes ViewChanged as a DelegateViewChanged to the mouse-wheel helper and returns that
        /// helper's result.
        /// </summary>
        public GPResult MouseWheelStop()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if(GPResult.FAILED(gpResult= _gpMouseWheelExt.MouseWheelStop(new DelegateViewChanged(ViewChanged))))
                {
                    return gpResult;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPListboxViewExt(...) :-" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Common entry for every request: it records the zoom, pushes the action and makes sure a
        /// worker runs, then returns before any range is computed.
        /// </summary>
        private GPResult ViewChanged(EViewChangeAction viewChangeAction)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Stored before the push so ZoomValueChanged can tell whether the zoom moved since
                // this request.
                _dPrevBtnClickZoomValue = _dZoomValue;
                this.Synchronize(EActionType.push, ref viewChangeAction);
                // The worker is created lazily on the first request, and again if an error has
                // ended its loop. It is a background thread, so it does not keep the process alive,
                // and it runs in STA.
                if (_workerThread == null || !_workerThread.IsAlive)
                {
                    _workerThread = new Thread(new ThreadStart(ViewChangedThreadproc));
                    _workerThread.IsBackground = true;
                    _workerThread.SetApartmentState(ApartmentState.STA);
                    _workerThread.Start();
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPListboxViewExt(...) :-" + ex.ToString();
            }
            return gpResult;
        }
        #region InitializingCode
        enum EActionType { push, pop };
        /// <summary>
        /// Every stack access goes through this lock. A push marks a running pass as superseded and
        /// signals the worker. A pop returns the newest action, discards older ones and resets the
        /// event.
        /// </summary>
        private void Synchronize(EActionType eAction, ref EViewChangeAction eChangeAction)
        {
            lock (_LockObject)
            {
                switch (eAction)
                {
                    case EActionType.push:
                        if (_bIsProcessing)
                        {
                            _bIsStopChangeRef = true;
                        }

                        _RequestStack.Push(eChangeAction);
                        _StackRWLock.Set();
                        break;
                    case EActionType.pop:
                        eChangeAction = _RequestStack.Pop();
                        _RequestStack.Clear();
                        _StackRWLock.Reset();
                        // From here until the end of the pass, a push sets _bIsStopChangeRef.
                        _bIsProcessing = true;
                        break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Each wake-up handles one request and compares the new range with
        /// _nOldStartIndex.._nOldEndIndex. A failed range lookup or an exception ends the loop and
        /// the thread; ViewChanged starts a new thread on the next request.
        /// </summary>
        private void ViewChangedThreadproc()
        {

            GPResult gpResult = new GPResult();
            try
             {
                while (true)
                {
                    // Blocks until Synchronize signals a pushed request.
                    _StackRWLock.WaitOne();
                    EViewChangeAction eViewChangeAction = EViewChangeAction.None;
                    this.Synchronize(EActionType.pop, ref eViewChangeAction);

                    int nFirstIndex = 0;
                    int nEndIndex = 0;
                    int columnSize = 0;
                    int rowSize = 0;

                    if (GPResult.FAILED(gpResult = GetVisibleRange(out nFirstIndex, out nEndIndex, ref columnSize, ref rowSize)))
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                        break;
                    }

                    // On the first pass, or after both stored indices were cleared, the comparison
                    // uses the top-of-view range instead.
                    if (_nOldStartIndex == 0 && _nOldEndIndex == 0)
                    {
                        if (GPResult.FAILED(gpResult = GetDefaultVisibleRange(out _nOldStartIndex, out _nOldEndIndex)))
                        {
                            gpResult.ErrorCode = GPResult.S_FALSE;
                            break;
                        }
                    }
                    Range rangeNew = new Range();
                    Range rangeUnload = new Range();

                    // Outside eDPIChange, only indices not already in the old range are loaded.
                    // Old 1..20 and new 11..30 load 21..30; old 11..30 and new 1..20 load 1..10. A
                    // new range inside the old one loads 0..0, and a disjoint or covering range
                    // loads whole.
                    rangeNew.StartingIndex = nFirstIndex;
                    rangeNew.EndingIndex = nEndIndex;

                    // For eDPIChange the whole new range is reported, not only the part outside
                    // the old one.
                    if (eViewChangeAction == EViewChangeAction.eDPIChange)
                    {
                        ViewChangedEventArgs eventArgsDPIChanged = new ViewChangedEventArgs();
                        eventArgsDPIChanged.Range = rangeNew;
                        eventArgsDPIChanged.IsThreadStop = _bIsStopChangeRef;
                        this.DPIChanged(this, eventArgsDPIChanged);
                    }
                    else if (nFirstIndex >= _nOldStartIndex && nEndIndex <= _nOldEndIndex)
                    {
                        rangeNew.StartingIndex = 0;
                        rangeNew.EndingIndex = 0;
                    }
                    else if (nFirstIndex >= _nOldStartIndex && nFirstIndex <= _nOldEndIndex)
                    {
                        rangeNew.StartingIndex = _nOldEndIndex + 1;
                    }
                    else if (nEndIndex >= _nOldStartIndex && nEndIndex <= _nOldEndIndex)
                    {
                        rangeNew.EndingIndex = _nOldStartIndex - 1;
                    }

                    // A request arrived during this pass: the flag is cleared, and _isBreakLoop
                    // carries that fact to the index update below.
                    if (_bIsStopChangeRef)
                    {
                        _bIsStopChangeRef = false;
                        _isBreakLoop = true;
                    }

                    // Loaded is raised only for scroll requests, directly on this worker thread.
                    if (eViewChangeAction == EViewChangeAction.eScrollChange)
                    {
                        ViewChangedEventArgs eventArgs = new ViewChangedEventArgs();
                        eventArgs.Range = rangeNew;
                        eventArgs.IsThreadStop = _bIsStopChangeRef;
                        this.Loaded(this, eventArgs);
                    }

                    // The unload range starts as the old range and is trimmed to the part outside
                    // the new one. Old 1..20 with new 11..30 unloads 1..10; old 11..30 with new
                    // 1..20 unloads 21..30; an old range inside the new one unloads nothing.
                    rangeUnload.StartingIndex = _nOldStartIndex;
                    rangeUnload.EndingIndex = _nOldEndIndex;

                    if (rangeUnload.StartingIndex >= nFirstIndex && rangeUnload.EndingIndex <= nEndIndex)
                    {
                        rangeUnload.StartingIndex = 0;
                        rangeUnload.EndingIndex = 0;
                    }
                    else if (rangeUnload.StartingIndex >= nFirstIndex && rangeUnload.StartingIndex <= nEndIndex)
                    {
                        rangeUnload.StartingIndex = nEndIndex + 1;
                    }
                    else if (rangeUnload.EndingIndex >= nFirstIndex && rangeUnload.EndingIndex <= nEndIndex)
                    {
                        rangeUnload.EndingIndex = nFirstIndex - 1;
                    }
                    else if (rangeUnload.StartingIndex <= nFirstIndex && rangeUnload.EndingIndex >= nEndIndex)
                    {
                        // The old range strictly contains the new one, so two pieces fall out. Old
                        // 1..40 with new 11..20 posts 1..10 here and leaves 21..40 for the post
                        // below.
                        int nEndNum = rangeUnload.EndingIndex;
                        rangeUnload.EndingIndex = nFirstIndex - 1;

                        ViewItemsUnloadedEventArgs viewUnloadedTemp = new ViewItemsUnloadedEventArgs();
                        viewUnloadedTemp.UnloadParameters.UnloadRange = rangeUnload;
                        viewUnloadedTemp.UnloadParameters.StopChangeRef = _bIsStopChangeRef;
                        // Unloaded goes through the scroll viewer's dispatcher, so its handlers
                        // run on the UI thread while this pass continues.
                        _scrollViewer.Dispatcher.BeginInvoke(this.Unloaded, this, viewUnloadedTemp);

                        rangeUnload.StartingIndex = nEndIndex + 1;
                        rangeUnload.EndingIndex = nEndNum;
                    }

                    // The final unload is skipped only when a request arrived after the flag was
                    // cleared above.
                    if (!_bIsStopChangeRef)
                    {
                        ViewItemsUnloadedEventArgs viewUnloaded = new ViewItemsUnloadedEventArgs();
                        viewUnloaded.UnloadParameters.UnloadRange = rangeUnload;
                        viewUnloaded.UnloadParameters.StopChangeRef = _bIsStopChangeRef;
                        _scrollViewer.Dispatcher.BeginInvoke(this.Unloaded, this, viewUnloaded);
                    }
                    // The end index is updated only when no request arrived during the pass; the
                    // start index is updated in every case.
                    if (_isBreakLoop)
                    {
                        _isBreakLoop = false;
                    }
                    else if (!_bIsStopChangeRef)
                    {
                        _nOldEndIndex = nEndIndex;
                    }
                    _nOldStartIndex = nFirstIndex;
                    gpResult.ErrorCode = GPResult.S_OK;
                    // Cleared outside the lock; from here on, a push no longer marks this pass as
                    // superseded.
                    _bIsProcessing = false;
                    if (_bIsZoomValueSet)
                    {
                        _bIsZoomValueSet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode =GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPListboxViewExt(...) :-" + ex.ToString();
            }
        }

        /// <summary>
        /// Returns the default visible range from the top of the view.
        /// </summary>
        private GPResult GetDefaultVisibleRange(out int nFirstIndex, out int nEndIndex)
        {
            nFirstIndex = 0;
            nEndIndex = 0;
            GPResult gpResult = new GPResult();

            try
            {
                double dHeight = 0;
                double dItemWidth = 0;

                // Before Init the result is E_INVALIDARG; with a zero default zoom it is S_FALSE;
                // both return 0..0.
                if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Class not initialized";
                    return gpResult;
                }
                if (0 == _dZoomDefaultPercentage)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                // Same sizing as GetVisibleRange, but with a zero offset and the viewport width
                // instead of the extent width.
                dItemWidth = _visibleItemWidth + _dZoomValue;
                dHeight = _dZoomValue + _margin;

                if (0 >= dItemWidth)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                // Example: a zoom of 66 gives 100-pixel columns and 71-pixel rows. An ActualWidth
                // of 450 gives 4 per row, and an ActualHeight of 300 gives ceil(300 / 71) = 5
                // rows, so the range is 1..20.
                double dRowNumPerVisbleBound = (int)_scrollViewer.ActualWidth / Math.Ceiling(dItemWidth);
                double dActualRowNum = Math.Max(1, (int)Math.Floor(dRowNumPerVisbleBound));
                double dOffsetRowAlligned = 0;

                nFirstIndex = ((int)(Math.Floor(dOffsetRowAlligned / dHeight) * dActualRowNum)) + 1;
                nEndIndex = (int)(Math.Ceiling((dOffsetRowAlligned + _scrollViewer.ActualHeight) / dHeight) * dActualRowNum);
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPListboxViewExt(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// GetVisibleRange
        /// </summary>
        public GPResult GetVisibleRange(out int nFirstIndex, out int nEndIndex, ref int columnSize, ref int rowSize)
        {
            // On success the indices are 1-based and span whole rows, from k * columns + 1 to m *
            // columns.
            nFirstIndex = 0;
            nEndIndex = 0;
            columnSize = 0;
            rowSize = 0;
            GPResult gpResult = new GPResult();

            try
            {
                double dHeight = 0;
                double dItemWidth = 0;
                double dTempNum = 0;
                double dActualRowCount = 0;

                // The cached range is returned while the left button is down without the tracker,
                // or while the offset is unchanged and no zoom change is flagged. A pending
                // restore bypasses this check once.
                if (!_bIsRestoreWindow)
                {
                    if ((_bIsMouseDown && !_bIsTrackerOn)
                        || ((_dVerticalOffset == _scrollViewer.VerticalOffset)
                        && (!(_bIsZoomValueSet || _bIsZoomValueSetAuto))))
                    {
                        nFirstIndex = _nFirstVisibleIndex;
                        nEndIndex = _nLastVisibleIndex;
                        columnSize = _nChildPerRow;
                        dActualRowCount = (nEndIndex - nFirstIndex + 1) / columnSize;
                        rowSize = (int)Math.Ceiling(dActualRowCount);
                        gpResult.ErrorCode = GPResult.S_OK;
                        return gpResult;
                    }
                }
                else
                {
                    _bIsRestoreWindow = false;
                }
                // The auto-zoom flag is consumed by a single recompute.
                if (_bIsZoomValueSetAuto)
                {
                    _bIsZoomValueSetAuto = false;
                }

                dItemWidth = _visibleItemWidth + _dZoomValue;
                dHeight = _dZoomValue + _margin;

                if (0 >= dItemWidth)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                // Before Init or with a zero zoom, the result is S_FALSE with all outputs zero.
                if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (0 == _dZoomValue)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                // Stored so the next call can detect an unchanged offset.
                _dVerticalOffset = _scrollViewer.VerticalOffset;

                // Columns are floor((int)ExtentWidth / ceil(width)), at least 1. Zoom 66 gives
                // width 100 and row height 71, and an extent of 450 gives 4 columns. Offset 150
                // with a viewport height of 300 gives first 2*4+1 = 9 and end ceil(450/71)*4 = 28.
                dTempNum = (int)_scrollViewer.ExtentWidth / Math.Ceiling(dItemWidth);
                double dActualRowNum = Math.Max(1, (int)Math.Floor(dTempNum));
                nFirstIndex = ((int)(Math.Floor(_dVerticalOffset / dHeight) * dActualRowNum)) + 1;
                _nFirstVisibleIndex = nFirstIndex;
                nEndIndex = (int)(Math.Ceiling((_dVerticalOffset + _scrollViewer.ActualHeight) / dHeight) * dActualRowNum);
                _nLastVisibleIndex = nEndIndex;

                // Cached with the range for the short path above.
                columnSize = (int)dActualRowNum;
                _nChildPerRow = columnSize;

                dActualRowCount = (nEndIndex - nFirstIndex + 1) / columnSize;
                rowSize = (int)Math.Ceiling(dActualRowCount);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPListboxViewExt(...) :- " + ex.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Returns Intersect information
        /// </summary>
        public GPResult GetIntersectInfo(double height, double offset, double widthLeft, double widthRight,out int leftColNumber,out int rightColNumber,out int rowCount)
        {
            GPResult gpResult = new GPResult();

            leftColNumber = 0;
            rightColNumber = 0;
            rowCount = 0;
			
			try
            {
                double dItemWidth = 0;
                double dHeightWithMargin = 0;
				
				// Here the cell is zoom plus twice the margin in both directions, not the 34-pixel
				// width used by GetVisibleRange.
				dItemWidth= _margin + _margin + _dZoomValue;
				
				if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Class not initialized";
                    return gpResult;
                }
                if (0 == _dZoomValue)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (0 >= dItemWidth)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                dHeightWithMargin = _margin + _margin + _dZoomValue;

                double dTempNum = (int)_scrollViewer.ExtentWidth / Math.Ceiling(dItemWidth);
                double dActualRowNum = Math.Max(1, (int)Math.Floor(dTempNum));

                int nColumnSize = (int)dActualRowNum;
                // Edge widths become column counts with Math.Round, which rounds halves to even.
                // Zoom 90 gives 100-pixel cells and 5 columns on a 500 extent; widthLeft 120 gives
                // column 2, and widthRight 260 gives 5 - 3 = 2.
                dTempNum = (int)widthLeft / Math.Ceiling(dItemWidth);
                double dLeftCol = (int)Math.Round(dTempNum);
                leftColNumber = (int)dLeftCol + 1;

                dTempNum = (int)widthRight / Math.Ceiling(dItemWidth);
                double dRightCol = (int)Math.Round(dTempNum);
                rightColNumber = nColumnSize - (int)dRightCol;

                // No column lies between the two edges, so both are reported as zero.
                if (leftColNumber > rightColNumber)
                {
                    leftColNumber = 0;
                    rightColNumber = 0;
                }
       
                // Rows from the top down to offset + height; offset 50 and height 260 with
                // 100-pixel rows give 4.
                rowCount = (int)Math.Ceiling((offset + height)/ dHeightWithMargin);

                gpResult.ErrorCode = GPResult.S_OK;
              	
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetIntersectInfo(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// GetTrackerRange
        /// </summary>
        public GPResult GetTrackerRange(double height,double offset, out int nFirstIndex, out int nEndIndex)
        {
            nFirstIndex = 0;
            nEndIndex = 0;
            GPResult gpResult = new GPResult();
            try
            {
                double dItemWidth = 0;
                double dHeightWithMargin = 0;
                // Uses the same cell size as GetIntersectInfo.
                dItemWidth= _margin + _margin + _dZoomValue;
                if (0 >= dItemWidth)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Class not initialized";
                    return gpResult;
                }
                if (0 == _dZoomValue)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                dHeightWithMargin = _margin + _margin + _dZoomValue;

                double dTempNum = (int)_scrollViewer.ExtentWidth / Math.Ceiling(dItemWidth);
                double dActualRowNum = Math.Max(1, (int)Math.Floor(dTempNum));
                // The start uses the absolute offset and the end the signed one. With 100-pixel
                // cells and 5 columns, offset 250 and height 300 give first 2*5+1 = 11 and end
                // ceil(5.5)*5 = 30.
                nFirstIndex = ((int)(Math.Floor(Math.Abs(offset) / dHeightWithMargin) * dActualRowNum)) + 1;
                nEndIndex = (int)(Math.Ceiling((offset + height) / dHeightWithMargin) * dActualRowNum);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTrackerRange(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Raised on the worker thread for scroll requests, with the indices newly in view, or 0..0
        /// when there are none.
        /// </summary>
        public event EventHandler<ViewChangedEventArgs> Loaded;

        /// <summary>
        /// Raised on the worker thread for eDPIChange requests, with the whole visible range.
        /// </summary>
        public event EventHandler<ViewChangedEventArgs> DPIChanged;

        /// <summary>
        /// Posted to the scroll viewer's dispatcher with ranges that left the view; a shrinking
        /// range posts two.
        /// </summary>
        public event EventHandler<ViewItemsUnloadedEventArgs> Unloaded;

        public bool IsHomeView
        {
            get
            {
                return _bIsHomeView;
            }
            set
            {
                _bIsHomeView = value;
            }
        }
        /// <summary>
        /// Setting OldStartIndex and OldEndIndex both to zero makes the next pass compare against
        /// the top-of-view range.
        /// </summary>
        public int OldEndIndex
        {
            get
            {
                return _nOldEndIndex;
            }
            set
            {
                _nOldEndIndex = value;
            }
        }
        public int OldStartIndex
        {
            get
            {
                return _nOldStartIndex;
            }
            set
            {
                _nOldStartIndex = value;
            }
        }

        /// <summary>
        /// Set/Get Homeview size change property
        /// </summary>
        public bool IsHomeViewSizeChanged
        {
            get 
            {
                return _bIsHomeViewSizeChanged; 
            }
            // Also flags a restore, so the next GetVisibleRange recomputes and the mouse-drag
            // check in Onzoomslider_ValueChanging is bypassed until then.
            set 
            { 
                _bIsHomeViewSizeChanged = value;
                _bIsRestoreWindow = true;
            }
        }

        /// <summary>
        /// Set/Get zoom property
        /// </summary>
        public bool ZoomValueSet
        {
            get
            {
                return _bIsZoomValueSet;
            }
            set
            {
                _bIsZoomValueSet = value;
            }
        }

        public bool MinZoomValueSet
        {
            get
            {
                return _bIsMinZoomValueSet;
            }
            set
            {
                _bIsMinZoomValueSet = value;
            }
        }


        /// <summary>
        /// Set/get tracker property
        /// </summary>
        public bool TrackerOn
        {
            get
            {
                return _bIsTrackerOn;
            }
            // While true, a held left button no longer freezes the range in GetVisibleRange.
            set
            {
                _bIsTrackerOn = value;
            }
        }

        /// <summary>
        /// Must run before any range query: it binds the scroll viewer and slider, attaches the
        /// handlers and sets the init flag last, so an exception leaves the flag false.
        /// </summary>
        public MIREVO.GPResult Init(ScrollViewer scrollListViewer, GPSlider sliderZoom)
        {
            GPResult gpResult = new GPResult();
            
            try
            {
                _scrollViewer = scrollListViewer;
                _sliderZoom = sliderZoom;
                // Seeded here so GetDefaultVisibleRange does not return S_FALSE before the first
                // zoom change, unless the slider starts at zero.
                _dZoomDefaultPercentage = _sliderZoom.ZoomValue;

                _scrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollChangeBegin);
                _scrollViewer.PreviewMouseLeftButtonDown +=new MouseButtonEventHandler(scrollViewer_PreviewMouseLeftButtonDown);
                _scrollViewer.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(scrollViewer_PreviewMouseLeftButtonUp);
               
                _scrollViewer.PreviewKeyUp +=new KeyEventHandler(_scrollViewer_PreviewKeyUp);
                _sliderZoom.HomeViewZoomValueChanging += new ZoomValueChangedDel(Onzoomslider_ValueChanging);
                _sliderZoom.HomeViewZoomValueChanged += new EventHandler(ZoomValueChanged);
                _dZoomValue = _sliderZoom.ZoomValue;
                _bInitFlag = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Any key release, except with Left Ctrl held alone, queues an eDPIChange pass at Normal
        /// priority, so the whole visible range is reported through DPIChanged.
        /// </summary>
        private void _scrollViewer_PreviewKeyUp(object sender, KeyEventArgs e)
        {
                if(Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }
            
                _scrollViewer.Dispatcher.BeginInvoke(new DelegateKeyUp(ScrollChangeEnd),DispatcherPriority.Normal, EViewChangeAction.eDPIChange);
        }

        /// <summary>
        /// Relies on GetVisibleRange, so the answer can come from its cached range; a failed lookup
        /// is returned with bIsVisible false.
        /// </summary>
        public GPResult IsPageVisible(int nPageIndex, out bool bIsVisible)
        {
            bIsVisible = false;
            GPResult gpResult = new GPResult();
            try
            {
                int nFirstIndex = 0;
                int nEndIndex = 0;
                int nRowSize = 0;
                int nColSize = 0;
                if (GPResult.FAILED(gpResult = GetVisibleRange(out nFirstIndex, out nEndIndex, ref nColSize, ref nRowSize)))
                    return gpResult;
                if (nPageIndex >= nFirstIndex && nPageIndex <= nEndIndex)
                {
                    bIsVisible = true;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IsPageVisible(...) :- " + ex.ToString();
            }
            return gpResult;
        }


        #region IGPPreviewViewRender Members
        /// <summary>
        /// Get the Zoom percentage 
        /// </summary>
        public double ZoomPercentage
        {
            // Returns the zoom captured from the slider, which follows the slider only in the home
            // view after Init.
            get
            {
                return _dZoomValue;
            }
        }

        /// <summary>
        /// Closes the request event and disposes the mouse-wheel helper.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                if (_StackRWLock != null)
                {
                    _StackRWLock.Close();
                }
                if (null != _gpMouseWheelExt)
                {
                    _gpMouseWheelExt.Dispose();
                }
            }
        }        
        #endregion
    }
}
