/*
 * Wraps the zoom slider found in the preview toolbar and turns its input into start, changing and
 * finished zoom events for either the home view or the page view. _bIsHomeView decides which of
 * the two event sets each handler raises. Mouse-down and key-down raise a start event, value
 * changes raise a changing event, and mouse-up and key-up raise a finished event. SetHomeView and
 * SetPageView switch the mode and reset range, value and ticks under a lock, and the home view's
 * last value is remembered so it can be restored after a visit to page view. In page view a single
 * tick marks the fit-to-width value, and a value within 1 of it snaps to the tick and gets a
 * distinct thumb style.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using MIREVO;

namespace TalriVo
{
    public class GPSlider : IGPZoomSlider
    {
        #region Variables

        private System.Windows.Controls.Slider _slider;
        /// <summary>
        /// Set to 2 when the page-view value has snapped to the fit-to-width tick, which selects
        /// the alternate thumb style; reset to 0 on each page-view change and by SetHomeView.
        /// </summary>
        private int nZoomFlag;
        private PreviewUI _previewUI;
        /// <summary>
        /// Last home-view slider value, updated on every home-view change, wheel step and release,
        /// and restored by SetHomeView after SetPageView has run.
        /// </summary>
        private double _dPreviousHomeViewZoomValue;
        /// <summary>
        /// Set by SetPageView and cleared by SetHomeView, so the remembered home value is restored
        /// only on the first return from page view.
        /// </summary>
        private bool _bIsHomeViewChangedBefore;
        /// <summary>
        /// Serialises SetHomeView and SetPageView against each other; the input handlers do not
        /// take this lock.
        /// </summary>
        private object objLock = new object();

        #endregion

        #region Events

        /// <summary>
        /// Each event in a set is raised only while its view is the active one, as chosen by
        /// _bIsHomeView.
        /// </summary>
        public event EventHandler HomeViewZoomValueChangingStarted;
        public event ZoomValueChangedDel HomeViewZoomValueChanging;
        public event EventHandler HomeViewZoomValueChanged;

        public event EventHandler PageViewZoomValueChangingStarted;
        public event ZoomValueChangedDel PageViewZoomValueChanging;
        public event EventHandler PageViewZoomValueChanged;

        #endregion

        #region Members

        /// <summary>
        /// The slider starts in home-view mode until SetPageView is called.
        /// </summary>
        bool _bIsHomeView = true;
        int _nMaximumZoomInPageView = 30;

        #endregion

        #region Methods

        /// <summary>
        /// Looks up ucZoomControl in the toolbar and sliderZoom inside it by name; if the slider is
        /// not found, no handlers are attached and the properties that check _slider return 0.
        /// </summary>
        public GPSlider(PreviewUI previewUI)
        {
            _previewUI = previewUI;
            ZoomControl ucZoomControl = _previewUI.toolBar.FindName("ucZoomControl") as ZoomControl;
            Slider slider = ucZoomControl.FindName("sliderZoom") as Slider;
            if (null != slider)
            {
                _slider = slider;

                _slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ValueChanged);
                _slider.PreviewMouseWheel += new MouseWheelEventHandler(PreviewMouseWheelHandler);
                _slider.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(PreviewMouseLeftButtonUpHandler);
                _slider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(PreviewMouseLeftButtonDownHandler);
                _slider.PreviewKeyDown += new KeyEventHandler(PreviewKeyDownHandler);
                _slider.PreviewKeyUp += new KeyEventHandler(PreviewKeyUpHandler);

                // The wheel handler is also attached to the preview window and its page scroll
                // viewer, so Ctrl+wheel over the document zooms too.
                _previewUI.PreviewMouseWheel += new MouseWheelEventHandler(PreviewMouseWheelHandler);
                _previewUI.docPageViewerScrollViewer.PreviewMouseWheel += new MouseWheelEventHandler(PreviewMouseWheelHandler);
            }
        }

        //used to know if key up was responsible for change in value of Slider.
        void PreviewKeyUpHandler(object sender, KeyEventArgs e)
        {
            try
            {
                // Releasing a key ends a keyboard adjustment; the returned result is not acted on
                // because ZoomValueChangedFinished logs its own failures.
                GPResult.FAILED(ZoomValueChangedFinished(sender, e));
            }
            catch (Exception ex)
            {
                GPResult.LogException("PreviewKeyUpHandler(...):" + ex.ToString());
            }
        }

        //used to know if mouse up was responsible for change in value of Slider.
        void PreviewMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GPResult.FAILED(ZoomValueChangedFinished(sender, e));
            }
            catch (Exception ex)
            {
                GPResult.LogException("PreviewMouseLeftButtonUpHandler(...):" + ex.ToString());
            }
        }

        /// <summary>
        ///  Raise the event of end of value change of slider
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Args</param>
        private GPResult ZoomValueChangedFinished(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // In home view the settled value is recorded before listeners are notified, so it
                // can be restored later.
                if (_bIsHomeView)
                {
                    _dPreviousHomeViewZoomValue = _slider.Value;
                    HomeViewZoomValueChanged(sender, e);
                }
                else
                {
                    PageViewZoomValueChanged(sender, e);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ZoomValueChangedFinished(...):" + ex.ToString());
            }
            return gpResult;
        }

        //used to know from irrespective of key or mouse change in value will take place.
        void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            try
            {
                GPResult.FAILED(ZoomValueChangeStarted(sender, e));
            }
            catch (Exception ex)
            {
                GPResult.LogException("PreviewKeyDownHandler(...):" + ex.ToString());
            }
        }

        //used to know from irrespective of key or mouse change in value will take place.
        void PreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GPResult.FAILED(ZoomValueChangeStarted(sender, e));
            }
            catch (Exception ex)
            {
                GPResult.LogException("PreviewMouseLeftButtonDownHandler(...):" + ex.ToString());
            }
        }

        /// <summary>
        /// Raise the event of start of value change of slider
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">event args</param>
        private GPResult ZoomValueChangeStarted(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (_bIsHomeView)
                {
                    // Start events are raised before any value change, because the preview
                    // handlers fire ahead of the slider's own input handling.
                    HomeViewZoomValueChangingStarted(sender, e);
                }
                else
                {
                    PageViewZoomValueChangingStarted(sender, e);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ZoomValueChanged(...):" + ex.ToString());
            }
            return gpResult;
        }

        void PreviewMouseWheelHandler(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Zooms only while either Ctrl key is held or keyboard focus is on a Slider;
                // otherwise the wheel event is left alone for normal scrolling.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || (Keyboard.FocusedElement as System.Windows.Controls.Slider != null))
                {
                    if (_bIsHomeView)
                    {
                        // A standard 120-unit wheel notch moves the home view by 40 and the page
                        // view by about 3.4 (120 / 35), and the slider clamps the result to its
                        // range.
                        _slider.Value += e.Delta / 3d;
                        _dPreviousHomeViewZoomValue = _slider.Value;
                    }
                    else
                        _slider.Value += e.Delta / 35d;
                    // Marking the event handled keeps the scroll viewer from also scrolling on the
                    // same wheel turn.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("PreviewMouseWheelHandler(...) : " + ex.ToString());
            }
        }

        void ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (_bIsHomeView)
                {
                    _dPreviousHomeViewZoomValue = _slider.Value;
                    HomeViewZoomValueChanging(sender, e);
                }
                else
                {
                    nZoomFlag = 0;

                    //if slider value is near FitToWidth tick value and near to domain of FitToWidth tick then assign default value of that tick.

                    if ((ZoomValue - GetTick) < 1 && (ZoomValue - GetTick) > -1)
                    {
                        nZoomFlag = 2;
                        SetThumbBackground();
                        // The handler is detached while the value is set to the tick, so this
                        // assignment does not re-enter ValueChanged and raise a second changing
                        // event.
                        _slider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(ValueChanged);
                        _slider.Value = GetTick;
                        _slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ValueChanged);
                    }

                    // Listeners receive the original event args, whose NewValue is the unsnapped
                    // value; the snapped value is available through ZoomValue.
                    PageViewZoomValueChanging(sender, e);
                }
                // The thumb style is reapplied after every change, so the fit-to-width style is
                // dropped as soon as the value leaves the snap window.
                SetThumbBackground();
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("ValueChanged(...) : " + ex.ToString());
            }
        }

        // Slider Value, Minimum and Maximum is assigned. As Home View has no Tick so Tick is assigned null.
        public GPResult SetHomeView(double dMin, double dMax, double dValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                bool bThumbBackgroundFailed = false;
                lock (objLock)
                {

                    if (null != _slider)
                    {
                        // Clearing Ticks and TickFrequency removes the fit-to-width mark, and
                        // IsMoveToPointEnabled makes a click jump the thumb straight to that
                        // point.
                        _bIsHomeView = true;
                        _slider.IsMoveToPointEnabled = true;
                        _slider.Ticks = null;
                        _slider.TickFrequency = 0;
                        _slider.Maximum = dMax;

                        // After a page-view visit, the remembered home value takes the place of
                        // dValue; the flag is then cleared so later calls use dValue again.
                        if (_bIsHomeViewChangedBefore)
                        {
                            _slider.Value = _dPreviousHomeViewZoomValue;
                            _bIsHomeViewChangedBefore = false;
                        }
                        else
                            _slider.Value = dValue;

                        _slider.Minimum = dMin;

                        nZoomFlag = 0;
                        if (GPResult.FAILED(SetThumbBackground()))
                            bThumbBackgroundFailed = true;
                    }
                }
                // Reports S_OK even when there is no slider; only a failed thumb-style update
                // leaves ErrorCode unset here.
                if (!bThumbBackgroundFailed)
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetHomeView(...):" + ex.ToString());
            }

            return gpResult;
        }

        // Slider Value, Minimum, Maximum and Ticks with Tick value dSetToWidth are assigned.SetToWidth is 100% zoom value of page.
        public GPResult SetPageView(double dMin, double dMax, double dValue, double dSetToWidth)
        {
            GPResult gpResult = new GPResult();
            try
            {
                lock (objLock)
                {
                    if (null != _slider)
                    {
                        _bIsHomeView = false;
                        // A single tick at dSetToWidth marks the fit-to-width zoom, and GetTick
                        // reads it back as Ticks[0] for snapping.
                        DoubleCollection ticks = new DoubleCollection();
                        ticks.Add(dSetToWidth);
                        _slider.Ticks = ticks;
                        _slider.Maximum = dMax;
                        _slider.Value = dValue;
                        _slider.Minimum = dMin;
                        // Tells the next SetHomeView to restore the saved home value instead of
                        // using its argument.
                        _bIsHomeViewChangedBefore = true;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetPageView(...):" + ex.ToString());
            }
            return gpResult;
        }

        #endregion

        #region Properties
        public double ZoomValue
        {
            get
            {
                if (null == _slider)
                    return 0;
                return _slider.Value;
            }
        }
        public double MaxZoom
        {
            get
            {
                if (null == _slider)
                    return 0;
                return _slider.Maximum;
            }
        }
        public double MinZoom
        {
            get
            {
                if (null == _slider)
                    return 0;
                return _slider.Minimum;
            }
        }

        /// <summary>
        /// Returns 0 when Ticks is null, as after SetHomeView, and otherwise the single
        /// fit-to-width tick.
        /// </summary>
        public double GetTick
        {
            get
            {
                if (null == _slider.Ticks)
                    return 0;
                return _slider.Ticks[0];
            }
        }

        private GPResult SetThumbBackground()
        {
            GPResult gpResult = new GPResult();
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                // PART_Track and BottomTick come from the slider's control template, so they are
                // found only after the template is applied; before that, the null result makes the
                // thumb access throw and E_EXCEPTION is returned.
                Track track = (Track)_slider.Template.FindName("PART_Track", _slider);
                TickBar bottomTick = (TickBar)_slider.Template.FindName("BottomTick", _slider);


                // The normal thumb style is applied first and replaced by the fit-to-width style
                // only when the value snapped in page view.
                track.Thumb.Style = _slider.FindResource("PreviewSliderThumb") as Style;
                if (2 == nZoomFlag && !_bIsHomeView)
                    track.Thumb.Style = _slider.FindResource("PreviewSliderThumbFitToWidth") as Style;
                track.Thumb.Visibility = Visibility.Visible;
                bottomTick.Visibility = Visibility.Visible;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                GPResult.LogException("SetThumbBackground: " + ex.ToString());
            }
            return gpResult;
        }
        #endregion
    }
}
