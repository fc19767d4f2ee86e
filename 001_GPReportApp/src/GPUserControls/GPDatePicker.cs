/*
 * Provides a WPF date-range picker made of start and end text boxes, a popup calendar, a
 * quick-pick combo box and a Go button, all working on the range held in m_StartDate and
 * m_EndDate. Typed text goes through the TextChanged handlers and ResolveDate, which set the range
 * and the two validity flags, enable or disable Go and raise GoButtonStatus. Calendar picks and
 * quick picks write the range fields directly, then UpdateAllTextBoxes rewrites the box text.
 * While code writes the boxes or the combo itself, the matching handlers are detached so the write
 * does not switch the combo back to Custom or start another quick pick. GoButton_Click orders the
 * range, stretches a midnight end to 23:59:59 and passes both dates to GoButtonEvent subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;
using GPReportApp;

using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Microsoft.Windows.Controls;

namespace GPUserControls
{
    /// <summary>
    /// Quick-pick ranges shown in the combo. The explicit numbers matter because GoButton_Click and
    /// UpdateToCustomSelection treat the combo's SelectedIndex as this enum, which holds only while
    /// the combo lists its items in this value order.
    /// </summary>
    public enum EDatePickerQuickPick
    {
        Today = 0, 
        Last_7_days = 1, 
        Last_30_Days = 2, 
        Custom = 3, 
        Last_Year = 4, 
        Month_to_date = 5, 
        Year_to_date = 6, 
        All_Dates = 7

    }
    /// <summary>
    /// Interaction logic for GPDatePicker.xaml
    /// </summary>
    public sealed partial class GPDatePicker : UserControl
    {

        #region Member Variables

        #endregion
        /// <summary>
        /// IsAllDatesSelected
        /// </summary>
        /// 
        private static DependencyProperty IsAllDatesSelectedProperty = DependencyProperty.Register("IsAllDatesSelected", typeof(bool),
                                                typeof(GPDatePicker));
        /// <summary>
        /// IsResolveStartDateValid
        /// </summary>
        /// 
        private static DependencyProperty IsResolveStartDateValidProperty = DependencyProperty.Register("IsResolveStartDateValid", typeof(bool),
                                                typeof(GPDatePicker));
        /// <summary>
        /// IsResolveEndDateValid
        /// </summary>
        /// 
        private static DependencyProperty IsResolveEndDateValidProperty = DependencyProperty.Register("IsResolveEndDateValid", typeof(bool),
                                                typeof(GPDatePicker));

        #region Properties
        public int PreviousSelectedIndex
        {
            get
            {
                return _nPreviousSelectedIndex;
            }
            set
            {
                _nPreviousSelectedIndex = value;
            }
        }
        /// <summary>
        /// Starts at 6, which is Year_to_date in the enum; GoButton_Click overwrites it with the
        /// combo's index each time the Go event is raised.
        /// </summary>
        private int _nPreviousSelectedIndex = 6;

        /// <summary>
        /// EventHandler for GoButton Event For Tracking information
        /// </summary>
        event EventHandler<GPGoButtonStatusEventArgs> m_OnGoButtonStatus;
        /// <summary>
        /// If go button event, pass on the event
        /// </summary>
        public event EventHandler<GPGoButtonStatusEventArgs> GoButtonStatus
        {
            // Subscribes without a lock: it combines the new handler with a snapshot of the field,
            // and CompareExchange stores the result only if the field still holds that snapshot;
            // otherwise the loop retries with the newer value, so concurrent subscriptions are not
            // lost.
            add
            {
                EventHandler<GPGoButtonStatusEventArgs> handler = m_OnGoButtonStatus;
                EventHandler<GPGoButtonStatusEventArgs> summedHandler;
                do
                {
                    summedHandler = handler;
                    EventHandler<GPGoButtonStatusEventArgs> newEvent = (EventHandler<GPGoButtonStatusEventArgs>)Delegate.Combine(summedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<GPGoButtonStatusEventArgs>>(ref m_OnGoButtonStatus,
                                                                                                newEvent, summedHandler);
                }
                while (handler != summedHandler);

            }
            // Same compare-and-retry loop as add, using Delegate.Remove, so a concurrent add or
            // remove is never overwritten.
            remove
            {
                EventHandler<GPGoButtonStatusEventArgs> handler = m_OnGoButtonStatus;
                EventHandler<GPGoButtonStatusEventArgs> summedHandler;
                do
                {
                    summedHandler = handler;
                    EventHandler<GPGoButtonStatusEventArgs> newEvent = (EventHandler<GPGoButtonStatusEventArgs>)Delegate.Remove(summedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<GPGoButtonStatusEventArgs>>(ref m_OnGoButtonStatus,
                                                                                                newEvent, summedHandler);
                }
                while (handler != summedHandler);

            }

        }

        /// <summary>
        /// EventHandler for GoButton
        /// </summary>
        event EventHandler<GPDatePickerEventArgs> m_OnGoButtonEvent;
        /// <summary>
        /// If Go button event pass on event
        /// </summary>
		public event EventHandler<GPDatePickerEventArgs> GoButtonEvent
		{
			// Lock-free subscribe, the same compare-and-retry pattern as GoButtonStatus.
			add
			{
				EventHandler<GPDatePickerEventArgs> handler = m_OnGoButtonEvent;
				EventHandler<GPDatePickerEventArgs> summedHandler;
				do
				{
					summedHandler = handler;
					EventHandler<GPDatePickerEventArgs> newEvent = (EventHandler<GPDatePickerEventArgs>)Delegate.Combine(summedHandler, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler<GPDatePickerEventArgs>>(ref m_OnGoButtonEvent,
																								newEvent, summedHandler);
				}
				while (handler != summedHandler);

			}
			// Lock-free unsubscribe; the loop repeats until no other thread changed the field
			// between the read and the exchange.
			remove
			{
				EventHandler<GPDatePickerEventArgs> handler = m_OnGoButtonEvent;
				EventHandler<GPDatePickerEventArgs> summedHandler;
				do
				{
					summedHandler = handler;
					EventHandler<GPDatePickerEventArgs> newEvent = (EventHandler<GPDatePickerEventArgs>)Delegate.Remove(summedHandler, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler<GPDatePickerEventArgs>>(ref m_OnGoButtonEvent,
																								newEvent, summedHandler);
				}
				while (handler != summedHandler);

			}
		}

        /// <summary>
        /// Start date specified by user
        /// </summary>
        public DateTime StartDate 
        { 
            get
            {
                return m_StartDate;
            }
            // Setting the field rewrites both boxes. The TextChanged handlers stay attached, so
            // any text that actually changes is parsed again, marks the combo Custom, and turns a
            // valid end date into 23:59:59 of that day.
            set
            {
                m_StartDate = value;
                UpdateAllTextBoxes();
            }
        }
        /// <summary>
        /// End date specified by user
        /// </summary>
        public DateTime EndDate 
        { 
            get
            {
                return m_EndDate;
            }
            set
            {
                m_EndDate = value;
                UpdateAllTextBoxes();
            }
        }

        /// <summary>
        /// Date format options
        /// </summary>
        public string DateFormatString
        {
            get
            {
                return m_sDateFormat;
            }
            set
            {
                m_sDateFormat = value;
            }
        }
        /// <summary>
        /// IsAllDatesSelected
        /// </summary>
        public bool IsAllDatesSelected
        {
            get
            {
                // Backed by a dependency property, so changes raise WPF property notifications;
                // the constructor makes the control its own DataContext.
                return (bool)this.GetValue(IsAllDatesSelectedProperty);
            }
            set
            {
                this.SetValue(IsAllDatesSelectedProperty, value);
            }
        }
        /// <summary>
        /// IsResolveStartDateValid
        /// </summary>
        public bool IsResolveStartDateValid
        {
            get
            {
                return (bool)this.GetValue(IsResolveStartDateValidProperty);
            }
            set
            {
                this.SetValue(IsResolveStartDateValidProperty, value);
            }

        }
        /// <summary>
        /// IsResolveEndDateValid
        /// </summary>
        public bool IsResolveEndDateValid
        {
            get
            {
                return (bool)this.GetValue(IsResolveEndDateValidProperty);
            }
            set
            {
                this.SetValue(IsResolveEndDateValidProperty, value);
            }

        }
        #endregion

        #region Start evet declarations

        #region variable declarations

        /// <summary>
        /// Snapshot of the last range, restored when the combo goes back to Custom;
        /// UpdateAllTextBoxes and UpdateToCustomSelection refresh it.
        /// </summary>
        DateTime m_customnStartDate; // keep track of actual start date
        DateTime m_customEndDate;
        /// <summary>
        /// The working range every path reads and writes. Both fields start at the current time,
        /// time of day included.
        /// </summary>
        DateTime m_StartDate = DateTime.Now;
        DateTime m_EndDate = DateTime.Now;
        string m_sDateFormat = "dd/MM/yyyy";
        /// <summary>
        /// The date the calendar shows and selects when the popup opens; each box's GotFocus sets
        /// it to that box's date.
        /// </summary>
        DateTime currDateSelection = DateTime.Now;
        /// <summary>
        /// Which box opened the popup; m_calendar_SelectedDatesChanged uses it to decide whether a
        /// click sets the start, the end or both.
        /// </summary>
        TextBox m_currentTextBox;
        #endregion
        #region constructor
        /// <summary>
        /// calendar constructor
        /// </summary>
        public GPDatePicker()
        {
            InitializeComponent();
            // Focusing a box opens the calendar popup under it, and losing focus closes it and
            // reformats the text.
            this.txtStartDate.GotFocus += new RoutedEventHandler(txtStartDate_GotFocus);
            this.txtEndDate.GotFocus += new RoutedEventHandler(txtEndDate_GotFocus);

            this.txtStartDate.LostFocus += new RoutedEventHandler(txtStartDate_LostFocus);
            this.txtEndDate.LostFocus += new RoutedEventHandler(txtEndDate_LostFocus);

            this.txtStartDate.KeyDown += new KeyEventHandler(ClosePopUp);
            this.txtEndDate.KeyDown += new KeyEventHandler(ClosePopUp);

            this.Loaded += new RoutedEventHandler(GPDatePicker_Loaded);

            this.goButton.GotFocus += new RoutedEventHandler(goButton_GotFocus);
            this.popup.Opened += new EventHandler(popup_Opened);
            // The popup's Tag is a bool flag that is true while a mouse press inside the calendar
            // is in progress, so the LostFocus handlers, which fire as the calendar takes focus,
            // leave the popup open.
            this.popup.Tag = false;
            // MultipleRange lets a drag select a span, which the selection handler turns into a
            // start and end.
            this.m_calendar.SelectionMode = CalendarSelectionMode.MultipleRange;
            this.m_calendar.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(m_calendar_SelectedDatesChanged);
            
            // Uses the bubbling MouseLeftButtonUp, so the popup closes after the calendar has
            // processed the click.
            this.m_calendar.MouseLeftButtonUp += new MouseButtonEventHandler(m_calendar_PreviewMouseLeftButtonUp);
            this.m_calendar.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_calendar_PreviewMouseLeftButtonDown);
            // PreviewKeyDown runs before the calendar handles the key, so Escape closes the popup
            // even while the calendar has focus.
            this.m_calendar.PreviewKeyDown += new KeyEventHandler(ClosePopUp);

            this.txtStartDate.TextChanged +=new TextChangedEventHandler(txtStartDate_TextChanged);
            this.txtEndDate.TextChanged += new TextChangedEventHandler(txtEndDate_TextChanged);
            // Makes the control its own binding source, so bindings inside it can reach its
            // properties.
            this.DataContext = this;
        }

        internal void txtEndDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            DateTime dt;
            // Each edit to the end box parses it again; the flag stays false until the text
            // resolves to a date no earlier than a valid start.
            this.IsResolveEndDateValid = ResolveDate(this.txtEndDate.Text, out dt, true);
            if (this.IsResolveEndDateValid)
            {
                // ResolveDate gives a date at midnight, so a valid end covers the whole day, for
                // example midnight becomes 23:59:59 of the same day.
                m_EndDate = dt.AddHours(23).AddMinutes(59).AddSeconds(59);
            }
            // Any typed change marks the combo Custom; SetInternalSelection detaches the combo
            // handler first, so this does not trigger a quick pick or a Go.
            SetInternalSelection(EDatePickerQuickPick.Custom);
            GPGoButtonStatusEventArgs args = new GPGoButtonStatusEventArgs();
            // Go is enabled only when both boxes resolve, and subscribers get the same status on
            // every edit.
            if (IsResolveStartDateValid && IsResolveEndDateValid)
            {
                this.goButton.IsEnabled = true;
                args.Status = true;
            }
            else
            {
                args.Status = false;
                this.goButton.IsEnabled = false;
            }

            if (m_OnGoButtonStatus != null)
            {
                m_OnGoButtonStatus(this, args);
            }
        }

        internal void txtStartDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            DateTime dt;
            // With isSecondTextBox false, ResolveDate may copy this text into the end box when the
            // start is later than the end, which fires txtEndDate_TextChanged in turn.
            this.IsResolveStartDateValid = ResolveDate(this.txtStartDate.Text, out dt, false);
            if (this.IsResolveStartDateValid)
            {
                // The start keeps midnight; only the end is extended to the end of its day.
                m_StartDate = dt;
            }
            SetInternalSelection(EDatePickerQuickPick.Custom);
            GPGoButtonStatusEventArgs args = new GPGoButtonStatusEventArgs();
            if (IsResolveStartDateValid && IsResolveEndDateValid)
            {
                this.goButton.IsEnabled = true;
                args.Status = true;
            }
            else
            {
                this.goButton.IsEnabled = false;
                args.Status = false;
            }

            if (m_OnGoButtonStatus != null)
            {
                m_OnGoButtonStatus(this, args);
            }
        }

        public void SetInternalSelection(EDatePickerQuickPick quickPickOption)
        {
            // The handlers are removed first because setting SelectedValue would otherwise run
            // ComboBox_SelectionChanged, which rewrites the dates and calls GoButton_Click.
            // Removing a new delegate works because delegates for the same target and method
            // compare equal.
            this.txtStartDate.TextChanged -= new TextChangedEventHandler(txtStartDate_TextChanged);
            this.txtEndDate.TextChanged -= new TextChangedEventHandler(txtEndDate_TextChanged);
            this.quickSelectionCombo.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_SelectionChanged);
            this.quickSelectionCombo.SelectedValue = quickPickOption;
            if (quickPickOption == EDatePickerQuickPick.Custom)
            {
                // Only Custom clears the all-dates flag; other options leave it as it is.
                this.IsAllDatesSelected = false;
            }
            this.quickSelectionCombo.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SelectionChanged);

            this.txtEndDate.TextChanged += new TextChangedEventHandler(txtEndDate_TextChanged);
            this.txtStartDate.TextChanged += new TextChangedEventHandler(txtStartDate_TextChanged);
        }

        /// <summary>
        /// Returns true only when the text parses in the current culture, matches or can be
        /// normalized to the culture's short date pattern, has a year of 1950 or later, and keeps
        /// the start before the end. The parsed date goes to dt, at midnight.
        /// </summary>
        private bool ResolveDate(string stringToResolve, out DateTime dt, bool isSecondTextBox)
        {
            bool bResultGood = false;
            dt = System.DateTime.Today;
            System.Globalization.CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            string format = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            DateTime dtTemp = System.DateTime.Today;
                   
            bResultGood = false;
            // The loose culture parse comes first; dtTemp is later used for the year check and, on
            // success, to rebuild the text in the short pattern.
            if (DateTime.TryParse(stringToResolve, ci, System.Globalization.DateTimeStyles.None, out dtTemp))
            {
                bResultGood = DateTime.TryParseExact(stringToResolve, format, null, System.Globalization.DateTimeStyles.None, out dt);
                // This may have failed if the user tried to enter in a date in US format - when elsewhere in the world they would be expecting format to be like dd/mm/yyyy which returns dtTemp.Year as 1900   
                if (dtTemp.Year >= 1950)
                {
                    // Try again add in current culture
                    stringToResolve = dtTemp.ToString(format, CultureInfo.InvariantCulture);
                    // The culture-parsed value is re-formatted in the short pattern and
                    // exact-parsed, so text the loose parse accepts can still succeed after the
                    // first exact parse failed. stringToResolve now holds the normalized text,
                    // which may later be copied into the end box.
                    bResultGood = DateTime.TryParseExact(stringToResolve, format, null, System.Globalization.DateTimeStyles.None, out dt);
                }
            }
            // A failed TryParse leaves dtTemp at DateTime.MinValue, year 1, so this check also
            // rejects unparseable text; years before 1950 are rejected even when they parse.
            if (dtTemp.Year < 1950)
            {
                bResultGood = false;
            }
            // This is the second textbox - check that it is logical
            if (isSecondTextBox)
            {
                // An end before the current start fails only while the start box itself resolves,
                // so a bad start never blocks the end.
                if (dt < m_StartDate && IsResolveStartDateValid)
                {
                    bResultGood = false;
                }
            }

            // If we've got two dates then check that first date is before second
            else if (!String.IsNullOrEmpty(this.txtEndDate.Text))
            {
                // For the start box, the end text is parsed again; if the new start is later than
                // a valid end, the end box takes the start's normalized text, so the range becomes
                // that single day.
                bool bTextBoxEndResolved = DateTime.TryParse(this.txtEndDate.Text, ci, System.Globalization.DateTimeStyles.None, out dtTemp);
                if (dt > dtTemp)
                {
                    if (bTextBoxEndResolved)
                    {
                        if (bResultGood)
                        {
                            this.txtEndDate.Text = stringToResolve;
                        }
                    }
                }

            }
            return bResultGood;
        }
        #endregion
        #region Popup bits
        /// <summary>
        /// Escape closes the popup and sends focus to Go. A key already handled by an inner control
        /// is ignored.
        /// </summary>
        private void ClosePopUp(Object sender, KeyEventArgs e)
        {
            if (!e.Handled && e.Key == Key.Escape)
            {
                popup.IsOpen = false;
                goButton.Focus();
            }
        }
        private void m_calendar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks that a click inside the calendar has begun, so the box losing focus to the
            // calendar does not close the popup.
            popup.Tag = true;
        }

        private void m_calendar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            {
                // The popup closes after each click, and the flag resets so later focus loss
                // closes the popup normally.
                if (this.popup.IsOpen)
                {
                    popup.IsOpen = false;
                    popup.Tag = false;
                    this.Focus();
                }
            }
        }

        void txtEndDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closes the popup unless focus moved because of a calendar click.
            if (popup.IsOpen && !(bool)popup.Tag)
            {
                popup.IsOpen = false;
            }

            DateTime tmp = new DateTime();
            // Text that parses is rewritten as a short date string, which fires TextChanged and
            // re-validates; text that parses to DateTime.MinValue is replaced with today's date.
            // Unparseable text is left as typed.
            bool success = DateTime.TryParse(this.txtEndDate.Text, out tmp);
            if (success)
            {
                if (tmp == DateTime.MinValue)
                {
                    int yeardiff = DateTime.Now.Year - 1;
                    tmp = new DateTime(tmp.Year + yeardiff, tmp.Month, tmp.Day);
                    this.txtEndDate.Text = System.DateTime.Now.ToShortDateString();
                }
                else
                {
                    this.txtEndDate.Text = tmp.ToShortDateString();
                }
            }
        }

        void txtStartDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rule as the end box: the popup stays open only during a calendar click.
            if (popup.IsOpen && !(bool)popup.Tag)
            {
                popup.IsOpen = false;
            }

            DateTime tmp = new DateTime();
            // Reformats parseable start text into the short date pattern; a DateTime.MinValue
            // result becomes today's date.
            bool success = DateTime.TryParse(this.txtStartDate.Text, out tmp);
            if (success)
            {
                if (tmp == DateTime.MinValue)
                {
                    int yeardiff = DateTime.Now.Year - 1;
                    tmp = new DateTime(tmp.Year + yeardiff, tmp.Month, tmp.Day);
                    this.txtStartDate.Text = System.DateTime.Now.ToShortDateString();
                }
                else
                {
                    this.txtStartDate.Text = tmp.ToShortDateString();
                }
            }
        }

        void popup_Opened(object sender, EventArgs e)
        {
            // The selection handler is detached while the calendar is pre-selected to the focused
            // box's date; otherwise that selection would count as a user pick, closing the popup
            // and switching to Custom.
            this.m_calendar.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(m_calendar_SelectedDatesChanged);
            this.m_calendar.DisplayDate = currDateSelection.Date;
            this.m_calendar.SelectedDate = currDateSelection.Date;
            this.m_calendar.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(m_calendar_SelectedDatesChanged);
            this.m_calendar.Focus();
        }
        #endregion
        public void GPDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the boxes from the initial range. Go is disabled after those writes, which may
            // have enabled it through TextChanged.
            UpdateAllTextBoxes();
            goButton.IsEnabled = false;
        }
        #region calendar stuff
        //get date from calendar and update textboxes with dates
        void m_calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fires for both user clicks and drags; the pre-selection in popup_Opened is excluded
            // by detaching this handler.
            System.Windows.Controls.Calendar cal = (System.Windows.Controls.Calendar)sender;
            if (cal.SelectedDates.Count > 0)
            {
                // get the start/end dates regardless of the direction the calendar was swiped
                DateTime start = cal.SelectedDates[0];
                // A drag can run in either direction, so the first and last selected items are not
                // ordered. The smallest and largest dates give the real bounds.
                DateTime end = cal.SelectedDates[cal.SelectedDates.Count - 1];
                // Casting to DateTime? lets Min and Max return null instead of throwing on an
                // empty sequence.
                if (cal.SelectedDates.Cast<DateTime?>().Min() != null)
                {
                    start = (DateTime)cal.SelectedDates.Cast<DateTime?>().Min();
                }
                else
                {
                    return;
                }
                if (cal.SelectedDates.Cast<DateTime?>().Max() != null)
                {
                    end = (DateTime)cal.SelectedDates.Cast<DateTime?>().Max();
                }
                else
                {
                    return;
                }
                
                bool sortNeeded = true;
                if (m_currentTextBox == txtStartDate)
                {
                    // A single click on the start box sets only the start when it is before the
                    // current end. A click on or after the end makes both dates that day, because
                    // Min and Max are equal for one date.
                    if (cal.SelectedDates.Count == 1)
                    {
                        if (cal.SelectedDates[0] < m_EndDate)
                        {
                            m_StartDate = cal.SelectedDates[0];
                            sortNeeded = false;
                        }
                        else
                        {
                            m_StartDate = start;
                            m_EndDate = end;
                            UpdateAllTextBoxes();
                        }
                    }
                    else
                    {
                        m_StartDate = start;
                        m_EndDate = end;
                        UpdateAllTextBoxes();
                    }
                }
                else if (m_currentTextBox == txtEndDate)
                {
                    // A single date earlier than the start is ignored for the end box; the
                    // blackout set in txtEndDate_GotFocus also keeps such days out of reach.
                    if (start >= m_StartDate) //validation for swiping
                    {
                        m_EndDate = start;
                    }
                    // A drag from the end box replaces the whole range, not just the end.
                    if (cal.SelectedDates.Count > 1)
                    {
                        m_StartDate = start;
                        m_EndDate = end;
                        UpdateAllTextBoxes();
                    }
                }
                // Ordering is skipped only when the start alone moved and is already before the
                // end.
                if (sortNeeded)
                {
                    SortDates();
                    e.Handled = true;
                }

                popup.IsOpen = false;

                // Rewriting the boxes fires their TextChanged handlers, so the end text is parsed
                // again and set to 23:59:59 of its day.
                UpdateAllTextBoxes();

                IsAllDatesSelected = false;

                // Snapshots the range as the Custom one and points the combo at Custom.
                UpdateToCustomSelection();
                popup.Tag = false;
            }//if
        }//m_calendar

        /// <summary>
        /// Swaps the two fields when the start is later, so the range always runs from start to
        /// end.
        /// </summary>
        private void SortDates()
        {
            if (this.m_StartDate > this.m_EndDate)
            {
                DateTime temp = this.m_StartDate;
                this.m_StartDate = this.m_EndDate;
                this.m_EndDate = temp;
            }
        }
        #endregion
        #region button events
        void GoButton_Click(object sender, RoutedEventArgs e)
        {
            // Don't do anything if the textboxes don't resolve
            if(this.m_OnGoButtonEvent == null)
            {
                return;
            }
            // All dates bypasses validation; the event then carries whatever m_StartDate and
            // m_EndDate held, since the boxes only show "*".
            if (this.IsResolveEndDateValid == false || this.IsResolveStartDateValid == false)
            {
                // Unless all dates are selected
                if (this.IsAllDatesSelected == false)
                {
                    return;
                }
            }
            // Make sure start date is before end date, after ALL other validation checks are done above
            SortDates();
            // Only an end of exactly midnight is extended; an end that already carries a time, as
            // the text handler sets, is left alone. For example 00:00:00 becomes 23:59:59 the same
            // day.
            if (m_EndDate.Hour == 0 && m_EndDate.Minute == 0 && m_EndDate.Second == 0)
            {
                //Adding 23:59:59 minutes to handle the end date
                m_EndDate = m_EndDate.Add(new TimeSpan(23, 59, 59));
            }
            // The combo position is recorded on each Go and exposed as PreviousSelectedIndex.
            _nPreviousSelectedIndex = quickSelectionCombo.SelectedIndex;
            this.goButton.IsEnabled = !this.goButton.IsEnabled;

            GPDatePickerEventArgs dpEvent = new GPDatePickerEventArgs();

            dpEvent.StartDate = this.m_StartDate;
            dpEvent.EndDate = this.m_EndDate;

            // call event
            m_OnGoButtonEvent(this, dpEvent);

            // Each box's Tag keeps the exact date sent with the last Go event.
            txtStartDate.Tag = m_StartDate;
            txtEndDate.Tag = m_EndDate;

            // If the textboxes do resolve then we wants to lock in this choice as the user has made a logical selction

            if (this.IsResolveEndDateValid && this.IsResolveStartDateValid && EDatePickerQuickPick.Custom == (EDatePickerQuickPick)this.quickSelectionCombo.SelectedIndex)
            {
                // The condition already requires the combo to be at Custom, so setting the index
                // again raises no SelectionChanged and this only snapshots the range.
                UpdateToCustomSelection();
            }
        }
        #endregion

        #region private methods
        private void UpdateToCustomSelection()
        {
            // Setting SelectedIndex keeps the combo handler attached. If the combo is not already
            // at Custom, the change runs ComboBox_SelectionChanged, which restores these same
            // dates and calls GoButton_Click.
            m_customnStartDate = this.m_StartDate;
            m_customEndDate = this.m_EndDate;
            this.quickSelectionCombo.SelectedIndex = (int)EDatePickerQuickPick.Custom;
        }
        /// <summary>
        /// print contents of our calendar selectiuon to the datebox panes
        /// </summary>

        public void UpdateAllTextBoxes()
        {
            // Also overwrites the Custom snapshot, so choosing Custom later restores the last
            // range shown, quick picks included. The end is written before the start, and unless
            // the caller detached them, the TextChanged handlers run on each write that changes
            // text.
            m_customnStartDate = this.m_StartDate;
            m_customEndDate = this.m_EndDate;
            txtEndDate.Text = this.m_EndDate.ToShortDateString();
            txtStartDate.Text = this.m_StartDate.ToShortDateString();
        }
        
        #endregion

        #endregion

        void goButton_GotFocus(object sender, RoutedEventArgs e)
        {
            // Reaching Go, by Tab or through ClosePopUp, closes the calendar.
            popup.IsOpen = false;
        }

        private void txtEndDate_GotFocus(object sender, RoutedEventArgs e)
        {
            currDateSelection = m_EndDate;
            popup.PlacementTarget = txtEndDate;
            m_currentTextBox = txtEndDate;

            // Subtracting a day from DateTime.MinValue would throw, hence the guard. Otherwise
            // every day up to the day before the start is blacked out, so the start day itself
            // stays selectable.
            if (!this.m_StartDate.Equals(DateTime.MinValue))
            {
                m_calendar.SelectedDates.Clear();
                m_calendar.BlackoutDates.Clear();
                m_calendar.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, m_StartDate.Subtract(new TimeSpan(24, 0, 0))));
            }
            popup.IsOpen = true;
        }

        private void txtStartDate_GotFocus(object sender, RoutedEventArgs e)
        {
            currDateSelection = m_StartDate;
            popup.PlacementTarget = txtStartDate;
            m_currentTextBox = txtStartDate;

            // The start box may pick any date, so earlier blackouts are cleared.
            m_calendar.BlackoutDates.Clear();
            popup.IsOpen = true;
            m_calendar.Focus();
        }

        internal void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is cast straight to the enum, so the combo's items must be
            // EDatePickerQuickPick values; a null item would throw here.
            EDatePickerQuickPick pickEnum = (EDatePickerQuickPick)((sender as ComboBox).SelectedItem);
            this.IsAllDatesSelected = false;

            //Disable the change events for the textboxes 
            this.txtStartDate.TextChanged -= new TextChangedEventHandler(txtStartDate_TextChanged);
            // Detaching stops the box writes below from re-validating and switching the combo back
            // to Custom through SetInternalSelection.
            this.txtEndDate.TextChanged -= new TextChangedEventHandler(txtEndDate_TextChanged);

            
            switch (pickEnum)
            {
                case EDatePickerQuickPick.Last_7_days:
                    m_EndDate = DateTime.Today;
                    DateTime tmpDtEnd = new DateTime(m_EndDate.Year, m_EndDate.Month, m_EndDate.Day);
                    // Today and the six days before it, seven days counting today.
                    m_StartDate = tmpDtEnd.AddDays(-6);
                    UpdateAllTextBoxes();
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    break;
                case EDatePickerQuickPick.Last_30_Days:
                    m_EndDate = DateTime.Today;
                    DateTime tmpDtEnd30 = new DateTime(m_EndDate.Year, m_EndDate.Month, m_EndDate.Day);
                    // One calendar month back plus a day, so the span follows month length. If
                    // today is the 15th, the range starts on the 16th of the previous month.
                    m_StartDate = tmpDtEnd30.AddMonths(-1);
                    m_StartDate = m_StartDate.AddDays(1);
                    UpdateAllTextBoxes();
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    break;
                case EDatePickerQuickPick.Last_Year:
                    m_EndDate = DateTime.Today;
                    DateTime tmpDtEnd365 = new DateTime(m_EndDate.Year, m_EndDate.Month, m_EndDate.Day);
                    // One year back plus a day, so the range ends today and never covers the same
                    // calendar day twice.
                    m_StartDate = tmpDtEnd365.AddYears(-1);
                    m_StartDate = m_StartDate.AddDays(1);
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    UpdateAllTextBoxes();
                    break;
                case EDatePickerQuickPick.Custom:                                 
                        // Restores the snapshot and leaves the validity flags unchanged, so a
                        // Custom range whose boxes did not resolve stays blocked in
                        // GoButton_Click.
                        m_StartDate = m_customnStartDate;
                        m_EndDate = m_customEndDate;
                        UpdateAllTextBoxes();
                    break;
                case EDatePickerQuickPick.All_Dates:
                    // Only the flag and the "*" text change; the range fields and validity flags
                    // keep their previous values.
                    this.IsAllDatesSelected = true;
                    this.txtStartDate.Text = "*";
                    this.txtEndDate.Text = "*";
                    break;
                case EDatePickerQuickPick.Month_to_date:
                    m_EndDate = DateTime.Today;
                    // The first day of the current month through today.
                    DateTime tempMTDDate = new DateTime(m_EndDate.Year, m_EndDate.Month, 1);
                    m_StartDate = tempMTDDate;
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    UpdateAllTextBoxes();
                    break;
                case EDatePickerQuickPick.Year_to_date:
                    m_EndDate = DateTime.Today;
                    DateTime tempDate = new DateTime(m_EndDate.Year, 1, 1);
                    m_StartDate = tempDate;
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    UpdateAllTextBoxes();
                    break;
                case EDatePickerQuickPick.Today:
                    m_EndDate = DateTime.Today;
                    // Both dates are today at midnight; GoButton_Click extends the end to
                    // 23:59:59.
                    m_StartDate = DateTime.Today;
                    UpdateAllTextBoxes();
                    this.IsResolveStartDateValid = true;
                    this.IsResolveEndDateValid = true;
                    break;
            }

            this.txtStartDate.TextChanged += new TextChangedEventHandler(txtStartDate_TextChanged);
            this.txtEndDate.TextChanged += new TextChangedEventHandler(txtEndDate_TextChanged);

            // Every quick pick reports Go as available and then runs GoButton_Click at once, so a
            // subscriber receives the new range without a click, provided the range is valid or
            // all dates is selected.
            this.goButton.IsEnabled = true;
            GPGoButtonStatusEventArgs args = new GPGoButtonStatusEventArgs();
            args.Status = true;
            if (m_OnGoButtonStatus != null)
            {
                m_OnGoButtonStatus(this, args);
            }

            GoButton_Click(sender, new RoutedEventArgs());
        }


        
    }
}
