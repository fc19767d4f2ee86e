/*
 * Shows document pages as a selectable thumbnail list, lstOfImages, with rubber-band selection,
 * keyboard navigation and one shared action-button panel placed inside the hovered, selected item.
 * SetUICommunicator binds the page list. The GPHomeListboxViewExt helper, initialised on Loaded,
 * reports visible ranges and raises events that set each page's PageLoadState. A left press
 * records an origin and captures the mouse. Each move runs DrawTracker, TrackerItemSelection and
 * ColumnSelectionChanged, which mark items through ContentControl.Name, and the release notifies
 * the filters once. Tracker drawing, item hover and click handling, and key-down navigation wait
 * for PrintPipelineFinished to set _bDataReady.
 */
using MIREVO;
using TalriVo.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace TalriVo
{
    public sealed partial class HomeView : UserControl, IDisposable
    {
        /// <summary>
        /// The named WrapPanels inside one item's data template, looked up from the item last
        /// hovered, clicked or keyed. AddIndicatorPanel and RemoveIndicatorPanel act on whatever
        /// these point to, so each handler reassigns them from its own item before calling either.
        /// </summary>
        private WrapPanel _statusControlPanel;
        private WrapPanel _actionControlPanel;
        /// <summary>
        /// One shared StackPanel holding the buttons given to AddActionControls. It is moved into a
        /// single item's ActionControlsPanel at a time. A WPF element can have only one parent, so
        /// it has to be removed from one item before AddIndicatorPanel can add it to another.
        /// </summary>
        private StackPanel _actionableIndicatorsPanel = new StackPanel();
        /// <summary>
        /// Exposed through DocPageView, ScrollOfDocPage and BorderOfDocPage; Dispose drops the
        /// docPageView reference.
        /// </summary>
        private DocumentPageView docPageView = new DocumentPageView();
        private ScrollViewer scrollOfDocPage = new ScrollViewer();
        private Border borderOfDocPage = new Border();
        /// <summary>
        /// PrintPipelineFinished aborts this thread if it is still running.
        /// </summary>
        private Thread progressThread;
        /// <summary>
        /// Gate for user input, false until PrintPipelineFinished sets it. While it is false, the
        /// grid and item mouse handlers do nothing and key-downs in the scroll viewer are marked
        /// handled, so the list receives no navigation keys.
        /// </summary>
        private bool _bDataReady = false;
        /// <summary>
        /// The "BlueBackgroundStyle" resource, read once in HomeView_Loaded and applied by
        /// itm_MouseEnter to hovered items that do not get the action panel.
        /// </summary>
        private Style _styleOfListbox;
        /// <summary>
        /// Fixed corner of the tracker rectangle, taken relative to CanvasContents by
        /// GetMousePosition. DrawTracker spans the rectangle from it to the pointer, and
        /// TrackerItemSelection and ColumnSelectionChanged compare its Y with the viewport's
        /// vertical offset.
        /// </summary>
        private Point _pointOfLeftMouseDown;
        /// <summary>
        /// True once the pointer has moved away from the press point while mainGrid holds capture,
        /// which marks a drag in progress. OnlstOfImages_SelectionChanged sends nothing while it is
        /// set, so a drag sends one notice at release instead of one per toggled item.
        /// </summary>
        private bool _bCheckMouseCapture = false;
        /// <summary>
        /// The tracker drawn on CanvasContents, or null when no drag is drawn.
        /// ScrollHomeViewElements ignores wheel scrolling while it exists.
        /// </summary>
        private System.Windows.Shapes.Rectangle _drawRectangle;
        /// <summary>
        /// Geometry that DrawTracker computes before applying it to _drawRectangle.
        /// </summary>
        private double _dRectWidth;
        private double _dRectHeight;
        private double _dRectTop;
        private double _dRectLeft;
        /// <summary>
        /// Whether the indicator panel is treated as shown. Handlers test it before adding or
        /// removing the panel, so the panel is not added twice, and they set or clear it alongside
        /// each call.
        /// </summary>
        private bool _bShowingActionPanel;
        /// <summary>
        /// 0-based index of the item that keyboard commands act from. In KeyDownForListBox, Left
        /// and Right with Ctrl or Shift step it by one, and plain Page Up and Page Down jump it by
        /// a screenful.
        /// </summary>
        private int _indexOfFocusedItem;
        /// <summary>
        /// Per-column count of items lying fully inside the tracker on the current move, indexed by
        /// column number minus one.
        /// </summary>
        private int[] _columnList;
        /// <summary>
        /// The same counts from the previous move. TrackerItemSelection compares the two arrays to
        /// find columns that the tracker has just entered or left.
        /// </summary>
        private int[] _prevColumnList;
        /// <summary>
        /// Length of both column arrays, and also the stride that UpdateTrackerChanges uses to step
        /// down one column of the grid.
        /// </summary>
        private int _prevColumnSize = 0;
        /// <summary>
        /// Row count written by the helper's GetVisibleRange during TrackerItemSelection.
        /// </summary>
        private int _rowSize;
        /// <summary>
        /// Thumbnail size used in layout arithmetic. Keyboard navigation takes the item pitch as
        /// zoomSlider + 7, and tracker autoscroll takes it as zoomSlider + 10, so at 0 the pitches
        /// are 7 and 10.
        /// </summary>
        private double zoomSlider = 0;
        /// <summary>
        /// Set when a drag ends or is cancelled. The next itm_MouseEnter over a selected item
        /// clears it and records that item as focused.
        /// </summary>
        private bool _bLastItem = false;

        /// <summary>
        /// Page data of the item last hovered, clicked or keyed. KeyDownForListBox and the Ctrl+A
        /// paths turn its ContentControl back into a container with ContainerFromItem.
        /// </summary>
        private MIREVO.IGPCustomListBoxItem _igpCustomListitem;
        /// <summary>
        /// Supplies ListOfFixedPageData, which this class indexes with the same numbers as the
        /// lstOfImages items, and receives the selected page indices.
        /// </summary>
        private MIREVO.IGPUICommunicator _igpUICommunicator;
        /// <summary>
        /// Context menu and its items, built in the constructor and exposed read-only through the
        /// matching properties.
        /// </summary>
        private ContextMenu homeViewContextMenu;
        private MenuItem printMenuItem;
        private MenuItem pageViewMenuItem;

        /// <summary>
        /// Counter appended to the N and C marks in each item's ContentControl.Name. Mouse-up
        /// increments it after every drag, so marks left by an earlier drag no longer match and are
        /// reset to N on the next drag.
        /// </summary>
        private long _lSelectionGroup = 0;

        public int IndexOfFocusedItem
        {
            get
            {
                return this._indexOfFocusedItem;
            }
            set
            {
                this._indexOfFocusedItem = value;
            }
        }

        public double ZoomSlider
        {
            get
            {
                return this.zoomSlider;
            }
            set
            {
                this.zoomSlider = value;
            }
        }

        /// <summary>
        /// Setting this only stores the communicator; unlike SetUICommunicator, it does not set
        /// lstOfImages.DataContext.
        /// </summary>
        public MIREVO.IGPUICommunicator CommunicatorUI
        {
            get
            {
                return this._igpUICommunicator;
            }
            set
            {
                this._igpUICommunicator = value;
            }
        }

        /// <summary>
        /// Helper that tracks the list's scrolling and visible range. Init in HomeView_Loaded ties
        /// it to scrollViewer and the zoom slider. After that it answers range and intersection
        /// queries, raises the page load events and serves as the renderer in ConvertFPtoBitmap.
        /// </summary>
        GPHomeListboxViewExt _gpHomeViewListboxViewExt = new GPHomeListboxViewExt();

        public DocumentPageView DocPageView
        {
            get { return this.docPageView; }
            set { this.docPageView = value; }
        }

        public ScrollViewer ScrollOfDocPage
        {
            get { return this.scrollOfDocPage; }
            set { this.scrollOfDocPage = value; }
        }

        public Border BorderOfDocPage
        {
            get { return this.borderOfDocPage; }
            set { this.borderOfDocPage = value; }
        }

        public System.Windows.Controls.ContextMenu HomeViewContextMenu
        {
            get { return this.homeViewContextMenu; }
        }

        public System.Windows.Controls.MenuItem PrintMenuItem
        {
            get { return this.printMenuItem; }
        }

        public System.Windows.Controls.MenuItem PageViewMenuItem
        {
            get { return this.pageViewMenuItem; }
        }

        /// <summary>
        /// These four properties read and write the helper's flags directly, and HomeView keeps no
        /// copy. The tracker code also sets TrackerOn itself when a drag starts and ends.
        /// </summary>
        public bool IsHomeView
        {
            get { return this._gpHomeViewListboxViewExt.IsHomeView; }
            set { this._gpHomeViewListboxViewExt.IsHomeView = value; }
        }

        public bool ZoomValueSet
        {
            get { return this._gpHomeViewListboxViewExt.ZoomValueSet; }
            set { _gpHomeViewListboxViewExt.ZoomValueSet = value; }
        }

        public bool TrackerOn
        {
            get { return this._gpHomeViewListboxViewExt.TrackerOn; }
            set { _gpHomeViewListboxViewExt.TrackerOn = value; }
        }

        public bool ZoomSliderMinValueSet
        {
            get { return this._gpHomeViewListboxViewExt.MinZoomValueSet; }
            set { _gpHomeViewListboxViewExt.MinZoomValueSet = value; }
        }

        public HomeView()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The page template's converters, registered before the XAML that uses them.
                this.Resources.Add("ConvertBoolToString", new GPValueConverter(ConvertBoolToString));
                this.Resources.Add("ConvertUidToNull", new GPValueConverter(ConvertUidToNull));
                this.Resources.Add("ConvertBoolToVisiblity", new GPValueConverter(ConvertBoolToVisiblity));
                this.Resources.Add("ConvertFPtoBitmap", new GPValueConverter(ConvertFPtoBitmap));
                this.InitializeComponent();
                // HomeView_Loaded walks up the Parent chain, which is unset while the constructor
                // runs.
                this.Loaded += new System.Windows.RoutedEventHandler(HomeView_Loaded);
                this.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(HomeView_LostKeyboardFocus);
                this.SizeChanged += new SizeChangedEventHandler(HomeView_SizeChanged);

                // These three handlers implement the tracker: the press records the origin and
                // captures the mouse, each move draws and selects, and the release ends the drag.
                mainGrid.MouseLeftButtonDown += new MouseButtonEventHandler(mainGrid_MouseLeftButtonDown);
                mainGrid.MouseMove += new MouseEventHandler(mainGrid_MouseMove);
                mainGrid.MouseLeftButtonUp += new MouseButtonEventHandler(mainGrid_MouseLeftButtonUp);
                // Preview key events tunnel, so the Delete check runs before mainGrid's children
                // see the key.
                mainGrid.PreviewKeyDown += new KeyEventHandler(mainGrid_PreviewKeyDown);

                // These handlers run during tunnelling, before the ListBox's own key handling, so
                // they can mark keys handled and replace its navigation.
                this.scrollViewer.PreviewKeyDown += new KeyEventHandler(OnscrollViewer_PreviewKeyDown);
                this.scrollViewer.PreviewKeyUp += new KeyEventHandler(OnscrollViewer_PreviewKeyUp);
                // Keeps keyboard focus in the list on any left press inside the scroll viewer, so
                // later keys go to the list or its items.
                this.scrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnscrollViewer_PreviewMouseLeftButtonDown);

                this.lstOfImages.SelectionChanged += new SelectionChangedEventHandler(OnlstOfImages_SelectionChanged);

                // Presses whose original source is a Border or StackPanel inside the action panel
                // are consumed here.
                _actionableIndicatorsPanel.MouseLeftButtonDown += new MouseButtonEventHandler(ActionableIndicatorsPanel_MouseLeftButtonDown);

               
                this.homeViewContextMenu = new System.Windows.Controls.ContextMenu();
                // Starts with Mouse placement; itm_MouseRightButtonUp switches it to MousePoint
                // after the menu opens.
                this.homeViewContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                this.printMenuItem = new System.Windows.Controls.MenuItem();
                this.printMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_PRINTSELECTEDPAGE_HEADER;
                // Stays disabled until UpdateFilterControls finds selected pages that are not
                // removed.
                this.printMenuItem.IsEnabled = false;
                this.pageViewMenuItem = new System.Windows.Controls.MenuItem();
                this.pageViewMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_OPENPAGEVIEW_HEADER;
                this.homeViewContextMenu.Opened += OncmHomeViewListBox_ContextMenuOpening; // IsOpen raises Opened, not ContextMenuOpening
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " Constructor():- " + ex.ToString();
            }
        }

        private void mainGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Runs on every key that tunnels through mainGrid; the method itself checks
                // whether Delete is down and any pages are selected.
                this.SimulateDeleteKeyActionOnPages();
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the key keeps routing.
                GPResult.LogException("mainGrid_PreviewKeyDown(...) : " + ex.ToString());
            }
        }

        private void ActionableIndicatorsPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    // Marking the press handled stops it from bubbling up to
                    // mainGrid_MouseLeftButtonDown, so clicking the panel's background starts no
                    // tracker.
                    if(e.OriginalSource is Border || e.OriginalSource is StackPanel)
                    {
                        e.Handled = true;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ActionableIndicatorsPanel_MouseLeftButtonDown(...) :- " + ex.ToString();
            }
        }

        private void OncmHomeViewListBox_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            // UpdateFilterControls is queued rather than called inline, so the print item is
            // refreshed after the Opened event finishes. ZeroParameterCallDelegate matches its
            // signature.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ZeroParameterCallDelegate(UpdateFilterControls));
        }

        private void OnscrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                this.lstOfImages.Focus();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnscrollViewer_PreviewMouseLeftButtonDown(...) :- " + ex.ToString();
            }
        }

        public GPResult ScrollHomeViewElements(double dOffset)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // No wheel scrolling happens while a tracker is drawn, so during a drag only
                // DrawTracker moves the view.
                if (this._drawRectangle == null)
                {
                    // The helper's MouseWheelStop runs first, and scrolling happens only if it
                    // does not fail. The offset is subtracted, so a positive dOffset scrolls up:
                    // 120 at an offset of 500 moves the view to 380.
                    if (!GPResult.FAILED(gpResult = this._gpHomeViewListboxViewExt.MouseWheelStop()))
                    {
                        this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - dOffset);
                    }
                }
                // Reports S_OK whenever no exception occurs, including when MouseWheelStop failed
                // or the tracker blocked the scroll.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ScrollHomeViewElements(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult MakeLoadingUnloading()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Dispatcher.Invoke is synchronous. ScrollChangeEnd runs on the scroll viewer's
                // thread at Input priority and the caller waits for it, so this method can be
                // called from a worker thread.
                this.scrollViewer.Dispatcher.Invoke(new DelegateKeyUp(this._gpHomeViewListboxViewExt.ScrollChangeEnd), DispatcherPriority.Input, EViewChangeAction.eScrollChange);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "MakeLoadingUnloading(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private void HomeView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Walks exactly four Parent steps: Grid, Grid, Border, then PreviewUI. Any other
                // hierarchy throws an invalid cast, which is caught below and leaves the helper
                // uninitialised and its events unsubscribed.
                GPSlider gpSlider = ((PreviewUI)((Border)((Grid)((Grid)this.Parent).Parent).Parent).Parent).ZoomSlider as GPSlider;

                // The helper's events are subscribed only after Init succeeds.
                if (!GPResult.FAILED(gpResult = this._gpHomeViewListboxViewExt.Init(this.scrollViewer, gpSlider)))
                {
                    this._gpHomeViewListboxViewExt.Loaded += new EventHandler<ViewChangedEventArgs>(gpListboxViewExt_Loaded);
                    this._gpHomeViewListboxViewExt.Unloaded += new EventHandler<ViewItemsUnloadedEventArgs>(gpListboxViewExt_Unloaded);
                    this._gpHomeViewListboxViewExt.DPIChanged += new EventHandler<ViewChangedEventArgs>(gpListboxViewExt_DPIChanged);
                    // Detaches the shared indicator panel from mainGrid, so AddIndicatorPanel can
                    // later give it an item's ActionControlsPanel as its parent.
                    this.mainGrid.Children.Remove(this._actionableIndicatorsPanel);
                    this.mainGrid.Width = this.Width;
                    // FindResource throws if the style is missing, and the catch then leaves
                    // _styleOfListbox null.
                    this._styleOfListbox = (Style)this.FindResource("BlueBackgroundStyle");
                    gpResult.ErrorCode = GPResult.S_OK;
                }
               
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "HomeView_Loaded(...) :- " + ex.ToString();
            }
        }

        private void HomeView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Losing focus during a drag cancels it: capture is released, the rectangle
                // removed and the selection cleared. _bCheckMouseCapture is cleared first, so a
                // SelectionChanged raised by SelectedIndex = -1 reaches the filters with an empty
                // selection. Unlike mouse-up, this does not increment the selection group.
                if (this._drawRectangle != null && this._bCheckMouseCapture)
                {
                    if (this.mainGrid.IsMouseCaptured)
                    {
                        this.mainGrid.ReleaseMouseCapture();
                    }
                    this._bLastItem = true;
                    this._bCheckMouseCapture = false;
                    this.CanvasContents.Children.Remove(this._drawRectangle);
                    this._drawRectangle = null;
                    this.lstOfImages.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "HomeView_LostKeyboardFocus(...) :- " + ex.ToString();
            }
        }

        private void HomeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first layout arrives with a PreviousSize of (0,0), so only later resizes set the
            // helper's flag; nothing here clears it.
            if (new System.Windows.Size() != e.PreviousSize)
            {
                this._gpHomeViewListboxViewExt.IsHomeViewSizeChanged = true;
            }
        }

        public GPResult MakeViewChange()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Does the same work as MakeLoadingUnloading, but runs directly on the calling
                // thread instead of going through the dispatcher.
                this._gpHomeViewListboxViewExt.ScrollChangeEnd(EViewChangeAction.eScrollChange);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "MakeViewChange(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult GetVisibleRange(out int startIndex, out int endIndex)
        {
            GPResult gpResult = new GPResult();

            startIndex = 0;
            endIndex = 0;
            try
            {
                // With Ctrl held, the helper's scroll-end processing runs before the range is
                // read.
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                    || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    this._gpHomeViewListboxViewExt.ScrollChangeEnd(EViewChangeAction.eScrollChange);
                }
                // The column index and row size from the helper are not passed on.
                int colIndexInVisibleLastRow = 0;
                int rowSize = 0;

                gpResult = this._gpHomeViewListboxViewExt.GetVisibleRange(out startIndex, out endIndex, ref colIndexInVisibleLastRow, ref rowSize);
                // The helper's outcome is replaced with S_OK. startIndex and endIndex keep
                // whatever the helper wrote, or 0 if an exception is thrown before the call.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetVisibleRange(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private void gpListboxViewExt_DPIChanged(object obj, ViewChangedEventArgs e)
        {
            int nStartIndex, nEndIndex;
            Range range = e.Range;
            nStartIndex = range.StartingIndex;
            nEndIndex = e.Range.EndingIndex;
            // Ranges are 1-based, so page N is ListOfFixedPageData[N - 1]. For a range of 3 to 5,
            // the loop marks indices 2, 3 and 4 with eForceLoad. It stops early at the end of the
            // list or when the helper flags IsThreadStop.
            for (int i = nStartIndex - 1; i < this._igpUICommunicator.ListOfFixedPageData.Count && i < nEndIndex; i++)
            {
                if (e.IsThreadStop)
                {
                    return;
                }
                this._igpUICommunicator.ListOfFixedPageData[i].PageLoadState = MIREVO.PageState.eForceLoad;

            }
        }

        private void gpListboxViewExt_Unloaded(object sender, ViewItemsUnloadedEventArgs e)
        {
            // StopChangeRef limits the unload to the first page of the range.
            bool bChangeRef = e.UnloadParameters.StopChangeRef;
            int nStartIndex, nEndIndex;
            Range range = e.UnloadParameters.UnloadRange;
            nStartIndex = range.StartingIndex;
            nEndIndex = e.UnloadParameters.UnloadRange.EndingIndex;
            // A range starting at 0 is ignored, as it is for load events.
            if (nStartIndex == 0)
            {
                return;
            }
            // Uses the same 1-based mapping. With StopChangeRef set and a range of 4 to 6, only
            // index 3 becomes eUnLoaded; otherwise indices 3 to 5 do.
            for (int i = nStartIndex - 1; i < this._igpUICommunicator.ListOfFixedPageData.Count && i < nEndIndex; i++)
            {
                this._igpUICommunicator.ListOfFixedPageData[i].PageLoadState = MIREVO.PageState.eUnLoaded;
                if (bChangeRef)
                {
                    return;
                }
            }
        }

        private void gpListboxViewExt_Loaded(object sender, ViewChangedEventArgs e)
        {
            int nStartIndex, nEndIndex;
            Range range = e.Range;
            nStartIndex = range.StartingIndex;
            nEndIndex = e.Range.EndingIndex;
            // A range starting at 0 is ignored.
            if (nStartIndex == 0)
            {
                return;
            }
            // Resets pages in the 1-based range to eNone, using index N - 1 for page N.
            for (int i = nStartIndex - 1; i < this._igpUICommunicator.ListOfFixedPageData.Count && i < nEndIndex; i++)
            {
                this._igpUICommunicator.ListOfFixedPageData[i].PageLoadState = MIREVO.PageState.eNone;
                // On IsThreadStop, the handled part is written back to the helper as a 1-based
                // range. For a range of 2 to 10 stopped after index 4, OldStartIndex becomes 2 and
                // OldEndIndex becomes 5.
                if (e.IsThreadStop)
                {
                    this._gpHomeViewListboxViewExt.OldStartIndex = nStartIndex;
                    this._gpHomeViewListboxViewExt.OldEndIndex = i + 1;
                    return;
                }
            }
        }

        private void mainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    // A tracker starts only when the original source of the press is a
                    // ScrollViewer or a Border.
                    if (e.OriginalSource is ScrollViewer || e.OriginalSource is Border)
                    {
                        // Removes any old rectangle, records the origin, captures the mouse and,
                        // without Ctrl, clears the selection.
                        this.GetMousePosition(sender, e);
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "mainGrid_PreviewMouseLeftButtonDown(...) :- " + ex.ToString();
            }
        }

        private void mainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    // Both branches run the same steps, and the first condition is just the second
                    // plus Ctrl. Ctrl only matters later, when TrackerItemSelection chooses
                    // between toggling and plain selecting.
                    if (System.Windows.Input.MouseButtonState.Pressed == e.LeftButton &&
                        this.mainGrid.IsMouseCaptured &&
                        (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) ||
                        System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)))
                    {
                        Point currentPoint = e.GetPosition(this.mainGrid);

                        // Nothing happens until the pointer leaves the press point. A click
                        // without movement draws no rectangle and leaves _bCheckMouseCapture
                        // false, so selection notices still go through.
                        if (currentPoint != this._pointOfLeftMouseDown)
                        {
                            this._bCheckMouseCapture = true;
                            // DrawTracker sets the drag flag too; a failed result ends this move's
                            // handling.
                            if (GPResult.FAILED(gpResult = DrawTracker(currentPoint)))
                            {
                                return;
                            }
                        }
                    }
                    else if (System.Windows.Input.MouseButtonState.Pressed == e.LeftButton && this.mainGrid.IsMouseCaptured)
                    {
                        Point currentPoint = e.GetPosition(this.mainGrid);
                        if (currentPoint != this._pointOfLeftMouseDown)
                        {
                            this._bCheckMouseCapture = true;
                            if (GPResult.FAILED(gpResult = DrawTracker(currentPoint)))
                            {
                                return;
                            }
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "mainGrid_PreviewMouseMove(...) :- " + ex.ToString();
            }
        }

        private void mainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    // The release is processed only when its original source is a Grid. While
                    // mainGrid holds capture, mouse events go to mainGrid.
                    if (e.OriginalSource is Grid)
                    {
                        if (this.mainGrid.IsMouseCaptured)
                        {
                            this.mainGrid.ReleaseMouseCapture();
                        }
                        // This block ends a real drag only; a press without movement skips it. The
                        // drag flag is cleared before the notice below, so
                        // OnlstOfImages_SelectionChanged does not skip that notice.
                        if (this._drawRectangle != null && this._bCheckMouseCapture)
                        {
                            this._bLastItem = true;
                            this._bCheckMouseCapture = false;
                            this._gpHomeViewListboxViewExt.TrackerOn = false;
                            // Zeroes the previous column counts, so the next drag starts with no
                            // column counted as entered.
                            for (int i = 0; i < this._prevColumnSize; i++)
                            {
                                this._prevColumnList[i] = 0;
                            }
                            // Starts a new selection group, so the N and C marks written during
                            // this drag count as stale in the next one.
                            ++this._lSelectionGroup;
                            // Sends one notice with the final selection, in place of the ones
                            // suppressed during the drag. The handler does not read its event
                            // arguments, so null is passed.
                            this.OnlstOfImages_SelectionChanged(sender, null);
                            
                            // Removes the rectangle from the canvas; a null _drawRectangle also
                            // re-enables wheel scrolling.
                            this.CanvasContents.Children.Remove(this._drawRectangle);
                            this._drawRectangle = null;
                        }
                        // Focus returns to the list after every release on a Grid, whether or not
                        // a drag took place.
                        this.lstOfImages.Focus();
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "mainGrid_PreviewMouseLeftButtonUp(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Arguments for UpdateTrackerChanges, boxed into a Dispatcher.BeginInvoke call. nColumnNo
        /// is the 1-based column, nStartIndex and nEndIndex bound the 1-based items to walk, and
        /// bCtrlState records whether Ctrl was down.
        /// </summary>
        private struct ColumnInfo
        {
            public int nColumnNo;
            public int nStartIndex;
            public int nEndIndex;
            public bool bCtrlState;
        }

        private void UpdateTrackerChanges(ColumnInfo colInfo, bool bAddToSelection)
        {
            // Runs only when the start is at least 1 and the end is not below it.
            // ColumnSelectionChanged passes 0 for both when the tracker origin is in view, and
            // then nothing changes.
            if(0 < colInfo.nStartIndex && colInfo.nEndIndex >= colInfo.nStartIndex)
            {
                // Starts at the 0-based index start - 1 and steps by the column count, which walks
                // down one column. With 4 columns, a start of 3 and an end of 14, it visits
                // indices 2, 6 and 10, which are items 3, 7 and 11; index 14 fails the i < 14
                // test.
                for (int i = colInfo.nStartIndex - 1; i < colInfo.nEndIndex;)
                {
                    // ContainerFromIndex gives null for items with no generated container. Those
                    // items are skipped but still stepped past.
                    var itm = this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (itm != null)
                    {
                        MIREVO.IGPCustomListBoxItem data = itm.Content as IGPCustomListBoxItem;
                        // The first letter of ContentControl.Name is the mark, N or C; '\0' stands
                        // for missing data or an empty name.
                        char chk = (data == null || string.IsNullOrEmpty(data.ContentControl.Name)) ? '\0' : data.ContentControl.Name[0];
                        var strSelGrp = this._lSelectionGroup.ToString(CultureInfo.InvariantCulture);
                        if (data != null && itm != null)
                        {
                            // With Ctrl, only marked items change. Each N or C item toggles its
                            // selection and flips its mark while keeping the current group number;
                            // unmarked items stay as they are.
                            if (colInfo.bCtrlState)
                            {
                                if ('N' == chk)
                                {
                                    itm.IsSelected = !itm.IsSelected;
                                    data.ContentControl.Name = "C" + strSelGrp;
                                }
                                else if ('C' == chk)
                                {
                                    itm.IsSelected = !itm.IsSelected;
                                    data.ContentControl.Name = "N" + strSelGrp;
                                }
                            }
                            else
                            {
                                // Without Ctrl, the selection is forced to bAddToSelection
                                // regardless of the mark, and the mark is left untouched.
                                itm.IsSelected = bAddToSelection;
                            }
                        }
                    }
                    i += this._prevColumnSize;
                }
            }
        }

        private void itm_MouseEnter(object sender, MouseEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    if (e.OriginalSource is ListBoxItem)
                    {
                        ListBoxItem itm = (ListBoxItem)e.OriginalSource;
                        // FindVisualChild returns the first ContentPresenter in the item's visual
                        // tree, and FindName looks up the template part in the template applied to
                        // it. A missing part yields null through 'as'.
                        ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
                        this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                        this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                        // After a drag, the first hover over a selected item consumes _bLastItem
                        // and makes that item the keyboard focus index.
                        if (itm.IsSelected)
                        {
                            if (this._bLastItem)
                            {
                                this._bLastItem = false;
                                this._indexOfFocusedItem = this.lstOfImages.Items.IndexOf(itm.Content);
                            }
                        }
                        // The container's index picks the page data at the same position in
                        // ListOfFixedPageData. The last page's IsAnimationPage decides the
                        // restyling below.
                        int nIndex = this.lstOfImages.ItemContainerGenerator.IndexFromContainer(itm);
                        MIREVO.IGPCustomListBoxItem igpListboxItem = this._igpUICommunicator.ListOfFixedPageData[this._igpUICommunicator.ListOfFixedPageData.Count - 1];
                        _igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];
                        // Skipped while mainGrid holds capture, so hovering during a drag neither
                        // shows panels nor restyles items.
                        if (!mainGrid.IsMouseCaptured)
                        {
                            // A selected item under the pointer with no panel shown is scrolled
                            // into view and laid out. It then gets the panel, unless its
                            // ActionControlsPanel already holds it.
                            if (itm.IsSelected && !this._bShowingActionPanel && itm.IsMouseOver)
                            {
                                itm.BringIntoView();
                                itm.UpdateLayout();
                                //if item is selected and the action panel is not yet displayed then it will add the actionable panel
                                if (!this._actionControlPanel.Children.Contains(this._actionableIndicatorsPanel)
                                    && GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                {
                                    return;
                                }
                                this._bShowingActionPanel = true;
                            }
                            else if (!igpListboxItem.IsAnimationPage)
                            {
                                // Any other hovered item gets BlueBackgroundStyle, unless the last
                                // page in ListOfFixedPageData is an animation page.
                                itm.Style = this._styleOfListbox;
                            }
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "itm_MouseEnter(...) :- " + ex.ToString();
            }
        }

        private void itm_MouseLeave(object sender, MouseEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    if (e.OriginalSource is ListBoxItem)
                    {
                        ListBoxItem itm = (ListBoxItem)e.OriginalSource;
                        ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
                        // The panels are taken from the item being left, so the removal below acts
                        // on that item and not on one hovered earlier.
                        this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                        this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                        int nIndex = this.lstOfImages.ItemContainerGenerator.IndexFromContainer(itm);
                        this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];

                        //if pointer is exited from the item and if action panel is displayed the Remove panel
                        if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                        {
                            return;
                        }
                        // Cleared after every leave, whether or not this item held the panel.
                        this._bShowingActionPanel = false;
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "itm_MouseLeave(...) :- " + ex.ToString();
            }
        }

        private void itm_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //here the action pannel is displayed when mouse leftbutton is clicked when the itm is selected, also when the ctrl key is pressed.
            GPResult gpResult = new GPResult();
            try
            {
                if (this._bDataReady)
                {
                    int nIndex = 0;
                    // IndexOf on Items gives the clicked item's list position. It becomes the
                    // focused index and selects the page data at the same position.
                    nIndex = this.lstOfImages.Items.IndexOf((sender as ListBoxItem).Content);
                    ListBoxItem itm = (ListBoxItem)sender;
                    ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
                    this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                    this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                    this._indexOfFocusedItem = nIndex;
                    this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];
                    if (!this._bShowingActionPanel && itm.IsSelected && itm.IsMouseOver)
                    { //if action panel is not displayed, if item is selected and if mouse leftbutton is pressed then display the actionable panel
                        if (!System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || !System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            this._bShowingActionPanel = true;
                            if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                            {
                                return;
                            }
                            // Handled stops the release from routing further once the panel is
                            // shown.
                            e.Handled = true;
                            gpResult.ErrorCode = GPResult.S_OK;
                            return;
                        }
                    }
                    // A Ctrl-release over an item with no panel shown shows the panel, forces the
                    // item to selected, then stops routing.
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                        || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (itm.IsMouseOver && !this._bShowingActionPanel)
                        { //if mouse pointer is over item and actionable panel is not displayed when the ctrl key is pressed then display the panel
                            this._bShowingActionPanel = true;
                            if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                            {
                                return;
                            }
                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndex) as ListBoxItem).IsSelected = true;
                            e.Handled = true;
                            gpResult.ErrorCode = GPResult.S_OK;
                            return;
                        }
                    }

                    // With Ctrl held, this is reached only when the block above did not return,
                    // that is, when a panel was already shown. The panel is removed and the item
                    // deselected.
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                        || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (itm.IsMouseOver && this._bShowingActionPanel)
                        {
                            this._bShowingActionPanel = false;
                            if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                return;
                            }
                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndex) as ListBoxItem).IsSelected = false;
                            e.Handled = true;
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "itm_PreviewMouseLeftButtonUp(...) :- " + ex.ToString();
            }
        }

        private void itm_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Opens the context menu only for the focused, selected item, and only if a hit
                // test at the pointer finds part of it. The container is looked up again from the
                // stored index.
                if (sender is ListBoxItem)
                {
                    int nIndex = 0;
                    nIndex = this.lstOfImages.Items.IndexOf((sender as ListBoxItem).Content);
                    this._indexOfFocusedItem = nIndex;
                    ListBoxItem itm = (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this.IndexOfFocusedItem)) as ListBoxItem;
                    if (itm.IsFocused)
                    {
                        IInputElement hitTestItem = itm.InputHitTest(System.Windows.Input.Mouse.GetPosition(itm));
                        if (null != hitTestItem)
                        {
                            if (itm.IsSelected)
                            {
                                // Setting IsOpen raises Opened, which queues UpdateFilterControls.
                                // Placement switches to MousePoint after this opening, so later
                                // openings use MousePoint.
                                this.homeViewContextMenu.IsOpen = true;
                                this.homeViewContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "itm_PreviewMouseRightButtonUp(...) :- " + ex.ToString();
            }
        }

        private void ItemMouseDoubleClick(Object sender, RoutedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Acts only while the left button is down and on a page whose PageIndex is not 0.
                if (Mouse.LeftButton == MouseButtonState.Pressed &&
                    ((sender as ListBoxItem).Content as MIREVO.IGPCustomListBoxItem).PageIndex != 0)
                {
                    // A double-click on an Image, Rectangle or TextBlock switches to the page
                    // view. Any other source is marked handled and nothing else happens.
                    if (e.OriginalSource is Image || e.OriginalSource is Rectangle || e.OriginalSource is TextBlock)
                    {
                        PreviewUI previewUI;
                        if (!GPResult.FAILED(GetPreviewUI(out previewUI)) && previewUI != null)
                        {
                            // The page number comes from the list's SelectedIndex, not from the
                            // clicked item's PageIndex.
                            previewUI.docPageViewer.PageNumber = this.lstOfImages.SelectedIndex;
                            previewUI.SetHomeViewToPageView();
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ItemMouseDoubleClick(...) :- " + ex.ToString();
            }
        }

        private GPResult GetPreviewUI(out PreviewUI previewUI)
        {
            GPResult gpResult = new GPResult();
            previewUI = null;
            try
            {
                // Uses the same four-step Parent walk as HomeView_Loaded, but the last step uses
                // 'as'. A final parent of another type gives null with S_OK. A failed cast or a
                // null Parent earlier in the chain throws, and the method logs the error and
                // returns S_FALSE.
                previewUI = ((Border)((Grid)((Grid)this.Parent).Parent).Parent).Parent as PreviewUI;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetReportData(...):" + ex.ToString());
            }
            return gpResult;
        }

        public void OnlstOfImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Without a communicator there is nowhere to send the selection.
                if (null == this._igpUICommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid UI Communicator interface";
                }
                else if (this._bCheckMouseCapture)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // Collects the PageIndex of each selected item in SelectedItems order, so an
                    // empty selection sends an empty list. An item that is not an
                    // IGPCustomListBoxItem makes the foreach cast throw, which is caught.
                    List<uint> listSelected = new List<uint>(this.lstOfImages.SelectedItems.Count);
                    foreach (MIREVO.IGPCustomListBoxItem item in this.lstOfImages.SelectedItems)
                    {
                        listSelected.Add(item.PageIndex);
                    }
                    gpResult = this._igpUICommunicator.NotifyPagesSelectionToFilters(listSelected);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnlstOfImages_SelectionChanged(...) :- " + ex.ToString();
            }
        }

        private void OnscrollViewer_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Runs only for keys released on a ListBoxItem, and it is not gated by
                // _bDataReady.
                if (e.OriginalSource is ListBoxItem)
                {
                    ListBoxItem itm = (ListBoxItem)e.OriginalSource;
                    ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
                    this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                    this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                    int nIndex = this.lstOfImages.Items.IndexOf((e.OriginalSource as ListBoxItem).Content);
                    // Navigation keys show the panel on a focused, selected, hovered item, or
                    // remove it once the item is neither hovered nor selected.
                    if (System.Windows.Input.Key.Up == e.Key
                            || System.Windows.Input.Key.Down == e.Key
                                || System.Windows.Input.Key.Left == e.Key
                                    || System.Windows.Input.Key.Right == e.Key
                                        || System.Windows.Input.Key.Home == e.Key
                                            || System.Windows.Input.Key.End == e.Key)
                    {
                        //if action panel is not yet displayed , if item is focused and selected and if the item's indexis less than or equal to number of items
                        if (!this._bShowingActionPanel
                            && (e.OriginalSource as ListBoxItem).IsFocused
                            && (e.OriginalSource as ListBoxItem).IsSelected)
                        {
                            // The item must also be under the pointer. The results of
                            // AddIndicatorPanel and RemoveIndicatorPanel are not checked in this
                            // handler.
                            if (nIndex <= this.lstOfImages.Items.Count - 1
                                && (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndex) as ListBoxItem).IsMouseOver)
                            {
                                this._bShowingActionPanel = true;
                                this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];
                                this.AddIndicatorPanel();
                            }
                        }
                        else if (this._bShowingActionPanel //if actionpanel is displayed and if the item is not selected and not mouseover then remove actionable panel
                                    && !(e.OriginalSource as ListBoxItem).IsMouseOver
                                    && !(e.OriginalSource as ListBoxItem).IsSelected)
                        {
                            this._bShowingActionPanel = false;
                            this.RemoveIndicatorPanel();
                        }
                    }
                    // After any key, a selected item that holds focus becomes the focused index.
                    if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndex) as ListBoxItem).IsSelected)
                    {
                        this._indexOfFocusedItem = nIndex;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnscrollViewer_PreviewKeyUp(...) :- " + ex.ToString();
            }
        }

        private void OnscrollViewer_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Before the data is ready, every key is marked handled during tunnelling, so the
                // ListBox does not see it.
                if (!this._bDataReady)
                {
                    e.Handled = true;
                }
                else
                {
                    // Ctrl alone, and Key.System, which WPF reports for Alt combinations, pass
                    // through untouched.
                    if (System.Windows.Input.Key.LeftCtrl != e.Key
                                    && System.Windows.Input.Key.RightCtrl != e.Key
                                    && System.Windows.Input.Key.System != e.Key)
                    {
                        // Keys on an item go to KeyDownForLBItem, and a failed result ends
                        // handling here. Keys on the scroll viewer or the ListBox itself go to
                        // KeyDownForListBox, whose result is ignored.
                        if (e.OriginalSource is ListBoxItem)
                        {
                            if (GPResult.FAILED(gpResult = KeyDownForLBItem(sender, e)))
                            {
                                    return;
                            }
                        }
                        else if (e.OriginalSource is ScrollViewer || e.OriginalSource is ListBox)
                        {
                            this.KeyDownForListBox(e);
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnscrollViewer_PreviewKeyDown(...) :- " + ex.ToString();
            }
        }

        public GPResult UpdateFilterControls()
        {
            GPResult gpResult = new GPResult();
            try
            {
                PreviewUI previewUI;
                if (!GPResult.FAILED(GetPreviewUI(out previewUI)))
                {
                    if (null == previewUI)
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        // nViewToCheck counts non-removed pages in scope and stops at 2.
                        // bPageRemoved stays true only if no such page is found.
                        bool bPageRemoved = true;
                        int nViewToCheck = 0;
                        // When the home view is visible and has a selection, this counts the
                        // selected pages that are not removed. A selection of removed, kept, kept
                        // gives a count of 2, and the loop breaks.
                        if (0 < this.lstOfImages.SelectedItems.Count
                            && System.Windows.Visibility.Visible == previewUI.homeViewGrid.Visibility)
                        {
                            foreach (MIREVO.IGPCustomListBoxItem item in this.lstOfImages.SelectedItems)
                            {
                                if (!item.IsPageRemoved)
                                {
                                    bPageRemoved = false;
                                    ++nViewToCheck;
                                    if (1 < nViewToCheck)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else if (System.Windows.Visibility.Visible == previewUI.pageViewGrid.Visibility)
                        {
                            MIREVO.IGPCustomListBoxItem item;
                            // When the page view is visible and nothing is selected in the pages
                            // dock, the first list item decides, and the count is 1 even if that
                            // page is removed. Otherwise the dock's selected item counts as 1 only
                            // when it is not removed.
                            if (0 >= previewUI.pagesdockWindow.listboxPagesdock.SelectedItems.Count)
                            {
                                item = this.lstOfImages.Items[0] as MIREVO.IGPCustomListBoxItem;
                                if (!item.IsPageRemoved)
                                {
                                    bPageRemoved = false;
                                }
                                nViewToCheck = 1;
                            }
                            else
                            {
                                item = previewUI.pagesdockWindow.listboxPagesdock.Items[previewUI.pagesdockWindow.listboxPagesdock.SelectedIndex] as MIREVO.IGPCustomListBoxItem;
                                if (!item.IsPageRemoved)
                                {
                                    bPageRemoved = false;
                                    nViewToCheck = 1;
                                }
                            }
                        }
                        // If every selected page is removed, print-selected is turned off.
                        if (bPageRemoved && 0 < this.lstOfImages.SelectedItems.Count)
                        {
                            this.printMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_PRINTSELECTEDPAGE_HEADER;
                            this.printMenuItem.IsEnabled = false;
                            previewUI.toolBar.ucsplitButtonControl.comboItemPrintSelected.IsEnabled = false;
                        }

                        // 0 pages gives the singular header, disabled; 1 page gives the singular
                        // header, enabled; 2 or more give the plural header, enabled. The
                        // toolbar's print-selected combo item follows the same enablement.
                        if (0 == nViewToCheck)
                        {
                            this.printMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_PRINTSELECTEDPAGE_HEADER;
                            this.printMenuItem.IsEnabled = false;
                            previewUI.toolBar.ucsplitButtonControl.comboItemPrintSelected.IsEnabled = false;
                        }
                        else if (1 == nViewToCheck)
                        {
                            this.printMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_PRINTSELECTEDPAGE_HEADER;
                            this.printMenuItem.IsEnabled = true;
                            previewUI.toolBar.ucsplitButtonControl.comboItemPrintSelected.IsEnabled = true;
                        }
                        else
                        {
                            this.printMenuItem.Header = Properties.GPStringResource.IDS_CONTEXTMENU_PRINTSELECTEDPAGES_HEADER;
                            this.printMenuItem.IsEnabled = true;
                            previewUI.toolBar.ucsplitButtonControl.comboItemPrintSelected.IsEnabled = true;
                        }
                        // UpdatePrintSelectedControls can then turn the menu item off again, while
                        // the toolbar combo item keeps the state set above.
                        if (this.printMenuItem.IsEnabled)
                        {
                            this.UpdatePrintSelectedControls(previewUI);
                        }
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdateFilterControls() :- " + ex.ToString();
            }
            return gpResult;
        }

        public void UpdatePrintSelectedControls(PreviewUI previewUI)
        {
            // Taken together, the two checks leave IsEnabled equal to IsTargetPrinterAvailable &&
            // IsActivePagesAvailable: true only when both hold, and false when either fails.
            if (previewUI.IsTargetPrinterAvailable && previewUI.IsActivePagesAvailable)
            {
                this.printMenuItem.IsEnabled = true;
            }
            if (!previewUI.IsActivePagesAvailable || !previewUI.IsTargetPrinterAvailable)
                this.printMenuItem.IsEnabled = false;
        }

        public GPResult SetUICommunicator(MIREVO.IGPUICommunicator igpUICommunicator)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // S_OK is set first and replaced by E_EXCEPTION if binding throws, for example
                // when igpUICommunicator is null.
                gpResult.ErrorCode = GPResult.S_OK;
                this._igpUICommunicator = igpUICommunicator;
                this.lstOfImages.DataContext = this._igpUICommunicator.ListOfFixedPageData;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetUICommunicator(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult DrawTracker(Point currentPoint)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // An unmoved pointer does nothing here, and the method still returns S_OK.
                if (currentPoint != this._pointOfLeftMouseDown)
                {
                    // Sets the drag flag and tells the helper the tracker is on; mouse-up turns
                    // both off.
                    this._bCheckMouseCapture = true;
                    this._gpHomeViewListboxViewExt.TrackerOn = true;
                    // The rectangle is created on the first move of a drag, with a 1-pixel blue
                    // outline and a LightSteelBlue fill at half opacity, and is added to
                    // CanvasContents.
                    if (this._drawRectangle == null)
                    {
                        this._drawRectangle = new Rectangle();
                        this._drawRectangle.Stroke = new SolidColorBrush(Colors.Blue);
                        this._drawRectangle.StrokeThickness = 1;
                        this._drawRectangle.Fill = System.Windows.Media.Brushes.LightSteelBlue;
                        this._drawRectangle.Opacity = 0.5;
                        this.CanvasContents.Children.Add(this._drawRectangle);
                    }
                    // For the vertical extent: while the view is at the top and the pointer is
                    // inside the viewer's height, the rectangle simply spans from the press point
                    // to the pointer.
                    if (0 < currentPoint.Y && currentPoint.Y < this.scrollViewer.ActualHeight
                        && 0 == this.scrollViewer.VerticalOffset)
                    {
                        this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                        this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);
                    }
                    else if (0 >= currentPoint.Y
                        && 0 == this.scrollViewer.VerticalOffset)
                    {
                        // Above the top edge at offset 0, the pointer is clamped to Y = 1. A press
                        // at 200 with the pointer at -30 gives a top of 1 and a height of 199.
                        currentPoint.Y = 1;
                        this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                        this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);
                    }
                    else if (currentPoint.Y > this.scrollViewer.ActualHeight
                        && 0 == this.scrollViewer.ScrollableHeight)
                    {
                        // Below the viewer, when there is nothing to scroll, the pointer is
                        // clamped to the viewer height. A viewer 600 high, a press at 100 and the
                        // pointer at 750 give a top of 100 and a height of 500.
                        currentPoint.Y = this.scrollViewer.ActualHeight;
                        this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                        this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);
                    }
                    else if (0 <= this.scrollViewer.ScrollableHeight
                        && this.scrollViewer.VerticalOffset <= this.scrollViewer.ScrollableHeight)
                    {
                        // Otherwise, the rectangle follows the pointer, and crossing the
                        // viewport's top (VerticalOffset) or bottom (VerticalOffset +
                        // ActualHeight) makes the view autoscroll.
                        this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                        this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);
                        // With the pointer at or above VerticalOffset while the view is scrolled
                        // down, the view scrolls up by one step.
                        if (currentPoint.Y <= this.scrollViewer.VerticalOffset
                            && 0 != this.scrollViewer.VerticalOffset)
                        {
                            double dItemSize = 0.0F;
                            int nMinMarginBetweenTwoPages = 5;
                            int nMaxScrollDistance = 25;
                            int nMinscrollDistance = 3;
                            dItemSize = 2 * nMinMarginBetweenTwoPages + this.zoomSlider;
                            // The step is the truncated ScrollableHeight divided by
                            // ceiling(zoomSlider + 10), clamped to 3..25. At a zoomSlider of 150
                            // the divisor is 160: a ScrollableHeight of 2000 gives 12.5, 10000
                            // gives 62.5 and is cut to 25, and 300 gives 1.875 and is raised to 3.
                            double _dScrollDistance = (int)this.scrollViewer.ScrollableHeight / Math.Ceiling(dItemSize);
                            if (_dScrollDistance > nMaxScrollDistance)
                            {
                                _dScrollDistance = nMaxScrollDistance;
                            }
                            else if (_dScrollDistance < nMinscrollDistance)
                            {
                                _dScrollDistance = nMinscrollDistance;
                            }
                            // Scrolls up by the step. The rectangle values are recomputed with the
                            // same pointer, so they equal those set just above.
                            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - _dScrollDistance);
                            this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                            this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);
                        }
                        else if (currentPoint.Y >= (this.scrollViewer.ActualHeight + this.scrollViewer.VerticalOffset)
                            && this.scrollViewer.VerticalOffset <= this.scrollViewer.ScrollableHeight)
                        {
                            // With the pointer at or below the viewport bottom, Y is capped at the
                            // content height, the rectangle follows, and the view scrolls down by
                            // the same step as above.
                            if (currentPoint.Y > this.scrollViewer.ExtentHeight)
                            {
                                currentPoint.Y = this.scrollViewer.ExtentHeight;  // To prevent scrolling when tracker size is greater than viewer height
                            }
                            this._dRectTop = Math.Min(this._pointOfLeftMouseDown.Y, currentPoint.Y);
                            this._dRectHeight = Math.Abs(currentPoint.Y - this._pointOfLeftMouseDown.Y);

                            double dItemSize = 0.0F;
                            int nMinMarginBetweenTwoPages = 5;
                            int nMaxScrollDistance = 25;
                            int nMinscrollDistance = 3;
                            dItemSize = 2 * nMinMarginBetweenTwoPages + this.zoomSlider;
                            double _dScrollDistance = (int)this.scrollViewer.ScrollableHeight / Math.Ceiling(dItemSize);
                            if (_dScrollDistance > nMaxScrollDistance)
                            {
                                _dScrollDistance = nMaxScrollDistance;
                            }
                            else if (_dScrollDistance < nMinscrollDistance)
                            {
                                _dScrollDistance = nMinscrollDistance;
                            }
                            // ScrollToVerticalOffset clamps values past the end, so scrolling
                            // stops once VerticalOffset reaches ScrollableHeight.
                            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset + _dScrollDistance);
                        }
                    }

                    // For the horizontal extent, X is capped at the content width only; a pointer
                    // left of 0 is not clamped.
                    if (currentPoint.X >= this.scrollViewer.ExtentWidth)
                    {
                        currentPoint.X = this.scrollViewer.ExtentWidth;
                        this._dRectWidth = Math.Abs(currentPoint.X - this._pointOfLeftMouseDown.X);
                        this._dRectLeft = Math.Min(this._pointOfLeftMouseDown.X, currentPoint.X);
                    }
                    else
                    {
                        this._dRectWidth = Math.Abs(currentPoint.X - this._pointOfLeftMouseDown.X);
                        this._dRectLeft = Math.Min(this._pointOfLeftMouseDown.X, currentPoint.X);
                    }

                    // Applies the size, then places the rectangle within CanvasContents through
                    // Canvas.SetLeft and Canvas.SetTop.
                    this._drawRectangle.Width = this._dRectWidth;
                    this._drawRectangle.Height = this._dRectHeight;
                    Canvas.SetLeft(this._drawRectangle, this._dRectLeft);
                    Canvas.SetTop(this._drawRectangle, this._dRectTop);

                    // Maps the rectangle's corners into CanvasContents coordinates. ActualWidth
                    // and ActualHeight come from the last completed layout, so they can trail the
                    // Width and Height just set, and they are 0 on the rectangle's first move.
                    System.Windows.Media.GeneralTransform transform = this._drawRectangle.TransformToAncestor(this.CanvasContents);
                    System.Windows.Point _elementTopLeft = transform.Transform(new System.Windows.Point(0, 0));
                    System.Windows.Point _elementBottomRight = transform.Transform(new System.Windows.Point(this._drawRectangle.ActualWidth, this._drawRectangle.ActualHeight));
                    System.Windows.Rect uiRect = new System.Windows.Rect(_elementTopLeft, _elementBottomRight);
                    // Runs the selection for this move's rectangle. Its result is replaced by S_OK
                    // just below, so only an exception makes this method report a failure.
                    gpResult = this.TrackerItemSelection(uiRect);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DrawTracker(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult TrackerItemSelection(System.Windows.Rect rectTrackerSize)
        {
            GPResult gpResult = new GPResult();
            try
            {
                int startIndexInVisibleRow = 0;
                int endIndexInVisibleRow = 0;
                int nColumnSize = 0;
                // Visible start and end come back 1-based, together with the current column count;
                // the row count lands in _rowSize.
                this._gpHomeViewListboxViewExt.GetVisibleRange(out startIndexInVisibleRow, out endIndexInVisibleRow, ref nColumnSize, ref this._rowSize);
                bool bIsTrackerInRange = false;
                // Records whether the press point lies inside the current viewport vertically,
                // between VerticalOffset and VerticalOffset + ActualHeight. ColumnSelectionChanged
                // works on off-screen rows only when it does not.
                if (this._pointOfLeftMouseDown.Y >= this.scrollViewer.VerticalOffset && this._pointOfLeftMouseDown.Y <= (this.scrollViewer.ActualHeight + this.scrollViewer.VerticalOffset))
                {
                    bIsTrackerInRange = true;
                }
                // A column count of 0 stops here with E_FAIL, before the modulo below could divide
                // by zero.
                if (0 == nColumnSize)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Current Column Size is 0.";
                }
                else
                {
                    // A changed column count, for example after a resize or zoom, reallocates both
                    // arrays and forgets the previous move. Otherwise only the current counts are
                    // zeroed.
                    if (this._columnList == null || this._prevColumnSize != nColumnSize)
                    {
                        this._columnList = new int[nColumnSize];
                        this._prevColumnList = new int[nColumnSize];
                        this._prevColumnSize = nColumnSize;
                    }
                    else
                    {
                        for (int i = 0; i < this._prevColumnSize; i++)
                        {
                            this._columnList[i] = 0;
                        }
                    }
                    var strSelGrp = this._lSelectionGroup.ToString();
                    bool bIsCtrlPressed = false;
                    // Walks the 0-based indices start - 1 through end over the visible rows. Items
                    // without a generated container or page data are skipped.
                    for (int i = startIndexInVisibleRow - 1; i <= endIndexInVisibleRow; i++)
                    {
                        var itm = this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (itm != null)
                        {
                            MIREVO.IGPCustomListBoxItem gpListBoxItem = itm.Content as IGPCustomListBoxItem;
                            if (gpListBoxItem != null)
                            {
                                bool bPointersInside = false;
                                // FullyContains reports whether the item lies wholly inside the
                                // tracker, measured against mainGrid; a failure ends the walk.
                                if (GPResult.FAILED(gpResult = GPMethods.FullyContains(rectTrackerSize, itm, this.mainGrid, out bPointersInside)))
                                {
                                    break;
                                }
                                else
                                {
                                    int column = 0;
                                    // Computes the item's 1-based column. With 4 columns, index 6
                                    // gives 7 % 4 = 3, and index 7 gives 0, which maps to column
                                    // 4.
                                    column = (i + 1) % nColumnSize;
                                    if (column == 0)
                                    {
                                        column = nColumnSize;
                                    }
                                    // A missing mark, or one left by another group, is reset to N
                                    // with the current group, so at the start of a drag every
                                    // visited item counts as unmarked. Names are N or C followed
                                    // by the group number, compared after the first character.
                                    if (string.IsNullOrEmpty(gpListBoxItem.ContentControl.Name))
                                    {
                                        gpListBoxItem.ContentControl.Name = "N" + strSelGrp;
                                    }
                                    else if ((gpListBoxItem.ContentControl.Name).Substring(1) != strSelGrp)
                                    {
                                        gpListBoxItem.ContentControl.Name = "N" + strSelGrp;
                                    }
                                    char chk = gpListBoxItem.ContentControl.Name[0];
                                    bIsCtrlPressed = System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                                                || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl);
                                    // Counts the items inside the tracker per column, for the
                                    // enter and leave checks further down.
                                    if (bPointersInside)
                                    {
                                        this._columnList[column - 1]++;
                                    }
                                    // With Ctrl, an unmarked item that comes inside toggles and is
                                    // marked C. A C item that goes outside toggles back and
                                    // returns to N, so sweeping over an item and away again
                                    // restores its state.
                                    if (bIsCtrlPressed)
                                    {
                                        if (bPointersInside)
                                        {
                                            if ('N' == chk)
                                            {
                                                itm.IsSelected = (!itm.IsSelected);
                                                gpListBoxItem.ContentControl.Name = "C" + strSelGrp;
                                            }
                                        }
                                        else
                                        {
                                            if ('C' == chk)
                                            {
                                                itm.IsSelected = (!itm.IsSelected);
                                                gpListBoxItem.ContentControl.Name = "N" + strSelGrp;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without Ctrl, an N item inside is selected and a C item
                                        // outside is deselected, so the selection follows the
                                        // rectangle. The press has already cleared the older
                                        // selection.
                                        if (bPointersInside)
                                        {
                                            if ('N' == chk)
                                            {
                                                itm.IsSelected = (true);
                                                gpListBoxItem.ContentControl.Name = "C" + strSelGrp;
                                            }
                                        }
                                        else
                                        {
                                            if ('C' == chk)
                                            {
                                                itm.IsSelected = (false);
                                                gpListBoxItem.ContentControl.Name = "N" + strSelGrp;
                                            }
                                        }
                                    }
                                    // The last selected item visited becomes the focused index.
                                    if (itm.IsSelected)
                                    {
                                        this.IndexOfFocusedItem = i;
                                    }
                                }
                            }
                        }
                    }
                    int[] visibleColsList = null;
                    int visibleColsStart = 0;
                    int visibleColsEnd = 0;
                    int visibleColsCount = 0;
                    int nIntersectWidth = 0;
                    // GetIntersectInfo runs only for a non-empty rectangle; an all-zero one skips
                    // it and keeps the column span at 0. Its arguments are the rectangle's height
                    // and top, its left edge, and its distance from the content's right edge.
                    if (!(rectTrackerSize != new System.Windows.Rect(0, 0, 0, 0)) || !GPResult.FAILED(gpResult = this._gpHomeViewListboxViewExt.GetIntersectInfo(rectTrackerSize.Height,
                            rectTrackerSize.Y, rectTrackerSize.TopLeft.X, this.scrollViewer.ExtentWidth - rectTrackerSize.TopRight.X, out visibleColsStart,
                            out visibleColsEnd, out nIntersectWidth)))
                    {
                        // A span from column 2 to 4 becomes the list [2, 3, 4]; a 0 at either end
                        // leaves no list.
                        if (0 != visibleColsEnd && 0 != visibleColsStart)
                        {
                            visibleColsCount = Math.Abs((visibleColsEnd - visibleColsStart)) + 1;
                            visibleColsList = new int[visibleColsCount];
                            int count = 0;
                            for (int i = visibleColsStart; i <= visibleColsEnd; i++)
                            {
                                visibleColsList[count++] = i;
                            }
                        }
                        // A column whose count went from 0 to a positive number counts as entered,
                        // and triggers ColumnSelectionChanged with bAddToSelection set to true.
                        for (int i = 0; i < this._prevColumnSize; i++)
                        {
                            if (this._prevColumnList[i] == 0 && 0 < this._columnList[i])
                            {
                                if (GPResult.FAILED(gpResult = ColumnSelectionChanged(i + 1, rectTrackerSize, startIndexInVisibleRow,
                                                        endIndexInVisibleRow, true, bIsCtrlPressed, bIsTrackerInRange, nColumnSize)))
                                {
                                    break;
                                }
                            }
                            else if (0 < this._prevColumnList[i] && this._columnList[i] == 0)
                            {
                                // A column whose count dropped to 0 is reported as left, with
                                // bAddToSelection set to false, only when it lies outside the
                                // intersected span. A column still inside the span is not
                                // reported.
                                int column = i + 1;
                                bool bIsMatched = false;
                                if (visibleColsList != null)
                                {
                                    for (int count = 0; count < visibleColsCount; count++)
                                    {
                                        if (visibleColsList[count] == column)
                                        {
                                            bIsMatched = true;
                                            break;
                                        }
                                    }
                                }
                                if (bIsMatched)
                                {
                                    if (nIntersectWidth == 0)
                                    {
                                        bIsMatched = false;
                                    }
                                }
                                else
                                {
                                    if (GPResult.FAILED(gpResult = ColumnSelectionChanged(i + 1, rectTrackerSize, startIndexInVisibleRow,
                                                     endIndexInVisibleRow, false, bIsCtrlPressed, bIsTrackerInRange, nColumnSize)))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // This move's counts become the baseline for the next move.
                        this._columnList.CopyTo(this._prevColumnList, 0);
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "TrackerItemSelection(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Delegate type that lets UpdateFilterControls be queued with Dispatcher.BeginInvoke.
        /// </summary>
        private delegate GPResult ZeroParameterCallDelegate();

        /// <summary>
        /// Delegate type for queuing UpdateTrackerChanges with its ColumnInfo and add flag.
        /// </summary>
        private delegate void delUpdateTrackerChanges(ColumnInfo colInfo, bool bAddToSelection);

        private GPResult ColumnSelectionChanged(int nColNumber, System.Windows.Rect rectTrackerSize,
            int visibleStartIndex, int visibleEndIndex, bool bAddToSelection, bool bCtrlState, bool bIsTrackerOriginInRange, int nCurrentColSize)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Both bounds stay 0 when the press point is in view, and UpdateTrackerChanges
                // then changes nothing. Only a press point scrolled out of view leads to work.
                int startIndexInVisibleRow = 0;
                int endIndexInVisibleRow = 0;
                if (!bIsTrackerOriginInRange)
                {
                    // With the press point above the viewport, the band runs from the rectangle's
                    // top down to VerticalOffset. A rectangle top of 100 with an offset of 400
                    // gives a height of 300.
                    if (this._pointOfLeftMouseDown.Y < this.scrollViewer.ActualHeight + this.scrollViewer.VerticalOffset)
                    {
                        rectTrackerSize.Height = Math.Abs(rectTrackerSize.TopRight.Y - this.scrollViewer.VerticalOffset);
                    }
                    else
                    {
                        // With the press point below the viewport, the band starts at the viewport
                        // bottom and keeps the part of the rectangle past it. A top of 300, a
                        // height of 900 and a viewport bottom of 800 give 900 - 500 = 400, running
                        // from 800 to 1200.
                        rectTrackerSize.Height = Math.Abs(rectTrackerSize.Height - Math.Abs((rectTrackerSize.Y - (this.scrollViewer.ActualHeight + this.scrollViewer.VerticalOffset))));
                        rectTrackerSize.Y = this.scrollViewer.ActualHeight + this.scrollViewer.VerticalOffset;
                    }
                    // The helper turns the band into a 1-based item range.
                    if (GPResult.FAILED(gpResult = this._gpHomeViewListboxViewExt.GetTrackerRange(rectTrackerSize.Height, rectTrackerSize.Y, out startIndexInVisibleRow, out endIndexInVisibleRow)))
                    {
                        return gpResult;
                    }
                    // Any overlap with the visible range, which TrackerItemSelection already
                    // walked, is cut off. An end inside that range moves to visibleStart - 1;
                    // otherwise a start inside it moves to visibleEnd + 1.
                    if (endIndexInVisibleRow >= visibleStartIndex && endIndexInVisibleRow <= visibleEndIndex)
                    {
                        endIndexInVisibleRow = visibleStartIndex - 1;
                    }
                    else if (startIndexInVisibleRow >= visibleStartIndex && startIndexInVisibleRow <= visibleEndIndex)
                    {
                        startIndexInVisibleRow = visibleEndIndex + 1;
                    }
                    // Narrows the bounds to the one column. With 4 columns, column 2 and a range
                    // of 9 to 16 become 10 to 14, so UpdateTrackerChanges visits items 10 and 14.
                    startIndexInVisibleRow += nColNumber - 1;
                    endIndexInVisibleRow -= nCurrentColSize - nColNumber;
                }
                ColumnInfo columnInfo = new ColumnInfo();
                columnInfo.bCtrlState = bCtrlState;
                columnInfo.nStartIndex = startIndexInVisibleRow;
                columnInfo.nEndIndex = endIndexInVisibleRow;
                columnInfo.nColumnNo = nColNumber;
                // Queued at Input priority, so UpdateTrackerChanges runs after this move's handler
                // returns. The struct is boxed into the call, so later changes to columnInfo do
                // not reach it.
                if (bAddToSelection)
                {
                    this.Dispatcher.BeginInvoke(new delUpdateTrackerChanges(UpdateTrackerChanges), DispatcherPriority.Input, columnInfo, true);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new delUpdateTrackerChanges(UpdateTrackerChanges), DispatcherPriority.Input, columnInfo, false);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ColumnSelectionChanged(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult IndexForPageDown(int indexOfCurrentItem, out int pageIndex)
        {
            GPResult gpResult = new GPResult();
            pageIndex = 0;
            try
            {
                // A screenful is items per row times rows per screen. Each factor is the truncated
                // viewer size divided by ceiling(zoomSlider + 7), rounded down and kept at least
                // 1. With an 800 x 600 viewer and a zoomSlider of 150, 800 / 157 gives 5 and 600 /
                // 157 gives 3, so index 4 jumps to 19. The result is not bounded; callers compare
                // it with the item count.
                double defaultPageDistance = 7.0F;
                // geting maximum items that can be added in horizontal direction
                double dMax = (int)this.scrollViewer.ActualWidth / Math.Ceiling(this.zoomSlider + defaultPageDistance);
                int maxItemInHorizontal = Math.Max(1, (int)Math.Floor(dMax));
                // geting maximum items that can be added in vertical direction
                double dMaxV = (int)this.scrollViewer.ActualHeight / Math.Ceiling(this.zoomSlider + defaultPageDistance);
                int maxItemInVerticle = Math.Max(1, (int)Math.Floor(dMaxV));
                // calculation to get the next page
                pageIndex = indexOfCurrentItem + (maxItemInHorizontal * maxItemInVerticle);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IndexForPageDown(...):- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult IndexForPageUp(int indexOfCurrentItem, out int pageIndex)
        {
            GPResult gpResult = new GPResult();
            pageIndex = 0;
            try
            {
                // Uses the same screenful as IndexForPageDown, subtracted instead, so the result
                // can be negative. Plain Page Up in KeyDownForListBox skips negative results.
                double defaultPageDistance = 7.0F;
                double dMax = (int)this.scrollViewer.ActualWidth / Math.Ceiling(this.zoomSlider + defaultPageDistance);
                int maxItemInHorizontal = Math.Max(1, (int)Math.Floor(dMax));
                // geting maximum items that can be added in vertical direction
                double dMaxV = (int)this.scrollViewer.ActualHeight / Math.Ceiling(zoomSlider + defaultPageDistance);
                int maxItemInVerticle = Math.Max(1, (int)Math.Floor(dMaxV));
                // calculation to get the previous page
                pageIndex = indexOfCurrentItem - (maxItemInHorizontal * maxItemInVerticle);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "indexForPageUp(...):- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Points the status and action panels at those of the given item, so the indicator panel
        /// is shown on that item.
        /// </summary>
        private void TakeIndicatorPanelsOf(ListBoxItem itm)
        {
            // Performs the same template-part lookup that the mouse and key handlers repeat
            // inline.
            ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
            this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
            this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
        }

        private GPResult KeyDownForLBItem(object sender, KeyEventArgs e)
        {
            var gpResult = new GPResult();
            try
            {
                // The panels are taken from the item receiving the key before any branch adds or
                // removes the indicator.
                ListBoxItem itm = (ListBoxItem)e.OriginalSource;
                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itm);
                this._statusControlPanel = itm.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                this._actionControlPanel = itm.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                if (!this._bDataReady)
                {
                    e.Handled = true;
                }
                else
                {
                    // Current, previous and next positions come from Items.IndexOf; the previous
                    // position is -1 for the first item.
                    int nIndexOfCurrentItem = this.lstOfImages.Items.IndexOf((e.OriginalSource as ListBoxItem).Content);
                    int nIndexOfPreviousItem = this.lstOfImages.Items.IndexOf((e.OriginalSource as ListBoxItem).Content) - 1;
                    int indexOfNextItem = this.lstOfImages.Items.IndexOf((e.OriginalSource as ListBoxItem).Content) + 1;
                    if (System.Windows.Input.Key.Right == e.Key) //right arrow
                    {
                        //if current item index is less than or equal to total items count then it set's the focus for next item
                        if (nIndexOfCurrentItem <= this.lstOfImages.Items.Count - 1)
                        {
                            //if next item is the last item in the list then it will set focus to last item
                            if (indexOfNextItem == this.lstOfImages.Items.Count)
                            {
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(indexOfNextItem - 1) as ListBoxItem).Focus();
                                // Focus moves but the selection does not; the focused index
                                // follows only when the target is already selected.
                                if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(indexOfNextItem - 1) as ListBoxItem).IsSelected)
                                {
                                    this._indexOfFocusedItem = indexOfNextItem - 1;
                                }
                            }
                            else //when next item is not last item in the list it will set focus to next item
                            {
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(indexOfNextItem) as ListBoxItem).Focus();
                                if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(indexOfNextItem) as ListBoxItem).IsSelected)
                                {
                                    this._indexOfFocusedItem = indexOfNextItem;
                                }
                                // If the item being left is not selected while a panel is shown,
                                // the panel is removed.
                                if (!itm.IsSelected
                                    && this._bShowingActionPanel)
                                {
                                    this._bShowingActionPanel = false;
                                    if (GPResult.FAILED(gpResult = RemoveIndicatorPanel())
                                        || GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                    {
                                        return gpResult;
                                    }
                                }
                            }
                            // Handled stops the ListBox's own Right-arrow move, so only the focus
                            // change above happens.
                            e.Handled = true;
                        }
                    }
                    else if (System.Windows.Input.Key.Left == e.Key) //left arrow
                    {
                        //if current item index is greater than or equal to 0 then it set's the focus for previous item
                        if (nIndexOfCurrentItem >= 0)
                        {
                            //if current item index is equal to 0 then it will set focus to first item
                            if (nIndexOfCurrentItem == 0)
                            {
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem).Focus();
                                if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem).IsSelected)
                                {
                                    this._indexOfFocusedItem = 0;
                                }
                                // Left on the first item keeps focus there and stops the default
                                // move.
                                e.Handled = true;
                            }
                            else //when current item index is not equal to 0 it will set focus to previous item
                            {
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndexOfPreviousItem) as ListBoxItem).Focus();
                                if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndexOfPreviousItem) as ListBoxItem).IsSelected)
                                {
                                    this._indexOfFocusedItem = nIndexOfPreviousItem;
                                }
                                // A hovered, unselected item that is losing focus gives up the
                                // panel.
                                if (itm.IsMouseOver && !itm.IsSelected && this._bShowingActionPanel)
                                {
                                    this._bShowingActionPanel = false;
                                    if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                    {
                                        return gpResult;
                                    }
                                }
                                e.Handled = true;
                            }
                        }
                    }
                    else if (System.Windows.Input.Key.Down == e.Key)//down arrow
                    {
                        // Down from the last row keeps focus where it is. With 10 items and 4 per
                        // row, index 7 + 4 = 11 reaches the count, so the key is handled;
                        // otherwise the ListBox's default move runs.
                        double defaultPageDistance = 7.0F;
                        double dMax = (int)this.scrollViewer.ActualWidth / Math.Ceiling(this.zoomSlider + defaultPageDistance);
                        int maxItemInHorizontal = Math.Max(1, (int)Math.Floor(dMax));
                        if (nIndexOfCurrentItem + maxItemInHorizontal >= this.lstOfImages.Items.Count)
                        {
                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(nIndexOfCurrentItem) as ListBoxItem).Focus();
                            e.Handled = true;
                        }
                        // Down and Up remove a panel shown on the hovered, selected item being
                        // left.
                        if (itm.IsMouseOver && itm.IsSelected && this._bShowingActionPanel)
                        {
                            this._bShowingActionPanel = false;
                            if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                return gpResult;
                            }
                        }
                    }
                    else if (System.Windows.Input.Key.Up == e.Key) //up arrow
                    {
                        if (itm.IsMouseOver && itm.IsSelected && this._bShowingActionPanel)
                        {
                            this._bShowingActionPanel = false;
                            if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                return gpResult;
                            }
                        }
                    }
                    else if (System.Windows.Input.Key.Next == e.Key)//pagedown
                    {
                        //if any item is displayed on view port then it will be removed
                        if (this._bShowingActionPanel)
                        {
                            this._bShowingActionPanel = false;
                            if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                return gpResult;
                            }
                        }
                        //it will calculate the next page index and set's the focus for it
                        int pageIndex = 0;
                        // Page Down moves focus a screenful ahead without changing the selection.
                        // It re-shows the panel if the target is hovered and selected.
                        if (!GPResult.FAILED(gpResult = IndexForPageDown(nIndexOfCurrentItem, out pageIndex)))
                        {
                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).Focus();
                            //if pointer is over the item, action panel is not yet displayed and if item is in selected mode then action panel will be displayed
                            if ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).IsMouseOver
                                && !this._bShowingActionPanel
                                && (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).IsSelected)
                            {
                                TakeIndicatorPanelsOf(this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem);
                                this._bShowingActionPanel = true;
                                this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[pageIndex];
                                if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                {
                                    return gpResult;
                                }
                            }
                            e.Handled = true;
                        }
                        else
                        {
                            return gpResult;
                        }
                    }
                    else if (System.Windows.Input.Key.Prior == e.Key)//pageUp
                    {
                        //if any item is displayed on view port then it will be removed
                        if (this._bShowingActionPanel)
                        {
                            this._bShowingActionPanel = false;
                            if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                return gpResult;
                            }
                        }

                        //it will calculate the previous page index and set's the focus for it
                        int pageIndex = 0;
                        // Page Up mirrors Page Down, with the screenful subtracted.
                        if (!GPResult.FAILED(gpResult = IndexForPageUp(nIndexOfCurrentItem, out pageIndex)))
                        {
                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).Focus();
                            //if pointer is over the item, action panel is not yet displayed and if item is in selected mode then action panel will be displayed
                            if (((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).IsMouseOver) == true &&
                                (this._bShowingActionPanel == false) &&
                                ((this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).IsSelected) == true)
                            {
                                TakeIndicatorPanelsOf(this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem);
                                this._bShowingActionPanel = true;
                                this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[pageIndex];
                                if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                {
                                    return gpResult;
                                }
                            }
                            e.Handled = true;
                        }
                        else
                        {
                            return gpResult;
                        }
                    }
                    else if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                        || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        // Ctrl+Space toggles this item's selection, and the panel follows it only
                        // when the item is under the pointer. The check uses Keyboard.IsKeyDown,
                        // so Space must still be held.
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.Space))
                        {
                            if ((e.OriginalSource as ListBoxItem).IsSelected)
                            {
                                if ((e.OriginalSource as ListBoxItem).IsMouseOver && this._bShowingActionPanel)
                                {
                                    this._bShowingActionPanel = false;
                                    if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                    {
                                        return gpResult;
                                    }
                                }
                                (e.OriginalSource as ListBoxItem).IsSelected = false;
                            }
                            else if (false == (e.OriginalSource as ListBoxItem).IsSelected)
                            {
                                if ((e.OriginalSource as ListBoxItem).IsMouseOver && !this._bShowingActionPanel)
                                {
                                    this._bShowingActionPanel = true;
                                    this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndexOfCurrentItem];
                                    if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                    {
                                        return gpResult;
                                    }
                                }
                                (e.OriginalSource as ListBoxItem).IsSelected = true;
                                // A newly selected item becomes the focus index.
                                this._indexOfFocusedItem = nIndexOfCurrentItem;
                            }
                            e.Handled = true;
                        }
                        else if (System.Windows.Input.Keyboard.IsKeyDown(Key.A))
                        {
                            // Ctrl+A selects every item, then shows the panel on the last hovered
                            // item if it is still under the pointer and selected.
                            this.lstOfImages.SelectAll();

                            ListBoxItem itmSelected = (this.lstOfImages.ItemContainerGenerator.ContainerFromItem(this._igpCustomListitem.ContentControl) as ListBoxItem);
                            if (itmSelected.IsMouseOver && itmSelected.IsSelected && !this._bShowingActionPanel)
                            {
                                nIndexOfCurrentItem = this.lstOfImages.Items.IndexOf(itmSelected.Content);
                                this._bShowingActionPanel = true;
                                this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndexOfCurrentItem];
                                if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                {
                                    return gpResult;
                                }
                            }
                            e.Handled = true;
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessKEyDownForLBItem(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult RemoveIndicatorPanel()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._actionControlPanel != null)
                {
                    // Takes the shared panel out of the current action panel, which frees it for
                    // another item. It then hides the action panel and shows the status panel
                    // again; null panels are skipped.
                    this._actionControlPanel.Children.Remove(this._actionableIndicatorsPanel);
                    this._actionControlPanel.Visibility = Visibility.Hidden;
                }
                if (this._statusControlPanel != null)
                {
                    this._statusControlPanel.Visibility = Visibility.Visible;
                }
                gpResult.ErrorCode = GPResult.S_OK;                
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as S_FALSE rather than E_EXCEPTION.
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("RemoveIndicatorPanel(): " + ex.ToString());
            }
            return gpResult;
        }

        private GPResult AddIndicatorPanel()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (this._actionControlPanel != null)
                {
                    // Adding throws while the shared panel still has another parent, such as a
                    // different item's action panel. The catch then logs the error, returns
                    // S_FALSE and skips the visibility swap.
                    this._actionControlPanel.Children.Add(this._actionableIndicatorsPanel);
                    this._actionControlPanel.Visibility = Visibility.Visible;
                }
                if (this._statusControlPanel != null)
                {
                    // The status panel is hidden while the actions are shown, the reverse of
                    // RemoveIndicatorPanel.
                    this._statusControlPanel.Visibility = Visibility.Hidden;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("AddIndicatorPanel(): " + ex.ToString());
            }
            return gpResult;
        }

        private GPResult KeyDownForListBox(System.Windows.Input.KeyEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (!this._bDataReady)
                {
                    e.Handled = true;
                }
                else
                {
                    // Arrow keys first remove the panel from the last hovered item if that item is
                    // selected and under the pointer.
                    if (System.Windows.Input.Key.Right == e.Key //right arrow
                        || System.Windows.Input.Key.Left == e.Key //left arrow
                            || System.Windows.Input.Key.Up == e.Key //up arrow
                                || System.Windows.Input.Key.Down == e.Key) //down arrow
                    {
                        // _igpCustomListitem's ContentControl is mapped back to its container.
                        ListBoxItem itmSelected = (this.lstOfImages.ItemContainerGenerator.ContainerFromItem(this._igpCustomListitem.ContentControl) as ListBoxItem);
                        ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itmSelected);
                        this._statusControlPanel = itmSelected.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                        this._actionControlPanel = itmSelected.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                        if (itmSelected.IsSelected && this._bShowingActionPanel && itmSelected.IsMouseOver)
                        {
                            this._bShowingActionPanel = false;
                            if (null != this._actionControlPanel &&
                                GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                return gpResult;
                            }
                            if (this._statusControlPanel != null)
                            {
                                this._statusControlPanel.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    // With Ctrl or Shift, arrows move from _indexOfFocusedItem. Left and Right
                    // step it by one, while Up and Down leave it for the row logic below.
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) ||
                            System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl) ||
                                System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) ||
                                    System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (System.Windows.Input.Key.Right == e.Key //right arrow
                            || System.Windows.Input.Key.Left == e.Key //left arrow
                                || System.Windows.Input.Key.Up == e.Key //up arrow
                                    || System.Windows.Input.Key.Down == e.Key) //down arrow
                        {
                            // Nothing moves while the focused index is negative.
                            if (0 <= this._indexOfFocusedItem)
                            {
                                switch (e.Key)
                                {
                                    case System.Windows.Input.Key.Left:
                                        {
                                            this._indexOfFocusedItem--;
                                            break;
                                        }
                                    case System.Windows.Input.Key.Right:
                                        {
                                            this._indexOfFocusedItem++;
                                            break;
                                        }
                                }
                                // Landing on the last item focuses it, and Right is handled there
                                // so the ListBox does not try to move further.
                                if (this.lstOfImages.Items.Count - 1 == this._indexOfFocusedItem)
                                {
                                    (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                    if (System.Windows.Input.Key.Right == e.Key)
                                    {
                                        e.Handled = true;
                                    }
                                }
                                else
                                {
                                    // Down focuses the current index and is handled when one more
                                    // row would pass the end, as in KeyDownForLBItem; otherwise it
                                    // focuses the index and lets the default move run. Left, Right
                                    // and Up focus the new index and are handled.
                                    if (System.Windows.Input.Key.Down == e.Key)
                                    {
                                        double defaultPageDistance = 7.0F;
                                        double dMax = (int)this.scrollViewer.ActualWidth / Math.Ceiling(this.zoomSlider + defaultPageDistance);
                                        int maxItemInHorizontal = Math.Max(1, (int)Math.Floor(dMax));
                                        if (this._indexOfFocusedItem + maxItemInHorizontal >= this.lstOfImages.Items.Count)
                                        {
                                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                            e.Handled = true;
                                        }
                                        else
                                        {
                                            (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                        }
                                    }
                                    else
                                    {
                                        (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                        e.Handled = true;
                                    }
                                }
                            }
                            // With Ctrl, the panel is shown on the last hovered item if it is
                            // selected and under the pointer.
                            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                            {
                                ListBoxItem itmSelected = (this.lstOfImages.ItemContainerGenerator.ContainerFromItem(this._igpCustomListitem.ContentControl) as ListBoxItem);
                                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itmSelected);
                                this._statusControlPanel = itmSelected.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                                this._actionControlPanel = itmSelected.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                                if (itmSelected.IsSelected && !this._bShowingActionPanel && itmSelected.IsMouseOver)
                                {
                                    int nIndex = this.lstOfImages.Items.IndexOf(itmSelected.Content);

                                    this._bShowingActionPanel = true;
                                    this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];
                                    if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                    {
                                        gpResult.ErrorCode = GPResult.S_FALSE;
                                        return gpResult;
                                    }
                                }
                            }
                            // Returns here, so Ctrl or Shift with an arrow never reaches the
                            // Ctrl+A, Ctrl+Space or page branches below.
                            gpResult.ErrorCode = GPResult.S_OK;
                            return gpResult;
                        }
                    }
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                        || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        // Ctrl+A selects everything and shows the panel on the last hovered item
                        // when it is under the pointer. If no item has been hovered yet, only the
                        // select-all happens.
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.A))//ctrl+A
                        {
                            this.lstOfImages.SelectAll();

                            if (null != this._igpCustomListitem)
                            {
                                ListBoxItem itmSelected = (this.lstOfImages.ItemContainerGenerator.ContainerFromItem(this._igpCustomListitem.ContentControl) as ListBoxItem);
                                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itmSelected);
                                this._statusControlPanel = itmSelected.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                                this._actionControlPanel = itmSelected.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                                if (itmSelected.IsMouseOver && itmSelected.IsSelected && !this._bShowingActionPanel)
                                {
                                    int nIndex = this.lstOfImages.Items.IndexOf(itmSelected.Content);
                                    this._bShowingActionPanel = true;
                                    this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[nIndex];
                                    if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                    {
                                        gpResult.ErrorCode = GPResult.S_FALSE;
                                        return gpResult;
                                    }
                                }
                            }
                        }
                        else if (System.Windows.Input.Key.Space == e.Key) //ctrl+space
                        {
                            // Ctrl+Space toggles the item at the focused index, and the panel
                            // moves with it when the item is under the pointer. Nothing happens if
                            // no item has been hovered or clicked yet.
                            if (null != this._igpCustomListitem)
                            {
                                ListBoxItem itmSelected = (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem);
                                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(itmSelected);
                                this._statusControlPanel = itmSelected.ContentTemplate.FindName("StatusControlsPanel", cp) as WrapPanel;
                                this._actionControlPanel = itmSelected.ContentTemplate.FindName("ActionControlsPanel", cp) as WrapPanel;
                                if (itmSelected.IsSelected)
                                {
                                    if (this._bShowingActionPanel && itmSelected.IsMouseOver)
                                    {
                                        this._bShowingActionPanel = false;
                                        if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                        {
                                            gpResult.ErrorCode = GPResult.S_FALSE;
                                            return gpResult;
                                        }
                                    }
                                    itmSelected.IsSelected = false;
                                }
                                else if (false == itmSelected.IsSelected)
                                {
                                    if (!this._bShowingActionPanel && itmSelected.IsMouseOver)
                                    {
                                        this._bShowingActionPanel = true;
                                        this._igpCustomListitem = this._igpUICommunicator.ListOfFixedPageData[this._indexOfFocusedItem];
                                        if (GPResult.FAILED(gpResult = AddIndicatorPanel()))
                                        {
                                            gpResult.ErrorCode = GPResult.S_FALSE;
                                            return gpResult;
                                        }
                                    }
                                    itmSelected.IsSelected = true;
                                }
                                e.Handled = true;
                            }
                        }
                        else if (System.Windows.Input.Keyboard.IsKeyDown(Key.Next))//ctrl+pagedown
                        {
                            //if any item is displayed on view port then it will be removed
                            if (this._bShowingActionPanel)
                            {
                                this._bShowingActionPanel = false;
                                if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                {
                                    gpResult.ErrorCode = GPResult.S_FALSE;
                                    return gpResult;
                                }
                            }

                            //it will calculate the next page index and set's the focus for it
                            int pageIndex = 0;
                            // Focus moves a screenful ahead, but _indexOfFocusedItem and the
                            // selection stay as they are; a target past the last item is ignored.
                            if (!GPResult.FAILED(gpResult = IndexForPageDown(this._indexOfFocusedItem, out pageIndex)))
                            {
                                if (pageIndex < this.lstOfImages.Items.Count)
                                {
                                    (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).Focus();
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                return gpResult;
                            }
                        }
                        else if (System.Windows.Input.Keyboard.IsKeyDown(Key.Prior))//ctrl+pageUp
                        {
                            //if any item is displayed on view port then it will be removed
                            if (this._bShowingActionPanel)
                            {
                                this._bShowingActionPanel = false;
                                if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                {
                                    gpResult.ErrorCode = GPResult.S_FALSE;
                                    return gpResult;
                                }
                            }

                            //it will calculate the previous page index and set's the focus for it
                            int pageIndex = 0;
                            // Does the same for Ctrl+Page Up, subtracting the screenful.
                            if (!GPResult.FAILED(gpResult = IndexForPageUp(this._indexOfFocusedItem, out pageIndex)))
                            {
                                if (pageIndex < this.lstOfImages.Items.Count)
                                {
                                    (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(pageIndex) as ListBoxItem).Focus();
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                return gpResult;
                            }
                        }
                    }
                    else if (System.Windows.Input.Key.Prior == e.Key || System.Windows.Input.Key.Next == e.Key)
                    {
                        if (System.Windows.Input.Key.Next == e.Key)
                        {
                            if (this._bShowingActionPanel)
                            {
                                // The panel is detached inline here, with the same steps as
                                // RemoveIndicatorPanel.
                                this._bShowingActionPanel = false;
                                if (null != this._actionControlPanel)
                                {
                                    this._actionControlPanel.Children.Remove(this._actionableIndicatorsPanel);
                                    this._actionControlPanel.Visibility = Visibility.Hidden;
                                }
                                if (this._statusControlPanel != null)
                                {
                                    this._statusControlPanel.Visibility = Visibility.Visible;
                                }
                            }
                            // Plain Page Down jumps one screenful; when a page exists there, the
                            // selection moves to it.
                            //it will calculate the next page index and set's the focus for it
                            int nextPageIndex = 0;
                            if (GPResult.FAILED(gpResult = IndexForPageDown(this._indexOfFocusedItem, out nextPageIndex)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                return gpResult;
                            }

                            // Past the last item nothing changes, and the key keeps routing. With
                            // 20 items and 15 per screen, index 4 moves to 19, while from index 6
                            // the target 21 is ignored.
                            if (nextPageIndex < this.lstOfImages.Items.Count)
                            {
                                // SelectedIndex = -1 clears the selection first, so only the
                                // target ends up selected; each selection change notifies the
                                // filters.
                                this.lstOfImages.SelectedIndex = -1;
                                this._indexOfFocusedItem = nextPageIndex;
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).IsSelected = true;
                                e.Handled = true;
                            }
                        }
                        else if (System.Windows.Input.Key.Prior == e.Key)
                        {
                            if (this._bShowingActionPanel)
                            {
                                this._bShowingActionPanel = false;
                                if (GPResult.FAILED(gpResult = RemoveIndicatorPanel()))
                                {
                                    gpResult.ErrorCode = GPResult.S_FALSE;
                                    return gpResult;
                                }
                            }
                            //it will calculate the previous page index and set's the focus for it
                            int prevPageIndex = 0;
                            if (GPResult.FAILED(gpResult = IndexForPageUp(this._indexOfFocusedItem, out prevPageIndex)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                return gpResult;
                            }

                            // Page Up acts only when the target is inside the list. With 15 per
                            // screen, index 10 gives -5 and nothing changes, while index 16 moves
                            // the single selection to 1.
                            if (prevPageIndex >= 0 && prevPageIndex < this.lstOfImages.Items.Count)
                            {
                                this.lstOfImages.SelectedIndex = -1;
                                this._indexOfFocusedItem = prevPageIndex;
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).Focus();
                                (this.lstOfImages.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusedItem) as ListBoxItem).IsSelected = true;
                                e.Handled = true;
                            }
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "KeyDownForListBox(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        private GPResult SimulateDeleteKeyActionOnPages()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Reads the Delete key state directly, so it acts on any key event while Delete is
                // held and pages are selected. It raises Click on the first button added through
                // AddActionControls, since children are kept in call order; an empty panel throws,
                // and the error is logged as S_FALSE.
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.Delete) && 0 < this.lstOfImages.SelectedItems.Count)
                {
                    (this._actionableIndicatorsPanel.Children[0] as Button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SimulateDeleteActionOnPages(...) " + ex.ToString());
            }
            return gpResult;
        }

        public GPResult PrintPipelineStarted()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Nothing is done at start; input stays blocked until PrintPipelineFinished.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrintPipelineStarted(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult PrintPipelineFinished()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Stops progressThread if it is still alive, then opens the control to mouse and
                // key input.
                if (this.progressThread != null && this.progressThread.IsAlive)
                {
                    this.progressThread.Abort();
                }
                this._bDataReady = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrintPipelineFinished(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult AddActionControls(GPUIElement gpElement)
        {
            // Defaults to S_OK. A null element gives E_INVALIDARG, and anything other than a
            // Button is ignored with S_OK.
            GPResult gpResult = new GPResult("", GPResult.S_OK);
            try
            {
                if (null == gpElement.uiElement)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "HomeView: AddActionControls :- ActionableContol object is null";
                }
                else
                {
                    if (gpElement.uiElement is System.Windows.Controls.Button)
                    {
                        var actionOption = (gpElement.uiElement as Button);
                        // Styled from the ActionableControlPanelStyle resource and kept out of the
                        // tab order. TabIndex takes nPositionIndex, but the panel keeps the
                        // buttons in the order they were added.
                        actionOption.Style = this.FindResource("ActionableControlPanelStyle") as Style;
                        actionOption.IsTabStop = false;
                        actionOption.Margin = new System.Windows.Thickness(0, 0, 0, 2);
                        actionOption.SnapsToDevicePixels = true;
                        actionOption.TabIndex = gpElement.nPositionIndex;
                        this._actionableIndicatorsPanel.Children.Add(actionOption);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "HomeView:AddActionControls : -" + ex.ToString();
            }
            return gpResult;
        }

        public void GetMousePosition(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A rectangle left from an earlier drag is removed before the new origin is taken.
            if (this._drawRectangle != null)
            {
                this.CanvasContents.Children.Remove(this._drawRectangle);
                this._drawRectangle = null;
            }
            this._pointOfLeftMouseDown = e.GetPosition(this.CanvasContents);
            // Capture keeps move and release events going to mainGrid while the pointer is outside
            // it.
            this.mainGrid.CaptureMouse();
            // A plain press clears the selection, which raises SelectionChanged and notifies the
            // filters. With Ctrl, the existing selection stays and the drag toggles items against
            // it.
            if (!System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
                                    && !System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                this.lstOfImages.SelectedIndex = -1;
            }
        }

        private object ConvertBoolToString(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Boolean values become "True" and "False".
            return value.ToString();
        }

        private object ConvertUidToNull(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, non-string and empty values all become null; other strings pass through
            // unchanged.
            string strUid = value as string;
            try
            {
                if (string.IsNullOrEmpty(strUid))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("ConvertUidToNull: " + ex.ToString());
            }
            return strUid;

        }

        private object ConvertBoolToVisiblity(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The mapping is inverted: true gives Collapsed and false gives Visible. A non-bool
            // value throws an invalid cast.
            if ((bool)value)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Searches depth-first in child order: a child's own subtree is searched before its
            // next sibling, and the first match wins. If an item's first child is a Border holding
            // a ContentPresenter, that presenter is returned even when a later sibling also
            // matches. Null means the tree holds no match.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        private object ConvertFPtoBitmap(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GPResult gpResult = new GPResult();
            BitmapImage image = null;

            try
            {
                // A null value yields a null image. Otherwise the value must be an
                // IGPFixedPageBitmap, and GetPageBitmap renders through the helper cast to
                // IGPVisibleViewRender. On an exception the image stays null, and the GPResult is
                // not returned.
                if (null != value)
                {
                    MIREVO.IGPFixedPageBitmap igpFixedPageBitmap = (MIREVO.IGPFixedPageBitmap)value;
                    gpResult = igpFixedPageBitmap.GetPageBitmap((MIREVO.IGPVisibleViewRender)this._gpHomeViewListboxViewExt, out image);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConvertFPtoBitmap(...) :- " + ex.ToString();
            }
            return image;
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Follows the standard dispose pattern, with the bool overload doing the work.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // The page view reference is dropped rather than disposed, and the helper is
                // disposed; nothing else is released here.
                if (null != docPageView)
                {
                    docPageView = null;
                }
                if(this._gpHomeViewListboxViewExt != null)
                {
                    _gpHomeViewListboxViewExt.Dispose();
                }
            }
        }
        #endregion
    }
}
