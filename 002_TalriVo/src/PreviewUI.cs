/*
 * Shows a print preview with two modes, a home view of page thumbnails and a page view of one page
 * beside a dock list, both sized from one zoom slider. A host supplies a UI communicator through
 * GetMainUserControl. Printer and pipeline notifications that arrive before the window renders are
 * stored under _UILoadSimulationlock and replayed by WindowContentRenderedCallback. In page view,
 * clicks and rubber-band drags are mapped to fixed-page coordinates, matched against element trees
 * and gathered into a GPElementIndex tree that is sent to filters. Each page item's
 * ContentControl.Tag keeps that page's zoom, viewer size and scroll offset, and change handlers
 * keep page counts for the status bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Resources;

using MIREVO;
using System.Reflection;

namespace TalriVo
{
	public sealed partial class PreviewUI : UserControl, MIREVO.IGPPresentation
	{
		#region Constructor/Destructor

		/// <summary>
		/// Passed as the first argument of the black-and-white filter's Escape call in
		/// UpdateBANDWFilter, together with the toolbar's color control state.
		/// </summary>
		private const int _controlsPanelWidth = 29;
		private const int _marginBothSide = 6;
		private GPColorModePopup _popup;
		/// <summary>
		/// Set to true when ShowOrHidePopup adds the color-mode popup to mainGrid and back to false
		/// when CloseDefaultBWPopUpWnd removes it. The mouse-down and key-down handlers close the
		/// popup while this is true and the pointer is not over it.
		/// </summary>
		private bool _bIsPopupShown = false;
		/// <summary>
		/// Created on the background animation thread by AnimationThreadRunner and owned by that
		/// thread's dispatcher. StopAnimation reads it to reach that dispatcher and then clears it.
		/// </summary>
		private ProcessingContentControl animationObject = null;
		/// <summary>
		/// Adorner over docPageViewer that draws the drag tracker and the outlines of selected
		/// elements. It is added to the adorner layer from docPageViewer_IsVisibleChanged.
		/// </summary>
		private RubberbandAdorner m_RubberbandAdorner;

		/// <summary>
		/// The page is treated as _nCntBlock horizontal blocks, and each block as _nCntSegment
		/// segments. Both counts go to GetElementsTree, and GetTrackerElements divides the fixed
		/// page height and width by them to find which blocks and segments a rectangle touches.
		/// </summary>
		private const int _nCntSegment = 20;
		private const int _nCntBlock = 40;
		/// <summary>
		/// Taken from the property bag key "GPBANDWFILTEROBJ" in PrintPipelineStarted. Until then
		/// it is null and UpdateBANDWFilter makes no call.
		/// </summary>
		private IGPEscape _igpBAWEscape;
		private GridSplitter _gridsplitterPagesDockWindow;
		/// <summary>
		/// Records which home-view context menu item was clicked. The action runs only when the
		/// menu has closed (CM_HomeViewListBox_Closed), which then resets this to eNone.
		/// </summary>
		private EHomeViewContextMenuState _eHVContextMenuState;
		private GPSlider _sldZoomslider = null;
		/// <summary>
		/// True only from a Ctrl+left press on the page until the button or Ctrl is released. It
		/// gates hand-panning in OndocPageViewer_PreviewMouseMove.
		/// </summary>
		private bool _bCanScroll = false;
		/// <summary>
		/// False until DispatchPipelineFinished runs. While false, OnPreviewUI_KeyDown swallows
		/// keys after the print shortcuts, and zoom changes mark the slider as user-set.
		/// </summary>
		private bool _bIsDispatchPipeLineFinished;
		/// <summary>
		/// Once true, ListOfFixedPageData_CollectionChanged stops picking a fit-to-count home zoom
		/// and only sizes new pages at the current zoom. DispatchPipelineFinished resets it to
		/// false.
		/// </summary>
		private bool _bIsUserSetSlider;
		private int _nMenuItemIndex = 0;
		private Button _btnPrintButton;
		private Button _btnSaveAsPDF;
		/// <summary>
		/// These two buttons are created here but not added to any panel. They are exposed through
		/// PrinterProperties and PrintAll, and this class raises their Click events from the
		/// quality combo and from Ctrl+Alt+P.
		/// </summary>
		private Button _btnPrintProperties = null;
		private Button _btnPrintAll = null;
		private IGPUICommunicator _igpUICommunicator;
		/// <summary>
		/// Adorner layer of docPageViewer. Several methods fetch it lazily because GetAdornerLayer
		/// returns null while the viewer has no adorner decorator above it.
		/// </summary>
		private AdornerLayer _layer;
		/// <summary>
		/// Visible home-view range from homeViewControl.GetVisibleRange, handed to the pages dock
		/// when switching to page view.
		/// </summary>
		private int _homeStartIndex = 0;
		private int _homeEndIndex;
		private bool _bCtrlKeyPressed;
		private bool bIsMetadataOverrided;
		private bool _bIsDuplex;

		/// <summary>
		/// Page counters kept by the collection and property change handlers. The status bar shows
		/// color plus BW as the total and the two removed counts as the removed total, and total
		/// minus removed decides whether print and PDF stay enabled.
		/// </summary>
		private int _nBWPageCount;
		private int _nColorPageCount;
		private int _nRemovedColorPageCount;
		private int _nRemovedBWPageCount;
		/// <summary>
		/// Copies from the toolbar's numeric box, mirrored into the property bag under
		/// "GPPBCOPIES".
		/// </summary>
		private uint _unCopies;
		private double _dTotalCostSaved = 0d;
		private double _dTotalCostSpent = 0d;
		private bool _bIsPipeLineStarted = false;
		private bool _bIsPipeLineFinished = false;
		private Border m_RemovedLabelBorder;
		private bool _bIsLeftDockOpen = true;
		/// <summary>
		/// Filled by reference from GetPrinterCost when the control loads and when the target
		/// printer changes.
		/// </summary>
		private string _strCurrency = @"$";
		/// <summary>
		/// Number of entries in lstOfImages that are not real pages. It starts at 1 and drops once
		/// when an animation page is removed, so the page count is Items.Count minus this value.
		/// </summary>
		private int _nExtraItemCount = 1;
		/// <summary>
		/// False until WindowContentRenderedCallback runs. It is read and written under
		/// _UILoadSimulationlock together with _gpDefPrinterInfo, _bIsPipeLineStarted and
		/// _bIsPipeLineFinished.
		/// </summary>
		private bool _bContentRendered = false;
		/// <summary>
		/// Viewer size recorded at the end of the previous SetDocumentSize call, so the adorner can
		/// be given both the old and the new size.
		/// </summary>
		private Point _prevDocHeightWidth;
		/// <summary>
		/// Default per-sheet and ink costs; GetPrinterCost overwrites all three through its out
		/// parameters.
		/// </summary>
		private double _dPersheetCost = 0.005;
		private double _dBWInkCost = 0.02;
		private double _dColorInkCost = 0.05;
		private GPPrinterInfo _gpDefPrinterInfo = null;
		/// <summary>
		/// Guards the deferred-start state shared by host calls, which may come from other threads,
		/// and the render callback.
		/// </summary>
		private object _UILoadSimulationlock = new object();
		/// <summary>
		/// Static, so shared by all instances. StartAnimationOnThread blocks on it until the
		/// animation thread has built its presentation source and animation object. The auto-reset
		/// turns it back off for the next start.
		/// </summary>
		private static AutoResetEvent s_event = new AutoResetEvent(false);
		/// <summary>
		/// These spaces are subtracted from the home scroll extent width to get the largest zoom
		/// (two pages across) and the smallest zoom (five pages across). With an extent of 750: max
		/// (750-96)/2 = 327 and min (750-198)/5 = 110.4.
		/// </summary>
		private int _spaceForMinimumTwoPages = 96;
		private int _spaceForMaximumFivePages = 198;
		/// <summary>
		/// Both trees are filled by GetElementsTree for the current page. The tracker tree is
		/// indexed block, then segment, then element. The clicked-path tree is a flat list that
		/// GetClickedPath scans.
		/// </summary>
		private GPFPElementNodes _gpElementTreeForTracker;
		private GPFPElementNodes _gpElementTreeForClickedPath;
		/// <summary>
		/// Current element selection on the page, built with a one-based page number. It is null
		/// when nothing is selected, and RemoveSelection clears it.
		/// </summary>
		private GPPageSelectedElements _gpPageSelectedElements;
		/// <summary>
		/// Viewer size captured on entering page view, and the fixed page size from
		/// GetElementsTree. Click and tracker coordinates are mapped with x / (Actual / Base) *
		/// (Fixed / Base), which reduces to x * Fixed / Actual.
		/// </summary>
		private Point _pBaseDocWidthHeight = new Point();
		private Point _pFixedPageWidthHeight = new Point();
		/// <summary>
		/// The two inputs UpdatePrintControls combines to enable or disable the print controls.
		/// </summary>
		private bool _bActivePagesAvailable = true;
		private bool _bTargetPrinterAvailable = true;
		/// <summary>
		/// Set by DrawTracker while a drag rectangle exists. It stops the following left-button-up
		/// from also doing a single-click selection.
		/// </summary>
		private bool _bIsTrackerOn = false;
		private bool _bIsMouseDown = false;
		/// <summary>
		/// Set to eTrackerRemoved when a left press discards an existing tracker. The next left-up
		/// on the page only resets it, so dismissing a tracker does not also select an element.
		/// </summary>
		private PreviousAction _prevAction = PreviousAction.eReset;
		/// <summary>
		/// The first menu is the selection menu opened over the tracker. The second is attached to
		/// the viewer and to the removed-page overlay.
		/// </summary>
		private ContextMenu _cmPreviewDocView;
		private ContextMenu _cmPopupForPageView;
		internal Boolean _bIsHomeView = true;
		/// <summary>
		/// Reads the static color field; static initializers finish before any instance exists, so
		/// the color is already set even though it is declared lower down.
		/// </summary>
		private SolidColorBrush _docPageViewBorderBrush =
			new System.Windows.Media.SolidColorBrush(Color.FromArgb(_docPageViewBorderColor.A, _docPageViewBorderColor.R, _docPageViewBorderColor.G, _docPageViewBorderColor.B));

		/// <summary>
		/// One shared grayscale effect instance, assigned to docPageViewer only when the viewer has
		/// no effect yet.
		/// </summary>
		private GrayscaleEffect _docPageViewGrayScaleEffect = GrayscaleEffect.Create();
		/// <summary>
		/// Point of the last left press in viewer coordinates. The value (0,0) is used as "no drag
		/// pending" by mainGrid_PreviewMouseMove, so a press exactly at the origin cannot start a
		/// tracker.
		/// </summary>
		private Point _pClickPoint = new Point(0, 0);
		/// <summary>
		/// Last mouse-move point handled, so a move event repeating the same position does not
		/// rebuild the selection.
		/// </summary>
		private Point _pCurrPointOld = new Point(0, 0);
		private int _nSelectedIndex = -1;
		/// <summary>
		/// Placeholder extents that OnZalviDorUI_Loaded replaces with the home scroll viewer's
		/// extent width and actual height.
		/// </summary>
		private Double _dHomeScrollExtentWidth = 750;
		private Double _dHomeScrollExtentHeight = 750;
		/// <summary>
		/// Keyboard zoom steps in home view: one arrow press moves the slider by (MaxZoom -
		/// MinZoom) / 5.
		/// </summary>
		private int _nSliderSteps = 5;
		/// <summary>
		/// Largest page-view zoom given to SetPageView. SetDocumentSize sets the long side to zoom
		/// * 100, so 30 gives 3000 units.
		/// </summary>
		private int _nMaximumZoomInPageView = 30;
		private static Color _docPageViewBorderColor = (Color)ColorConverter.ConvertFromString("#FF424242");
		/// <summary>
		/// True while the black-and-white radio button is checked; SetHomeViewToPageView reads it
		/// to decide on the grayscale effect.
		/// </summary>
		public static DependencyProperty IsJobGrayScaleProperty = DependencyProperty.Register("IsJobGrayScale", typeof(Boolean), typeof(PreviewUI));

		public bool IsJobGrayScale
		{
			get { return (Boolean)GetValue(IsJobGrayScaleProperty); }
			set { SetValue(IsJobGrayScaleProperty, value); }
		}

		public string Currency
		{
			get { return _strCurrency; }

		}
		/// <summary>
		/// Set when the slider reports a change starting. The next changing handler applies one
		/// keyboard-sized step and clears it again.
		/// </summary>
		bool _bChkSliderKeyDown = false; //To avoid updation multiple times

		public PreviewUI()
		{
			// The handlers subscribed below use named parts, so InitializeComponent has to run
			// first.
			this.InitializeComponent();

			this.Loaded += OnZalviDorUI_Loaded;
			this.SizeChanged += OnZalviDorUI_SizeChanged;
			// The print button is taken from the split-button control; PrintButton returns it to
			// the host.
			this._btnPrintButton = this.toolBar.ucsplitButtonControl.printButton as Button;
			this._btnSaveAsPDF = this.toolBar.SavedPDFButton as Button;
			this._btnPrintProperties = new Button();
			this._btnPrintAll = new Button();
			pagesdockWindow.CurrentPageView = docPageViewer;
			toolBar.ucColorMode.rbBW.Checked += new RoutedEventHandler(rbBW_Checked);
			toolBar.ucColorMode.rbBW.Unchecked += new RoutedEventHandler(rbBW_Unchecked);
			// Setting IsChecked after subscribing runs rbBW_Checked at once. At that point
			// _igpBAWEscape is still null, so only the grayscale effect and the zero counts are
			// applied.
			this.toolBar.ucColorMode.rbBW.IsChecked = true;
			_cmPreviewDocView = new ContextMenu();
			_cmPopupForPageView = new ContextMenu();
			// One page-view menu is shared by the viewer, the removed-page canvas and its label,
			// so right-clicking a removed page shows the same menu.
			docPageViewer.ContextMenu = _cmPopupForPageView;
			canvasPageRemoved.ContextMenu = _cmPopupForPageView;
			lblRemoved.ContextMenu = _cmPopupForPageView;
			_cmPreviewDocView.Opened += _cmPreviewDocView_ContextMenuOpening; // IsOpen raises Opened, not ContextMenuOpening
			docPageViewer.IsVisibleChanged += new DependencyPropertyChangedEventHandler(docPageViewer_IsVisibleChanged);

			// The adorner is created now but only enters the adorner layer when the viewer's
			// visibility changes.
			m_RubberbandAdorner = new RubberbandAdorner(docPageViewer);
			m_RubberbandAdorner.PreviewMouseRightButtonUp += new MouseButtonEventHandler(rubberbandAdorner_PreviewMouseRightButtonUp);
			m_RubberbandAdorner.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rubberbandAdorner_PreviewMouseLeftButtonDown);
		}
		#endregion

		#region AUTOMATED
		void rbBW_Checked(object sender, RoutedEventArgs e)
		{
			// Marks the whole job as grayscale, which SetHomeViewToPageView checks when a page is
			// opened.
			this.IsJobGrayScale = true;
			//Effect on Preview Page
			if (docPageViewer.Effect == null)
			{
				docPageViewer.Effect = _docPageViewGrayScaleEffect;
			}
			// Apply Filters - On DocPrintProcessor
			GPResult.FAILED(UpdateBANDWFilter());

			// Refreshes the status-bar page counts.
			LabelGPCostValue();
		}

		void rbBW_Unchecked(object sender, RoutedEventArgs e)
		{
			// The page may still need grayscale if its own IsPageGrayScale flag is set. If no dock
			// item is selected, the current effect is left unchanged.
			this.IsJobGrayScale = false;
			IGPCustomListBoxItem gpSelectedCustomItem = (pagesdockWindow.ListBoxPagesDock.SelectedItem as IGPCustomListBoxItem);
			if (gpSelectedCustomItem != null)
			{
				if (gpSelectedCustomItem.IsPageGrayScale)
				{
					//Effect on Preview Page
					if (docPageViewer.Effect == null)
					{
						docPageViewer.Effect = _docPageViewGrayScaleEffect;
					}
				}
				else
				{
					//Effect on Preview Page
					docPageViewer.Effect = null;
				}
			}
			// Apply Filters - On DocPrintProcessor
			GPResult.FAILED(UpdateBANDWFilter());

			// The filter update and count refresh run even when no dock item is selected.
			LabelGPCostValue();
		}

		private void docPageViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Fetched again on each visibility change, because the layer can change when the
			// viewer is moved in the visual tree.
			_layer = AdornerLayer.GetAdornerLayer(docPageViewer);

			m_RubberbandAdorner.Visibility = Visibility.Visible;
			// Resets the tracker rectangle to an empty Rect.
			m_RubberbandAdorner.AddTrackerRect = new Rect();
			//Adding RubberBandAdorner on to the AdornerLayer
			if (_layer.GetAdorners(docPageViewer) == null)
			{
				// GetAdorners returns null when the element has no adorners yet, so the
				// rubber-band adorner is added only once.
				_layer.Add(m_RubberbandAdorner);
			}
		}

		private void _cmPreviewDocView_ContextMenuOpening(object sender, RoutedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// False here tells the filter that the selection is acted on through the context
				// menu. OnPreviewUI_KeyDown sets the same key to true for the Delete key.
				if (!_igpUICommunicator.PropertyBag.ContainsKey("GPElementRemovalThroughDelKey"))
				{
					_igpUICommunicator.PropertyBag.Add("GPElementRemovalThroughDelKey", false);
				}
				else
				{
					_igpUICommunicator.PropertyBag["GPElementRemovalThroughDelKey"] = false;
				}
				GPResult.FAILED(NotifyToFilter());
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "_cmPreviewDocView_ContextMenuOpening(...) :- " + ex.ToString();
			}
		}

		private GPResult NotifyToFilter()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Every item in the selection menu is disabled before the filters are told about
				// the selection.
				if (_cmPreviewDocView.HasItems)
				{
					for (int counter = 0; counter < _cmPreviewDocView.Items.Count; counter++)
					{
						(_cmPreviewDocView.Items[counter] as UIElement).IsEnabled = false;
					}
				}
				// With no selection the result is S_OK without any call. Otherwise it is S_OK only
				// when the filters accept the notification, and the default code is kept on
				// failure.
				if (_gpPageSelectedElements == null || !GPResult.FAILED(_igpUICommunicator.NotifyElementsSelectionToFilters(_gpPageSelectedElements)))
				{
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "NotifyToFilter(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		//Loading
		void OnZalviDorUI_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// If the cost query fails, nothing below is wired and the handler stays
				// subscribed, because the unsubscription at the end is never reached, so the next
				// Loaded event tries again.
				if (GPResult.FAILED(_igpUICommunicator.GetPrinterCost(string.Empty, ref _strCurrency, out _dPersheetCost, out _dColorInkCost, out _dBWInkCost)))
				{
					return;
				}
				this.LabelGPCostValue();

				homeViewControl.IsHomeView = _bIsHomeView;
				this.toolBar.Loaded += OnTopBarLoaded;
				this.toolBar.ucCombocontrol.combo_Items.SelectionChanged += new SelectionChangedEventHandler(TargetPrinter_SelectionChanged);
				this.homeViewControl.scrollViewer.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(OnscrollViewer_PreviewMouseWheel);
				this.pagesdockWindow.PagesDockBorder.MouseDown += new MouseButtonEventHandler(OnPagesDockBorder_MouseDown);
				this.pagesdockWindow.scrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollViewer_ScrollChanged);

				// The splitter is built in code and only added to pageViewGrid when the pages dock
				// is opened (OnPagesDockBorder_MouseDown, SetHomeViewToPageView).
				_gridsplitterPagesDockWindow = new GridSplitter();
				_gridsplitterPagesDockWindow.FocusVisualStyle = null;
				_gridsplitterPagesDockWindow.IsTabStop = false;
				_gridsplitterPagesDockWindow.VerticalAlignment = VerticalAlignment.Stretch;
				_gridsplitterPagesDockWindow.HorizontalAlignment = HorizontalAlignment.Right;
				_gridsplitterPagesDockWindow.Background = Brushes.Transparent;
				_gridsplitterPagesDockWindow.Width = 3;
				Panel.SetZIndex(_gridsplitterPagesDockWindow, 1);

				_gridsplitterPagesDockWindow.DragDelta += new DragDeltaEventHandler(pagesGridsplitter_DragDelta);
				_gridsplitterPagesDockWindow.DragCompleted += new DragCompletedEventHandler(pagesGridsplitter_DragCompleted);
				_gridsplitterPagesDockWindow.PreviewKeyDown += new KeyEventHandler(pagesGridsplitter_PreviewKeyDown);

				// The one slider raises separate events for home-view and page-view zoom; both
				// "started" events route to ZoomValueChangingStarted for keyboard stepping.
				this._sldZoomslider = new GPSlider(this);
				this._sldZoomslider.HomeViewZoomValueChangingStarted += new EventHandler(ZoomValueChangingStarted);
				this._sldZoomslider.HomeViewZoomValueChanging += new ZoomValueChangedDel(OnHomeViewChanging);
				this._sldZoomslider.HomeViewZoomValueChanged += new EventHandler(OnHomeViewValueChanged);
				this._sldZoomslider.PageViewZoomValueChangingStarted += new EventHandler(ZoomValueChangingStarted);
				this._sldZoomslider.PageViewZoomValueChanging += new ZoomValueChangedDel(OnPageViewChanging);
				this._sldZoomslider.PageViewZoomValueChanged += new EventHandler(OnPageViewValueChanged);

				// The width comes from the extent and the height from the actual height; both feed
				// the home zoom range.
				_dHomeScrollExtentWidth = this.homeViewControl.scrollViewer.ExtentWidth;
				_dHomeScrollExtentHeight = this.homeViewControl.scrollViewer.ActualHeight;

				if (true == this._bIsHomeView)
				{
					// Smallest home zoom, so that five pages fit across, passed as the first
					// argument of SetHomeView. With width 750: (750-198)/5 = 110.4.
					double dVerticalOffset = (_dHomeScrollExtentWidth - this._spaceForMaximumFivePages) / (double)5;
					// Largest zoom, so that two pages fit across: (750-96)/2 = 327.
					double dMaxZoom = (_dHomeScrollExtentWidth - this._spaceForMinimumTwoPages) / (double)2;

					// In a short, wide viewer the height limits zoom instead. With height 300 and
					// width 750, 600 < 750, so max becomes 290. The slider starts at this maximum.
					if (_dHomeScrollExtentHeight * 2 < _dHomeScrollExtentWidth)
					{
						dMaxZoom = _dHomeScrollExtentHeight - 10d;
					}

					if (GPResult.FAILED(this._sldZoomslider.SetHomeView(dVerticalOffset, dMaxZoom, dMaxZoom)))
					{
						return;
					}
				}

				mainGrid.PreviewMouseMove += new MouseEventHandler(mainGrid_PreviewMouseMove);
				mainGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(mainGrid_PreviewMouseLeftButtonUp);
				mainGrid.PreviewMouseDown += new MouseButtonEventHandler(mainGrid_PreviewMouseDown);

				this.docPageViewerScrollViewer.ScrollChanged += new ScrollChangedEventHandler(OndocPageViewerScrollViewer_ScrollChanged);
				this.docPageViewerScrollViewer.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(OndocPageViewerScrollViewer_PreviewMouseWheel);
				this.docPageViewerScrollViewer.PreviewMouseLeftButtonDown += docPageViewerScrollViewer_PreviewMouseLeftButtonDown;
				this.docPageViewerScrollViewer.LostFocus += docPageViewerScrollViewer_LostFocus;

				this.docPageViewer.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OndocPageViewer_PreviewMouseLeftButtonUp);
				this.docPageViewer.PreviewMouseRightButtonUp += new MouseButtonEventHandler(
																														OndocPageViewer_PreviewMouseRightButtonUp);
				this.docPageViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OndocPageViewer_PreviewMouseLeftButtonDown);
				this.docPageViewer.PreviewMouseMove += new MouseEventHandler(OndocPageViewer_PreviewMouseMove);

				System.Windows.Controls.Grid parent = this.Parent as Grid;
				Window parentWindow = Application.Current.MainWindow;
				// Key handlers go on the main window so that shortcuts work wherever focus is in
				// the window.
				parentWindow.PreviewKeyDown += OnPreviewUI_KeyDown;
				parentWindow.KeyUp += OnPreviewUI_KeyUp;
				parentWindow.StateChanged += mainWindow_StateChanged;
				this.SizeChanged += new SizeChangedEventHandler(PreviewUI_SizeChanged);
				SetProgressbar();
				// BeginInvoke on the delegate runs PopulateReportSummary on a thread-pool thread.
				// The method marshals its result back to the status bar's dispatcher itself.
				ReportSummary reportSummary = new ReportSummary(PopulateReportSummary);
				reportSummary.BeginInvoke(null, null);

				homeViewControl.PageViewMenuItem.Click += CM_PageView_Click;
				homeViewControl.PrintMenuItem.Click += CM_PrintSelectedPage_Click;
				homeViewControl.HomeViewContextMenu.Closed += CM_HomeViewListBox_Closed;
				toolBar.ucsplitButtonControl.comboQuality.SelectionChanged += comboQuality_SelectionChanged;
				toolBar.ucsplitButtonControl.comboQuality.DropDownOpened += OncomboQuality_DropDownOpened;
				toolBar.ucCombocontrol.combo_Items.PreviewMouseLeftButtonDown += Oncombo_Items_MouseLeftButtonDown;
				toolBar.ucCombocontrol.ComboDuplex.PreviewMouseLeftButtonDown += OnComboDuplex_PreviewMouseLeftButtonDown;
				toolBar.ucCombocontrol.ComboDuplex.SelectionChanged += ComboDuplex_SelectionChanged;

				if (false == bIsMetadataOverrided)
				{
					// Lowers the default frame rate of all timelines to 25. OverrideMetadata
					// throws if repeated for the same type, so the flag stops this instance from
					// calling it twice.
					Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata() { DefaultValue = 25 });
					bIsMetadataOverrided = true;
				}
				toolBar.numericUpDown.txtNumber.TextChanged += txtNumber_TextChanged;
				toolBar.ucCollate.LostFocus += ucCollate_LostFocus;
				toolBar.btnSettings.Click += btnSettings_Click;
				// Shares the pages dock's data context so bindings in this control see the same
				// data.
				this.DataContext = pagesdockWindow.DataContext;
				ApplyingStyleAndColorsInToolBar();
				// Unsubscribes so that later Loaded events, for example after reparenting, do not
				// wire every handler twice.
				this.Loaded -= OnZalviDorUI_Loaded;
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnZalviDorUI_Loaded(..) " + ex.ToString());
			}

		}

		void docPageViewerScrollViewer_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// Leaving the page's scroll viewer discards the tracker and any element selection.
				GPResult.FAILED(RemoveSelection());
			}
			catch (Exception ex)
			{
				GPResult.LogException("docPageViewerScrollViewer_LostFocus(...) : " + ex.ToString());
			}
		}

		public GPResult WindowContentRenderedCallback(object sender, System.EventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Taken with the same lock as SetTargetPrinter and the pipeline methods, so none
				// of them can store a deferred flag between setting _bContentRendered and
				// replaying.
				lock (_UILoadSimulationlock)
				{
					// Replays in order: printer list first, then pipeline start, then pipeline
					// finish. The finish step enables the toolbar after the start step has
					// restored copies and collation.
					_bContentRendered = true;
					if (_gpDefPrinterInfo != null && GPResult.FAILED(this.SetTargetPrinter(_gpDefPrinterInfo)))
					{
						// An early return here leaves gpResult with its default code and skips the
						// remaining replays.
						return gpResult;
					}
					if (true == _bIsPipeLineStarted && GPResult.FAILED(PrintPipelineStarted()))
					{
						return gpResult;
					}
					if (true == _bIsPipeLineFinished && GPResult.FAILED(PrintPipelineFinished()))
					{
						return gpResult;
					}
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "WindowContentRenderedCallback(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		void ucCollate_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_igpUICommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
				{
					// Stores the nullable IsChecked value directly; DispatchPipelineStarted reads
					// it back through Convert.ToBoolean.
					_igpUICommunicator.PropertyBag["GPPBCOLLATE"] = this.toolBar.ucCollate.chkCollate.IsChecked;
				}
				else
				{
					_igpUICommunicator.PropertyBag.Add("GPPBCOLLATE", this.toolBar.ucCollate.chkCollate.IsChecked);
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("ucCollate_LostFocus(...) :- " + ex.ToString());
			}
		}

		void txtNumber_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				// Reads the copies value from the box and mirrors it into the property bag.
				toolBar.numericUpDown.GetCopies(out _unCopies);
				if (_igpUICommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
				{
					_igpUICommunicator.PropertyBag["GPPBCOPIES"] = _unCopies;
				}
				else
				{
					_igpUICommunicator.PropertyBag.Add("GPPBCOPIES", _unCopies);
				}
				// Collation only applies to several copies. For example "3" enables the checkbox
				// and "1" disables it.
				if (1 < _unCopies)
				{
					this.toolBar.ucCollate.chkCollate.IsEnabled = true;
				}
				else
				{
					this.toolBar.ucCollate.chkCollate.IsEnabled = false;
				}
				LabelGPCostValue();
			}
			catch (Exception ex)
			{
				GPResult.LogException("txtNumber_TextChanged(...) :- " + ex.ToString());
			}
		}

		void btnClose_Click(object sender, RoutedEventArgs e)
		{
			CloseDefaultBWPopUpWnd();
		}

		void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The configuration program is looked for next to the executing assembly, and the
				// path is normalized before the existence check.
				string strFullFilePath = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "gpcnfg01.exe");
				strFullFilePath = System.IO.Path.GetFullPath(strFullFilePath);
				if (!System.IO.File.Exists(strFullFilePath))
				{
					GPResult.LogError("Config Application is missing.");
					return;
				}
				// If the popup was never created the program starts at once. Otherwise the popup
				// is closed first, and the program starts only if closing succeeded.
				if (null == _popup || !GPResult.FAILED(CloseDefaultBWPopUpWnd()))
				{
					System.Diagnostics.Process.Start(strFullFilePath, "@102");
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("btnSettings_Click(...) :- " + ex.ToString());
			}
		}

		private void ComboDuplex_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedTargetPrinterInfo returns the host's default printer before rendering and
			// the toolbar's choice afterwards. Short-edge and long-edge both count as duplex.
			if (EDuplexMode.eDuplexMode_ShortEdge == this.SelectedTargetPrinterInfo.eDuplexMode
						|| EDuplexMode.eDuplexMode_LongEdge == this.SelectedTargetPrinterInfo.eDuplexMode)
			{
				_bIsDuplex = true;
			}
			else
			{
				_bIsDuplex = false;
			}
			LabelGPCostValue();
		}
		#region ZoomSlider & its HomeViewZoom Events
		private void ZoomValueChangingStarted(object sender, System.EventArgs e)
		{
			// Tells the next changing handler (home or page) to apply one keyboard-sized step.
			_bChkSliderKeyDown = true;
		}

		void DocumentPaginator_PagesChanged(object sender, PagesChangedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				IGPCustomListBoxItem gpSelectedCustomItem = (pagesdockWindow.ListBoxPagesDock.SelectedItem as IGPCustomListBoxItem);
				if (null != borderDocpageview)
				{
					// Removed pages get a 2-pixel reddish border and the removed overlay.
					// lblRemoved.Uid carries the removal description that decides whether the
					// description border shows.
					if (null != gpSelectedCustomItem && true == gpSelectedCustomItem.IsPageRemoved)
					{
						borderDocpageview.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EC7074"));
						borderDocpageview.BorderThickness = new Thickness(2);
						this.PageRemovedBlackBorder.Visibility = Visibility.Visible;
						this.lblRemoved.Visibility = Visibility.Visible;
						lblRemoved.Uid = gpSelectedCustomItem.PageRemovedDescription;
					}
					else
					{
						borderDocpageview.BorderBrush = _docPageViewBorderBrush;
						borderDocpageview.BorderThickness = new Thickness(1);
						this.PageRemovedBlackBorder.Visibility = Visibility.Hidden;
						this.lblRemoved.Visibility = Visibility.Hidden;
					}
				}
				// m_RemovedLabelBorder is found lazily in MakeLisBoxItemSettings, so it can still
				// be null here.
				if (null != m_RemovedLabelBorder)
				{
					if (string.IsNullOrEmpty(lblRemoved.Uid))
					{
						m_RemovedLabelBorder.Visibility = Visibility.Collapsed;
					}
					else
					{
						m_RemovedLabelBorder.Visibility = Visibility.Visible;
					}
				}
				// Any selection on the old page content is discarded.
				GPResult.FAILED(RemoveSelection());
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "DocumentPaginator_PagesChanged :-" + ex.ToString();
			}
		}

		void PreviewUI_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				System.Windows.Controls.ToolBar toolBar = this.toolBar.topToolBar;
				var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
				ToggleButton toggleButton = toolBar.Template.FindName("OverflowButton", toolBar) as ToggleButton;

				// Only shows the overflow area here; hiding it happens in
				// ApplyingStyleAndColorsInToolBar.
				if (toggleButton.IsEnabled)
				{
					overflowGrid.Visibility = Visibility.Visible;
				}

				// Resizing moves the page, so the selection drawn over it is discarded.
				GPResult.FAILED(RemoveSelection());
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_SizeChanged :-" + ex.ToString();
			}
		}

		void ApplyingStyleAndColorsInToolBar()
		{
			GPResult gpResult = new GPResult();
			try
			{
				System.Windows.Controls.ToolBar toolBar = this.toolBar.topToolBar;
				// Reaches into the ToolBar template by part name. If the template lacks a part,
				// the casts or dereferences throw and the catch records the exception.
				var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
				ToggleButton toggleButton = toolBar.Template.FindName("OverflowButton", toolBar) as ToggleButton;

				if (!toggleButton.IsEnabled)
				{
					overflowGrid.Visibility = Visibility.Collapsed;
				}
				else
				{
					overflowGrid.Visibility = Visibility.Visible;
				}


				System.Windows.Controls.Primitives.Popup popup = toolBar.Template.FindName("OverflowPopup", toolBar) as System.Windows.Controls.Primitives.Popup;
				// Assumes the overflow popup's child is a decorator whose child is the border
				// around the overflow panel.
				System.Windows.Controls.Border popupbBorder = ((popup.Child as Decorator).Child) as System.Windows.Controls.Border;
				ToolBarOverflowPanel popupToolBarOverflowpanel = popupbBorder.Child as ToolBarOverflowPanel;
				popupToolBarOverflowpanel.Margin = new Thickness(10, 2, 10, 2);
				toggleButton.Style = this.toolBar.FindResource("ToggleButtonStyle") as Style;
				toggleButton.FocusVisualStyle = this.toolBar.FindResource("FocusVisualStyleForViewButton") as Style;
				popupbBorder.Background = this.toolBar.FindResource("BackgroundColor") as LinearGradientBrush;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "ApplyingStyleAndColorsInToolBar :- " + ex.ToString();
			}
		}

		void mainWindow_StateChanged(object sender, EventArgs e)
		{
			try
			{
				// Only reacts when this control sits in a Grid directly inside a Window.
				Grid parent = this.Parent as Grid;
				if (null != parent)
				{
					System.Windows.Window parentWindow = parent.Parent as System.Windows.Window;
					if (null != parentWindow)
					{
						if (System.Windows.WindowState.Minimized == parentWindow.WindowState)
						{
							homeViewControl.MakeViewChange();
						}
					}
				}
				// Every window state change discards the page selection.
				GPResult.FAILED(this.RemoveSelection());
			}
			catch (System.Exception ex)
			{
				GPResult.LogException(ex.Message);
			}
		}

		private void mainGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// A press anywhere outside the popup closes it.
				if (true == _bIsPopupShown && !_popup.IsMouseOver)
				{
					CloseDefaultBWPopUpWnd();
				}

				pagesdockWindow.IsPageMouseDown = false;
				// Starts true and is set to false for presses that must keep the selection: scroll
				// bar and slider parts, or a right press inside the current selection.
				bool isDocViewRelated = true;
				// isDocViewRelated false indicates that docviewer is removed or doc content is updated
				if (e.OriginalSource is Border)
				{
					Border source = e.OriginalSource as Border;
					// Slider repeat buttons, and scroll-bar buttons or thumbs of a scroll viewer
					// whose parent is a Grid, are treated as not touching the document.
					if (source.TemplatedParent is RepeatButton)
					{
						RepeatButton parent = source.TemplatedParent as RepeatButton;
						if (parent.TemplatedParent is Slider)
						{
							isDocViewRelated = false;
						}
						else if (parent.TemplatedParent is ScrollBar)
						{
							ScrollBar scrollbar = parent.TemplatedParent as ScrollBar;
							if (scrollbar.TemplatedParent is ScrollViewer)
							{
								ScrollViewer docPageViewScroll = scrollbar.TemplatedParent as ScrollViewer;
								if (docPageViewScroll.Parent is Grid)
								{
									isDocViewRelated = false;
								}
							}
						}
					}
					else if (source.TemplatedParent is Thumb)
					{
						Thumb thumb = source.TemplatedParent as Thumb;
						if (thumb.TemplatedParent is ScrollBar)
						{
							ScrollBar scrollbar = thumb.TemplatedParent as ScrollBar;

							if (scrollbar.TemplatedParent is ScrollViewer)
							{
								ScrollViewer docPageViewScroll = scrollbar.TemplatedParent as ScrollViewer;
								if (docPageViewScroll.Parent is Grid)
								{
									isDocViewRelated = false;
								}
							}
						}
					}

				}
				else if (e.OriginalSource is System.Windows.Shapes.Path)
				{
					// Arrow glyphs of scroll-bar repeat buttons also keep the selection.
					System.Windows.Shapes.Path source = e.OriginalSource as System.Windows.Shapes.Path;
					if (source.TemplatedParent is RepeatButton)
					{
						RepeatButton parent = source.TemplatedParent as RepeatButton;
						if (parent.TemplatedParent is ScrollBar)
						{
							isDocViewRelated = false;
						}
					}
				}
				else if (e.OriginalSource is Ellipse)
				{
					isDocViewRelated = false;
				}

				if (isDocViewRelated)
				{
					// A right press keeps the selection when it lands inside it, so the context
					// menu can act on it.
					if (MouseButtonState.Pressed == e.RightButton)
					{
						if (!this.m_RubberbandAdorner.IsTracker)
						{
							// Without a tracker, the selection kept is one clicked element. The
							// press is converted to fixed-page coordinates and tested against that
							// element's outline.
							if (m_RubberbandAdorner.lstRect.Count == 1)
							{
								Point pClickPoint = e.GetPosition(this.docPageViewer);
								// With a viewer 1200 wide and a fixed page 816 wide, a press at X
								// = 300 maps to 300 * 816 / 1200 = 204, whatever the base size is.
								pClickPoint.X = pClickPoint.X / (docPageViewer.ActualWidth / this._pBaseDocWidthHeight.X);
								pClickPoint.Y = pClickPoint.Y / (docPageViewer.ActualHeight / this._pBaseDocWidthHeight.Y);
								pClickPoint.X = (this._pFixedPageWidthHeight.X / this._pBaseDocWidthHeight.X) * pClickPoint.X;
								pClickPoint.Y = (this._pFixedPageWidthHeight.Y / this._pBaseDocWidthHeight.Y) * pClickPoint.Y;
								bool bIsFound;
								if (GPResult.FAILED(gpResult = RectContainsPoint(m_RubberbandAdorner.lstRect[0], pClickPoint, out bIsFound)))
								{
									return;
								}
								if (bIsFound)
								{
									isDocViewRelated = false;
								}
							}
						}
						else if (m_RubberbandAdorner.Tracker.Contains(e.GetPosition(docPageViewer)))
						{
							isDocViewRelated = false;
						}
					}
					else
					{
						// Any other press (left or middle) drops the tracker and outlines.
						// eTrackerRemoved makes the following left-up only reset state.
						if (this.m_RubberbandAdorner.IsTracker)
						{
							this._prevAction = PreviousAction.eTrackerRemoved;
							this._bIsTrackerOn = false;
						}
						m_RubberbandAdorner.RemoveTrackerRect();
						m_RubberbandAdorner.RemoveSelectionRects();
					}

				}
				// Still true here means the press touched the document and is outside any
				// selection, so the selection is cleared.
				if (isDocViewRelated)
				{
					GPResult.FAILED(RemoveSelection());
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "mainGrid_PreviewMouseDown(...) :- " + ex.ToString();
			}
		}

		private void mainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Back to the (0,0) sentinel, so further moves without a new press draw nothing.
				_pClickPoint = new Point(0, 0);
				if (mainGrid.IsMouseCaptured)
				{
					// Ends the capture DrawTracker took when the drag began.
					mainGrid.ReleaseMouseCapture();
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "mainGrid_PreviewMouseLeftButtonUp(...) :- " + ex.ToString();
			}
		}

		private void mainGrid_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Drags with Ctrl pressed pan instead, and drags that start on a Thumb or
				// RepeatButton belong to scroll bars, so neither builds a tracker.
				if (false == System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)
					&& false == System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)
					&& Mouse.LeftButton == MouseButtonState.Pressed
					&& "Thumb" != e.OriginalSource.GetType().Name
					&& "RepeatButton" != e.OriginalSource.GetType().Name)
				{
					Point currentPoint = e.GetPosition(docPageViewer);
					// A drag only counts once a press point has been recorded and the pointer has
					// left it.
					if (currentPoint != _pClickPoint && new Point(0, 0) != _pClickPoint)
					{
						if (!this._pCurrPointOld.Equals(currentPoint))
						{
							this._pCurrPointOld = currentPoint;
							Rect trackerRect;
							if (!GPResult.FAILED(gpResult = DrawTracker(currentPoint, out trackerRect)))
							{
								// A new root with Value 1 is built on each move, so the selection
								// is recomputed from scratch for the current rectangle.
								GPElementIndex Root = new GPElementIndex();
								Root.Value = 1;
								m_RubberbandAdorner.RemoveSelectionRects();
								if (!GPResult.FAILED(gpResult = GetInsideElements(trackerRect, Root)))
								{
									// PageNumber is the zero-based page index; the selection uses
									// a one-based page number.
									this._gpPageSelectedElements = new GPPageSelectedElements((uint)(docPageViewer.PageNumber + 1), Root);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "mainGrid_PreviewMouseMove(...) :- " + ex.ToString();
			}
		}

		private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// While the pipeline is still running, scrolling the dock recomputes thumbnail
				// sizes, since new pages may have arrived.
				if (false == this._bIsDispatchPipeLineFinished)
				{
					GPResult.FAILED(gpResult = SetVisibleWidthHeight());
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "scrollViewer_ScrollChanged(...) :- " + ex.ToString();
			}
		}

		private void docPageViewerScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				docPageViewerScrollViewer.Focus();
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "docPageViewerScrollViewer_PreviewMouseLeftButtonDown(...) :- " + ex.ToString();
			}
		}

		public void TargetPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// AddedItems is empty when the selection is cleared; then only the labels are
				// refreshed, with the previous costs.
				if (e.AddedItems.Count > 0)
				{
					PrinterInfoCol printerOption = (PrinterInfoCol)e.AddedItems[0];
					string strPrinterName = printerOption.PrinterInfo.strPrinterUniqueName;
					if (GPResult.FAILED(gpResult = _igpUICommunicator.GetPrinterCost(strPrinterName, ref _strCurrency, out _dPersheetCost, out _dColorInkCost, out _dBWInkCost)))
					{
						return;
					}
				}
				this.LabelGPCostValue();
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "TargetPrinter_SelectionChanged(...) :- " + ex.ToString();
			}
		}

		private void OnPreviewUI_KeyDown(object sender, KeyEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Ctrl+P prints unless the blocking canvas is still shown (loading) or the print
				// button is disabled.
				if (ModifierKeys.Control == Keyboard.Modifiers && Key.P == e.Key)
				{
					if (mainGrid.Children.Contains(canvasBlockUI) || !toolBar.ucsplitButtonControl.printButton.IsEnabled)
					{
						return;
					}
					toolBar.ucsplitButtonControl.printButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, toolBar.ucsplitButtonControl.printButton));
				}
				// Ctrl+Alt+P raises the hidden "print all" button's Click event.
				if ((ModifierKeys.Alt | ModifierKeys.Control) == Keyboard.Modifiers && Key.P == e.Key)
				{
					_btnPrintAll.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, _btnPrintAll));
				}
				if (Key.P == e.Key && (ModifierKeys.Control | ModifierKeys.Shift) == Keyboard.Modifiers && toolBar.ucsplitButtonControl.printButton.IsEnabled)
				{
					// Refreshes the filter controls first so that the "print selected" item's
					// enabled state is current.
					homeViewControl.UpdateFilterControls();
					if (!toolBar.ucsplitButtonControl.comboItemPrintSelected.IsEnabled)
					{
						return;
					}
					// In home view there must be selected thumbnails. In page view the current
					// page is printed. The print is queued at Input priority.
					if (_bIsHomeView)
					{
						if (homeViewControl.lstOfImages.SelectedItems.Count > 0)
						{
							this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ZeroParameterCallDelegate(RaiseSelectedPagesPrint));
						}
					}
					else
					{
						this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ZeroParameterCallDelegate(RaiseSelectedPagesPrint));
					}
				}

				if (true == _bIsPopupShown && !_popup.IsMouseOver)
				{
					CloseDefaultBWPopUpWnd();
				}

				// Until loading finishes, every key after the print shortcuts is marked handled,
				// so navigation keys do nothing.
				if (!_bIsDispatchPipeLineFinished)
				{
					e.Handled = true;
					return;
				}

				// Ctrl+V in a text box is left alone.
				if (!(e.OriginalSource is TextBox && Key.V == e.Key && ModifierKeys.Control == Keyboard.Modifiers))
				{
					int nTabIndex = KeyboardNavigation.GetTabIndex(e.OriginalSource as UIElement);
					// Pressing Ctrl outside a text box, with no drag in progress, prepares panning
					// in page view or focuses the thumbnail list in home view.
					if ((Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
						&& !(e.OriginalSource is TextBox)
						&& Mouse.LeftButton != MouseButtonState.Pressed)
					{
						_bCtrlKeyPressed = true;
						if (false == _bIsHomeView)
						{
							IInputElement ie = docPageViewer.InputHitTest(Mouse.GetPosition(docPageViewer));
							// No hit on the page means the pointer is not over it, so the cursor
							// is left unchanged.
							if (ie == null)
							{
								return;
							}
							//Changing the Cursor while CTRL key pressed.
							StreamResourceInfo strResCusrIColorPathma = Application.GetResourceStream(new Uri("Pack://application:,,,/GPPresentation;Component/Images/openhand.cur", UriKind.RelativeOrAbsolute));
							Cursor panCur;
							panCur = new System.Windows.Input.Cursor(strResCusrIColorPathma.Stream);
							docPageViewerScrollViewer.Cursor = panCur;
						}
						else
						{
							this.homeViewControl.lstOfImages.Focus();
						}
					}
					else if ((false == _bIsHomeView) && (Key.Tab == e.Key))
					{
						// Tab from the dock list, tab index 16, the page scroll viewer or the
						// splitter jumps back to the print button. Shift+Tab keeps the default
						// order.
						if (e.OriginalSource is ListBox || 16 == nTabIndex || e.OriginalSource is ScrollViewer || e.OriginalSource is GridSplitter)
						{
							if (Keyboard.IsKeyDown(Key.LeftShift))
							{
								e.Handled = false;
								return;
							}
							this.toolBar.ucsplitButtonControl.printButton.Focus();
							e.Handled = true;
							return;
						}
					}
					else
					{
						// Tab and arrow keys everywhere else get toolbar-specific focus moves.
						if (Key.Tab == e.Key || Key.Left == e.Key || Key.Right == e.Key || Key.Up == e.Key || Key.Down == e.Key)
						{
							if (GPResult.FAILED(gpResult = SetTabIndexOnCombo(e)))
							{
								return;
							}
						}
						else if (_bIsHomeView)
						{
							// Ctrl+A selects every thumbnail in home view.
							if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
							{
								if (System.Windows.Input.Keyboard.IsKeyDown(Key.A))
								{
									this.homeViewControl.lstOfImages.SelectAll();
								}
							}
						}
					}
					// Delete in page view asks the filters to act on the current selection; the
					// true flag tells them the request came from the Delete key.
					if (!_bIsHomeView && Keyboard.IsKeyDown(Key.Delete))
					{
						if (!_igpUICommunicator.PropertyBag.ContainsKey("GPElementRemovalThroughDelKey"))
						{
							_igpUICommunicator.PropertyBag.Add("GPElementRemovalThroughDelKey", true);
						}
						else
						{
							_igpUICommunicator.PropertyBag["GPElementRemovalThroughDelKey"] = true;
						}
						GPResult.FAILED(NotifyToFilter());
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OnPreviewUI_KeyDown(..) :- " + ex.ToString();
			}
		}

		private GPResult SetTabIndexOnCombo(KeyEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Tab indexes identify toolbar controls. Down on an index whose combo is closed
				// opens it, and Tab while one of those combos is open is swallowed, so focus stays
				// in the list.
				int nTabIndex = KeyboardNavigation.GetTabIndex(e.OriginalSource as UIElement);

				if (1 == nTabIndex && Key.Down == e.Key && !(this.toolBar.ucsplitButtonControl.comboQuality.IsDropDownOpen))
				{
					this.toolBar.ucsplitButtonControl.comboQuality.IsDropDownOpen = true;
				}
				else if (Key.Tab == e.Key && this.toolBar.ucsplitButtonControl.comboQuality.IsDropDownOpen)
				{
					e.Handled = true;
				}
				else if (4 == nTabIndex && Key.Down == e.Key && !(this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen))
				{
					this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen = true;
				}
				else if (Key.Tab == e.Key && this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen)
				{
					e.Handled = true;
				}
				else if (5 == nTabIndex && Key.Down == e.Key && !(this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen))
				{
					this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen = true;
				}
				else if (Key.Tab == e.Key && this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen)
				{
					e.Handled = true;
				}
				else if (15 == nTabIndex && Key.Down == e.Key && !(this.toolBar.uchelp.comboHelp.IsDropDownOpen))
				{
					this.toolBar.uchelp.comboHelp.IsDropDownOpen = true;
				}
				else if (Key.Tab == e.Key && this.toolBar.uchelp.comboHelp.IsDropDownOpen)
				{
					e.Handled = true;
				}

				else if (Key.Right == e.Key)
				{
					if (0 == nTabIndex)
					{
						this.toolBar.ucsplitButtonControl.comboQuality.Focus();
						e.Handled = true;
					}
					else if (1 == nTabIndex)
					{
						this.toolBar.numericUpDown.txtNumber.Focus();
						e.Handled = true;
					}
					else if (2 == nTabIndex)
					{
					}
					else if (3 == nTabIndex)
					{
						this.toolBar.ucCombocontrol.combo_Items.Focus();
						e.Handled = true;
					}
					else if (4 == nTabIndex)
					{
						this.toolBar.ucCombocontrol.ComboDuplex.Focus();
						e.Handled = true;
					}
					else if (5 == nTabIndex)
					{
						if (!this.toolBar.ucColorMode.rbBW.IsEnabled)
						{
							this.toolBar.ucPdf.Focus();
						}
						else
						{
							this.toolBar.ucColorMode.rbBW.Focus();
						}
						e.Handled = true;
					}
					else if (6 == nTabIndex)
					{
						if (!this.toolBar.ucColorMode.rbBW.IsEnabled)
						{
							this.toolBar.ucPdf.Focus();
						}
						else
						{
							this.toolBar.ucColorMode.rbColor.Focus();
						}
						e.Handled = true;
					}
					else if (14 == nTabIndex)
					{
						this.toolBar.uchelp.comboHelp.Focus();
						e.Handled = true;
					}
					else if (15 == nTabIndex)
					{
						e.Handled = true;
					}
				}
				else if (Key.Left == e.Key)
				{
					if (0 == nTabIndex)
					{
						e.Handled = true;
					}
					else if (1 == nTabIndex)
					{
						this.toolBar.ucsplitButtonControl.printButton.Focus();
						e.Handled = true;
					}
					else if (2 == nTabIndex)
					{
					}
					else if (3 == nTabIndex)
					{
						this.toolBar.numericUpDown.txtNumber.Focus();
						e.Handled = true;
					}
					else if (4 == nTabIndex)
					{
						if (this.toolBar.ucCollate.chkCollate.IsEnabled)
						{
							this.toolBar.ucCollate.chkCollate.Focus();
						}
						else
						{
							this.toolBar.numericUpDown.txtNumber.Focus();
						}
						e.Handled = true;
					}
					else if (5 == nTabIndex)
					{
						this.toolBar.ucCombocontrol.combo_Items.Focus();
						e.Handled = true;
					}
					else if (6 == nTabIndex)
					{
						this.toolBar.ucCombocontrol.ComboDuplex.Focus();
						e.Handled = true;
					}
					else if (7 == nTabIndex)
					{
						if (!this.toolBar.ucColorMode.rbBW.IsEnabled)
						{
							this.toolBar.ucCombocontrol.ComboDuplex.Focus();
						}
						else
						{
							this.toolBar.ucColorMode.rbBW.Focus();
						}
						e.Handled = true;
					}
					else if (8 == nTabIndex)
					{
						if (!this.toolBar.ucColorMode.rbBW.IsEnabled)
						{
							this.toolBar.ucCombocontrol.ComboDuplex.Focus();
						}
						else
						{
							this.toolBar.ucColorMode.rbColor.Focus();
						}
						e.Handled = true;
					}
					else if (13 == nTabIndex)
					{
						this.toolBar.ucZoomControl.sliderZoom.Focus();
						e.Handled = true;
					}
					else if (14 == nTabIndex)
					{
						this.toolBar.btnSettings.Focus();
						e.Handled = true;
					}
					else if (15 == nTabIndex && !(this.toolBar.uchelp.comboHelp.IsDropDownOpen))
					{
						this.toolBar.btnReport.Focus();
						e.Handled = true;
					}
				}
				else if (Key.Up == e.Key || Key.Down == e.Key)
				{
					if (6 == nTabIndex)
					{
						this.toolBar.ucColorMode.rbColor.Focus();
						e.Handled = true;
					}
					else if (7 == nTabIndex)
					{
						this.toolBar.ucColorMode.rbBW.Focus();
						e.Handled = true;
					}
					else if (15 == nTabIndex)
					{
						this.toolBar.uchelp.comboHelp.Focus();
						e.Handled = true;
					}
					else if (!this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen
						&& !this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen
						&& !this.toolBar.ucsplitButtonControl.comboQuality.IsDropDownOpen
						&& !this.toolBar.uchelp.comboHelp.IsDropDownOpen && 12 != nTabIndex
						&& !(e.OriginalSource is ListBoxItem)
						&& !(e.OriginalSource is ListBox)
						&& !(e.OriginalSource is TextBox) && _bIsHomeView)
					{
						e.Handled = true;
					}
					else if (!this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen
						&& !this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen
						&& !this.toolBar.ucsplitButtonControl.comboQuality.IsDropDownOpen
						&& !this.toolBar.uchelp.comboHelp.IsDropDownOpen && 12 != nTabIndex
						&& !_bIsHomeView
						&& !(e.OriginalSource is ListBoxItem)
						&& !(e.OriginalSource is ListBox)
						&& !(e.OriginalSource is TextBox)
						&& !(e.OriginalSource is ScrollViewer))
					{
						e.Handled = true;
					}
				}
				// S_OK means the key was looked at, not that it was handled; e.Handled reports
				// that.
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OnPreviewUI_KeyDown(..) :- " + ex.ToString();
			}
			return gpResult;
		}

		private void OnPreviewUI_KeyUp(object sender, KeyEventArgs e)
		{
			if (Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
			{
				// Releasing Ctrl ends any pan and restores the arrow cursor.
				docPageViewerScrollViewer.Cursor = Cursors.Arrow;
				_bCanScroll = false;
				_bCtrlKeyPressed = false;
			}
		}

		void CM_HomeViewListBox_Closed(object sender, RoutedEventArgs e)
		{
			// The menu click only records the choice. The action runs after the menu has closed,
			// queued at Input priority, so printing or switching views happens with the menu gone.
			if (EHomeViewContextMenuState.ePrintSelectedPages == _eHVContextMenuState)
			{
				_eHVContextMenuState = EHomeViewContextMenuState.eNone;
				this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ZeroParameterCallDelegate(RaiseSelectedPagesPrint));
			}
			else if (EHomeViewContextMenuState.eOpenInPageView == _eHVContextMenuState)
			{
				_eHVContextMenuState = EHomeViewContextMenuState.eNone;
				this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new EventDel(OnPageViewClicked), sender, e);
			}
		}

		void CM_PrintSelectedPage_Click(object sender, RoutedEventArgs e)
		{
			// Acted on in CM_HomeViewListBox_Closed.
			_eHVContextMenuState = EHomeViewContextMenuState.ePrintSelectedPages;
		}

		void CM_PageView_Click(object sender, RoutedEventArgs e)
		{
			_eHVContextMenuState = EHomeViewContextMenuState.eOpenInPageView;
		}

		void comboQuality_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				ComboBox cmbQuality = sender as ComboBox;
				if (null == cmbQuality)
				{
					return;
				}

				// The combo works as a command menu: 0 prints all, 1 prints the selected pages, 3
				// opens printer properties, and 2 does nothing.
				switch (cmbQuality.SelectedIndex)
				{
					case 0:
						_btnPrintAll.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, _btnPrintAll));
						break;
					case 1:
						this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ZeroParameterCallDelegate(RaiseSelectedPagesPrint));
						break;
					case 3:
						_btnPrintProperties.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, _btnPrintProperties));
						break;
				}
				// Resetting to -1 lets the same entry be picked again. The SelectionChanged it
				// raises has index -1, which matches no case.
				cmbQuality.SelectedIndex = -1;
			}
			catch (Exception ex)
			{
				GPResult.LogException("comboQuality_SelectionChanged(...) " + ex.ToString());
			}
		}

		private void OncomboQuality_DropDownOpened(object sender, EventArgs e)
		{
			// Filter controls are refreshed after the drop-down opens, at Normal priority.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ZeroParameterCallDelegate(homeViewControl.UpdateFilterControls));
		}

		void Oncombo_Items_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Clicks on the arrow path, text or the border named "Border" keep default combo
				// behavior. A click on the border named "brd1" toggles the drop-down.
				if (e.OriginalSource is System.Windows.Shapes.Path || e.OriginalSource is TextBlock || (e.OriginalSource is Border && "Border" == (e.OriginalSource as Border).Name))
				{
					e.Handled = false;
					return;
				}
				if (e.OriginalSource is Border && "brd1" == (e.OriginalSource as Border).Name)
				{
					if (!this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen)
					{
						this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen = true;
					}
					else
					{

						this.toolBar.ucCombocontrol.combo_Items.IsDropDownOpen = false;
					}
				}
			}
			catch (Exception)
			{ }
		}

		private void OnComboDuplex_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (e.OriginalSource is System.Windows.Shapes.Path || e.OriginalSource is TextBlock || (e.OriginalSource is Border && "Border" == (e.OriginalSource as Border).Name))
				{
					e.Handled = false;
					return;
				}
				if (e.OriginalSource is Border && "brd1" == (e.OriginalSource as Border).Name)
				{
					if (!this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen)
					{
						this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen = true;
					}
					else
					{

						this.toolBar.ucCombocontrol.ComboDuplex.IsDropDownOpen = false;
					}
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnComboDuplex_PreviewMouseLeftButtonDown() " + ex.ToString());
			}
		}

		void OnTopBarLoaded(object sender, RoutedEventArgs args)
		{
			try
			{
				// The view buttons live in the toolbar's template content, so they are wired only
				// once the toolbar has loaded.
				this.toolBar.ViewAllButton.Click += new RoutedEventHandler(OnHomeViewClicked);
				this.toolBar.PageViewButton.Click += new RoutedEventHandler(OnPageViewClicked);
				args.Handled = true;
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnTopBarLoaded(...) " + ex.ToString());
			}
		}

		void OnPageViewClicked(object sender, RoutedEventArgs eArgs)
		{
			try
			{
				SetHomeViewToPageView();
				eArgs.Handled = true;
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnPageViewClicked(...) " + ex.ToString());
			}
		}

		void OnHomeViewClicked(object sender, RoutedEventArgs eArgs)
		{
			try
			{
				SetPageViewToHomeView();
				eArgs.Handled = true;
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnHomeViewClicked(...) " + ex.ToString());
			}
		}

		void On_sldZoomslider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// During loading, a press on the slider counts as the user choosing a zoom, which
			// stops automatic fitting.
			if (this._bIsHomeView && !this._bIsDispatchPipeLineFinished)
			{
				_bIsUserSetSlider = true;
			}
		}

		void OnHomeViewChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			try
			{
				double dValue = this._sldZoomslider.ZoomValue;
				// One keyboard step is (MaxZoom - MinZoom) / 5. With 110.4 and 327 that is 43.32,
				// so 200 with Right becomes 243.32. Results are clamped to the slider's range.
				if (_bChkSliderKeyDown)
				{
					if (Keyboard.IsKeyDown(Key.Right) || Keyboard.IsKeyDown(Key.Up))
					{
						dValue = this._sldZoomslider.ZoomValue +
						(this._sldZoomslider.MaxZoom - this._sldZoomslider.MinZoom) / this._nSliderSteps;
					}
					else if (Keyboard.IsKeyDown(Key.Left) || Keyboard.IsKeyDown(Key.Down))
					{
						dValue = this._sldZoomslider.ZoomValue -
						(this._sldZoomslider.MaxZoom - this._sldZoomslider.MinZoom) / this._nSliderSteps;
					}

					if (dValue > this._sldZoomslider.MaxZoom)
					{
						dValue = this._sldZoomslider.MaxZoom;
					}
					else if (dValue < this._sldZoomslider.MinZoom)
					{
						dValue = this._sldZoomslider.MinZoom;
					}
					_bChkSliderKeyDown = false;
				}
				MakeHomeZoomChanges(dValue);
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnHomeViewChanging(...): " + ex.ToString());
			}
		}

		void OnPageViewChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			try
			{
				// Page zoom needs a selected dock item, so nothing happens while the dock is
				// empty.
				if (pagesdockWindow.ListBoxPagesDock.Items.Count != 0)
				{
					MakePageZoomChanges();
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnPageViewChanging(...): " + ex.ToString());
			}
		}

		void OnHomeViewValueChanged(object sender, EventArgs e)
		{
			try
			{
				// Any home zoom change during loading counts as user-set.
				if (false == this._bIsDispatchPipeLineFinished)
				{
					_bIsUserSetSlider = true;
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnHomeViewValueChanged(...): " + ex.ToString());
			}
		}

		void OnPageViewValueChanged(object sender, EventArgs e)
		{
			try
			{
				// Saves the new zoom in the current page's Tag so it is restored when that page is
				// shown again.
				GPResult.FAILED(SetPageViewZoomFlags());
			}
			catch (Exception ex)
			{
				GPResult.LogException("PageViewValueChanged(...): " + ex.ToString());
			}
		}

		void OnbrdrZoomslider_MouseLeave(object sender, MouseEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Moves keyboard focus back to the page's scroll viewer.
				docPageViewerScrollViewer.Focus();
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OnbrdrZoomslider_MouseLeave(...) :- " + ex.ToString();
			}
		}

		void OndocPageViewerScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (pagesdockWindow.listboxPagesdock.SelectedItem != null)
				{
					IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.ListBoxPagesDock.SelectedItem as IGPCustomListBoxItem);
					// Slot 2 of the page's Tag ArrayList holds its scroll offset. Point is a
					// struct, so the changed copy must be stored back into the list.
					ArrayList arg = (ArrayList)gpCustomListBoxItem.ContentControl.Tag;
					Point ptOffset = (Point)arg[2];
					ptOffset.X = docPageViewerScrollViewer.HorizontalOffset;
					ptOffset.Y = docPageViewerScrollViewer.VerticalOffset;
					arg[2] = ptOffset;
					gpCustomListBoxItem.ContentControl.Tag = arg;
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("OndocPageViewerScrollViewer_ScrollChanged(...): " + ex.ToString());
			}
		}

		void OndocPageViewerScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			// Ctrl+wheel is handled here so the page does not scroll, and the zoom state is saved.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				e.Handled = true;
				SetPageViewZoomFlags();
			}
		}

		void OndocPageViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Ctrl+press starts a hand pan with a closed-hand cursor. A failure loading the
				// cursor is logged but panning is still enabled.
				if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
				{
					try
					{
						StreamResourceInfo strResCusrIColorPathma = Application.GetResourceStream(new Uri("Pack://application:,,,/GPPresentation;Component/Images/closedhand.cur", UriKind.RelativeOrAbsolute));
						Cursor panCur;
						panCur = new System.Windows.Input.Cursor(strResCusrIColorPathma.Stream);
						docPageViewerScrollViewer.Cursor = panCur;
					}
					catch (Exception ex)
					{
						GPResult.LogException("OndocPageViewer_PreviewMouseLeftButtonDown() " + ex.ToString());
					}
					_bCanScroll = true;
				}
				// Recorded for every press; it is both the pan anchor and the start of a tracker
				// drag.
				_pClickPoint = e.GetPosition(this.docPageViewer);
				_bIsMouseDown = true;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OndocPageViewer_PreviewMouseLeftButtonDown(...) :- " + ex.ToString();
			}
		}

		void OndocPageViewer_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					if (_bCanScroll && Mouse.LeftButton == MouseButtonState.Pressed)
					{
						Point collPt = e.GetPosition(docPageViewer);
						// Positions are relative to the page, which moves as it scrolls. Pressing
						// at X = 100 and moving to 140 lowers the offset by 40, putting the
						// pointer back over 100, so the content follows the pointer.
						double dHorizontalOffSet = docPageViewerScrollViewer.HorizontalOffset - collPt.X + this._pClickPoint.X;
						double dVerticalOffSet = docPageViewerScrollViewer.VerticalOffset - collPt.Y + this._pClickPoint.Y;
						docPageViewerScrollViewer.ScrollToHorizontalOffset(dHorizontalOffSet);
						docPageViewerScrollViewer.ScrollToVerticalOffset(dVerticalOffSet);
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OndocPageViewer_PreviewMouseMove(...) :- " + ex.ToString();
			}
		}

		void OndocPageViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				docPageViewerScrollViewer.Cursor = Cursors.Arrow;
				_bCanScroll = false;
				// A press that dismissed a tracker only resets the marker here and does not select
				// anything.
				if (this._prevAction != PreviousAction.eReset)
				{
					this._prevAction = PreviousAction.eReset;
				}
				else if (!(System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)) && true == this._bIsMouseDown)
				{
					this._bIsMouseDown = false;
					if (mainGrid.IsMouseCaptured)
					{
						mainGrid.ReleaseMouseCapture();
					}
					IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.listboxPagesdock.SelectedItem as IGPCustomListBoxItem);
					// Removed pages do not allow selection.
					if (gpCustomListBoxItem.IsPageRemoved)
					{
						gpResult.ErrorCode = GPResult.E_FAIL;
						return;
					}
					Point ptClick = e.GetPosition(docPageViewer);
					// A drawn tracker means this release ends a drag, so no single element is
					// picked.
					if (this._bIsTrackerOn)
					{
						gpResult.ErrorCode = GPResult.E_FAIL;
						return;
					}
					GPElementIndex Root = new GPElementIndex();
					Root.Value = 1;
					// Maps the click to fixed-page coordinates (X * Fixed / Actual) before
					// hit-testing element outlines.
					ptClick.X = ptClick.X / (docPageViewer.ActualWidth / this._pBaseDocWidthHeight.X);
					ptClick.Y = ptClick.Y / (docPageViewer.ActualHeight / this._pBaseDocWidthHeight.Y);
					ptClick.X = (this._pFixedPageWidthHeight.X / this._pBaseDocWidthHeight.X) * ptClick.X;
					ptClick.Y = (this._pFixedPageWidthHeight.Y / this._pBaseDocWidthHeight.Y) * ptClick.Y;
					if (!GPResult.FAILED(gpResult = GetClickedPath(ptClick, Root)))
					{
						_gpPageSelectedElements = new GPPageSelectedElements((uint)(docPageViewer.PageNumber + 1), Root);
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OndocPageViewer_PreviewMouseLeftButtonUp(...) :- " + ex.ToString();
			}
		}

		void OndocPageViewer_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				Point collPt = e.GetPosition(this.docPageViewer);
				// The selection menu opens only when the release is inside the tracker and filters
				// have added menu items.
				if (this.m_RubberbandAdorner.IsTracker)
				{
					if (this.m_RubberbandAdorner.Tracker.Contains(collPt))
					{
						if (_cmPreviewDocView.HasItems)
						{
							this._cmPreviewDocView.PlacementTarget = m_RubberbandAdorner;
							this._cmPreviewDocView.IsOpen = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "OndocPageViewer_PreviewMouseRightButtonUp(...) :- " + ex.ToString();
			}
		}
		#endregion
		#endregion
		#region Selection
		private GPResult GetInsideElements(Rect TrackerRect, GPElementIndex Root)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Maps the tracker from viewer to fixed-page coordinates, with the same x * Fixed
				// / Actual scaling as single clicks.
				TrackerRect.X = TrackerRect.X / (docPageViewer.ActualWidth / this._pBaseDocWidthHeight.X);
				TrackerRect.Y = TrackerRect.Y / (docPageViewer.ActualHeight / this._pBaseDocWidthHeight.Y);
				TrackerRect.Width = TrackerRect.Width / (docPageViewer.ActualWidth / this._pBaseDocWidthHeight.X);
				TrackerRect.Height = TrackerRect.Height / (docPageViewer.ActualHeight / this._pBaseDocWidthHeight.Y);

				TrackerRect.X = (this._pFixedPageWidthHeight.X / this._pBaseDocWidthHeight.X) * TrackerRect.X;
				TrackerRect.Y = (this._pFixedPageWidthHeight.Y / this._pBaseDocWidthHeight.Y) * TrackerRect.Y;
				TrackerRect.Width = (this._pFixedPageWidthHeight.X / this._pBaseDocWidthHeight.X) * TrackerRect.Width;
				TrackerRect.Height = (_pFixedPageWidthHeight.Y / _pBaseDocWidthHeight.Y) * TrackerRect.Height;
				// Rectangles reaching within 2 units of a page edge are pushed 10 units past it,
				// so elements touching the edge can still fall fully inside, which
				// GetTrackerElements requires.
				if (TrackerRect.BottomRight.Y >= _pFixedPageWidthHeight.Y - 2)
				{
					TrackerRect.Height = TrackerRect.Height + 10;
				}
				if (TrackerRect.TopRight.Y < 2)
				{
					// Extends upward while keeping the bottom edge: Y = 1 and Height = 50 give
					// bottom 51, then Y = -9 and Height = 60.
					double bottom = TrackerRect.BottomRight.Y;
					TrackerRect.Y = TrackerRect.Y - 10;
					TrackerRect.Height = Math.Abs(bottom - TrackerRect.Y);
				}
				if ((TrackerRect.TopRight.X) >= _pFixedPageWidthHeight.X - 2)
				{
					TrackerRect.Width = TrackerRect.Width + 10;
				}
				// Near the left edge, X snaps to 0 and the width grows so the right edge stays
				// where it was.
				if (TrackerRect.X < 2)
				{
					TrackerRect.X = 0;
					TrackerRect.Width = TrackerRect.Right;
				}

				if (!GPResult.FAILED(gpResult = GetTrackerElements(TrackerRect, Root)))
				{
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetInsideElements(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult GetClickedPath(Point pClickPoint, GPElementIndex Subtree)
		{
			GPResult gpResult = new GPResult();
			try
			{
				bool bIsFound = false;
				ElementNodeClass pEleNode = null;
				// Scans from the last element to the first, so where outlines overlap the later
				// element in the list wins.
				for (int iChild = _gpElementTreeForClickedPath.Children.Count - 1; iChild >= 0; iChild--)
				{
					pEleNode = _gpElementTreeForClickedPath.Children[iChild].Value;
					if (GPResult.FAILED(gpResult = RectContainsPoint(pEleNode.structPathFigureRect, pClickPoint, out bIsFound)) || bIsFound)
					{
						break;
					}
				}
				if (bIsFound)
				{
					string strAddress = pEleNode.strAddress;
					// Drops the first address component up to the first dot, so "1.3.7" becomes
					// "3.7". An address with no dot is kept whole, because IndexOf returns -1.
					strAddress = strAddress.Substring(strAddress.IndexOf('.') + 1);
					if (GPResult.FAILED(SearchAndAdd(Subtree, strAddress)))
					{
						return gpResult;
					}
					DrawRectOnAdorner(pEleNode.structPathFigureRect);
				}

				// A click that hits nothing still returns S_OK, leaving the subtree unchanged.
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetClickedPath(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private static GPResult RectContainsPoint(StructPathFigureRect structPathFigureRect, Point pClickPoint, out bool bIsfound)
		{
			GPResult gpResult = new GPResult();
			bIsfound = false;
			try
			{
				// The outline is a quadrilateral from four corners. For each edge the point's side
				// is the sign of y - y1 - slope * (x - x1), and which sign means outside depends
				// on the edge's direction. The point must pass all four edges.
				double pClickPointX = pClickPoint.X;
				double pClickPointY = pClickPoint.Y;
				double pTopLeftX = structPathFigureRect.pTopLeft.X;
				double pTopLeftY = structPathFigureRect.pTopLeft.Y;
				double pBottomLeftX = structPathFigureRect.pBottomLeft.X;
				double pBottomLeftY = structPathFigureRect.pBottomLeft.Y;
				//consider the line which contains TopLeft and BottomLeft
				double result = pClickPointY - pTopLeftY - ((pBottomLeftY - pTopLeftY) / (pBottomLeftX - pTopLeftX)) * (pClickPointX - pTopLeftX);
				// For a vertical edge the slope divides by zero and becomes an infinity. With
				// corners (0,0),(0,10) the result is -Infinity for x > 0 (inside) and +Infinity
				// for x < 0 (outside). A point exactly on the edge gives NaN and is not rejected.
				if (pTopLeftX == pBottomLeftX)
				{
					if (double.IsInfinity(result) && 0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else if (pTopLeftX < pBottomLeftX)
				{
					if (0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else
				{
					if (0 > result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				// Bottom edge, from bottom-left to bottom-right. For (0,10) to (20,10) the result
				// is y - 10, and a point below (y > 10) is outside.
				pTopLeftX = structPathFigureRect.pBottomLeft.X;
				pTopLeftY = structPathFigureRect.pBottomLeft.Y;
				pBottomLeftX = structPathFigureRect.pBottomRight.X;
				pBottomLeftY = structPathFigureRect.pBottomRight.Y;

				//consider the line which contains BottomLeft and BottomRight
				result = pClickPointY - pTopLeftY - ((pBottomLeftY - pTopLeftY) / (pBottomLeftX - pTopLeftX)) * (pClickPointX - pTopLeftX);
				if (pTopLeftX < pBottomLeftX)
				{
					if (0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else
				{
					if (0 > result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}

				// Right edge, running upward. For (20,10) to (20,0) the slope is -Infinity, so x >
				// 20 yields +Infinity and is rejected.
				pTopLeftX = structPathFigureRect.pBottomRight.X;
				pTopLeftY = structPathFigureRect.pBottomRight.Y;
				pBottomLeftX = structPathFigureRect.pTopRight.X;
				pBottomLeftY = structPathFigureRect.pTopRight.Y;

				//consider the line which contains BottomRight and TopRight
				result = pClickPointY - pTopLeftY - ((pBottomLeftY - pTopLeftY) / (pBottomLeftX - pTopLeftX)) * (pClickPointX - pTopLeftX);
				if (pTopLeftX == pBottomLeftX)
				{
					if (double.IsInfinity(result) && 0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else if (pTopLeftX < pBottomLeftX)
				{
					if (0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else
				{
					if (0 > result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				// Top edge, running right to left. For (20,0) to (0,0) the else branch rejects y <
				// 0. The point (5,5) in that 20 by 10 box passes all four tests.
				pTopLeftX = structPathFigureRect.pTopRight.X;
				pTopLeftY = structPathFigureRect.pTopRight.Y;
				pBottomLeftX = structPathFigureRect.pTopLeft.X;
				pBottomLeftY = structPathFigureRect.pTopLeft.Y;

				//consider the line which contains TopRight and TopLeft
				result = pClickPointY - pTopLeftY - ((pBottomLeftY - pTopLeftY) / (pBottomLeftX - pTopLeftX)) * (pClickPointX - pTopLeftX);
				if (pTopLeftX < pBottomLeftX)
				{
					if (0 < result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				else
				{
					if (0 > result)
					{
						bIsfound = false;
						gpResult.ErrorCode = GPResult.S_OK;
						return gpResult;
					}
				}
				bIsfound = true;
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "RectContainsPoint(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult DrawTracker(Point currentPoint, out Rect trackerRect)
		{
			GPResult gpResult = new GPResult();
			trackerRect = Rect.Empty;
			try
			{
				IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.listboxPagesdock.SelectedItem as IGPCustomListBoxItem);
				// No tracker is drawn on a removed page.
				if (gpCustomListBoxItem.IsPageRemoved)
				{
					gpResult.ErrorCode = GPResult.E_FAIL;
					return gpResult;
				}
				this._bIsTrackerOn = true;
				// Capturing the mouse keeps move and up events coming while the drag leaves the
				// viewer; mainGrid_PreviewMouseLeftButtonUp releases it.
				mainGrid.CaptureMouse();
				double dTrackerTop = 0;
				double dTrackerHeight = 0;
				double dTrackerWidth = 0;
				double dTrackerLeft = 0;

				// The vertical bar's width reserves space at the right, and the horizontal bar's
				// height plus 10 reserves space at the bottom. It is just 10 when the horizontal
				// bar is hidden and the zoom is above minimum.
				ScrollBar vBar = (ScrollBar)ScrollView.Template.FindName("PART_VerticalScrollBar", ScrollView);
				double scrollSpace = vBar.Width;
				vBar = (ScrollBar)ScrollView.Template.FindName("PART_HorizontalScrollBar", ScrollView);
				double dHeight = vBar.Height;
				dHeight += 10; //spacing before the bottom end
				if (Visibility.Visible != vBar.Visibility && this._sldZoomslider.ZoomValue > this._sldZoomslider.MinZoom)
				{
					dHeight = 10; //spacing before the bottom end
				}
				if (currentPoint != _pClickPoint)
				{
					// Presses left of X = 1 are treated as starting at the page's left edge.
					if (1 > _pClickPoint.X)
					{
						_pClickPoint.X = 0;
					}
					#region vertical rules
					//if the tracker above the upper bound
					if (0 >= currentPoint.Y)
					{
						// Above the page top the drag is clamped to Y = 1.
						currentPoint.Y = 1;
						dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
						dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
					}
					// if the tracker below the lower bound
					else if (currentPoint.Y > ScrollView.ActualHeight - dHeight && 0 == ScrollView.ScrollableHeight)
					{
						// Past the visible bottom with nothing to scroll, the drag extends to the
						// full page height.
						currentPoint.Y = docPageViewer.ActualHeight;
						dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
						dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
					}
					//if the tracker below the upper bound of active screen.
					else if (currentPoint.Y > 0 && currentPoint.Y < ScrollView.ActualHeight - dHeight && 0 == ScrollView.VerticalOffset)
					{

						dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
						dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
					}
					//if the tracker inside the active screen.
					else if (0 <= ScrollView.ScrollableHeight && ScrollView.VerticalOffset <= ScrollView.ScrollableHeight)
					{
						dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
						dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
						// Scrolling upwards
						if (currentPoint.Y <= ScrollView.VerticalOffset + dHeight && 0 != ScrollView.VerticalOffset)
						{
							// Near the top of a scrolled view, the view auto-scrolls up by
							// ScrollableHeight / ceil(10 + zoom), kept between 3 and 25. For 1200
							// and zoom 8: 1200 / 18 = 66.7, capped to 25. For 40: 2.2, raised to
							// 3.
							double dScrollPerStep = 0.0;
							const int scrollTickStop = 5;
							const int scrollMax = 25;
							const int scrollMin = 3;
							dScrollPerStep = (2 * scrollTickStop) + _sldZoomslider.ZoomValue;
							double doffsetRemain = (int)ScrollView.ScrollableHeight;
							doffsetRemain = doffsetRemain / Math.Ceiling(dScrollPerStep);
							if (doffsetRemain > scrollMax)
							{
								doffsetRemain = scrollMax;
							}
							else if (doffsetRemain < scrollMin)
							{
								doffsetRemain = scrollMin;
							}
							ScrollView.ScrollToVerticalOffset(ScrollView.VerticalOffset - doffsetRemain);
							if (currentPoint.Y < (ScrollView.ActualHeight + ScrollView.VerticalOffset - dHeight + 10))
							{
								//if the TY went above the upper bound after scrolling.
								currentPoint.Y = ScrollView.VerticalOffset - dHeight;
							}
							dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
							dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
						}
						//Scrolling downwards
						else if (currentPoint.Y >= (ScrollView.ActualHeight - dHeight + ScrollView.VerticalOffset) && ScrollView.VerticalOffset <= ScrollView.ScrollableHeight)
						{
							// Dragging past the extent clamps the point to the page height before
							// scrolling down by the same step as scrolling up.
							if (currentPoint.Y > ScrollView.ExtentHeight - dHeight + 10)
							{
								currentPoint.Y = docPageViewer.ActualHeight;
							}
							double dScrollPerStep = 0.0;
							const int scrollTickStop = 5;
							const int scrollMax = 25;
							const int scrollMin = 3;
							dScrollPerStep = (2 * scrollTickStop) + _sldZoomslider.ZoomValue;
							double doffsetRemain = (int)ScrollView.ScrollableHeight;
							doffsetRemain = doffsetRemain / Math.Ceiling(dScrollPerStep);

							if (doffsetRemain > scrollMax)
							{
								doffsetRemain = scrollMax;
							}
							else if (doffsetRemain < scrollMin)
							{
								doffsetRemain = scrollMin;
							}
							dTrackerHeight += doffsetRemain;
							ScrollView.ScrollToVerticalOffset(ScrollView.VerticalOffset + doffsetRemain);
							if (currentPoint.Y > (ScrollView.ActualHeight + ScrollView.VerticalOffset - dHeight + 10))
							{
								//if the TY went below the lower bound after scrolling.
								currentPoint.Y = (ScrollView.ActualHeight + ScrollView.VerticalOffset);
							}
							dTrackerTop = Math.Min(_pClickPoint.Y, currentPoint.Y);
							dTrackerHeight = Math.Abs(currentPoint.Y - _pClickPoint.Y);
						}
					}
					#endregion
					#region horizontal rules
					// The horizontal rules follow the vertical ones and auto-scroll with the same
					// step formula at the left and right edges.
					if (0 <= ScrollView.ScrollableWidth && ScrollView.HorizontalOffset <= ScrollView.ScrollableWidth)
					{
						dTrackerLeft = Math.Min(_pClickPoint.X, currentPoint.X);
						dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
						// Scrolling left
						if (currentPoint.X <= ScrollView.HorizontalOffset && 0 != ScrollView.HorizontalOffset)
						{
							double dScrollPerStep = 0.0;
							const int scrollTickStop = 5;
							const int scrollMax = 25;
							const int scrollMin = 3;

							dScrollPerStep = (2 * scrollTickStop) + _sldZoomslider.ZoomValue;
							double doffsetRemain = (int)ScrollView.ScrollableHeight;
							doffsetRemain = doffsetRemain / Math.Ceiling(dScrollPerStep);
							if (doffsetRemain > scrollMax)
							{
								doffsetRemain = scrollMax;
							}
							else if (doffsetRemain < scrollMin)
							{
								doffsetRemain = scrollMin;
							}
							ScrollView.ScrollToHorizontalOffset(ScrollView.HorizontalOffset - doffsetRemain);
							dTrackerLeft = Math.Min(_pClickPoint.Y, currentPoint.Y);
							dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
						}
							//Scrolling right
						else if (currentPoint.X >= (ScrollView.ActualWidth - scrollSpace + ScrollView.HorizontalOffset) && ScrollView.HorizontalOffset <= ScrollView.ScrollableWidth)
						{
							if (currentPoint.X > ScrollView.ExtentWidth)
							{
								currentPoint.X = ScrollView.ExtentWidth;
							}
							dTrackerLeft = Math.Min(_pClickPoint.X, currentPoint.X);
							dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
							double dScrollPerStep = 0.0;
							const int scrollTickStop = 5;
							const int scrollMax = 25;
							const int scrollMin = 3;
							dScrollPerStep = (2 * scrollTickStop) + _sldZoomslider.ZoomValue;
							double doffsetRemain = (int)ScrollView.ScrollableHeight;
							doffsetRemain = doffsetRemain / Math.Ceiling(dScrollPerStep);

							if (doffsetRemain > scrollMax)
							{
								doffsetRemain = scrollMax;
							}
							else if (doffsetRemain < scrollMin)
							{
								doffsetRemain = scrollMin;
							}
							dTrackerWidth += doffsetRemain;
							ScrollView.ScrollToHorizontalOffset(ScrollView.HorizontalOffset + doffsetRemain);
						}
					}
					#endregion

					// The final X is clamped to the page, between 0 and its actual width, and the
					// width and left edge are recomputed from it.
					if (currentPoint.X >= docPageViewer.ActualWidth)
					{
						currentPoint.X = docPageViewer.ActualWidth;
						dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
						dTrackerLeft = Math.Min(_pClickPoint.X, currentPoint.X);
					}
					else if (0 > currentPoint.X)
					{
						currentPoint.X = 0;
						dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
						dTrackerLeft = Math.Min(_pClickPoint.X, currentPoint.X);
					}
					else
					{
						dTrackerWidth = Math.Abs(currentPoint.X - _pClickPoint.X);
						dTrackerLeft = Math.Min(_pClickPoint.X, currentPoint.X);
					}
					if (null == _layer)
					{
						_layer = AdornerLayer.GetAdornerLayer(docPageViewer);
					}
					// The adorner draws the rectangle in viewer coordinates; the same Rect is
					// returned for element matching. It stays Rect.Empty when the pointer has not
					// moved.
					m_RubberbandAdorner.UpdateTrackerRect(new Point(dTrackerLeft, dTrackerTop), dTrackerWidth, dTrackerHeight);
					trackerRect = new Rect(dTrackerLeft, dTrackerTop, dTrackerWidth, dTrackerHeight);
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

		/// <summary>
		/// Glyph metrics are in em units. Baseline 0.9 at em size 12 gives an ascent of 10.8.
		/// Sideways text uses half the glyph height instead.
		/// </summary>
		private double GetAscent(bool IsSideways, double _renderingEmSize, GlyphTypeface _glyphTypeface)
		{
			if (IsSideways)
			{
				return _renderingEmSize * _glyphTypeface.Height / 2.0;
			}
			return _glyphTypeface.Baseline * _renderingEmSize;
		}

		private double GetHeight(GlyphTypeface _glyphTypeface, double _renderingEmSize)
		{
			return _glyphTypeface.Height * _renderingEmSize;
		}

		private GPResult ResolveClip(Rect rectClip, ref Rect rectBounds)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Rect.Empty is left as it is. Otherwise the bounds shrink to the overlap with the
				// clip, and that overlap is Rect.Empty when they do not meet.
				if (Rect.Empty != rectBounds)
				{
					rectBounds = Rect.Intersect(rectBounds, rectClip);
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "ResolveClip(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult DrawRectOnAdorner(StructPathFigureRect pathFigureRect)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// The adorner is given the fixed page size and the current viewer size before the
				// fixed-page rectangle is added, so it can scale the rectangle to the screen.
				m_RubberbandAdorner.FixedpageWidthHeight = new Point(_pFixedPageWidthHeight.X, _pFixedPageWidthHeight.Y);
				m_RubberbandAdorner.DocumentViewWidthHeight = new Point(docPageViewer.ActualWidth, docPageViewer.ActualHeight);
				m_RubberbandAdorner.AddRect = pathFigureRect;
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "DrawGlyphRectOnAdorner(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private void rubberbandAdorner_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The adorner sits in the adorner layer, not inside the viewer, so presses on it are
			// recorded here as well.
			this._pClickPoint = e.GetPosition(this.docPageViewer);
		}

		private void rubberbandAdorner_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (mainGrid.IsMouseCaptured)
				{
					mainGrid.ReleaseMouseCapture();
				}
				Point collPt = e.GetPosition(this.docPageViewer);
				// Without a tracker, the menu opens for a clicked-element selection. With one, the
				// release must be inside the tracker.
				if (!this.m_RubberbandAdorner.IsTracker)
				{
					if (_cmPreviewDocView.HasItems)
					{
						this._cmPreviewDocView.PlacementTarget = m_RubberbandAdorner;
						this._cmPreviewDocView.IsOpen = true;
					}
				}
				else if (this.m_RubberbandAdorner.Tracker.Contains(collPt))
				{
					if (_cmPreviewDocView.HasItems)
					{
						this._cmPreviewDocView.PlacementTarget = m_RubberbandAdorner;
						this._cmPreviewDocView.IsOpen = true;
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "rubberbandAdorner_PreviewMouseRightButtonUp(...) :- " + ex.ToString();
			}
		}
		#endregion
		#region GrayScale/Zooming/Metadata/DocPageView settings
		/// <summary>
		/// When screen is loaded or maximized or minimized or restored. 
		/// </summary>
		void OnZalviDorUI_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			try
			{
				// There is nothing to size before a paginator is set.
				if (null == docPageViewer.DocumentPaginator)
				{
					return;
				}
				MakeZoomSliderSettings(docPageViewer.ActualWidth, docPageViewer.ActualHeight, 0);
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnZalviDorUI_SizeChanged(...) " + ex.ToString());
			}
		}

		void OnPagesDockBorder_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// The dock's width change is passed ahead, because the layout has not updated yet.
				// On opening, the closed dock adds only this argument (LastWidth). On closing,
				// LastWidth is added and -LastWidth cancels it.
				if (pagesdockWindow.IsPinned == false)
				{
					MakeZoomSliderSettings(docPageViewer.ActualWidth, docPageViewer.ActualHeight, pagesdockWindow.LastWidth);
					pagesdockWindow.IsPinned = true;

					// FillBehavior.Stop releases Width after 300 ms, so the local value set right
					// after the animation starts is the one that stays.
					DoubleAnimation translateAnimation = new DoubleAnimation();
					translateAnimation.FillBehavior = FillBehavior.Stop;
					translateAnimation.From = 0;
					translateAnimation.To = pagesdockWindow.LastWidth;
					translateAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));

					Storyboard translateStory = new Storyboard();
					translateStory.Children.Add(translateAnimation);
					Storyboard.SetTargetName(translateAnimation, pagesdockWindow.Name);
					Storyboard.SetTargetProperty(translateAnimation, new PropertyPath(FrameworkElement.WidthProperty));
					translateStory.Begin(this);
					pagesdockWindow.Width = pagesdockWindow.LastWidth;
					// The splitter only exists while the dock is open.
					Grid.SetColumn(_gridsplitterPagesDockWindow, 0);
					pageViewGrid.Children.Add(_gridsplitterPagesDockWindow);
					Shape path = pagesdockWindow.FindName("pathTriangle") as Shape;
					path.LayoutTransform = new RotateTransform(0);
					_bIsLeftDockOpen = true;
				}
				else
				{
					MakeZoomSliderSettings(docPageViewer.ActualWidth, docPageViewer.ActualHeight, (-1) * pagesdockWindow.LastWidth);
					pagesdockWindow.IsPinned = false;

					DoubleAnimation hideAnimation = new DoubleAnimation();
					hideAnimation.FillBehavior = FillBehavior.Stop;
					hideAnimation.From = pagesdockWindow.ActualWidth;
					hideAnimation.To = 0;
					hideAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));

					Storyboard hideStory = new Storyboard();
					hideStory.Children.Add(hideAnimation);
					Storyboard.SetTargetName(hideAnimation, pagesdockWindow.Name);
					Storyboard.SetTargetProperty(hideAnimation, new PropertyPath(FrameworkElement.WidthProperty));
					hideStory.Begin(this);
					pagesdockWindow.Width = 0;
					pageViewGrid.Children.Remove(_gridsplitterPagesDockWindow);
					Shape path = pagesdockWindow.FindName("pathTriangle") as Shape;
					path.LayoutTransform = new RotateTransform(180);
					_bIsLeftDockOpen = false;
				}
				e.Handled = true;
			}
			catch (Exception ex)
			{
				GPResult.LogException("OnPagesDockBorder_MouseDown(...) " + ex.ToString());
			}
		}

		void pagesGridsplitter_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Swallows keys so arrow keys cannot move the splitter.
				e.Handled = true;
			}
			catch (Exception ex)
			{
				GPResult.LogException("pagesGridsplitter_PreviewKeyDown() " + ex.ToString());
			}
		}

		void pagesGridsplitter_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// During a drag the dock cannot go below 180. Its width follows the column, and then
			// the column is bound back to the dock's ActualWidth so both stay in step.
			try
			{
				//syn row height with GridSplitter active height
				pagesdockWindow.MinWidth = 180;
				pagesdockWindow.Width = pageViewGrid.ColumnDefinitions[0].Width.Value;
				pagesdockWindow.LastWidth = pagesdockWindow.Width;
				System.Windows.Data.Binding b = new System.Windows.Data.Binding();
				b.ElementName = "pagesdockWindow";
				b.Path = new PropertyPath(FrameworkElement.ActualWidthProperty);
				pageViewGrid.ColumnDefinitions[0].SetBinding(ColumnDefinition.WidthProperty, b);
			}
			catch (Exception ex)
			{
				GPResult.LogException("pagesGridsplitter_DragDelta(...) " + ex.ToString());
			}
		}

		void pagesGridsplitter_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			try
			{
				// The minimum goes back to the handle's width after the drag, so hiding the dock
				// shrinks it to its handle. The zoom is then recomputed for the new space.
				pagesdockWindow.MinWidth = 12;
				pagesdockWindow.Width = pageViewGrid.ColumnDefinitions[0].Width.Value;
				pagesdockWindow.LastWidth = pagesdockWindow.Width;
				System.Windows.Data.Binding b = new System.Windows.Data.Binding();
				b.ElementName = "pagesdockWindow";
				b.Path = new PropertyPath(FrameworkElement.ActualWidthProperty);
				pageViewGrid.ColumnDefinitions[0].SetBinding(ColumnDefinition.WidthProperty, b);
				// The page zoom is refitted for the new space, and the dock unloads its pages.
				MakeZoomSliderSettings(docPageViewer.ActualWidth, docPageViewer.ActualHeight, 0);
				pagesdockWindow.MakeLoadingUnloading(PageState.eUnloading);
			}
			catch (Exception ex)
			{
				GPResult.LogException("pagesGridsplitter_DragCompleted(...) " + ex.ToString());
			}
		}

		private void RemoveBlockControls()
		{
			// Removing the blocking canvas is what lets Ctrl+P through in OnPreviewUI_KeyDown.
			mainGrid.Children.Remove(canvasBlockUI);
		}

		private void OnscrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Ctrl+wheel marks the home zoom as set; during loading it also stops automatic
				// fitting. A plain wheel scrolls the thumbnails by the wheel delta.
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					homeViewControl.ZoomValueSet = true;
					if ((false == _bIsDispatchPipeLineFinished) && (true == this._bIsHomeView))
					{
						_bIsUserSetSlider = true;
					}
				}
				else
				{
					this.homeViewControl.ScrollHomeViewElements(e.Delta);
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{

				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "ScrollHomeViewElements(...) :- " + ex.ToString();
			}
		}

		private void UserControl_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{

			// The wheel changes the copies value while its box has focus. A positive delta
			// increases it.
			if (true == toolBar.numericUpDown.txtNumber.IsFocused)
			{
				if (0 < e.Delta)
				{
					toolBar.numericUpDown.IncreaseValue();
				}
				else
				{
					toolBar.numericUpDown.DecreaseValue();
				}
				e.Handled = true;
			}
		}

		private GPResult RaiseSelectedPagesPrint()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Home view sends the PageIndex of every selected thumbnail. Page view sends the
				// dock index plus one, so dock index 2 sends page 3.
				_igpUICommunicator.PrintSelectedPages = new List<uint>(homeViewControl.lstOfImages.SelectedItems.Count);
				if (this._bIsHomeView)
				{
					foreach (IGPCustomListBoxItem item in homeViewControl.lstOfImages.SelectedItems)
					{
						_igpUICommunicator.PrintSelectedPages.Add(item.PageIndex);
					}
				}
				else
				{
					_igpUICommunicator.PrintSelectedPages.Add((uint)pagesdockWindow.ListBoxPagesDock.SelectedIndex + 1);
				}
				// Raising the print button's Click makes the print handler see the list filled
				// above.
				toolBar.ucsplitButtonControl.printButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, toolBar.ucsplitButtonControl.printButton));
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI.RaiseSlectedPagesPrint()" + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetPageViewZoomFlags()
		{
			GPResult gpResult = new GPResult();
			try
			{
				//Save current page view's offset and sliderzoom flags
				IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.ListBoxPagesDock.SelectedItem as IGPCustomListBoxItem);
				// Tag slots: [0] slider zoom, [1] viewer size, [2] scroll offset. The zoom and the
				// size are updated here.
				ArrayList arg = (ArrayList)gpCustomListBoxItem.ContentControl.Tag;
				arg[0] = _sldZoomslider.ZoomValue;
				arg[1] = new Point(docPageViewer.ActualWidth, docPageViewer.ActualHeight);
				gpCustomListBoxItem.ContentControl.Tag = arg;
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SetPageViewZoomFlags() :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetPageFitSize(int pageCount)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (_sldZoomslider == null || homeViewControl == null || homeViewControl.lstOfImages == null || homeViewControl.lstOfImages.Items == null)
				{
					gpResult.ErrorCode = GPResult.S_FALSE;
					return gpResult;
				}
				// Value per page for n pages across: (extent - 50 * n) / n. With 750 and 3 pages
				// that is 200.
				Double dHomeScrollExtentWidth = (Double)(_dHomeScrollExtentWidth - (50 * pageCount)) / pageCount;
				if (!GPResult.FAILED(_sldZoomslider.SetHomeView(this._sldZoomslider.MinZoom, this._sldZoomslider.MaxZoom, dHomeScrollExtentWidth)))
				{
					// Only the newest real page is sized here; its index is Items.Count minus the
					// extra items minus 1.
					int nPagesCount = homeViewControl.lstOfImages.Items.Count - _nExtraItemCount;
					SetHomeItemSize(nPagesCount - 1, _sldZoomslider.ZoomValue);
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_SetPagefitSize " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetProgressbar()
		{
			GPResult gpResult = new GPResult();
			try
			{
				StartAnimation();
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI.cs_SetProgressbar() " + ex.ToString();
			}
			return gpResult;
		}

		public void StartAnimation()
		{
			// The processing animation runs on its own thread, so it keeps moving while the UI
			// thread is busy loading.
			newProcessingAnim.Child = StartAnimationOnThread();
		}

		public HostVisual StartAnimationOnThread()
		{
			HostVisual hostVisual = new HostVisual();

			// An STA background thread is required for WPF visuals and does not keep the process
			// alive.
			Thread animationThread = new Thread(new ParameterizedThreadStart(AnimationThreadRunner));
			animationThread.SetApartmentState(ApartmentState.STA);
			animationThread.IsBackground = true;
			animationThread.Name = "anim thread";
			animationThread.Start(hostVisual);
			// Blocks the UI thread until the animation thread signals.
			s_event.WaitOne();
			return hostVisual;
		}

		public void AnimationThreadRunner(object hostVisualObject)
		{
			HostVisual hostVisual = (HostVisual)hostVisualObject;
			// VisualTargetPresentationSource links this thread's visual tree into the HostVisual
			// shown on the UI thread.
			VisualTargetPresentationSource source = new VisualTargetPresentationSource(hostVisual);
			// Signalled only after the presentation source and the animation object exist:
			// StartAnimationOnThread waits for the one, and StopAnimation reads the other.
			this.animationObject = new ProcessingContentControl();
			s_event.Set();
			ResourceDictionary bcResDic = new ResourceDictionary();
			bcResDic.Source = new Uri("Pack://application:,,,/GPPresentation;Component/ProcessingContentControlResources.xaml", System.UriKind.RelativeOrAbsolute);
			this.animationObject.Resources.MergedDictionaries.Add(bcResDic);
			this.animationObject.IsContentProcessing = true;
			source.RootVisual = this.animationObject;
			// Pumps this thread's dispatcher until StopAnimation shuts it down.
			Dispatcher.Run();
		}

		public void StopAnimation()
		{
			// Requires animationObject, so StartAnimation must have run. Called from the UI
			// thread, it invokes itself synchronously on the animation thread, and there the else
			// branch shuts down that thread's dispatcher, ending Dispatcher.Run.
			if (!this.animationObject.CheckAccess())
			{
				this.animationObject.Dispatcher.Invoke(new StopAnimationDel(this.StopAnimation));
			}
			else
			{
				this.animationObject.IsContentProcessing = false;
				this.animationObject = null;
				Dispatcher.CurrentDispatcher.InvokeShutdown();
			}
		}

		public GPResult MakeLisBoxItemSettings()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// S_FALSE means no dock item was selected.
				gpResult.ErrorCode = GPResult.S_FALSE;
				if (pagesdockWindow.listboxPagesdock.SelectedItem != null)
				{
					IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.listboxPagesdock.SelectedItem as IGPCustomListBoxItem);
					if (null != borderDocpageview)
					{
						if (null != gpCustomListBoxItem && true == gpCustomListBoxItem.IsPageRemoved)
						{
							borderDocpageview.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EC7074"));
							borderDocpageview.BorderThickness = new Thickness(2);
							this.PageRemovedBlackBorder.Visibility = Visibility.Visible;
							this.lblRemoved.Visibility = Visibility.Visible;
						}
						else
						{
							borderDocpageview.BorderBrush = _docPageViewBorderBrush;
							borderDocpageview.BorderThickness = new Thickness(1);
							this.PageRemovedBlackBorder.Visibility = Visibility.Hidden;
							this.lblRemoved.Visibility = Visibility.Hidden;
						}
					}
					// Template parts exist only after the label's template is applied, so the
					// description border is found lazily.
					if (null == m_RemovedLabelBorder)
					{
						m_RemovedLabelBorder = lblRemoved.Template.FindName("descriptionBorder", lblRemoved) as Border;
					}
					if (string.IsNullOrEmpty(lblRemoved.Uid))
					{
						m_RemovedLabelBorder.Visibility = Visibility.Collapsed;
					}
					else
					{
						m_RemovedLabelBorder.Visibility = Visibility.Visible;
					}
					_nSelectedIndex = pagesdockWindow.ListBoxPagesDock.SelectedIndex;
					List<uint> selectedPages = new List<uint>(pagesdockWindow.ListBoxPagesDock.SelectedItems.Count);
					selectedPages.Add(gpCustomListBoxItem.PageIndex);
					// Tells the filters which page is now shown.
					gpResult = _igpUICommunicator.NotifyPagesSelectionToFilters(selectedPages);
					ArrayList arg = (ArrayList)gpCustomListBoxItem.ContentControl.Tag;
					Point ptFixed = (Point)arg[1];
					// A stored viewer size of (0,0) means the page has not been shown yet, so the
					// zoom is fitted to the fixed page size; otherwise the stored size is used.
					if (0 == ptFixed.X && 0 == ptFixed.Y)
					{
						if (GPResult.FAILED(gpResult = MakeZoomSliderSettings(gpCustomListBoxItem.FixedPageWidth, gpCustomListBoxItem.FixedPageHeight, 0)))
						{
							return gpResult;
						}
					}
					else if (GPResult.FAILED(gpResult = MakeZoomSliderSettings(ptFixed.X, ptFixed.Y, 0)))
					{
						return gpResult;
					}
					// Restores this page's last scroll offset from Tag slot 2.
					Point ptOffset = (Point)arg[2];
					docPageViewerScrollViewer.ScrollToHorizontalOffset(ptOffset.X);
					docPageViewerScrollViewer.ScrollToVerticalOffset(ptOffset.Y);
					pagesdockWindow.listboxPagesdock.UpdateLayout();
					IGPGetElementTree pElement = (IGPGetElementTree)_igpUICommunicator.PropertyBag["GPElementRemovalTree"];
					// Loads element trees for the zero-based page, with 40 blocks and 20 segments;
					// this also sets _pFixedPageWidthHeight.
					GPResult res = pElement.GetElementsTree((uint)docPageViewer.PageNumber, _nCntBlock, _nCntSegment, out _gpElementTreeForTracker, out _gpElementTreeForClickedPath, out _pFixedPageWidthHeight);
					gpResult = res;
					if (!GPResult.FAILED(res) && !GPResult.FAILED(gpResult))
					{
						gpResult.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_MakeLisBoxItemSettings" + ex.ToString();
			}
			return gpResult;
		}

		public GPResult GetTrackerElements(Rect trackerRect, GPElementIndex subtree)
		{
			GPResult gpResult = new GPResult();
			try
			{
				double dTop = trackerRect.Top;
				double dBottom = trackerRect.Bottom;
				double dLeft = trackerRect.Left;
				double dRight = trackerRect.Right;
				// Converts the rectangle to 1-based block and segment ranges by rounding up. With
				// page height 1056, blocks are 26.4 high: top 100 gives 4 and bottom 300 gives 12,
				// so blocks 3 to 11 (zero-based) are scanned. A top exactly on a boundary also
				// takes the block above.
				double dBlockHeight = _pFixedPageWidthHeight.Y / _nCntBlock;
				int nIndexBlockBefTop;
				if (0 < dTop % dBlockHeight)
				{
					nIndexBlockBefTop = (int)(dTop / dBlockHeight) + 1;
				}
				else
				{
					nIndexBlockBefTop = (int)(dTop / dBlockHeight);
				}
				if (0 >= nIndexBlockBefTop)
				{
					nIndexBlockBefTop = 1;
				}
				if (nIndexBlockBefTop > _gpElementTreeForTracker.Children.Count)
				{
					nIndexBlockBefTop = _gpElementTreeForTracker.Children.Count;
				}
				int nIndexBlockAftBottom;
				if (0 < dBottom % dBlockHeight)
				{
					nIndexBlockAftBottom = (int)(dBottom / dBlockHeight) + 1;
				}
				else
				{
					nIndexBlockAftBottom = (int)(dBottom / dBlockHeight);
				}
				if (0 >= nIndexBlockAftBottom)
				{
					nIndexBlockAftBottom = 1;
				}
				if (nIndexBlockAftBottom > _gpElementTreeForTracker.Children.Count)
				{
					nIndexBlockAftBottom = _gpElementTreeForTracker.Children.Count;
				}
				// The same for segments: page width 816 gives 40.8 per segment, left 50 gives 2
				// and right 400 gives 10, so segments 1 to 9 are scanned.
				double dSegmentWidth = _pFixedPageWidthHeight.X / _nCntSegment;
				int nIndexSegmentBefLeft;
				if (0 < dLeft % dSegmentWidth)
				{
					nIndexSegmentBefLeft = (int)(dLeft / dSegmentWidth) + 1;
				}
				else
				{
					nIndexSegmentBefLeft = (int)(dLeft / dSegmentWidth);
				}
				int nIndexSegmentAftRight;
				if (0 < dRight % dSegmentWidth)
				{
					nIndexSegmentAftRight = (int)(dRight / dSegmentWidth) + 1;
				}
				else
				{
					nIndexSegmentAftRight = (int)(dRight / dSegmentWidth);
				}
				for (int BlockIndex = nIndexBlockBefTop - 1; BlockIndex < nIndexBlockAftBottom; BlockIndex++)
				{
					GPFPElementNodes listSegments = _gpElementTreeForTracker.Children[BlockIndex];
					// Segment bounds are clamped to each block's own segment count.
					if (0 >= nIndexSegmentBefLeft)
					{
						nIndexSegmentBefLeft = 1;
					}
					if (nIndexSegmentBefLeft > listSegments.Children.Count)
					{
						nIndexSegmentBefLeft = listSegments.Children.Count;
					}
					if (0 >= nIndexSegmentAftRight)
					{
						nIndexSegmentAftRight = 1;
					}
					if (nIndexSegmentAftRight > listSegments.Children.Count)
					{
						nIndexSegmentAftRight = listSegments.Children.Count;
					}
					RectangleGeometry trackerRectGeo = new RectangleGeometry(trackerRect);
					for (int iSegmentIndex = nIndexSegmentBefLeft - 1; iSegmentIndex < nIndexSegmentAftRight; iSegmentIndex++)
					{
						GPFPElementNodes elements = listSegments.Children[iSegmentIndex];
						for (int iChildIndex = 0; iChildIndex < elements.Children.Count; iChildIndex++)
						{
							// Builds a closed shape from the element's four corners, so rotated
							// outlines are tested as they are.
							PathFigure pahFigure = new PathFigure();
							pahFigure.StartPoint = elements.Children[iChildIndex].Value.structPathFigureRect.pTopLeft;
							PathSegmentCollection psc = new PathSegmentCollection();
							psc.Add(new LineSegment(elements.Children[iChildIndex].Value.structPathFigureRect.pTopRight, true));
							psc.Add(new LineSegment(elements.Children[iChildIndex].Value.structPathFigureRect.pBottomRight, true));
							psc.Add(new LineSegment(elements.Children[iChildIndex].Value.structPathFigureRect.pBottomLeft, true));
							pahFigure.Segments = psc;
							PathFigureCollection figureCollection = new PathFigureCollection();
							figureCollection.Add(pahFigure);
							PathGeometry pg = new PathGeometry();
							pg.Figures = figureCollection;
							IntersectionDetail detail = pg.FillContainsWithDetail(trackerRectGeo);
							// Only elements lying fully inside the tracker are selected. An
							// address already in the subtree is found rather than added again, so
							// an element listed in several segments is recorded once.
							if (IntersectionDetail.FullyInside == detail)
							{
								string strAddress = elements.Children[iChildIndex].Value.strAddress;
								strAddress = strAddress.Substring(strAddress.IndexOf('.') + 1);
								if (GPResult.FAILED(SearchAndAdd(subtree, strAddress)))
								{
									// A failure stops only the current segment's element loop.
									break;
								}
								if (GPResult.FAILED(DrawRectOnAdorner(elements.Children[iChildIndex].Value.structPathFigureRect)))
								{
									break;
								}
							}
						}
					}
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetTrackerElements" + ex.ToString();
			}
			return gpResult;
		}

		/// <summary>
		/// This methods helps to get the full hierarchy of elements to get as selected.
		/// </summary>
		private static GPResult SearchAndAdd(GPElementIndex Subtree, string str)
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Walks a dot-separated address such as "3.7.2" one number at a time, descending
				// into the child with that value or inserting a new one.
				bool bIsOver = false;
				do
				{
					string strHead;
					bool bIsFound = false;
					if (str.Contains("."))
					{
						strHead = str.Substring(0, str.IndexOf('.'));
						str = str.Substring(str.IndexOf('.') + 1);
					}
					else
					{
						strHead = str;
						bIsOver = true;
					}
					// An empty component, as after a trailing dot, ends the walk. A non-numeric
					// component throws, leaving the nodes added so far.
					if (string.IsNullOrEmpty(strHead))
					{
						break;
					}

					int nIndex = Convert.ToInt32(strHead, CultureInfo.InvariantCulture);
					for (int i = 0; i < Subtree.Children.Count; i++)
					{
						if (Subtree.Children[i].Value == nIndex)
						{
							Subtree = Subtree.Children[i];
							bIsFound = true;
							break;
						}
					}
					if (false == bIsFound)
					{
						bool bIsInserted = false;
						GPElementIndex pIndex = new GPElementIndex();
						pIndex.Value = nIndex;
						pIndex.Parent = Subtree;
						int iTemp = 0;
						// Keeps children sorted by value: inserting 5 into [2, 7] gives [2, 5, 7].
						for (; iTemp < Subtree.Children.Count; iTemp++)
						{
							if (Subtree.Children[iTemp].Value > pIndex.Value)
							{
								Subtree.Children.Insert(iTemp, pIndex);
								bIsInserted = true;
								break;
							}
						}
						if (false == bIsInserted)
						{
							Subtree.Children.Add(pIndex);
						}

						// iTemp is the insert position, or the old count when appending, so either
						// way it indexes the new node.
						Subtree = Subtree.Children[iTemp];
					}
				} while (false == bIsOver);
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SearchAndAdd(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult MakePageViewItemsSettings()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// The same restore as MakeLisBoxItemSettings, without restyling or loading element
				// trees.
				gpResult.ErrorCode = GPResult.S_FALSE;
				if (pagesdockWindow.listboxPagesdock.SelectedItem != null)
				{
					IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.listboxPagesdock.SelectedItem as IGPCustomListBoxItem);
					List<uint> selectedPages = new List<uint>(pagesdockWindow.ListBoxPagesDock.SelectedItems.Count);
					selectedPages.Add(gpCustomListBoxItem.PageIndex);
					gpResult = _igpUICommunicator.NotifyPagesSelectionToFilters(selectedPages);
					ArrayList arg = (ArrayList)gpCustomListBoxItem.ContentControl.Tag;
					Point ptFixed = (Point)arg[1];
					if (0 == ptFixed.X && 0 == ptFixed.Y)
					{
						if (GPResult.FAILED(gpResult = this.MakeZoomSliderSettings(gpCustomListBoxItem.FixedPageWidth, gpCustomListBoxItem.FixedPageHeight, 0)))
						{
							return gpResult;
						}
					}
					else if (GPResult.FAILED(gpResult = this.MakeZoomSliderSettings(ptFixed.X, ptFixed.Y, 0)))
					{
						return gpResult;
					}
					Point ptOffset = (Point)arg[2];
					docPageViewerScrollViewer.ScrollToHorizontalOffset(ptOffset.X);
					docPageViewerScrollViewer.ScrollToVerticalOffset(ptOffset.Y);
				}
				if (!GPResult.FAILED(gpResult))
				{
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_MakePageViewItemsSettings " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult MakeZoomSliderSettings(double DocWidth, double DocHeight, double DockWinWidth)
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				// Only page view with at least one page is sized.
				if (false == this._bIsHomeView && pagesdockWindow.listboxPagesdock.Items.Count != 0)
				{
					// Width taken by the dock and margins: 14 plus the pending dock change, plus
					// the dock's last width when it is open, plus column 1's width.
					double dHalfRightGridWidth = 14 + DockWinWidth;
					double dHalfLeftGridWidth = 14;
					double dLeftGridSpacing = 0.25;
					// Row 2's actual height is the height available for the page, and mainGrid's
					// width is the available width.
					double dScrollRightSpace = mainGrid.RowDefinitions[2].ActualHeight;
					double sliderMaxValue = mainGrid.ActualWidth;

					if (pagesdockWindow.Width > 0 || _bIsLeftDockOpen)
					{
						dHalfRightGridWidth += pagesdockWindow.LastWidth;
					}
					if (pageViewGrid.ColumnDefinitions[1].Width.Value > 0)
					{
						dHalfRightGridWidth += pageViewGrid.ColumnDefinitions[1].Width.Value;
					}

					Double dTick = _sldZoomslider.GetTick;
					IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.listboxPagesdock.SelectedItem as IGPCustomListBoxItem);
					ArrayList arg = (ArrayList)gpCustomListBoxItem.ContentControl.Tag;
					double dValue = (double)arg[0];
					bool bChkMinRec = false; //It indicates, if the document is scrolled by mouse wheel, sliderzoom MinZoom shuld be the current slider position instead of MinZoom
					// A saved zoom equal to the current fit value means the page was at fit. It is
					// then moved to the new fit value, so it stays fitted after resizing.
					if (dTick == dValue && 0d < dValue)
					{
						bChkMinRec = true;
					}

					double dMinZoom = _sldZoomslider.MinZoom;
					double dLeftOffsetSpace;
					double dLeftDocPageSpace;
					double dRightOffsetSpace;
					double dRightDocPageSpace;
					if (DocWidth < DocHeight)
					{
						// Portrait pages: the minimum fits the page to the available height and
						// the fit value fills the width. With 816 by 1056, row height 700:
						// (700-14)/1.294 = 530, so min = 5.30; with width 1400 and 214 used, fit =
						// 11.86 - 0.25 = 11.61.
						dLeftDocPageSpace = DocHeight / DocWidth;
						dRightDocPageSpace = (dScrollRightSpace - dHalfLeftGridWidth) / dLeftDocPageSpace;
						dMinZoom = (dRightDocPageSpace / 100);//This is the DocpageView Minvalue/slider )
						dTick = ((sliderMaxValue - dHalfRightGridWidth) / 100) - dLeftGridSpacing;
					}
					else if (DocHeight <= DocWidth)
					{
						// Landscape: the minimum fits the height directly, (row height - 14) /
						// 100, and the fit value gives the height reached when filling the width.
						dLeftOffsetSpace = DocHeight / DocWidth;
						dRightOffsetSpace = dLeftOffsetSpace * (sliderMaxValue - dHalfRightGridWidth);
						dMinZoom = (dScrollRightSpace - dHalfLeftGridWidth) / 100;
						dTick = (dRightOffsetSpace / 100) - dLeftGridSpacing;
					}
					if (bChkMinRec == true)
					{
						dValue = dTick;
						bChkMinRec = false;
					}
					// The maximum page zoom is fixed at _nMaximumZoomInPageView; the zoom is then
					// applied to the page.
					if (!GPResult.FAILED(_sldZoomslider.SetPageView(dMinZoom, this._nMaximumZoomInPageView, dValue, dTick)))
					{
						if (!GPResult.FAILED(gpResult = MakePageZoomChanges()))
						{
							gpResult.ErrorCode = GPResult.S_OK;
						}
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_MakeZoomSliderSettings " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetDocumentSize(double DocWidth, double DocHeight, double SliderValue)
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				// For portrait pages the width is zoom * 100 and the height follows the ratio.
				// Zoom 5.3 on 816 by 1056 gives width 530 and height 530 / 0.7727 = 686. For
				// landscape the height is zoom * 100.
				double dDocRatio = DocWidth / DocHeight; // internal docs

				if (DocWidth < DocHeight)
				{
					borderDocpageview.Width = SliderValue * 100;
					borderDocpageview.Height = (borderDocpageview.Width / dDocRatio);
				}
				else
				{
					borderDocpageview.Height = SliderValue * 100;
					borderDocpageview.Width = (dDocRatio) * borderDocpageview.Height;
				}
				if (null != _layer)
				{
					// The adorner is given the old and new viewer sizes so it can rescale its
					// rectangles. ActualWidth still reflects the last layout pass, not the Width
					// just set.
					m_RubberbandAdorner.PrevDocumentViewWidthHeight = new Point(this._prevDocHeightWidth.X, this._prevDocHeightWidth.Y);
					m_RubberbandAdorner.DocumentViewWidthHeightChange = new Point(docPageViewer.ActualWidth, docPageViewer.ActualHeight);
				}
				this._prevDocHeightWidth = new Point(docPageViewer.ActualWidth, docPageViewer.ActualHeight);
				if (!GPResult.FAILED(gpResult))
				{
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SetDocumentSize " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult MakePageZoomChanges()
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				IGPCustomListBoxItem gpCustomListBoxItem = (pagesdockWindow.ListBoxPagesDock.SelectedItem as IGPCustomListBoxItem);
				double _DocHeight = gpCustomListBoxItem.FixedPageHeight;
				double _DocWidth = gpCustomListBoxItem.FixedPageWidth;

				// The zoom snaps to the minimum within 0.5, and to the fit value within 1 unless a
				// keyboard step is pending. Zoom 11.2 with fit 11.61 snaps to fit.
				if (0.5 > Math.Abs(_sldZoomslider.ZoomValue - _sldZoomslider.MinZoom))
				{
					if (GPResult.FAILED(gpResult = SetDocumentSize(_DocWidth, _DocHeight, _sldZoomslider.MinZoom)))
					{
						return gpResult;
					}
				}
				else if (1 > Math.Abs(_sldZoomslider.ZoomValue - _sldZoomslider.GetTick) && false == _bChkSliderKeyDown)
				{
					if (GPResult.FAILED(gpResult = SetDocumentSize(_DocWidth, _DocHeight, _sldZoomslider.GetTick)))
					{
						return gpResult;
					}
				}
				else if (GPResult.FAILED(gpResult = SetDocumentSize(_DocWidth, _DocHeight, _sldZoomslider.ZoomValue)))
				{
					return gpResult;
				}
				double sliderValue = _sldZoomslider.ZoomValue;
				const int nSliderSteps = 10;
				if (true == _bChkSliderKeyDown)
				{
					if (Keyboard.IsKeyDown(Key.Right) || Keyboard.IsKeyDown(Key.Up))
					{
						// Page-view keyboard steps are a tenth of the range. With min 5 and max 30
						// a step is 2.5, so 10 with Right becomes 12.5.
						sliderValue = _sldZoomslider.ZoomValue + (this._sldZoomslider.MaxZoom - this._sldZoomslider.MinZoom) / nSliderSteps;
					}
					else if (Keyboard.IsKeyDown(Key.Left) || Keyboard.IsKeyDown(Key.Down))
					{
						sliderValue = _sldZoomslider.ZoomValue - (this._sldZoomslider.MaxZoom - this._sldZoomslider.MinZoom) / nSliderSteps;
					}
					_bChkSliderKeyDown = false;
					double dValue = 0d;
					// A step that would cross the fit value stops on it instead: from 10, 12.5
					// crosses 11.61, so 11.61 is used.
					if ((_sldZoomslider.ZoomValue < _sldZoomslider.GetTick && sliderValue > _sldZoomslider.GetTick) ||
						(_sldZoomslider.ZoomValue > _sldZoomslider.GetTick && sliderValue < _sldZoomslider.GetTick))
					{
						dValue = _sldZoomslider.GetTick;
					}
					else
					{
						dValue = sliderValue;
					}
					if (GPResult.FAILED(gpResult = _sldZoomslider.SetPageView(this._sldZoomslider.MinZoom, this._sldZoomslider.MaxZoom, dValue, _sldZoomslider.GetTick)))
					{
						return gpResult;
					}
				}
				// The zoom is saved into the page's Tag and the thumbnails are resized.
				if (!GPResult.FAILED(gpResult = this.SetPageViewZoomFlags()))
				{
					if (!GPResult.FAILED(gpResult = this.SetVisibleWidthHeight()))
					{
						gpResult.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_MakePageZoomChanges " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetVisibleWidthHeight()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Thumbnails use a fixed 150 box. For a portrait page of 816 by 1056 the width is
				// 115.9 - 7 = 108.9, plus 108.9 / 7, giving 124.5. The bitmap is 128 high and 99.9
				// wide.
				double dTempOffset = 7;
				foreach (IGPCustomListBoxItem gpItem in homeViewControl.lstOfImages.Items)
				{
					if (gpItem.FixedPageHeight > gpItem.FixedPageWidth)
					{
						if (0 < gpItem.FixedPageHeight)
						{
							gpItem.VisibleHeight = 150;
							gpItem.VisibleWidth = (gpItem.VisibleHeight * gpItem.FixedPageWidth / gpItem.FixedPageHeight) - dTempOffset;

							gpItem.VisibleWidth = gpItem.VisibleWidth + (gpItem.VisibleWidth / dTempOffset);

							gpItem.BitmapHeight = (gpItem.VisibleHeight) - 22;
							gpItem.BitmapWidth = (gpItem.VisibleHeight * gpItem.FixedPageWidth / gpItem.FixedPageHeight);
							gpItem.BitmapWidth = gpItem.BitmapWidth - 16;
						}
					}
					else if (gpItem.FixedPageHeight == gpItem.FixedPageWidth && 0 < gpItem.FixedPageHeight)
					{
						gpItem.VisibleHeight = 150;
						gpItem.BitmapHeight = (gpItem.VisibleHeight) - 22;

						gpItem.VisibleWidth = 150;
						gpItem.BitmapWidth = (gpItem.VisibleWidth) - 22;
					}
					else
					{
						// Landscape pages are 150 wide with a 128-wide bitmap; the height comes
						// from the page ratio with the same offsets as the portrait case.
						gpItem.VisibleWidth = 150;
						gpItem.VisibleHeight = (gpItem.FixedPageHeight * gpItem.VisibleWidth / gpItem.FixedPageWidth) - dTempOffset;
						gpItem.VisibleHeight = gpItem.VisibleHeight + (gpItem.VisibleHeight / dTempOffset);
						gpItem.BitmapWidth = 128;
						gpItem.BitmapHeight = (gpItem.FixedPageHeight * gpItem.VisibleWidth / gpItem.FixedPageWidth);
						gpItem.BitmapHeight = gpItem.BitmapHeight - 16;
					}
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "setVisibleWidthHeight() " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult MakeHomeZoomChanges(double ZoomValue)
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				// The zoom is also stored as invariant text in the list's Uid.
				homeViewControl.lstOfImages.Uid = ZoomValue.ToString(CultureInfo.InvariantCulture);
				if (!GPResult.FAILED(gpResult = _sldZoomslider.SetHomeView(this._sldZoomslider.MinZoom, this._sldZoomslider.MaxZoom, ZoomValue)))
				{
					homeViewControl.ZoomSlider = ZoomValue;
					foreach (IGPCustomListBoxItem gpItem in homeViewControl.lstOfImages.Items)
					{
						if (true == this._bIsHomeView)
						{
							// Each thumbnail box is zoom high and zoom + 29 wide, with the
							// bitmap's long side at zoom - 6. Zoom 200 on 816 by 1056 gives a 200
							// by 229 box and a 149.9 by 194 bitmap.
							if (gpItem.FixedPageHeight > gpItem.FixedPageWidth)
							{
								if (0 < gpItem.FixedPageHeight)
								{
									gpItem.VisibleHeight = ZoomValue;
									gpItem.VisibleWidth = (gpItem.VisibleHeight) + 29;
									gpItem.BitmapHeight = gpItem.VisibleHeight - 6;
									gpItem.BitmapWidth = gpItem.BitmapHeight * gpItem.FixedPageWidth / gpItem.FixedPageHeight;
								}
							}
							else
							{
								gpItem.VisibleHeight = ZoomValue;
								gpItem.VisibleWidth = (gpItem.VisibleHeight) + 29;
								gpItem.BitmapWidth = gpItem.VisibleHeight - 6;
								gpItem.BitmapHeight = gpItem.BitmapWidth * gpItem.FixedPageHeight / gpItem.FixedPageWidth;
							}
						}
					}
					// Keeps the focused thumbnail in view after resizing, or the first one when
					// nothing is selected.
					if (homeViewControl.lstOfImages.SelectedItems.Count != 0)
					{
						_nSelectedIndex = homeViewControl.IndexOfFocusedItem;
					}
					else
					{
						_nSelectedIndex = 0;
					}
					if (_nSelectedIndex < homeViewControl.lstOfImages.Items.Count)
					{
						homeViewControl.lstOfImages.ScrollIntoView(homeViewControl.lstOfImages.Items[_nSelectedIndex]);
					}

					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_MakeHomeZoomChanges" + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetHomeItemSize(int iIndex, double ZoomValue)
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				homeViewControl.lstOfImages.Uid = ZoomValue.ToString(CultureInfo.InvariantCulture);
				homeViewControl.lstOfImages.Focus();
				// The same sizing as MakeHomeZoomChanges for one item; the list also gets focus.
				IGPCustomListBoxItem gpItem = (homeViewControl.lstOfImages.Items[iIndex] as IGPCustomListBoxItem);
				if (gpItem.FixedPageHeight > gpItem.FixedPageWidth)
				{
					if (0 < gpItem.FixedPageHeight)
					{
						gpItem.VisibleHeight = ZoomValue;
						gpItem.VisibleWidth = (gpItem.VisibleHeight) + 29;
						gpItem.BitmapHeight = gpItem.VisibleHeight - 6;
						gpItem.BitmapWidth = gpItem.BitmapHeight * gpItem.FixedPageWidth / gpItem.FixedPageHeight;
					}
				}
				else
				{
					gpItem.VisibleHeight = ZoomValue;
					gpItem.VisibleWidth = (gpItem.VisibleHeight) + 29;
					gpItem.BitmapWidth = gpItem.VisibleHeight - 6;
					gpItem.BitmapHeight = gpItem.BitmapWidth * gpItem.FixedPageHeight / gpItem.FixedPageWidth;
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SetHomeItemSize" + ex.ToString();
			}
			return gpResult;
		}

		private GPResult LabelGPCostValue()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// Writes the removed and total page counts. With 5 color and 3 BW pages, one of
				// each removed, it shows "2" removed of "8".
				this.topStatusBar.txtRemovePages.Text = (_nRemovedBWPageCount + _nRemovedColorPageCount).ToString(CultureInfo.InvariantCulture);
				this.topStatusBar.txtTotalPages.Text = (_nColorPageCount + _nBWPageCount).ToString(CultureInfo.InvariantCulture);
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI.cs--LabelOriginalCostValue" + ex.ToString();
			}
			return gpResult;
		}

		private GPResult SetPageViewToHomeView()
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				this.toolBar.ViewAllButton.IsEnabled = false;
				this.toolBar.ViewAllButton.Opacity = 0.6d;

				this.toolBar.PageViewButton.IsEnabled = true;
				this.toolBar.PageViewButton.Opacity = 1;

				this.toolBar.lblView.Target = this.toolBar.PageViewButton;
				this.pageViewGrid.Visibility = Visibility.Collapsed;
				this.homeViewGrid.Visibility = Visibility.Visible;
				homeViewControl.OnlstOfImages_SelectionChanged(null, null);
				// The selected thumbnail's container is focused when there is one, otherwise the
				// list itself.
				if (0 <= homeViewControl.lstOfImages.SelectedIndex)
				{
					((homeViewControl.lstOfImages.ItemContainerGenerator.ContainerFromIndex(homeViewControl.lstOfImages.SelectedIndex)) as ListBoxItem).Focus();
				}
				else
				{
					homeViewControl.lstOfImages.Focus();
				}
				this._bIsHomeView = true;
				homeViewControl.IsHomeView = _bIsHomeView;
				pagesdockWindow.IsHomeView = true;
				homeViewControl.ZoomSliderMinValueSet = true;
				// The home zoom range is recomputed as on load, but the current zoom value is
				// kept.
				double dVerticalOffset = (_dHomeScrollExtentWidth - this._spaceForMaximumFivePages) / 5;
				homeViewControl.ZoomSliderMinValueSet = false;
				double dMaxZoom = (_dHomeScrollExtentWidth - this._spaceForMinimumTwoPages) / 2;
				if (_dHomeScrollExtentHeight * 2 < _dHomeScrollExtentWidth)
				{
					dMaxZoom = _dHomeScrollExtentHeight - 10d;
				}
				if (!GPResult.FAILED(_sldZoomslider.SetHomeView(dVerticalOffset, dMaxZoom, this._sldZoomslider.ZoomValue)))
				{
					if (!this._bIsDispatchPipeLineFinished)
					{
						homeViewControl.lstOfImages.Items.Refresh();
					}
					// The dock's pages are unloaded in home view. If the dock changed size
					// meanwhile, the home thumbnails are reloaded.
					pagesdockWindow.MakeLoadingUnloading(PageState.eUnloading);
					if (pagesdockWindow.IsSizeChanged)
					{
						pagesdockWindow.IsSizeChanged = false;
						if (GPResult.FAILED(gpResult = homeViewControl.MakeLoadingUnloading()))
						{
							return gpResult;
						}
					}
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_SetPageViewToHomeView" + ex.ToString();
			}
			return gpResult;
		}

		public GPResult SetHomeViewToPageView()
		{
			GPResult gpResult = new GPResult();
			try
			{
				gpResult.ErrorCode = GPResult.S_FALSE;
				this.toolBar.ViewAllButton.IsEnabled = true;
				this.toolBar.ViewAllButton.Opacity = 1;
				this.toolBar.PageViewButton.IsEnabled = false;
				this.toolBar.PageViewButton.Opacity = 0.6d;
				this.toolBar.lblView.Target = this.toolBar.buttonHomeView;
				this._bIsHomeView = false;
				homeViewControl.IsHomeView = _bIsHomeView;
				pagesdockWindow.IsHomeView = false;
				this.homeViewGrid.Visibility = Visibility.Collapsed;
				this.pageViewGrid.Visibility = Visibility.Visible;
				// The page to open is the focused thumbnail when thumbnails are selected during
				// loading, or when the communicator reports selected pages; otherwise it is the
				// first page.
				_nSelectedIndex = 0;
				if (!_bIsDispatchPipeLineFinished && homeViewControl.lstOfImages.SelectedItems.Count != 0)
				{
					_nSelectedIndex = homeViewControl.IndexOfFocusedItem;
				}
				else
				{
					List<uint> pgselctedIndices = _igpUICommunicator.SelectedPages;
					if (null != pgselctedIndices && 0 < pgselctedIndices.Count)
					{
						_nSelectedIndex = homeViewControl.IndexOfFocusedItem;
					}
					else
					{
						_nSelectedIndex = 0;
					}
				}
				docPageViewer.PageNumber = _nSelectedIndex;
				pagesdockWindow.ListBoxPagesDock.SelectedIndex = _nSelectedIndex;
				IGPCustomListBoxItem gpItem = (pagesdockWindow.ListBoxPagesDock.Items[pagesdockWindow.ListBoxPagesDock.SelectedIndex] as IGPCustomListBoxItem);
				// Grayscale is applied if the whole job or this page is grayscale.
				if (IsJobGrayScale || gpItem.IsPageGrayScale)
				{
					//Effect on Preview Page
					if (docPageViewer.Effect == null)
					{
						docPageViewer.Effect = _docPageViewGrayScaleEffect;
					}
				}
				else
				{
					//Effect on Preview Page
					docPageViewer.Effect = null;
				}
				// A dock left open but unpinned is re-pinned with a 20 ms animation, using the
				// same steps as OnPagesDockBorder_MouseDown.
				if (_bIsLeftDockOpen && !pagesdockWindow.IsPinned)
				{
					pagesdockWindow.IsPinned = true;

					DoubleAnimation translateAnimation = new DoubleAnimation();
					translateAnimation.FillBehavior = FillBehavior.Stop;
					translateAnimation.From = 0;
					translateAnimation.To = pagesdockWindow.LastWidth;
					translateAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(20));

					Storyboard translateStory = new Storyboard();
					translateStory.Children.Add(translateAnimation);
					Storyboard.SetTargetName(translateAnimation, pagesdockWindow.Name);
					Storyboard.SetTargetProperty(translateAnimation, new PropertyPath(FrameworkElement.WidthProperty));
					translateStory.Begin(this);
					pagesdockWindow.Width = pagesdockWindow.LastWidth;
					Grid.SetColumn(_gridsplitterPagesDockWindow, 0);
					pageViewGrid.Children.Add(_gridsplitterPagesDockWindow);
					Shape path = pagesdockWindow.FindName("pathTriangle") as Shape;
					path.LayoutTransform = new RotateTransform(0);
				}
				if (!GPResult.FAILED(gpResult = this.MakePageViewItemsSettings()))
				{
					pagesdockWindow.listboxPagesdock.SelectedIndex = _nSelectedIndex;
					pagesdockWindow.listboxPagesdock.ScrollIntoView(pagesdockWindow.listboxPagesdock.SelectedItem);
					pagesdockWindow.listboxPagesdock.UpdateLayout();
					pagesdockWindow.listboxPagesdock.Focus();
					// The dock is given the home view's visible range, and its page loading is
					// queued at Input priority.
					homeViewControl.GetVisibleRange(out _homeStartIndex, out _homeEndIndex);
					pagesdockWindow.HomeFirstIndex = _homeStartIndex;
					pagesdockWindow.HomeLastIndex = _homeEndIndex;
					pagesdockWindow.Dispatcher.BeginInvoke(new DelegateLoadUnload(pagesdockWindow.MakeLoadingUnloading), DispatcherPriority.Input, PageState.eLoading);
					if (!this._bIsDispatchPipeLineFinished)
					{
						pagesdockWindow.listboxPagesdock.Items.Refresh();
					}
					// The viewer size at this moment becomes the base for mapping clicks to page
					// coordinates.
					this._pBaseDocWidthHeight.X = docPageViewer.ActualWidth;
					this._pBaseDocWidthHeight.Y = docPageViewer.ActualHeight;
					if (null == _layer)
					{
						_layer = AdornerLayer.GetAdornerLayer(docPageViewer);
					}
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PreviewUI_SetHomeViewToPageView" + ex.ToString();
			}
			return gpResult;
		}
		#endregion

		private void PopulateReportSummary()
		{
			GPResult gpResult = new GPResult();
			try
			{
				int nColorPageCount = 0;
				int nBWPageCount = 0;
				double dCostsaved = 0d;
				double dCostSpent = 0d;
				// Runs on a thread-pool thread. A successful cost query gates the update, and the
				// currency passed on comes from _strCurrency.
				if (!GPResult.FAILED(gpResult = _igpUICommunicator.GetGPReportSummary(ref nColorPageCount, ref nBWPageCount, ref dCostsaved, ref dCostSpent)))
				{
					double dPerSheetCost;
					double dColorCost;
					double dBWCost;
					string strCurrency = string.Empty;
					if (!GPResult.FAILED(_igpUICommunicator.GetPrinterCost(string.Empty, ref strCurrency, out dPerSheetCost, out dColorCost, out dBWCost)))
					{
						object[] args = { nColorPageCount, nBWPageCount, dCostsaved, dCostSpent, _strCurrency };
						_dTotalCostSaved = dCostsaved;
						_dTotalCostSpent = dCostSpent;
						// Invoke blocks this worker thread until the status bar has been updated
						// on its own thread.
						topStatusBar.Dispatcher.Invoke(DispatcherPriority.Input, new ReportSummaryObj(topStatusBar.PopulateReportSummary), args);
						gpResult.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PopulateReportSummary(...) :- " + ex.ToString();
			}
		}

		private GPResult ShowOrHidePopup()
		{
			GPResult gpResult = new GPResult();
			try
			{
				Microsoft.Win32.RegistryKey regKey = null;
				int nReadKeyValue = 0;
				using (regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
				{
					// A missing value converts to 0, which counts as not suppressed.
					nReadKeyValue = Convert.ToInt32(regKey.GetValue("SuppressDefaultBWColor"), CultureInfo.InvariantCulture);
				}
				if (this.toolBar.ucCombocontrol.combo_Items.SelectedItem == null)
				{
					gpResult.ErrorCode = GPResult.S_FALSE;
					return gpResult;
				}
				PrinterInfoCol selectedItem = (PrinterInfoCol)this.toolBar.ucCombocontrol.combo_Items.SelectionBoxItem;
				// The popup appears only when the selected printer's color mode state is the
				// black-and-white state and the user has not asked to hide it.
				if (EColorModeState.eColorModeState_GPBlackAndWhite == selectedItem.PrinterInfo.eColorModeState && nReadKeyValue <= 0)
				{
					_popup = new GPColorModePopup();
					_popup.btnClose.Click += btnClose_Click;
					_popup.btnSettings.Click += btnSettings_Click;
					double dMarginLeft;
					double dMarginUp;
					DoubleAnimation doubleAnimCols = new DoubleAnimation();

					Point point = toolBar.ucColorMode.TranslatePoint(new Point(0, 0), this);

					// The popup is placed left of the color-mode control and pulled up by two
					// thirds of the toolbar height, spanning three rows above other content.
					dMarginLeft = point.X - toolBar.ucColorMode.ActualWidth + 2;
					dMarginUp = toolBar.ActualHeight - (toolBar.ActualHeight / 3);

					_popup.HorizontalAlignment = HorizontalAlignment.Left;
					_popup.VerticalAlignment = VerticalAlignment.Top;
					Grid.SetRow(_popup, 2);
					_popup.Margin = new Thickness(dMarginLeft, -dMarginUp, 0, 0);
					Grid.SetRowSpan(_popup, 3);
					Panel.SetZIndex(_popup, 6);

					doubleAnimCols.From = 0;
					doubleAnimCols.To = 1;
					// It fades in over 1 second and 50 milliseconds.
					doubleAnimCols.Duration = new Duration(new TimeSpan(0, 0, 0, 1, 50));
					_popup.BeginAnimation(UIElement.OpacityProperty, doubleAnimCols);

					mainGrid.Children.Add(_popup);
					_bIsPopupShown = true;
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "ShowOrHidePopup(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private GPResult CloseDefaultBWPopUpWnd()
		{
			GPResult
				gpResult = new GPResult();
			try
			{
				// Requires a created popup. The checkbox decides whether 1 (suppress) or 0 is
				// written, so the popup shows again next time unless the box was ticked.
				bool bDoNotShowAgain = (bool)_popup.chkDoNotShow.IsChecked;
				int nDoNotShowAgainValue = 0;
				if (bDoNotShowAgain)
				{
					nDoNotShowAgainValue = 1;
				}
				mainGrid.Children.Remove(_popup);
				_bIsPopupShown = false;
				using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
					regKey.SetValue("SuppressDefaultBWColor", nDoNotShowAgainValue);
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "CloseDefaultBWPopUpWnd(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		#region OnpagesitemSource_CollectionChanged
		private void ListOfFixedPageData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Events are ignored until the communicator and the views exist.
			if (null == _igpUICommunicator
					|| null == _igpUICommunicator.ListOfFixedPageData
					|| null == homeViewControl
					|| null == homeViewControl.lstOfImages
					|| null == homeViewControl.lstOfImages.Items
					|| null == this.toolBar
					|| null == this.toolBar.PageViewButton
					|| null == this.topStatusBar.txtTotalPages)
			{
				return;
			}
			// Each added page is watched for IsPageRemoved and IsPageGrayScale changes.
			if (System.Collections.Specialized.NotifyCollectionChangedAction.Add == e.Action)
			{
				((INotifyPropertyChanged)_igpUICommunicator.ListOfFixedPageData[e.NewStartingIndex]).PropertyChanged += CustomItemPropertyChanged;
			}
			if (System.Collections.Specialized.NotifyCollectionChangedAction.Remove == e.Action && e.OldItems != null)
			{
				IGPCustomListBoxItem gpCustomListBoxItem = (IGPCustomListBoxItem)e.OldItems[0];
				// Removing an animation placeholder lowers the count of items that are not real
				// pages.
				if (gpCustomListBoxItem != null && gpCustomListBoxItem.IsAnimationPage && 0 < _nExtraItemCount)
				{
					_nExtraItemCount--;
				}
			}
			int nCntPages = homeViewControl.lstOfImages.Items.Count - _nExtraItemCount;

			// Until the user sets the zoom, the home zoom fits the page count. Below 3 pages it
			// uses the maximum zoom, at 3 it fits 3 across, at 4 to 8 it fits 4, at 9 and 10 it
			// fits 5, at 11 to 18 it fits 6, and from 19 it uses the minimum.
			if (3 > nCntPages && this._bIsHomeView && false == _bIsUserSetSlider)
			{
				try
				{
					if (null != _sldZoomslider)
					{
						_sldZoomslider.SetHomeView(this._sldZoomslider.MinZoom, this._sldZoomslider.MaxZoom, this._sldZoomslider.MaxZoom);
					}
					if ((1 <= nCntPages) && (null != _sldZoomslider))
					{
						SetHomeItemSize(nCntPages - 1, _sldZoomslider.ZoomValue);
					}
					//Enable the PageView button.
					if ((1 <= nCntPages) && (_nExtraItemCount == 0) || (1 < nCntPages))
						{
						// && binds before ||, so the button is enabled with at least one page and
						// no placeholder left, or with more than one page.
						this.toolBar.PageViewButton.IsEnabled = true;
					}
				}
				catch(Exception ex)
				{
					GPResult.LogException("ListOfFixedPageData_CollectionChanged(.1.) " + ex.ToString());
				}
			}
			else if (4 > nCntPages && this._bIsHomeView && false == _bIsUserSetSlider)
			{
				try
				{
					SetPageFitSize(3);
					//Enable the PageView button.
					if ((1 <= nCntPages) && (_nExtraItemCount == 0) || (1 < nCntPages))
					{
						this.toolBar.PageViewButton.IsEnabled = true;
					}
				}
				catch (Exception ex)
				{
					GPResult.LogException("ListOfFixedPageData_CollectionChanged(.2.) " + ex.ToString());
				}
			}
			else if (9 > nCntPages && false == _bIsUserSetSlider)
			{
				if (this._bIsHomeView)
				{
					SetPageFitSize(4);
				}
			}
			else if (11 > nCntPages && false == _bIsUserSetSlider)	
			{
				if (this._bIsHomeView)
				{
					SetPageFitSize(5);
				}
			}
			else if (19 > nCntPages && false == _bIsUserSetSlider)
			{
				if (this._bIsHomeView)
				{
					SetPageFitSize(6);
				}
			}
			else
			{
				// A user-set zoom, or 19 pages and more, ends here; a user-set zoom only sizes the
				// newest page at the current zoom.
				if (this._bIsHomeView)
				{
					if (null == _sldZoomslider) { return;	}
					if (false == _bIsUserSetSlider)
					{
						_sldZoomslider.SetHomeView(this._sldZoomslider.MinZoom, this._sldZoomslider.MaxZoom, this._sldZoomslider.MinZoom);
						
					}
					SetHomeItemSize(nCntPages - 1, _sldZoomslider.ZoomValue);
				}
			}
			#region GP10 - 1554
			if (e.NewItems != null)
			{
				// Each new or replaced item gets fresh Tag slots: zoom 0, viewer size (0,0) and
				// scroll offset (0,0).
				ArrayList arg = new ArrayList();
				arg.Add((double)0);
				arg.Add(new Point(0, 0));
				arg.Add(new Point(0, 0));
				IGPCustomListBoxItem gpCustomListBoxItem = (IGPCustomListBoxItem)e.NewItems[0];
				if (null == gpCustomListBoxItem)
				{
					return;
				}
				gpCustomListBoxItem.ContentControl.Tag = arg;
				if (System.Collections.Specialized.NotifyCollectionChangedAction.Add == e.Action)
				{
					// Added pages with a binding object are counted as color pages. The total text
					// set here is then replaced by LabelGPCostValue with color plus BW.
					if (((IGPCustomListBoxItem)e.NewItems[0]).BindingObject != null)
					{
						this._nColorPageCount++;
						if (gpCustomListBoxItem.IsPageRemoved)
						{
							this._nRemovedColorPageCount++;
						}
						topStatusBar.txtTotalPages.Text = (this._nColorPageCount).ToString(CultureInfo.InvariantCulture);
						LabelGPCostValue();
					}
				}
				else if (System.Collections.Specialized.NotifyCollectionChangedAction.Replace == e.Action)
				{
					// For a replaced item the removed count rises or falls with the new item's
					// flag.
					if (gpCustomListBoxItem.IsPageRemoved)
					{
						this._nRemovedColorPageCount++;
					}
					else
					{
						this._nRemovedColorPageCount--;
					}
					LabelGPCostValue();
				}
			}
			#endregion
		}

		private void CustomItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IGPCustomListBoxItem gpItem = sender as IGPCustomListBoxItem;
			if ("IsPageRemoved" == e.PropertyName)
			{
				// The removed count of the page's own kind (BW or color) rises or falls with the
				// flag.
				if (false == gpItem.IsPageRemoved)
				{
					if (gpItem.IsPageGrayScale)
					{
						this._nRemovedBWPageCount--;
					}
					else
					{
						this._nRemovedColorPageCount--;
					}
				}
				else
				{
					if (gpItem.IsPageGrayScale)
					{
						this._nRemovedBWPageCount++;
					}
					else
					{
						this._nRemovedColorPageCount++;
					}
				}

				// Print and PDF stay enabled while any page remains: 8 total with 8 removed
				// disables them.
				if (0 < (this._nColorPageCount + this._nBWPageCount - (this._nRemovedColorPageCount + this._nRemovedBWPageCount)))
				{
					this._bActivePagesAvailable = true;
					this.UpdatePrintControls();
					this.toolBar.ucPdf.IsEnabled = true;
					this.toolBar.ucPdf.Opacity = 1;
					this.toolBar.ucsplitButtonControl.GridPrintCombo.Opacity = 1;
				}
				else
				{
					this._bActivePagesAvailable = false;
					this.UpdatePrintControls();
					//Save as PDF
					this.toolBar.ucPdf.IsEnabled = false;
					this.toolBar.ucPdf.Opacity = 0.6d;
				}

				this.LabelGPCostValue();
			}
			else if ("IsPageGrayScale" == e.PropertyName)
			{
				// A page switching kind moves between counts: 4 color and 0 BW become 3 color and
				// 1 BW.
				if (false == gpItem.IsPageGrayScale)
				{
					this._nBWPageCount--;
					this._nColorPageCount++;
				}
				else
				{
					this._nBWPageCount++;
					this._nColorPageCount--;
				}
				LabelGPCostValue();
			}
		}
		#endregion

		#region IGPPresentation Implementation

		public bool IsActivePagesAvailable
		{
			get
			{
				return this._bActivePagesAvailable;
			}
			set
			{
				this._bActivePagesAvailable = value;
			}
		}

		public bool IsTargetPrinterAvailable
		{
			get
			{
				return this._bTargetPrinterAvailable;
			}
			set
			{
				this._bTargetPrinterAvailable = value;
			}
		}

		public void UpdatePrintControls()
		{
			// With both available everything is enabled. Without active pages the print button is
			// disabled but the split control and its combo stay usable. Without a printer the
			// whole split control is disabled.
			if (this.IsActivePagesAvailable && this.IsTargetPrinterAvailable)
			{
				this.toolBar.ucsplitButtonControl.printButton.IsEnabled = true;
				this.toolBar.ucsplitButtonControl.printButton.Opacity = 1;
				this.toolBar.ucsplitButtonControl.IsEnabled = true;
				this.toolBar.ucsplitButtonControl.Opacity = 1;
			}
			else if (!this.IsActivePagesAvailable && this.IsTargetPrinterAvailable)
			{
				this.toolBar.ucsplitButtonControl.printButton.IsEnabled = false;
				this.toolBar.ucsplitButtonControl.Opacity = 1;
				this.toolBar.ucsplitButtonControl.printButton.Opacity = 0.6;
				this.toolBar.ucsplitButtonControl.comboQuality.Opacity = 1;
				this.toolBar.ucsplitButtonControl.IsEnabled = true;
			}
			else
			{
				this.toolBar.ucsplitButtonControl.printButton.IsEnabled = false;
				this.toolBar.ucsplitButtonControl.printButton.Opacity = 0.6;
				this.toolBar.ucsplitButtonControl.IsEnabled = false;
				this.toolBar.ucsplitButtonControl.Opacity = 0.6;
			}
			homeViewControl.UpdatePrintSelectedControls(this);
		}

		private void DispatchPipelineFinished()
		{
			try
			{
				// Re-enables and fully shows the toolbar controls that were dimmed while loading.
				this.toolBar.ucsplitButtonControl.comboQuality.IsEnabled = true;
				this.toolBar.ucsplitButtonControl.comboQuality.Opacity = 1;
				this.toolBar.ucsplitButtonControl.lblPrintOption.Opacity = 1;
				this.toolBar.ucCombocontrol.combo_Items.IsEnabled = true;
				this.toolBar.ucCombocontrol.Opacity = 1;
				if (0 < (this._nColorPageCount + this._nBWPageCount - (this._nRemovedColorPageCount + this._nRemovedBWPageCount)))
				{
					this._bActivePagesAvailable = true;
					this.UpdatePrintControls();
					//Save as PDF
					this.toolBar.ucPdf.IsEnabled = true;
					this.toolBar.ucPdf.Opacity = 1;
					this.toolBar.ucsplitButtonControl.GridPrintCombo.Opacity = 1;
				}
				else
				{
					this._bActivePagesAvailable = false;
					this.UpdatePrintControls();
					//Save as PDF
					this.toolBar.ucPdf.IsEnabled = false;
					this.toolBar.ucPdf.Opacity = 0.6d;
				}

				this.toolBar.lblPdf.Opacity = 1;
				this.toolBar.ucZoomControl.Opacity = 1;
				this.toolBar.btnReport.IsEnabled = true;
				this.toolBar.btnReport.Opacity = 1;
				this.toolBar.lblReport.Opacity = 1;
				this.toolBar.btnSettings.IsEnabled = true;
				this.toolBar.btnSettings.Opacity = 1;
				this.toolBar.lblSettings.Opacity = 1;
				this.toolBar.uchelp.IsEnabled = true;
				this.toolBar.uchelp.Opacity = 1;
				if (this.toolBar.PageViewButton.IsEnabled)
				{
					this.toolBar.PageViewButton.Opacity = 1;
				}
				this.toolBar.lblView.Opacity = 1;
				this.toolBar.ucColorMode.Opacity = 1;
				this.toolBar.numericUpDown.numericGrid.IsEnabled = true;
				this.toolBar.numericUpDown.numericGrid.Opacity = 1;
				this.toolBar.numericUpDown.lblCopies.Opacity = 1;
				// Stops the processing animation and removes the blocking canvas, which is what
				// re-enables Ctrl+P.
				StopAnimation();
				RemoveBlockControls();
				_bIsUserSetSlider = false;
				this._bIsDispatchPipeLineFinished = true;
				homeViewControl.ScrollOfDocPage = ScrollView;
				homeViewControl.lstOfImages.Focus();
			}
			catch (Exception ex)
			{
				GPResult.LogException("DispatchPipelineFinished() " + ex.ToString());
			}
			finally
			{
				homeViewControl.PrintPipelineFinished();
				this.ShowOrHidePopup();
			}
		}

		private void DispatchPipelineStarted()
		{
			GPResult gpResult = new GPResult();
			try
			{
				object oCopies = 1;
				if (this._igpUICommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
				{
					oCopies = this._igpUICommunicator.PropertyBag["GPPBCOPIES"];
				}
				// Copies default to 1 and collation to false when the bag has no entries. Values
				// above 65535 make ToUInt16 throw into the catch.
				uint unCopies = Convert.ToUInt16(oCopies, CultureInfo.InvariantCulture);
				toolBar.numericUpDown.txtNumber.Text = unCopies.ToString(CultureInfo.InvariantCulture);

				object oCollation = false;
				if (_igpUICommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
				{
					oCollation = _igpUICommunicator.PropertyBag["GPPBCOLLATE"];
				}
				bool bCollation = Convert.ToBoolean(oCollation, CultureInfo.InvariantCulture);
				toolBar.ucCollate.chkCollate.IsChecked = bCollation;
				if (1 == unCopies)
				{
					this.toolBar.ucCollate.chkCollate.IsEnabled = false;
				}

				// The black-and-white filter now has its escape object from PrintPipelineStarted.
				gpResult = this.UpdateBANDWFilter();
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "DispatchPipelineStarted(...) :- " + ex.ToString();
			}
			finally
			{
				homeViewControl.PrintPipelineStarted();
			}
		}

		private GPResult UpdateBANDWFilter()
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (null != _igpBAWEscape)
				{
					// With no escape object nothing happens.
					this._igpBAWEscape.Escape(_controlsPanelWidth,
						 this.toolBar.ColorControlState);
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "UpdateBANDWFilter(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private void DispatchTargetPrinterList(object obj)
		{
			try
			{
				if (null != obj)
				{
					// The boxed TargetPrintersData struct comes from SetTargetPrinter.
					TargetPrintersData targetPrintersData = (TargetPrintersData)obj;
					GPResult.FAILED(toolBar.SetTargetPrinterList(targetPrintersData.PrintersList, targetPrintersData.gpDefTargetPrinter));
				}
			}
			catch (Exception ex)
			{
				GPResult.LogException("DispatchTargetPrinterList() "+ex.ToString());
			}
		}
		#endregion
		
		#region IGPPresentation Interface

		public ScrollViewer ScrollView
		{
			get
			{
				// DrawTracker uses this scroll viewer for auto-scrolling.
				return this.docPageViewerScrollViewer;
			}
		}

		public GPResult AddFilterCustomControls(List<GPUIElement> uiElements)
		{
			GPResult gpResult = new GPResult();
			try
			{
				List<GPUIElement> toolBarElements = new List<GPUIElement>();
				List<GPUIElement> homeViewMenuElements = new List<GPUIElement>();
				List<GPUIElement> selectionMenuElements = new List<GPUIElement>();
				List<GPUIElement> pageViewMenuElements = new List<GPUIElement>();
				// Elements are grouped by location. Home-view actions are added immediately, and a
				// failure there stops the loop.
				for (int i = 0; i < uiElements.Count; i++)
				{
					GPUIElement gpUIElement = uiElements[i];
					if (EUIElementsLocation.eToolBar == gpUIElement.eUILocation)
					{
						toolBarElements.Add(gpUIElement);
					}
					else if (EUIElementsLocation.eHomeViewContextMenu == gpUIElement.eUILocation)
					{
						homeViewMenuElements.Add(gpUIElement);
					}
					else if (EUIElementsLocation.eSelectionContextMenu == gpUIElement.eUILocation)
					{
						selectionMenuElements.Add(gpUIElement);
					}
					else if (EUIElementsLocation.eHomeViewAction == gpUIElement.eUILocation)
					{
						gpResult = homeViewControl.AddActionControls(gpUIElement);
						if (GPResult.FAILED(gpResult))
						{
							break;
						}
					}
					else if (EUIElementsLocation.ePageViewContextMenu == gpUIElement.eUILocation)
					{
						pageViewMenuElements.Add(gpUIElement);
					}
				}
				if (!GPResult.FAILED(gpResult = SortGPUIElements(ref toolBarElements)))
				{
					foreach (GPUIElement gpUIElement in toolBarElements)
					{
						// Toolbar buttons get their Tag bound to their own Uid, and their
						// background image is moved into the content as a bitmap. This method
						// restyles them but does not place them.
						if (gpUIElement.uiElement is Button)
						{
							Button button = (Button)gpUIElement.uiElement;
							System.Windows.Data.Binding uidBinding = new System.Windows.Data.Binding("Uid");
							uidBinding.Source = (Button)gpUIElement.uiElement;
							uidBinding.NotifyOnTargetUpdated = true;
							button.SetBinding(FrameworkElement.TagProperty, uidBinding);
							ImageBrush imageBrush = button.Background as ImageBrush;
							ImageSource imageSource = imageBrush.ImageSource;
							GPBitmap gpBitmap = new GPBitmap();
							gpBitmap.Source = imageSource as BitmapSource;
							StackPanel stackPanel = new StackPanel();
							Border border = new Border();
							border.Child = gpBitmap;
							stackPanel.Children.Add(border);
							button.Content = stackPanel;
						}
					}
					if (!GPResult.FAILED(gpResult = SortGPUIElements(ref homeViewMenuElements)))
					{
						foreach (GPUIElement gpUIElement in homeViewMenuElements)
						{
							if (null != homeViewControl.HomeViewContextMenu)
							{
								homeViewControl.HomeViewContextMenu.Style = this.FindResource("GPContextMenu") as Style;
								// Home-view menu items are appended in sorted order. Selection and
								// page-view items are inserted at their own position index, in
								// arrival order.
								homeViewControl.HomeViewContextMenu.Items.Add((MenuItem)gpUIElement.uiElement);
								_nMenuItemIndex++;
							}
						}
						foreach (GPUIElement gpUIElement in selectionMenuElements)
						{
							if (null != _cmPreviewDocView)
							{
								_cmPreviewDocView.Style = this.FindResource("GPContextMenu") as Style;
								_cmPreviewDocView.Items.Insert(gpUIElement.nPositionIndex, (MenuItem)gpUIElement.uiElement);
							}
						}
						foreach (GPUIElement gpUIElement in pageViewMenuElements)
						{
							if (null != _cmPopupForPageView)
							{
								_cmPopupForPageView.Style = this.FindResource("GPContextMenu") as Style;
								_cmPopupForPageView.Items.Insert(gpUIElement.nPositionIndex, (MenuItem)gpUIElement.uiElement);
							}
						}
						// The built-in print and page-view entries are appended after the filter
						// items, below a separator.
						Separator separator = new Separator();
						separator.Style = this.FindResource("SimpleSeparator") as Style;
						homeViewControl.HomeViewContextMenu.Items.Add(separator);
						homeViewControl.HomeViewContextMenu.Items.Add(homeViewControl.PrintMenuItem);
						homeViewControl.HomeViewContextMenu.Items.Add(homeViewControl.PageViewMenuItem);
						foreach (object item in homeViewControl.HomeViewContextMenu.Items)
						{
							MenuItem menuItem = item as MenuItem;
							if (null != menuItem)
							{
								menuItem.Style = this.FindResource("MenuItemStyle") as Style;
							}
						}
						foreach (object item in _cmPreviewDocView.Items)
						{
							MenuItem menuItem = item as MenuItem;
							if (null != menuItem)
							{
								menuItem.Style = this.FindResource("MenuItemStyleForPageView") as Style;
							}
						}
						foreach (object item in _cmPopupForPageView.Items)
						{
							MenuItem menuItem = item as MenuItem;
							if (null != menuItem)
							{
								menuItem.Style = this.FindResource("MenuItemStyle") as Style;
							}
						}
						gpResult.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "AddFilterCustomControls(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		private static GPResult SortGPUIElements(ref List<GPUIElement> listGPElements)
		{
			GPResult gpResult = new GPResult();
			try
			{
				int i = 0;
				int iTemp = 0;
				GPUIElement minElement;
				GPUIElement tempElement;
				// Selection sort by nPositionIndex ascending: [3, 1, 2] becomes [1, 3, 2] and then
				// [1, 2, 3]. Equal indices may change order.
				for (i = 0; i < listGPElements.Count - 1; i++)
				{
					iTemp = i;
					minElement = listGPElements[iTemp];

					for (int j = i + 1; j < listGPElements.Count; j++)
					{
						tempElement = listGPElements[j];

						if (tempElement.nPositionIndex < minElement.nPositionIndex)
						{
							iTemp = j;
							minElement = listGPElements[iTemp];
						}
					}
					if (iTemp != i)
					{
						listGPElements[iTemp] = listGPElements[i];
						listGPElements[i] = minElement;
					}
				}

				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SortGPUIElements(.) :- " + ex.ToString();
			}

			return gpResult;
		}

		public DocumentPaginator DocumentPagePaginator
		{
			get
			{
				return docPageViewer.DocumentPaginator;
			}
			set
			{
				docPageViewer.DocumentPaginator = value;
				// Each assignment subscribes PagesChanged on the new paginator.
				docPageViewer.DocumentPaginator.PagesChanged += new PagesChangedEventHandler(DocumentPaginator_PagesChanged);
			}
		}


		public GPResult GetMainUserControl(
			IGPUICommunicator igpUICommunicator,
			out UserControl ucUIControl)
		{
			GPResult gpResult = new GPResult();
			ucUIControl = null;
			try
			{
				if (null == igpUICommunicator)
				{
					gpResult.ErrorCode = GPResult.E_INVALIDARG;
					gpResult.ErrorMessage = "Invalid UI Communicator interface";
					return gpResult;
				}
				/*Retrieving the proper UI communicator*/
				_igpUICommunicator = igpUICommunicator;
				homeViewControl.SetUICommunicator(_igpUICommunicator);

				if (!GPResult.FAILED(gpResult = pagesdockWindow.AttachPages(_igpUICommunicator.ListOfFixedPageData)))
				{
					// Page add, remove and replace events drive the counts and the home zoom.
					_igpUICommunicator.ListOfFixedPageData.CollectionChanged += new NotifyCollectionChangedEventHandler(ListOfFixedPageData_CollectionChanged);
					ucUIControl = this;

					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetMainUserControl(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		public GPPrinterInfo SelectedTargetPrinterInfo
		{
			get
			{
				GPPrinterInfo gpSelectedTargetPrinterInfo = null;
				lock (_UILoadSimulationlock)
				{
					// Before rendering, the toolbar has no printer list yet, so the host's default
					// printer is returned instead.
					if (false == _bContentRendered)
					{
						gpSelectedTargetPrinterInfo = _gpDefPrinterInfo;
					}
					else
					{
						gpSelectedTargetPrinterInfo = this.toolBar.SelectedTargetPrinterInfo;
					}
				}
				return gpSelectedTargetPrinterInfo;
			}
		}

		public void RefreshPageCost()
		{
			double dPerSheetCost;
			string strCurrency = string.Empty;
			double dColorCost;
			double dBWCost;
			// Queries the default printer's cost (empty name); the out values go into locals, not
			// this control's cost fields.
			GPResult.FAILED(_igpUICommunicator.GetPrinterCost(string.Empty, ref strCurrency, out dPerSheetCost, out dColorCost, out dBWCost));
		}

		public GPResult GetPrinters(out Dictionary<string, GPPrinterInfo> printersList)
		{
			return _igpUICommunicator.GetPrinters(out printersList);
		}

		public GPResult SetTargetPrinter(GPPrinterInfo gpDefPrinterInfo)
		{
			TargetPrintersData telPresentTargetPrintersData;
			GPResult gpResult = new GPResult();
			try
			{
				lock (_UILoadSimulationlock)
				{
					// Stored even when deferred, so WindowContentRenderedCallback can replay it.
					_gpDefPrinterInfo = gpDefPrinterInfo;
					if (false == _bContentRendered)
					{
						gpResult.ErrorCode = GPResult.S_FALSE;
						return gpResult;
					}
					// The printer list is fetched on the calling thread, then applied on the UI
					// thread, directly or queued at Send priority.
					GPResult.FAILED(gpResult = GetPrinters(out telPresentTargetPrintersData.PrintersList));
					telPresentTargetPrintersData.gpDefTargetPrinter = gpDefPrinterInfo;
					if (this.Dispatcher.CheckAccess())
					{
						this.DispatchTargetPrinterList(telPresentTargetPrintersData);
					}
					else
					{
						this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VObjParamDelegate(DispatchTargetPrinterList), telPresentTargetPrintersData);
					}
				}
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SetTargetPrinterList(...) :- " + ex.ToString();
			}
			return gpResult;
		}



		public GPResult PrintPipelineStarted()
		{
			GPResult gpResult = new GPResult();
			try
			{
				lock (_UILoadSimulationlock)
				{
					// The filter object is taken before the render check, so it is ready when the
					// deferred start is replayed.
					if (_igpUICommunicator.PropertyBag.ContainsKey("GPBANDWFILTEROBJ"))
					{
						_igpBAWEscape = _igpUICommunicator.PropertyBag["GPBANDWFILTEROBJ"] as IGPEscape;
					}

					// Before rendering the start is only recorded and S_FALSE is returned.
					if(false == _bContentRendered)
					{
						gpResult.ErrorCode = GPResult.S_FALSE;
						_bIsPipeLineStarted = true;
						return gpResult;
					}
					if (this.Dispatcher.CheckAccess())
					{
						this.DispatchPipelineStarted();
					}
					else 
					{
						this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VNullParamDelegate(this.DispatchPipelineStarted));
					}
					gpResult.ErrorCode = GPResult.S_OK;
				}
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
				lock (_UILoadSimulationlock)
				{
					// As for the start: before rendering the finish is only recorded, for
					// WindowContentRenderedCallback to replay.
					if(false == _bContentRendered)
					{						
						gpResult.ErrorCode = GPResult.S_FALSE;
						_bIsPipeLineFinished = true;
						return gpResult;
					}
					if (this.Dispatcher.CheckAccess())
					{
						this.DispatchPipelineFinished();
					}
					else
					{
						this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VNullParamDelegate(this.DispatchPipelineFinished));
					}
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "PrintPipelineFinished(...) :- " + ex.ToString();
			}
			return gpResult;
		}

		public GPSlider ZoomSlider
		{
			get
			{
				return this._sldZoomslider;
			}
		}

		public Button PrintButton
		{
			get
			{
				return this._btnPrintButton;
			}
		}

		public ComboBox HelpComboBox
		{
			get
			{
				return this.toolBar.uchelp.comboHelp;
			}
		}

		public Button PrinterProperties
		{
			get
			{
				return this._btnPrintProperties;
			}
		}

		public Button PrintAll
		{
			get
			{
			return this._btnPrintAll;
			}
		}

		public Button SaveAsPDF
		{
			get
			{
				return this._btnSaveAsPDF;
			}
		}

		public Button ShowReport
		{
			get
			{
				return this.toolBar.btnReport;
			}
		}

		public GPResult GetPDFProgressDialog(out IGPPDFProgressDialog igpPDFDialog)
		{
			// Starts as S_OK; only a failing dialog constructor changes the code.
			GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
			igpPDFDialog = null;
			try
			{
				igpPDFDialog = new GPPDFDialog();
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetPDFProgressDialog(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		#endregion

		#region Remove Selection
		public GPResult RemoveSelection()
		{
			GPResult gpResult = new GPResult();
			try
			{
				// The selection object is always dropped. The drawn outlines are only cleared when
				// an adorner layer exists; otherwise the result is S_FALSE.
				_gpPageSelectedElements = null;
				if (null == _layer)
				{
					_layer = AdornerLayer.GetAdornerLayer(docPageViewer);
				}
				if (null == _layer)
				{
					gpResult.ErrorCode = GPResult.S_FALSE;
				}
				else
				{
					m_RubberbandAdorner.RemoveTrackerRect();
					m_RubberbandAdorner.RemoveSelectionRects();
					// Resetting the press point to the (0,0) sentinel stops further moves from
					// drawing a tracker.
					_pClickPoint = new Point(0, 0);
					_bIsTrackerOn = false;
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "RemoveSelection(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		#endregion

		#region Nested types
		private delegate void EventDel(object sender, RoutedEventArgs e);

		private delegate GPResult PopupDelegate();

		/// <summary>
		/// Remembers that the last press discarded a tracker, so the next left-up on the page is
		/// ignored.
		/// </summary>
		private enum PreviousAction
		{
			eTrackerRemoved,
			eGraphicsRemoved,
			eReset,
		}

		private delegate void StopAnimationDel();

		/// <summary>
		/// Carries the printer list and default printer to DispatchTargetPrinterList as one boxed
		/// argument.
		/// </summary>
		private struct TargetPrintersData
		{
			public Dictionary<string, GPPrinterInfo> PrintersList;
			public GPPrinterInfo gpDefTargetPrinter;
		}

		private delegate void VNullParamDelegate();

		private delegate void VObjParamDelegate(object obj);

		private delegate GPResult ZeroParameterCallDelegate();
		#endregion
	}
}
