/*
 * A WPF control that shows document pages as thumbnails in a ListBox inside a scroll viewer and
 * keeps a DocumentPageView on the page the user picks. AttachPages hands in the shared item
 * collection, and a GPPageListboxViewExt bound to the scroll viewer raises Loaded and Unloaded
 * ranges that mark those items' PageLoadState. The ConvertFPtoBitmap converter pulls each
 * thumbnail through the same extension, at the zoom typed into tbItemsize. Keyboard and selection
 * events change the listbox selection, and the listbox selection drives CurrentPageView and the
 * parent PreviewUI, so CurrentPageView must be set before the first selection change. The file
 * also holds small binding converters, a printer-info holder and a split-button control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Collections.ObjectModel;
using MIREVO;
using System.Threading;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Globalization;
using System.Linq.Expressions;
using GPPresentation;

namespace TalriVo
{
    /// <summary>
    /// Turns an ImageBrush binding value into its BitmapSource; a null value gives null, and an
    /// image source that is not a BitmapSource also gives null.
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;
                // A value that is not an ImageBrush makes this cast yield null, the next line then
                // throws, and the catch returns UnsetValue.
                System.Windows.Media.ImageBrush imgBrush = value as System.Windows.Media.ImageBrush;
                BitmapSource source = imgBrush.ImageSource as BitmapSource;
                return source;
            }
            catch
            {
                // UnsetValue makes the binding fall back to its FallbackValue or the target's
                // default, not to null.
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Throws, so this converter only works in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps a percentage to a font size where 100 gives 12. The value must be a boxed double; a
    /// boxed int or a string fails the unboxing cast and yields UnsetValue.
    /// </summary>
    public class RemovedFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double var = (double)value;
                // Worked values: 150 gives 1.5 × 12 = 18, 50 gives 6, 0 gives 0.
                var = (var / 100) * 12; // 12 Removed FontSize 
                return var;
            }
            catch
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same percentage scaling as RemovedFontSizeConverter, but 100 maps to 4, so 150 gives 6 and
    /// 25 gives 1.
    /// </summary>
    public class MSGFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double var = (double)value;
                var = (var / 100) * 4; // 4 Msg FontSize
                return var;
            }
            catch
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed partial class PagesDock : UserControl, IDisposable
    {
        /// <summary>
        /// Registered as "currentPageView". The CurrentPageView wrapper goes through GetValue and
        /// SetValue, so a value set by a binding or a style is what listBoxSelChange and
        /// ItemMouseDoubleClick see; the as-cast in the getter returns null while nothing is set.
        /// </summary>
        private static DependencyProperty PageViewProperty = DependencyProperty.Register("currentPageView", typeof(System.Windows.Controls.Primitives.DocumentPageView), typeof(PagesDock));
        /// <summary>
        /// Signature used to post listBoxSelChange, with the listbox as its one argument, onto the
        /// dispatcher.
        /// </summary>
        private delegate void DlglistBoxSelChange(object obj);
        public System.Windows.Controls.Primitives.DocumentPageView CurrentPageView
        {
            get
            {
                return GetValue(PageViewProperty) as System.Windows.Controls.Primitives.DocumentPageView;
            }
            set { SetValue(PageViewProperty, value); }
        }

        /// <summary>
        /// Items the Loaded and Unloaded handlers mark by position. It starts empty, so range
        /// events before AttachPages mark nothing because of the list.Count bound in their loops.
        /// </summary>
        ObservableCollection<IGPCustomListBoxItem> list = new ObservableCollection<IGPCustomListBoxItem>();

        private bool isPinned = false;
        public bool IsPinned
        {
            get { return isPinned; }
            set { isPinned = value; }
        }
        /// <summary>
        /// Last selection the key handler left focused; listBoxSelChange falls back to it when a
        /// click clears the selection to -1.
        /// </summary>
        private int _indexOfFocusItem = 0;

        private double lastWidth = 0;
        public double LastWidth
        {
            get { return lastWidth; }
            set { lastWidth = value; }
        }

        /***
        * Reference to internal listbox control
        */
        public System.Windows.Controls.ListBox ListBoxPagesDock
        {
            get
            {
                return listboxPagesdock;
            }
            set
            {
                listboxPagesdock = value;
            }
        }

        public System.Windows.Controls.Border PagesDockBorder
        {
            get
            {
                return pagesDockBorder;
            }
            set
            {
                pagesDockBorder = value;
            }
        }

        private int _homeFirstIndex = 0;
        private int _homeLastIndex = 0;
        private bool _bIsSizeChanged = false;
        private bool bIsHomeView = false;
        private bool _IsPageMouseDown = false;

        /// <summary>
        /// Created with the field so the HomeFirstIndex and HomeLastIndex setters can forward to it
        /// even before the constructor runs Init; Dispose releases it.
        /// </summary>
        private GPPageListboxViewExt _gpPageViewListboxViewExt = new GPPageListboxViewExt();

        /// <summary>
        /// The setter copies the value into the extension's HomeStartIndex, so the two stay equal
        /// only while callers use this property rather than the field.
        /// </summary>
        public int HomeFirstIndex
        {
            get
            {
                return _homeFirstIndex;
            }
            set
            {
                _homeFirstIndex = value;
                _gpPageViewListboxViewExt.HomeStartIndex = _homeFirstIndex;
            }
        }

        /// <summary>
        /// Kept equal to the extension's HomeEndIndex in the same way as HomeFirstIndex.
        /// </summary>
        public int HomeLastIndex
        {
            get
            {
                return _homeLastIndex;
            }
            set
            {
                _homeLastIndex = value;
                _gpPageViewListboxViewExt.HomeEndIndex = _homeLastIndex;
            }
        }

        /// <summary>
        /// Set to true by PagesDock_SizeChanged; within this class only this setter puts it back to
        /// false.
        /// </summary>
        public bool IsSizeChanged
        {
            get
            {
                return _bIsSizeChanged;
            }
            set
            {
                _bIsSizeChanged = value;
            }
        }

        /// <summary>
        /// When true, ConvertFPtoBitmap returns null without asking any page for a bitmap.
        /// </summary>
        public bool IsHomeView
        {
            get
            {
                return bIsHomeView;
            }
            set
            {
                bIsHomeView = value;
            }
        }

        /// <summary>
        /// Set to true on every listbox selection change, whether from the mouse or the keyboard;
        /// within this class only this setter clears it.
        /// </summary>
        public bool IsPageMouseDown
        {
            get
            {
                return _IsPageMouseDown;
            }
            set
            {
                _IsPageMouseDown = value;
            }
        }

        #region Constructor & Destructor
        ///<remarks>Constructor</remarks>
        public PagesDock()
        {
            // The page template's converters, registered before the XAML that uses them.
            this.Resources.Add("ConvertBoolToString", new GPValueConverter(ConvertBoolToString));
            this.Resources.Add("ConvertIndexToWidth", new GPValueConverter(ConvertIndexToWidth));
            this.Resources.Add("ConvertFPtoBitmap", new GPValueConverter(ConvertFPtoBitmap));
            // Creates scrollViewer, listboxPagesdock and tbItemsize, so it has to run before the
            // Init call below uses scrollViewer.
            InitializeComponent();

            //Initialize
            IsPinned = false;
            // Default width of 180; this class only stores it for callers.
            LastWidth = 180;

            GPResult gpResult = new GPResult();

            // If Init fails the constructor stops here and none of the handlers below are
            // attached: no size flags, no load marking, no keyboard paging or wheel scrolling.
            if (GPResult.FAILED(_gpPageViewListboxViewExt.Init(this.scrollViewer)))
                return;

            //Event Regsister
            this.SizeChanged += new SizeChangedEventHandler(PagesDock_SizeChanged);
            // The extension reports index ranges of thumbnails coming into or leaving view; the
            // handlers turn them into PageLoadState values on list.
            _gpPageViewListboxViewExt.Loaded += new EventHandler<ViewChangedEventArgs>(_gpPageViewListboxViewExt_Loaded);
            _gpPageViewListboxViewExt.Unloaded += new EventHandler<ViewItemsUnloadedEventArgs>(_gpPageViewListboxViewExt_Unloaded);
            // Preview (tunneling) events reach the scroll viewer before its descendants get the
            // matching bubbling events, so these handlers see keys, wheel turns and clicks first.
            this.scrollViewer.PreviewKeyDown += new KeyEventHandler(OnscrollViewer_PreviewKeyDown);
            this.scrollViewer.PreviewMouseWheel += new MouseWheelEventHandler(scrollViewer_PreviewMouseWheel);
            this.scrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(scrollViewer_PreviewMouseLeftButtonDown);
        }

        /// <summary>
        /// Asks the extension to stop its current work and scrolls by the wheel delta only when
        /// that call succeeds. A positive Delta, such as 120 for one notch away from the user,
        /// lowers the vertical offset by 120 and moves the view up.
        /// </summary>
        void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (!GPResult.FAILED(gpResult = _gpPageViewListboxViewExt.MouseWheelStop()))
                {
                    this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - e.Delta);
                }
                // The result stays local, so neither success nor the exception text leaves this
                // handler.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "scrollViewer_PreviewMouseWheel(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Only raises flags on the extension and on this control; reacting to them and clearing
        /// them is left to their readers.
        /// </summary>
        void PagesDock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _gpPageViewListboxViewExt.IsPageViewSizeChanged = true;
            _bIsSizeChanged = true;
        }

        /// <summary>
        /// A click anywhere in the scroll viewer gives the listbox keyboard focus, so the next key
        /// presses go through the listbox.
        /// </summary>
        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                this.listboxPagesdock.Focus();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "scrollViewer_PreviewMouseLeftButtonDown(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Finds the index one screenful ahead: how many thumbnails fit across and down the
        /// viewport, judged by the current item's visible size, multiplied together and added to
        /// the current index, then clamped to the last item.
        /// </summary>
        private GPResult IndexForPageDown(int indexOfCurrentItem, out int pageIndex)
        {
            GPResult gpResult = new GPResult();
            pageIndex = 0;
            try
            {
                // ContainerFromIndex returns null when the item has no generated container, for
                // example an index of -1 or a virtualized item; the member access then throws, and
                // the method returns E_EXCEPTION with pageIndex 0.
                System.Windows.Controls.ListBoxItem selectedItem = this.ListBoxPagesDock.ItemContainerGenerator.ContainerFromIndex(indexOfCurrentItem) as
                                                               System.Windows.Controls.ListBoxItem;

                IGPCustomListBoxItem item = selectedItem.Content as IGPCustomListBoxItem;

                // Viewport width is truncated and item width rounded up, so only whole thumbnails
                // count: 400 / ceil(130.2) = 400 / 131 ≈ 3.05, giving 3 columns.
                double pageViewWidth = (int)(this.scrollViewer.ActualWidth) / (Math.Ceiling(item.VisibleWidth));

                // Math.Max keeps the step at least 1 when a thumbnail is wider than the viewport.
                int columns = Math.Max(1, (int)Math.Floor(pageViewWidth));

                double pageViewRows = (int)(this.scrollViewer.ActualHeight) / (Math.Ceiling(item.VisibleHeight));

                int rows = Math.Max(1, (int)Math.Floor(pageViewRows));

                // With 3 columns and 3 rows (600 / 190 ≈ 3.16) the step is 9, so index 4 becomes
                // 13.
                pageIndex = indexOfCurrentItem + (columns * rows);

                // Past the end the result is pinned to the last item: with 10 items, 13 becomes 9.
                if (pageIndex >= this.ListBoxPagesDock.Items.Count)
                    pageIndex = this.ListBoxPagesDock.Items.Count - 1;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "indexForPageDown(...):- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Uses the same viewport arithmetic as IndexForPageDown but subtracts the step: index 12
        /// with 3 columns and 3 rows gives 3.
        /// </summary>
        private GPResult IndexForPageUp(int indexOfCurrentItem, out int pageIndex)
        {
            GPResult gpResult = new GPResult();
            pageIndex = 0;
            try
            {
                System.Windows.Controls.ListBoxItem selectedItem = this.ListBoxPagesDock.ItemContainerGenerator.ContainerFromIndex(indexOfCurrentItem) as
                                                               System.Windows.Controls.ListBoxItem;

                IGPCustomListBoxItem item = selectedItem.Content as IGPCustomListBoxItem;

                double pageViewWidth = (int)(this.scrollViewer.ActualWidth) / (Math.Ceiling(item.VisibleWidth));

                int columns = Math.Max(1, (int)Math.Floor(pageViewWidth));

                double pageViewRows = (int)(this.scrollViewer.ActualHeight) / (Math.Ceiling(item.VisibleHeight));

                int rows = Math.Max(1, (int)Math.Floor(pageViewRows));

                pageIndex = indexOfCurrentItem - (columns * rows);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "indexForPageUp(...):- " + ex.ToString();
            }

            return gpResult;
        }

        /***
        * Mapping listbox selection to page up, down, home and End.
        * Mapping listbox selection to change selction using Right and Left arrow key.
        */
        private void OnscrollViewer_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GPResult result = new GPResult();
            try
            {
                // SelectedIndex is read before any change; it is -1 when nothing is selected.
                int selectedListboxItem = this.listboxPagesdock.SelectedIndex;

                if (Key.Right == e.Key)
                {
                    this.listboxPagesdock.SelectedIndex = (selectedListboxItem + 1);
                    e.Handled = true;
                }
                else if (Key.Left == e.Key)
                {
                    // Left moves back one item but stays on the first item when index 0 is already
                    // selected.
                    if (selectedListboxItem != 0)
                    {
                        this.listboxPagesdock.SelectedIndex = (selectedListboxItem - 1);
                    }
                    else
                        this.listboxPagesdock.SelectedIndex = selectedListboxItem;

                    e.Handled = true;
                }
                else if (Key.Next == e.Key)
                {
                    int pageIndex = 0;
                    if (GPResult.FAILED(IndexForPageDown(selectedListboxItem, out pageIndex)))
                        return;

                    this.ListBoxPagesDock.SelectedIndex = pageIndex;
                    e.Handled = true;
                }
                else if (Key.Prior == e.Key)
                {
                    int pageIndex = 0;
                    if (GPResult.FAILED(IndexForPageUp(selectedListboxItem, out pageIndex)))
                        return;

                    this.ListBoxPagesDock.SelectedIndex = pageIndex;
                    e.Handled = true;
                }
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.Home))
                    {
                        this.listboxPagesdock.SelectedIndex = 0;
                    }
                    else if (Keyboard.IsKeyDown(Key.End))
                    {
                        this.listboxPagesdock.SelectedIndex = this.listboxPagesdock.Items.Count - 1;
                    }
                    e.Handled = true;
                }

                // Runs after every key, including keys this handler leaves to the listbox, so
                // focus moves onto the selected container and the next key starts from it. With no
                // container for that index the cast result is null, Focus throws, and the catch
                // below takes it.
                this._indexOfFocusItem = this.listboxPagesdock.SelectedIndex;
                ((ListBoxItem)this.listboxPagesdock.ItemContainerGenerator.ContainerFromIndex(this._indexOfFocusItem)).Focus();

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "OnscrollViewer_PreviewKeyDown(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Zoom is read from tbItemsize as an invariant-culture number ("150", the row height). The
        /// returned code is reset to S_OK afterwards, so failures from the extension calls do not
        /// reach the caller. Only exceptions do.
        /// </summary>
        public GPResult MakeLoadingUnloading(PageState pageState)
        {
            GPResult gpResult = new GPResult();
            try
            {
                switch (pageState)
                {
                    case PageState.eLoading:
                        // The zoom has to be set before PageViewLoading so loading uses the
                        // current thumbnail size; text that is not a number throws FormatException
                        // and gives E_EXCEPTION.
                        _gpPageViewListboxViewExt.ZoomPercentage = Convert.ToDouble(this.tbItemsize.Text, CultureInfo.InvariantCulture);

                        // Both the failure break and the normal break lead to the S_OK reset
                        // below.
                        if (GPResult.FAILED(gpResult = _gpPageViewListboxViewExt.PageViewLoading()))
                        {
                            break;
                        }
                        break;
                    case PageState.eUnloading:
                        GPResult.FAILED(gpResult = _gpPageViewListboxViewExt.PageViewUnloading());
                        break;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnPageViewUnload(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        //Raised when page goes for unloaded
        void _gpPageViewListboxViewExt_Unloaded(object sender, ViewItemsUnloadedEventArgs e)
        {
            // Local copy of the flag; the loop checks it on its first pass, so when it is set
            // nothing is marked, and clearing it does not change the event arguments.
            bool stopChangeRef = e.UnloadParameters.StopChangeRef;
            int startIndex, endIndex, index;

            startIndex = (e.UnloadParameters.UnloadRange.StartingIndex);
            endIndex = (e.UnloadParameters.UnloadRange.EndingIndex);

            // A range that starts at 0 is skipped entirely.
            if (startIndex == 0)
                return;

            // Range indexes are taken as one higher than list positions: a range of 3 to 6 marks
            // positions 2 to 5, and the loop also stops at the end of list.
            for (index = startIndex - 1; index < list.Count && index < endIndex; index++)
            {
                if (stopChangeRef)
                {
                    stopChangeRef = false;
                    return;
                }

                list[index].PageLoadState = MIREVO.PageState.eUnloading;
            }
        }

        //Raised when page goes for loaded
        void _gpPageViewListboxViewExt_Loaded(object obj, ViewChangedEventArgs e)
        {
            int startIndex, endIndex, index;

            startIndex = (e.Range.StartingIndex);
            endIndex = (e.Range.EndingIndex);

            // As with unloading, a range that starts at 0 marks nothing.
            if (startIndex == 0)
                return;

            // A range of 3 to 6 marks positions 2 to 5 as loaded, stopping early at the end of
            // list.
            for (index = startIndex - 1; index < list.Count && index < endIndex; index++)
            {
                list[index].PageLoadState = MIREVO.PageState.eLoaded;

                // IsThreadStop is checked after each item is marked, so if it is set at the first
                // check only position startIndex - 1 is marked. For a range of 3 to 6 that stores
                // OldStartIndex 3 and OldEndIndex 3, because index + 1 turns the last marked
                // position back into range numbering.
                if (e.IsThreadStop)
                {
                    //Store the Old Value for Resume function
                    _gpPageViewListboxViewExt.OldStartIndex = startIndex;
                    _gpPageViewListboxViewExt.OldEndIndex = (index + 1);
                    return;
                }
            }
        }

        private void OnlistboxPagesdock_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            GPResult result = new GPResult();
            try
            {
                _IsPageMouseDown = true;

                // SelectionChanged is a bubbling routed event; this cast expects the listbox
                // itself as the source, and any other source throws into the catch below.
                System.Windows.Controls.ListBox listBox = (System.Windows.Controls.ListBox)e.OriginalSource;

                // The worker thread only posts listBoxSelChange back to the UI dispatcher, so the
                // page view update runs after the current selection change has finished.
                Thread ListBoxSelectionThread = new Thread(ListBoxSelectionChanged);

                ListBoxSelectionThread.Start(listBox);

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "OnlistboxPagesdock_SelectionChanged(...) :- " + ex.ToString();
            }
        }

        /***
        * Call to listboxSelchanged()
        * for updating the selected item to Main View
        * during the event of click on a particular item.
        */
        private void ListBoxSelectionChanged(object obj)
        {
            // Runs on the worker thread; BeginInvoke queues the call on the control's UI thread
            // and returns at once, so the thread ends right after.
            Dispatcher.BeginInvoke(new DlglistBoxSelChange(listBoxSelChange), new object[] { obj });
        }

        /***
        * Updating the selected item of the ListBox
        * to the main view while clicking the particular thumbnail.
        */
        private void listBoxSelChange(object obj)
        {
            // Runs on the UI thread. Setting SelectedIndex here raises SelectionChanged again,
            // which starts another thread and dispatch cycle.
            System.Windows.Controls.ListBox listBox = obj as System.Windows.Controls.ListBox;

            //While clicking 'Empty Space ...in PagesDock' do nonthing.
            if (-1 == listBox.SelectedIndex)
            {
                // A click on empty space clears the selection to -1; this puts back the index the
                // key handler last focused, which starts at 0.
                listBox.SelectedIndex = this._indexOfFocusItem;
            }

            /* Added for Adding new page on rotate */
            this.CurrentPageView.PageNumber = listBox.SelectedIndex;

            // A negative result still reaching this point forces both the page view and the
            // selection to the first page.
            if (0 > this.CurrentPageView.PageNumber)
            {
                this.CurrentPageView.PageNumber = 0;
                listBox.SelectedIndex = 0;
            }


            /* At the time of clicking grayscale thumbnail job grayScale effect fails */
            MIREVO.IGPCustomListBoxItem item = listBox.Items[listBox.SelectedIndex] as MIREVO.IGPCustomListBoxItem;

            // The null check below covers only a Border with no parent; other breaks in the parent
            // chain throw inside GetPreviewUI.
            PreviewUI previewUI = GetPreviewUI();

            //Tigher check for prevention of Null-Reference Exception
            if (null == previewUI)
                return;
            if (null != item)
            {
                previewUI.lblRemoved.Uid = item.PageRemovedDescription;

                // The grayscale effect is added only when no effect is present, so an effect
                // already on the page view is kept as it is; pages that are not grayscale lose any
                // effect.
                if (previewUI.IsJobGrayScale || item.IsPageGrayScale)
                {
                    if (null == CurrentPageView.Effect)
                    {
                        GrayscaleEffect effect = GrayscaleEffect.Create();
                        CurrentPageView.Effect = effect;
                    }
                }
                else
                {
                    CurrentPageView.Effect = null;
                }
            }

            // Called whenever PreviewUI was found, even when the selected entry is not an
            // IGPCustomListBoxItem.
            previewUI.MakeLisBoxItemSettings();
        }

        /// <summary>
        /// Walks four levels up the visual parents, Grid, Grid, Border and then the PreviewUI, with
        /// explicit casts, so a different layout throws InvalidCastException and a missing parent
        /// below the Border throws NullReferenceException.
        /// </summary>
        private PreviewUI GetPreviewUI()
        {
            return (PreviewUI)((System.Windows.Controls.Border)((System.Windows.Controls.Grid)
                 ((System.Windows.Controls.Grid)(this.Parent)).Parent).Parent).Parent;
        }
        #endregion Event Implementation

        #region Public methods
        /// <summary>
        /// Keeps the caller's collection itself, not a copy, so later changes by the caller and the
        /// load state marks from the range handlers are seen by both sides.
        /// </summary>
        public GPResult AttachPages(ObservableCollection<IGPCustomListBoxItem> pageList)
        {
            GPResult result = new GPResult();
            try
            {
                list = pageList;

                listboxPagesdock.DataContext = pageList;

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "AttachPages(...) :- " + ex.ToString();
            }

            return result;
        }
        #endregion Public methods

        #region Converter
        /// <summary>
        /// Gives the value's ToString text, for example "True" for true.
        /// </summary>
        private object ConvertBoolToString(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

        /// <summary>
        /// Picks a width band from the number's digit count: 1 to 99 give 20, 100 to 999 give 30,
        /// 1000 and up give 100. The value must be a boxed uint; any other boxed type fails the
        /// unboxing cast.
        /// </summary>
        private object ConvertIndexToWidth(object value, Type targetType, object parameter, CultureInfo culture)
        {
            uint val = (uint)value;
            double width = 0;
            if (val > 999)
            {
                width = 100;
            }
            else if (val > 99)
            {
                width = 30;
            }
            else
            {
                width = 20;
            }

            // Zero overrides the band, so an index of 0 gets a width of 0.
            if (val == 0)
                width = 0;

            return width;
        }

        /// <summary>
        /// Returns only the bitmap; the GPResult is dropped, so a null value, home view, a failed
        /// GetPageBitmap or an exception all show up as a null image.
        /// </summary>
        private object ConvertFPtoBitmap(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_FALSE);
            BitmapImage pageBitmapSource = null;
            try
            {
                if (!IsHomeView)
                {
                    if (value == null)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        IGPFixedPageBitmap fpBitmap = (IGPFixedPageBitmap)value;

                        // The zoom is read from tbItemsize on each conversion, so every thumbnail
                        // drawn uses the size shown at that moment.
                        _gpPageViewListboxViewExt.ZoomPercentage = Convert.ToDouble(this.tbItemsize.Text, CultureInfo.InvariantCulture);

                        GPResult.FAILED(gpResult = fpBitmap.GetPageBitmap(_gpPageViewListboxViewExt, out pageBitmapSource));
                    }
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConvertFPtoBitmap(...) :-" + ex.ToString();
            }

            return pageBitmapSource;
        }
        #endregion Converter

        #region Light Table Calling handlers
        /// <summary>
        /// DoubleMouseClick sets the page number of the current page view
        /// </summary>
        private void ItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            GPResult result = new GPResult();
            try
            {
                // A sender that is not a ListBoxItem makes the as-cast null and the member access
                // throw into the catch below.
                IGPCustomListBoxItem item = (sender as System.Windows.Controls.ListBoxItem).Content as IGPCustomListBoxItem;

                // PageIndex is counted from 1 and 0 means no page: PageIndex 5 sets PageNumber 4,
                // while 0 leaves the view alone. The listbox selection is not changed here.
                if (item.PageIndex != 0)
                {
                    CurrentPageView.PageNumber = ((Convert.ToInt32(item.PageIndex)) - 1);

                    GetPreviewUI().MakeLisBoxItemSettings();

                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "PageDoc : ItemMouseDoubleClick(...) :- " + ex.ToString();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Usual dispose pattern; Dispose(bool) only disposes the extension, and only when called
        /// with true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable && null != _gpPageViewListboxViewExt)
            {
                _gpPageViewListboxViewExt.Dispose();
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain holder pairing a printer name with its GPPrinterInfo.
    /// </summary>
    public class PrinterInfoCol
    {
        public string PrinterName { get; set; }
        public GPPrinterInfo PrinterInfo { get; set; }
    }

    public sealed partial class PrintSplitButton : UserControl
    {
        /// <summary>
        /// A failure inside InitializeComponent is caught and kept only in a local result, so the
        /// control is still created, possibly without its XAML content.
        /// </summary>
        public PrintSplitButton()
        {
            GPResult result = new GPResult();
            try
            {
                InitializeComponent();
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "PrintSplitButton(...) :- " + ex.ToString();
            }

        }
    }
}
