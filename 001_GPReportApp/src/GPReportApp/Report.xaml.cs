/*
 * Drives a report window whose data lives in the shared GPReportXmlParser singleton: the window
 * binds its DataContext to the parser's ReportSummary, then asks the parser for report data over
 * the date range held by the date picker. Init, ShowReport and the enable/disable helpers return
 * GPResult codes, and callers treat a non-failed S_FALSE from Init as the path where the parser's
 * report data was reset and the picker locked on today's date. Load, Refresh and the picker's Go
 * event all run Init, and so LoadXmlFile, before ShowReport. Helpers that write the picker's text
 * boxes or combo detach the picker's own change handlers first and reattach them afterwards, so
 * those writes do not run the picker's handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GPUserControls;
using MIREVO;
using GPReportApp.Properties;

namespace GPReportApp
{
    /// <summary>
    /// Interaction logic for Report.xaml
    /// </summary>
    public partial class Report : Window
    {
        /// <summary>
        /// Every access returns the same GPReportXmlParser.Instance, so the dates and summary used
        /// here are state shared with any other user of that instance, and the StartDate and
        /// EndDate writes in btnRefresh_Click change it for them too.
        /// </summary>
        private GPReportXmlParser ReportXmlParser
        {
            get
            {
                return GPReportXmlParser.Instance;
            }
        }

        public Report()
        {
            this.InitializeComponent();
            // insert code required on object creation below this point
            this.datePicker.TabIndex = 0;
            this.btnRefresh.TabIndex = 1;
            // Loading and report display wait for the Loaded event, so layout values such as
            // ActualHeight are available in Report_Loaded.
            this.Loaded += this.Report_Loaded;
            this.datePicker.GoButtonEvent += this.datePicker_GoButtonEvent;
            this.datePicker.GoButtonStatus += this.datePicker_GoButtonStatus;
            this.PreviewMouseLeftButtonDown += this.Report_PreviewMouseLeftButtonDown;
            this.Deactivated += this.Report_Deactivated;
        }

        private void ChangeToAllDatesSelection()
        {
            // Runs only when queued from Report_Loaded after a successful first ShowReport, and
            // moves the quick pick to All Dates through the picker's own method instead of writing
            // SelectedIndex directly.
            this.datePicker.SetInternalSelection(EDatePickerQuickPick.All_Dates);
        }

        private GPResult DisableDatePickerControls()
        {
            GPResult result = new GPResult();

            try
            {
                // Resets the picker to a one-day range of today, which is shown in the disabled
                // boxes and copied to the chart labels.
                this.datePicker.StartDate = DateTime.Today;
                this.datePicker.EndDate = DateTime.Today;

                // The handlers are detached so that the text and index writes below do not run
                // them; they are attached again at the end of the try block.
                this.datePicker.txtStartDate.TextChanged -= this.datePicker.txtStartDate_TextChanged;
                this.datePicker.txtEndDate.TextChanged -= this.datePicker.txtEndDate_TextChanged;
                this.datePicker.quickSelectionCombo.SelectionChanged -= datePicker.ComboBox_SelectionChanged;

                this.datePicker.txtStartDate.Text = DateTime.Today.ToShortDateString();
                this.datePicker.txtEndDate.Text = DateTime.Today.ToShortDateString();

                // The All Dates entry, the same index ShowReport checks for.
                this.datePicker.quickSelectionCombo.SelectedIndex = (int)GPUserControls.EDatePickerQuickPick.All_Dates;
                // Inputs and the Go button are all disabled here; EnableDatePickerControls,
                // reached through Refresh after a successful Init, turns the inputs back on.
                this.datePicker.txtStartDate.IsEnabled = false;
                this.datePicker.txtEndDate.IsEnabled = false;
                this.datePicker.goButton.IsEnabled = false;
                this.datePicker.quickSelectionCombo.IsEnabled = false;

                this.gpLineChart.startText.Text = this.datePicker.txtStartDate.Text;
                this.gpLineChart.endText.Text = this.datePicker.txtEndDate.Text;

                this.datePicker.txtStartDate.TextChanged += this.datePicker.txtStartDate_TextChanged;
                this.datePicker.txtEndDate.TextChanged += this.datePicker.txtEndDate_TextChanged;
                this.datePicker.quickSelectionCombo.SelectionChanged += datePicker.ComboBox_SelectionChanged;

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // An exception here is logged and returned as S_FALSE, but callers in this file
                // ignore this method's return value.
                result.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("DisableDatePickerControls(): " + ex.ToString());
            }

            return result;
        }

        private void DisableSelection(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedIndex on every selection change keeps the ListView from keeping a
            // selected row; the cast assumes the sender is a ListView.
            ListView ctrl = (ListView)sender;
            ctrl.SelectedIndex = -1;
        }

        private GPResult SetTextInTextBoxes()
        {
            GPResult result = new GPResult();

            try
            {
                this.datePicker.txtStartDate.TextChanged -= this.datePicker.txtStartDate_TextChanged;
                this.datePicker.txtEndDate.TextChanged -= this.datePicker.txtEndDate_TextChanged;

                // default(DateTime) means the parser holds no start date, so both ends fall back
                // to DateTime.Now instead of the parser's range.
                if (default(DateTime) == this.ReportXmlParser.StartDate)
                {
                    this.datePicker.StartDate = DateTime.Now;
                    this.datePicker.EndDate = DateTime.Now;
                }
                else
                {
                    this.datePicker.StartDate = this.ReportXmlParser.StartDate;
                    this.datePicker.EndDate = this.ReportXmlParser.EndDate;
                }

                // For example, parser dates of 1 March and 31 March appear as their short-date
                // strings in the current culture.
                this.datePicker.txtStartDate.Text = this.datePicker.StartDate.ToShortDateString();
                this.datePicker.txtEndDate.Text = this.datePicker.EndDate.ToShortDateString();

                this.datePicker.txtStartDate.TextChanged += this.datePicker.txtStartDate_TextChanged;
                this.datePicker.txtEndDate.TextChanged += this.datePicker.txtEndDate_TextChanged;

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.S_FALSE;
                // Unlike the other helpers, failure here is returned in ErrorMessage rather than
                // logged.
                result.ErrorMessage = "SetTextInTextBoxes(...) :- " + ex.ToString();
            }

            return result;
        }

        private GPResult EnableDatePickerControls()
        {
            GPResult result = new GPResult();

            try
            {
                this.datePicker.txtStartDate.IsEnabled = true;
                this.datePicker.txtEndDate.IsEnabled = true;
                this.datePicker.quickSelectionCombo.IsEnabled = true;
                this.datePicker.UpdateAllTextBoxes();
                // Removing and then adding leaves a single subscription whether or not it was
                // attached before, since removing an absent delegate does nothing.
                this.datePicker.quickSelectionCombo.SelectionChanged -= datePicker.ComboBox_SelectionChanged;
                this.datePicker.quickSelectionCombo.SelectionChanged += datePicker.ComboBox_SelectionChanged;
                this.datePicker.goButton.IsEnabled = false;

                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.S_FALSE;
                result.ErrorMessage = "EnableDatePickerControls() :- " + ex.ToString();
            }

            return result;
        }

        private void Report_Loaded(object sender, RoutedEventArgs e)
        {
            GPResult result = new GPResult();

            try
            {
                // Height above ActualHeight means the window rendered shorter than requested, for
                // example 600 requested but 520 shown, so the header rows shrink to 65 and 30 and
                // the picker and Refresh button move up 30 units.
                if (this.Height > this.ActualHeight)
                {
                    this.mainGrid.RowDefinitions[0].Height = new GridLength(65);
                    this.mainGrid.RowDefinitions[1].Height = new GridLength(30);
                    this.datePickerGrid.RowDefinitions[1].Height = new GridLength(1);
                    this.btnClose.Height = 10.0;
                    this.datePicker.Margin = new Thickness(0, -30, 0, 0);
                    this.btnRefresh.Margin = new Thickness(0, -30, 20, 0);
                    this.btnRefresh.Height = 25.0;
                }

                this.DataContext = this.ReportXmlParser.ReportSummary;

                if (!GPResult.FAILED(result = this.Init()))
                {
                    // S_FALSE from Init is the reset-and-locked path, so GPDatePicker_Loaded is
                    // detached from the picker's Loaded event.
                    if (GPResult.S_FALSE == result.ErrorCode)
                    {
                        this.datePicker.Loaded -= this.datePicker.GPDatePicker_Loaded;
                    }
                    else
                    {
                        // On the normal path the parser chooses the start and end dates; they go
                        // into the picker and into the text boxes' Tags, which btnRefresh_Click
                        // reads back later.
                        if (!GPResult.FAILED(this.ReportXmlParser.SetStartAndEndDate()))
                        {
                            this.datePicker.StartDate = this.ReportXmlParser.StartDate;
                            this.datePicker.EndDate = this.ReportXmlParser.EndDate;

                            this.datePicker.txtStartDate.Tag = this.datePicker.StartDate;
                            this.datePicker.txtEndDate.Tag = this.datePicker.EndDate;

                            if (!GPResult.FAILED(this.ShowReport()))
                            {
                                // Queued with BeginInvoke, so the switch to All Dates happens
                                // after this handler returns instead of during it.
                                this.Dispatcher.BeginInvoke(new ChangeToAllDatesSelectionDelegate(this.ChangeToAllDatesSelection));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Report_Loaded(...) :- " + ex.Message;
            }
        }

        private void Report_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The parent of the clicked element is checked: a ScrollContentPresenter parent,
                // or the mouse over the picker's calendar, leaves the click to its normal
                // handling.
                ScrollContentPresenter sc = VisualTreeHelper.GetParent(e.OriginalSource as DependencyObject) as ScrollContentPresenter;
                if (sc != null || this.datePicker.m_calendar.IsMouseOver)
                {
                    e.Handled = false;
                    return;
                }

                // Any other click in the window closes an open picker popup and returns focus to
                // the picker.
                if (this.datePicker.popup.IsOpen && sc == null)
                {
                    this.datePicker.popup.IsOpen = false;
                    this.datePicker.Focus();
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("Report_PreviewMouseLeftButtonDown(...) : " + ex.Message);
            }
        }

        private void Report_Deactivated(object sender, EventArgs e)
        {
            try
            {
                // On losing activation, focus moves to Go if it is enabled, otherwise to Refresh,
                // and an open popup is closed.
                if (this.datePicker.goButton.IsEnabled)
                {
                    this.datePicker.goButton.Focus();
                }
                else if (this.btnRefresh.IsEnabled)
                {
                    this.btnRefresh.Focus();
                }

                if (this.datePicker.popup.IsOpen)
                {
                    this.datePicker.popup.IsOpen = false;
                    this.datePicker.popup.Tag = false;
                    this.datePicker.Focus();
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("Report_Deactivated(...) : " + ex.Message);
            }
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicks on buttons are left to the button; anything else starts a window drag,
                // and a DragMove exception lands in the catch and is logged.
                if (!(e.Source is Button))
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("Border_PreviewMouseLeftButtonDown(...) :" + ex.ToString());
            }
        }

        private GPResult Init()
        {
            GPResult result = new GPResult();

            try
            {
                // A failed load is returned unchanged; S_FALSE resets the parser's report data and
                // locks the picker; any other success may refresh the Tags and ends as S_OK.
                if (!GPResult.FAILED(result = this.ReportXmlParser.LoadXmlFile()))
                {
                    if (GPResult.S_FALSE == result.ErrorCode)
                    {
                        if (!GPResult.FAILED(this.ReportXmlParser.ResetReportData()))
                        {
                            this.DisableDatePickerControls();
                        }
                    }
                    else
                    {
                        // Only while Go is enabled do the Tags receive the parser's dates and the
                        // combo return to PreviousSelectedIndex; btnRefresh_Click relies on these
                        // Tags being set under the same check.
                        if (this.datePicker.goButton.IsEnabled)
                        {
                            this.datePicker.txtStartDate.Tag = this.ReportXmlParser.StartDate;
                            this.datePicker.txtEndDate.Tag = this.ReportXmlParser.EndDate;
                            this.datePicker.quickSelectionCombo.SelectedIndex = this.datePicker.PreviousSelectedIndex;
                        }

                        result.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is returned as S_FALSE, so callers take the same branch as an
                // S_FALSE load even though no reset or lock was done.
                result.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("Init(): " + ex.ToString());
            }

            return result;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            GPResult result = new GPResult();

            try
            {
                // A failed Init or an S_FALSE Init ends the refresh here, leaving the picker as
                // Init left it.
                if (!GPResult.FAILED(result = this.Init()) && GPResult.S_FALSE != result.ErrorCode)
                {
                    if (this.datePicker.goButton.IsEnabled)
                    {
                        // The casts rely on Init having set these Tags under the same Go-enabled
                        // check; SetTextInTextBoxes then replaces the typed text with the parser's
                        // dates.
                        this.ReportXmlParser.StartDate = (DateTime)this.datePicker.txtStartDate.Tag;
                        this.ReportXmlParser.EndDate = (DateTime)this.datePicker.txtEndDate.Tag;

                        if (GPResult.FAILED(this.SetTextInTextBoxes()))
                        {
                            return;
                        }
                    }

                    // Controls are re-enabled before ShowReport, which disables them again if
                    // GetReportData fails.
                    if (!GPResult.FAILED(this.EnableDatePickerControls()))
                    {
                        this.ShowReport();
                    }
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("btnRefresh_Click(...) : " + ex.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes Application.Current.MainWindow, which is not necessarily this window.
                Application.Current.MainWindow.Close();
            }
            catch (Exception ex)
            {
                GPResult.LogException("btnClose_Click(...) :" + ex.ToString());
            }
        }

        private void datePicker_GoButtonStatus(object sender, GPGoButtonStatusEventArgs e)
        {
            try
            {
                this.btnRefresh.IsEnabled = e.Status;
            }
            catch (Exception ex)
            {
                GPResult.LogException("datePicker_GoButtonStatus(...) : " + ex.ToString());
            }
        }

        private void datePicker_GoButtonEvent(object sender, GPDatePickerEventArgs datePickerEventArgs)
        {
            GPResult result = new GPResult();

            try
            {
                // Go runs Init and shows the report for the picker's current dates, without
                // resetting the text boxes or re-enabling controls as Refresh does.
                if (!GPResult.FAILED(result = this.Init()) && GPResult.S_FALSE != result.ErrorCode)
                {
                    this.ShowReport();
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("datePicker_GoButtonEvent(...) : " + ex.ToString());
            }
        }

        private GPResult ShowReport()
        {
            GPResult result = new GPResult();

            try
            {
                // 'All Dates' option selected
                if ((int)GPUserControls.EDatePickerQuickPick.All_Dates == this.datePicker.quickSelectionCombo.SelectedIndex)
                {
                    // With All Dates chosen, the parser sets the range itself and
                    // SetTextInTextBoxes copies it into the picker, so GetReportData receives the
                    // parser's range rather than what the boxes held.
                    if (!GPResult.FAILED(this.ReportXmlParser.SetStartAndEndDate()))
                    {
                        if (!GPResult.FAILED(this.SetTextInTextBoxes()))
                        {
                            // A GetReportData failure locks the picker on today and leaves result
                            // as constructed.
                            if (GPResult.FAILED(this.ReportXmlParser.GetReportData(this.datePicker.StartDate, this.datePicker.EndDate)))
                            {
                                this.DisableDatePickerControls();
                            }
                            else
                            {
                                result.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
                // Any other option
                else
                {
                    // Other quick picks pass the picker's StartDate and EndDate straight through.
                    if (GPResult.FAILED(this.ReportXmlParser.GetReportData(this.datePicker.StartDate, this.datePicker.EndDate)))
                    {
                        this.DisableDatePickerControls();
                    }
                    else
                    {
                        result.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetReportData(...): " + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Lets Report_Loaded queue ChangeToAllDatesSelection through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void ChangeToAllDatesSelectionDelegate();
    }
}
