using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.XPath;
using System.Data;
using SolviTec;
using MIREVO;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Text;

namespace GPReportApp
{
    /// <summary>
    /// GPReportXmlParser
    /// </summary>
    public class GPReportXmlParser : INotifyPropertyChanged
    {
        /// <summary>
        /// Two Forward Slashes
        /// </summary>
        private const string sTwoSlashes = "//";

        /// <summary>
        /// Multiple Dates TimeStamp.
        /// </summary>
        private const string MULTIPLE_DATES_TIME_STAMP = "00:00";

        /// <summary>
        /// Matches the legacy GP job record, which is kept as the JB text when a JB has no child
        /// elements. The record has thirteen semicolon-separated fields: document name, page count,
        /// paper size, a 0/1 colour flag, a 0/1 duplex flag, nUp, per-page cost, saved pages, pages
        /// that could be saved and four decimal percentages. The pattern is not anchored, so
        /// Regex.Match takes the first place in the text where all fields line up. ProcessData
        /// reads only pageCount, savedPages and perPageCost.
        /// </summary>
        private const string REGEX_FOR_OLD_GP = "(?<docName>[^;]*);\\s*(?<pageCount>\\d+)\\s*;\\s*(?<paperSize>\\d+)\\s*;\\s*(?<isColor>[0-1])\\s*;\\s*(?<isDuplex>[0-1])\\s*;\\s*(?<nUp>\\d+)\\s*;\\s*(?<perPageCost>\\d+(\\.\\d+)?)\\s*;\\s*(?<savedPages>\\d+)\\s*;\\s*(?<pagesCouldBeSaved>\\d+)\\s*;\\s*(?<imagesPercentage>\\d+(\\.\\d+)?)\\s*;\\s*(?<imagesSavedPercentage>\\d+(\\.\\d+)?)\\s*;\\s*(?<textPercentage>\\d+(\\.\\d+)?)\\s*;\\s*(?<textPercentageSaved>\\d+(\\.\\d+)?)\\s*";

        /// <summary>
        /// Legacy NGP record: the first seven fields of the GP record, ending at perPageCost. It
        /// has no saved-page count, so ProcessData books every page of such a job as printed.
        /// </summary>
        private const string REGEX_FOR_OLD_NGP = "(?<docName>[^;]*);\\s*(?<pageCount>\\d+)\\s*;\\s*(?<paperSize>\\d+)\\s*;\\s*(?<isColor>[0-1])\\s*;\\s*(?<isDuplex>[0-1])\\s*;\\s*(?<nUp>\\d+)\\s*;\\s*(?<perPageCost>\\d+(\\.\\d+)?)\\s*";

        /// <summary>
        /// Xml Document holding the Report xml file.
        /// </summary>
        private XPathDocument _xmlDocument;

        /// <summary>
        /// Singleton instance of GPReportXmlParser.
        /// </summary>
        private static GPReportXmlParser _instance = new GPReportXmlParser();

        /// <summary>
        /// Selected Range from the Footer ComboBox.
        /// </summary>
        private Range _eSelectedRange = Range.None;

        /// <summary>
        /// Start date of the range.
        /// </summary>
        private DateTime _dtStartDate;

        /// <summary>
        /// End date of the range.
        /// </summary>
        private DateTime _dtEndDate;

        /// <summary>
        /// Maximum Y value for Line Graph.
        /// </summary>
        private int _iMaxY = 0;

        /// <summary>
        /// Xml File Path
        /// </summary>
        private string _strReportXML = string.Empty;

        /// <summary>
        /// Currently Logged In User SID
        /// </summary>
        private string _strUserSID = string.Empty;

        /// <summary>
        /// List of Printers And their Statistics.
        /// </summary>
        private Dictionary<string, GPPrinterStructure> _topPrintersData = new Dictionary<string, GPPrinterStructure>();

        /// <summary>
        /// List of Points to be updated in the LineGraph.
        /// </summary>
        private Dictionary<string, Point> _chartLinePoints;

        /// <summary>
        /// Number of Top Printers to list.
        /// </summary>
        private int TOP_LIST_COUNT = 5;

        /// <summary>
        /// Number of pages need to be saved to save 1 tree.
        /// </summary>
        private int TREE_SAVE_COEFF = 9000;

        /// <summary>
        /// See PropertyChanged
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Accumulator for one report run. ResetReportData zeroes it, ProcessData adds each job's
        /// pages and costs to it, and SetReportData fills in its derived values. ReportSummary
        /// hands out this same object.
        /// </summary>
        private GPReportSummary _gpReportSummary = new GPReportSummary();

        /// <summary>
        /// private constructor for Singleton Instance.
        /// </summary>
        private GPReportXmlParser()
        {

        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~GPReportXmlParser()
        {
        }

        /// <summary>
        /// Singleton Instance of GPReportXmlParser.
        /// </summary>
        public static GPReportXmlParser Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Start date for the selected Range.
        /// </summary>
        public DateTime StartDate
        {
            // Only stores the value; nothing is recomputed. The next GetReportData call overwrites
            // it, either from the XML or from its own arguments.
            set
            {
                _dtStartDate = value;
            }
            get
            {
                return _dtStartDate;
            }
        }

        /// <summary>
        /// End date for the selected Range.
        /// </summary>
        public DateTime EndDate
        {
            // Only stores the value. ConvertEndDateToLocalDate later sets the field to the last
            // second of the latest day in the report, and GetReportData(start, end) replaces it
            // with its argument.
            set
            {
                _dtEndDate = value;
            }
            get
            {
                return _dtEndDate;
            }
        }

        /// <summary>
        /// Gt or set Final ReportSummary.
        /// </summary>
        public GPReportSummary ReportSummary
        {
            set
            {
                _gpReportSummary = value;
                // PropertyChanged is raised even when the same object is assigned again.
                // GetReportData relies on this to refresh bindings after it has filled the
                // existing summary in place.
                OnPropertyChanged("ReportSummary");
            }
            get
            {
                return _gpReportSummary;
            }
        }

        /// <summary>
        /// Selected Range.
        /// </summary>
        public Range ERange
        {
            set
            {
                // A value stored here lasts only until the next GetReportData(start, end), whose
                // SetRange replaces it with a range derived from the dates.
                _eSelectedRange = value;
            }
            get
            {
                return _eSelectedRange;
            }
        }

        /// <summary>
        /// Load the xml and get the GPReportData.
        /// </summary>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        public GPResult GetReportData()
        {
            // Full refresh: reset all accumulated state, load the XML, take the dates from the
            // file, then aggregate over that span through the two-argument overload. Each step
            // runs only if the one before it did not fail.
            GPResult gpResResult = new GPResult();

            try
            {
                if(!GPResult.FAILED(ResetReportData()))
                {
                    GPResult gpResTempResult = LoadXmlFile();

                    gpResResult = gpResTempResult;
                    // LoadXmlFile returns S_FALSE when the report file does not exist. That code
                    // is tested apart from FAILED, so a missing file ends the refresh with S_FALSE
                    // and no dates are read.
                    if (!GPResult.FAILED(gpResTempResult) && (GPResult.S_FALSE != gpResResult.ErrorCode))
                    {
                        // Sets _dtStartDate to midnight of the earliest day and _dtEndDate to the
                        // last second of the latest day found in the file.
                        if (!GPResult.FAILED(SetStartAndEndDate()))
                        {
                            // The fields are passed back in because the overload stores its
                            // arguments again before resetting and choosing a range.
                            if (!GPResult.FAILED(GetReportData(_dtStartDate, _dtEndDate)))
                            {
                                gpResResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes S_FALSE and is logged; state that was reset earlier in the
                // call stays reset.
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetReportData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Load the xml and get the GPReportData [based on dates selected].
        /// </summary>
        /// <param name="dtStartDate">Start date for the Selected Range.</param>
        /// <param name="dtEndDate">end date for the Selected Range.</param>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        public GPResult GetReportData(DateTime dtStartDate, DateTime dtEndDate)
        {
            GPResult gpResResult = new GPResult();
            // Both dates must be stored before SetRange runs below. SetRange derives the chart
            // range from their difference, and IsTimeWithInRange filters jobs by them.
            _dtStartDate = dtStartDate;
            _dtEndDate = dtEndDate;
            // Caches GPObrefenUtility.IsThisObrefenDriver answers by driver name for this call
            // only. Each distinct driver is queried once, however many PN nodes use it.
            Dictionary<string, bool> driverTypes = new Dictionary<string, bool>();

            try
            {
                //So that, every time, a new Data gets set.
                if(!GPResult.FAILED(ResetReportData()) && !GPResult.FAILED(SetRange()))
                {
                    // LoadXmlFile must have run before this overload. Without a loaded document
                    // nothing is aggregated and S_FALSE is returned, after the reset has already
                    // cleared the summary.
                    if (null == _xmlDocument)
                    {
                        gpResResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        XPathNavigator xPathNavigator = _xmlDocument.CreateNavigator();
                        if (null == xPathNavigator)
                        {
                            gpResResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            //Get the Date.
                            XPathNodeIterator xPathDateNodeIterator = xPathNavigator.Select(string.Format(CultureInfo.InvariantCulture, "{0}{1}", sTwoSlashes, "DT"));
                            // Holds whether the current JB's day lies within the range; it is
                            // cleared for each date and for each job before being set.
                            bool bWithInRange = false;
                            //If null, means that the xml is corrupted.
                            if (null == xPathDateNodeIterator)
                            {
                                gpResResult.ErrorCode = GPResult.S_FALSE;
                            }
                            else
                            {
                                // Each DT element is one day. Its N attribute holds the date
                                // string that StringToDate combines with a job's time stamp.
                                while (xPathDateNodeIterator.MoveNext())
                                {
                                    string strAttribute = xPathDateNodeIterator.Current.GetAttribute(string.Format(CultureInfo.InvariantCulture, "{0}", "N"), string.Empty);

                                    bWithInRange = false;
                                    //Get the Printer Name.
                                    XPathNodeIterator xPathPrinterNodeIterator = null;
                                    // PN children are selected relative to the current DT node. A
                                    // failing select ends the whole date loop, not just this date.
                                    if (GPResult.FAILED(GetIterator(xPathDateNodeIterator, "PN", out xPathPrinterNodeIterator)))
                                    {
                                        break;
                                    }
                                    //If null, means that the xml is corrupted.
                                    if (null == xPathPrinterNodeIterator)
                                    {
                                        gpResResult.ErrorCode = GPResult.S_FALSE;
                                        break;
                                    }

                                    // Each PN is one printer within this day. Its N attribute is a
                                    // macro reference that is resolved against the MACRO elements.
                                    while (xPathPrinterNodeIterator.MoveNext())
                                    {
                                        string strPrinterMacro = xPathPrinterNodeIterator.Current.GetAttribute("N", string.Empty);
                                        string strPrinterName = string.Empty;
                                        string strPrinterDriverName = string.Empty;
                                        string strPUN = string.Empty;

                                        // Resolves the macro into the unique name, display name
                                        // and driver name. A failure breaks only this printer
                                        // loop, so processing resumes with the next DT. An
                                        // unmatched macro yields empty strings and still succeeds.
                                        if (GPResult.FAILED(FindPrinterName(strPrinterMacro, out strPrinterName, out strPrinterDriverName, out strPUN)))
                                        {
                                            break;
                                        }

                                    
                                        bool bIsObrefenPrinterDriver = false;
                                        // The cache is consulted first. On a miss the driver is
                                        // checked once and the answer stored, including a false
                                        // answer.
                                        if(!driverTypes.TryGetValue(strPrinterDriverName, out bIsObrefenPrinterDriver))
                                        {
                                            // The check's result object replaces gpResResult, so a
                                            // failure here is what the method returns unless
                                            // SetReportData later sets S_OK. The break leaves the
                                            // printer loop.
                                            if(GPResult.FAILED(gpResResult = GPObrefenUtility.IsThisObrefenDriver(strPrinterDriverName, out bIsObrefenPrinterDriver)))
                                            {
                                                break;
                                            }
                                            driverTypes[strPrinterDriverName] = bIsObrefenPrinterDriver;
                                        }

                                        // Jobs on printers whose driver fails the check are
                                        // skipped entirely. They add nothing to the totals, the
                                        // chart or the top-printer table.
                                        if (bIsObrefenPrinterDriver)
                                        {
                                            //Get the entrires under printer name.
                                            XPathNodeIterator xPathJBNodeIterator = xPathPrinterNodeIterator.Current.SelectDescendants("JB", string.Empty, false);
                                            //if null, means that xml is corrupted.
                                            if (null == xPathJBNodeIterator)
                                            {
                                                gpResResult.ErrorCode = GPResult.S_FALSE;
                                                break;
                                            }

                                            // JB elements are selected among all descendants of
                                            // the PN, not only its children, so a JB nested at any
                                            // depth below the printer is counted.
                                            while (xPathJBNodeIterator.MoveNext())
                                            {
                                                //Backup the up node
                                                XPathNodeIterator clonedIterator = xPathJBNodeIterator.Clone ();
                                                // MoveToParent is applied to a clone's navigator so
                                                // that xPathJBNodeIterator stays on the JB; moving
                                                // its own Current would throw off the loop. The
                                                // parent's N attribute is the job's time stamp.
                                                clonedIterator.Current.MoveToParent();
                                                string strTimeStamp = clonedIterator.Current.GetAttribute("N", string.Empty);

                                                //Get the type, N or GP or PGP
                                                string strPrintedGoGreenJbTagValue = xPathJBNodeIterator.Current.GetAttribute("T", string.Empty);
                                                //if type is PGP, ignore it as this JB already done.
                                                if ("PGP" == strPrintedGoGreenJbTagValue)
                                                {
                                                    // PGP entries are skipped before the range test, so
                                                    // they count neither as printed nor as saved.
                                                    continue;
                                                }

                                                bWithInRange = false;
                                                // Compares only the day part of the DT date plus
                                                // time stamp against the range. A parse failure
                                                // breaks the JB loop for this printer.
                                                if (GPResult.FAILED(IsTimeWithInRange(strAttribute, strTimeStamp, out bWithInRange)))
                                                {
                                                    break;
                                                }
                                                //Proceed if Time is With In Range.
                                                if (true == bWithInRange)
                                                {
                                                    // Bundles everything ProcessData needs for one job,
                                                    // so ProcessData does not have to walk back up the
                                                    // XML tree.
                                                    GPReportData data = new GPReportData();
                                                    data.Date = strAttribute;
                                                    data.Timestamp = strTimeStamp;

                                                    //select all the elements after GP
                                                    XPathNodeIterator xPathJBDataNodeIterator = xPathJBNodeIterator.Current.Select("*");
                                                    if (null != xPathJBDataNodeIterator)
                                                    {
                                                        // JobData is the JB's string value: the concatenated
                                                        // text of the JB and all its descendants. For a
                                                        // legacy JB this is the semicolon record the regexes
                                                        // match. JobDataIterator holds the JB's child
                                                        // elements and has not been moved yet.
                                                        data.JobData = xPathJBNodeIterator.Current.Value;
                                                        data.JobDataIterator = xPathJBDataNodeIterator;
                                                        data.PrinterName = strPrinterName;
                                                        data.PrinterUniqueName = strPUN;
                                                        // A failing job breaks the JB loop for this printer;
                                                        // totals already added by earlier jobs remain.
                                                        if (GPResult.FAILED(ProcessData(data)))
                                                        {
                                                            break;
                                                        }
                                                        gpResResult.ErrorCode = GPResult.S_OK;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Runs once after all loops, even if a loop ended through break.
                                // It turns the accumulated totals into the pie, CO2, trees, line
                                // chart and top-printer data.
                                if (!GPResult.FAILED(SetReportData()))
                                {
                                    // Reassigning the same object fires PropertyChanged for
                                    // ReportSummary, so bound views reread the values that
                                    // ProcessData and SetReportData filled in place.
                                    ReportSummary = _gpReportSummary;
                                    gpResResult.ErrorCode = GPResult.S_OK;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetReportData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        private GPResult SetReportData()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                // X carries pages printed and Y carries pages saved; the pie chart data is just
                // this pair.
                _gpReportSummary.PrintedSavedPieChartData = new Point(_gpReportSummary.PagesPrinted, _gpReportSummary.PagesSaved);
                // Both environmental figures derive from pages saved only; the weight conversion
                // is done by GPReportUtilities.ConvertToLbs.
                _gpReportSummary.CO2Saved = GPReportUtilities.ConvertToLbs(_gpReportSummary.PagesSaved);
                // The double cast forces floating division. With 4500 pages saved and a
                // coefficient of 9000 the result is 0.5 rather than an integer 0.
                _gpReportSummary.TreesSaved = (double)_gpReportSummary.PagesSaved / TREE_SAVE_COEFF;

                // The top-printer table is built only if the line chart step did not fail.
                if (!GPResult.FAILED(SetLineChartData()))
                {
                    if (!GPResult.FAILED(SetTopPrintersData()))
                    {
                        gpResResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetReportData(): " + e.ToString ());
            }

            return gpResResult;
        }

        private GPResult SetLineChartData()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                LineData gpLineData = new LineData();
                // A null dictionary means no in-range job reached UpdateLineChartData, because
                // ResetReportData nulls it and only UpdateLineChartData creates it. In that case
                // S_FALSE is returned and LineChartData keeps the empty LineData set by the reset.
                if (null != _chartLinePoints)
                {
                    foreach (var pair in _chartLinePoints)
                    {
                        // Copies each bucket key and its printed/saved point into the LineData
                        // handed to the view.
                        gpLineData.Points.Add(pair.Key, pair.Value);
                    }
                }
                else
                {
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                    return gpResResult;
                }

                // _iMaxY is the largest printed or saved count of any single bucket, tracked by
                // UpdateLineChartData, so the graph can scale its Y axis.
                gpLineData.MaxY = _iMaxY;

                // LineChartData is assigned only after the axis texts are set, so a failure there
                // leaves the reset LineData in place.
                if (!GPResult.FAILED(SetStartAndEndTextForLineGraph(ref gpLineData)))
                {
                    _gpReportSummary.LineChartData = gpLineData;
                    gpResResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_EXCEPTION;
                GPResult.LogException("SetLineChartData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        private GPResult SetStartAndEndTextForLineGraph(ref LineData data)
        {
            GPResult eRetVal = new GPResult();

            try
            {
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;

                Range eSelectedRange = _eSelectedRange;
                // Only the Week range gets special labels. Every other range, None included,
                // labels the two ends with short dates in the current culture.
                switch (eSelectedRange)
                {
                    case Range.Week:
                        System.Globalization.DateTimeFormatInfo dtfi = DateTimeFormatInfo.CurrentInfo;
                        System.Globalization.Calendar cal = dtfi.Calendar;
                        // Week numbers use the current culture's calendar, week rule and first
                        // weekday. These are the same inputs PopulateKeys and UpdateLineChartData
                        // use, so the labels match the bucket keys.
                        int wkOfYear = cal.GetWeekOfYear(StartDate, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                        data.StartText = string.Format(System.Globalization.CultureInfo.InvariantCulture, GPReportApp.Properties.UIStrings.IDS_APP_WEEK_OF_TEXT, wkOfYear, StartDate.Year.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        wkOfYear = cal.GetWeekOfYear(EndDate, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                        data.EndText = string.Format(System.Globalization.CultureInfo.InvariantCulture, GPReportApp.Properties.UIStrings.IDS_APP_WEEK_OF_TEXT, wkOfYear, EndDate.Year.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    default:
                        data.StartText = StartDate.ToShortDateString();
                        data.EndText = EndDate.ToShortDateString();
                        break;
                }

                eRetVal.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                eRetVal.ErrorCode = GPResult.E_EXCEPTION;
                eRetVal.ErrorMessage = "SetStartAndEndTextForLineGraph(...) :- " + ex.ToString();
            }

            return eRetVal;
        }

        private GPResult SetTopPrintersData()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                // Builds the table bound to the top-printer view: one row per printer with its
                // colour id, display name, pages saved and pages printed. Columns added by name
                // alone take the default string type.
                DataTable eSourceTable = new DataTable("Printers");
                eSourceTable.Locale = CultureInfo.InvariantCulture;
                //Add the columns.

                eSourceTable.Columns.Add("ColorId");
                eSourceTable.Columns.Add("PrinterName");
                eSourceTable.Columns.Add("Saved");
                eSourceTable.Columns.Add("Printed");

                DataRow topDataRow;
                int iLocalDuplicateNameCounter = 1;

                // Works on an array of the dictionary's values so each entry can be compared by
                // position with every later one.
                GPPrinterStructure[] arrGPPrinterStructure = new GPPrinterStructure[_topPrintersData.Count];
                _topPrintersData.Values.CopyTo(arrGPPrinterStructure, 0);

                // Gives repeated display names a numeric suffix. For three printers all named P,
                // the second becomes "P (1)" and the third "P (2)". The counter restarts for each
                // i, and a renamed entry no longer equals the base name, so it is not renamed
                // twice.
                for (int i = 0; i < _topPrintersData.Count; i++)
                {
                    iLocalDuplicateNameCounter = 1;
                    string strPrinterName = arrGPPrinterStructure[i].Name;
                    for (int j = i+1; j < _topPrintersData.Count; j++)
                    {
                        if (strPrinterName.Equals(arrGPPrinterStructure[j].Name))
                        {
                            arrGPPrinterStructure[j].Name = strPrinterName + " (" + iLocalDuplicateNameCounter.ToString(CultureInfo.InvariantCulture) + ")";
                            iLocalDuplicateNameCounter++;
                        }
                    }
                }

                int count = 0;

                // The key/value pairs are copied into a list so they can be sorted with
                // ComparePrinterInfo, most pages printed first.
                List<KeyValuePair<string, GPPrinterStructure>> myList = new List<KeyValuePair<string, GPPrinterStructure>>(_topPrintersData);

                myList.Sort(ComparePrinterInfo);

                foreach (KeyValuePair<string, GPPrinterStructure> pair in myList)
                {
                    // Stops once TOP_LIST_COUNT rows have been added.
                    if (TOP_LIST_COUNT == count)
                    {
                        break;
                    }
                    topDataRow = eSourceTable.NewRow();

                    // Each row's values are read from the dictionary by key.
                    GPPrinterStructure gpStruct = _topPrintersData[pair.Key];
                    topDataRow["ColorId"] = gpStruct.ColorId;
                    topDataRow["PrinterName"] = gpStruct.Name;
                    topDataRow["Saved"] = gpStruct.PagesSaved;
                    topDataRow["Printed"] = gpStruct.PagesPrinted;

                    // Printers with neither printed nor saved pages are skipped and do not use up
                    // one of the places, so a printer further down the sorted list can still make
                    // the table.
                    if (0 == gpStruct.PagesSaved && 0 == gpStruct.PagesPrinted)
                    {
                        continue;
                    }
                    eSourceTable.Rows.Add(topDataRow);
                    count++;
                }

                //Copy the contents to the Class' member variable.
                _gpReportSummary.TopPrintersData = eSourceTable;

                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_EXCEPTION;
                GPResult.LogException("SetTopPrintersData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Turns a UNC name into a display name: \\server\queue becomes queue, then the
        /// IDS_TEXT_FOR_NETWORKPRINTER text, then server. Names that do not start with two
        /// backslashes are returned unchanged. A null name throws inside the try and yields
        /// E_EXCEPTION.
        /// </summary>
        public static GPResult FormatPrinterName(ref string strPrinterName)
        {
            GPResult gpResResult = new GPResult();

            try
            {
                //Append if atatched to remote printer
                if (strPrinterName.IndexOf("\\\\") == 0)
                {
                    string strTemp = strPrinterName;
                    //Remove first 2 slashes
                    strTemp = strTemp.Remove(0, 2);
                    int slashAt = strTemp.IndexOf(@"\");
                    // slashAt is measured after the two leading slashes were removed. A value of 0
                    // means an empty server part, and -1 means there is no separator; both leave
                    // the name unchanged. Everything after the first separator, including any
                    // further backslashes, becomes the queue part.
                    if (0 < slashAt)
                    {
                        string strRemotePC = strTemp.Substring(0, slashAt);
                        string strRemotePrinter = strTemp.Remove(0, slashAt + 1);

                        strPrinterName = string.Format("{0}{1}{2}", strRemotePrinter, GPReportApp.Properties.UIStrings.IDS_TEXT_FOR_NETWORKPRINTER, strRemotePC);
                    }
                }
                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResResult.ErrorMessage = "FormatPrinterName(...):- " + ex.ToString();
            }

            return gpResResult;
        }

        /// <summary>
        /// Sort comparer giving descending order. A negative result puts the pair with more pages
        /// printed first. Equal printed counts fall back to more pages saved first, and full ties
        /// go to the name comparison in NativeMethods.lstrcmpiW.
        /// </summary>
        private int ComparePrinterInfo(KeyValuePair<string, GPPrinterStructure> PrinterInfo1, KeyValuePair<string, GPPrinterStructure> PrinterInfo2)
        {
            int result = 0;
            try
            {
                if (PrinterInfo2.Value.PagesPrinted < PrinterInfo1.Value.PagesPrinted)
                {
                    result = -1;
                }
                else if (PrinterInfo1.Value.PagesPrinted == PrinterInfo2.Value.PagesPrinted)
                {
                    if (PrinterInfo2.Value.PagesSaved < PrinterInfo1.Value.PagesSaved)
                    {
                        result = -1;
                    }
                    else if (PrinterInfo2.Value.PagesSaved > PrinterInfo1.Value.PagesSaved)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = NativeMethods.lstrcmpiW(PrinterInfo1.Value.Name, PrinterInfo2.Value.Name);
                    }
                }
                else
                {
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the pair is treated as equal, so sorting continues.
                GPResult.LogException("ComparePrinterInfo(...) :- " + ex.ToString());
            }
            return result;
        }


        /// <summary>
        /// Reset the ReportData variables.
        /// </summary>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        public GPResult ResetReportData()
        {
            // Must run before every aggregation, because ProcessData and UpdateTopPrinters only
            // add to the existing totals. Without it, a second refresh would double every figure.
            GPResult gpResResult = new GPResult();

            try
            {
                //Reset ReportSummary Data.
                ReportSummary.PagesPrinted = 0;
                ReportSummary.PagesSaved = 0;
                ReportSummary.CostSpent = 0;
                ReportSummary.CostSaved = 0;
                ReportSummary.CO2Saved = 0;
                ReportSummary.TreesSaved = 0;

                //Reset the LineChartData.
                LineData gpLineData = new LineData();
                // A fresh LineData replaces the chart data; SetLineChartData builds and assigns
                // its own one later.
                ReportSummary.LineChartData = gpLineData;

                //Reset PrintedSavedPieChartData.
                ReportSummary.PrintedSavedPieChartData = new Point(0, 0);

                //ReSet TopPrintersData
                ReportSummary.TopPrintersData = null;
                // Per-printer totals must start empty, because UpdateTopPrinters adds to any entry
                // already present under the same unique name.
                _topPrintersData.Clear();

                //ReSet LineGraph
                _chartLinePoints = null;

                //ReSet MaxY for Line Graph
                _iMaxY = 0;

                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetReportData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Load the xml file from the fixed path.
        /// </summary>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        public GPResult LoadXmlFile()
        {
            GPResult gpResResult = new GPResult();
            Mutex mutex = null;
            bool bLocked = false;

            try
            {
                // The path is resolved once and cached in _strReportXML. The same step caches the
                // user SID that the mutex name below uses.
                if (string.IsNullOrEmpty(_strReportXML))
                {
                    if (GPResult.FAILED(GetXmlFilePath()))
                    {
                        // On a path failure the untouched result object is returned, and
                        // _xmlDocument keeps whatever it held before.
                        return gpResResult;
                    }
                }

                // A missing file resets both dates to DateTime's default value and returns
                // S_FALSE, which stops the no-argument GetReportData. A document loaded earlier is
                // not cleared.
                if (!File.Exists(_strReportXML))
                {
                    StartDate = new DateTime();
                    EndDate = new DateTime();
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                    return gpResResult;
                }

                // The mutex name combines a fixed prefix with the user SID. Reads are therefore
                // serialized per user with any other code that takes a mutex of the same name.
                string resultLogName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "GPReport-{0}", _strUserSID);

                mutex = new Mutex(false, resultLogName);

                //Wait till you get the mutex.
                mutex.WaitOne();
                // Set only after WaitOne returns, so the finally block releases the mutex only
                // when this call actually holds it. WaitOne has no timeout and blocks until the
                // mutex is free.
                bLocked = true;

                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // The reader refuses any DTD and throws instead, and with no XmlResolver it
                // fetches no external resources. Such a throw lands in the catch as E_FAIL.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(_strReportXML, readerSettings))
                {
                    // The whole file is read into a read-only XPathDocument while the mutex is
                    // held. All later queries run on this in-memory copy without the lock.
                    _xmlDocument = new XPathDocument(reader);
                }
                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_FAIL;
                GPResult.LogException("LoadXmlFile(...): " + e.ToString ());
            }
            finally
            {
                try
                {
                    if (bLocked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
                catch(Exception ex)
                {
                    // A release failure overrides an otherwise successful load result with
                    // E_EXCEPTION, although _xmlDocument has already been replaced by then.
                    gpResResult.ErrorCode = GPResult.E_EXCEPTION;
                    gpResResult.ErrorMessage = "LoadXmlFile(.Mutex..) :- " + ex.ToString();
                }
            }

            return gpResResult;
        }

        /// <summary>
        /// Get the xml file path.
        /// </summary>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        private GPResult GetXmlFilePath()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                //Get the gp path
                string strGPPath = string.Empty;
                // The report path is the GP folder joined directly with
                // Users\<SID>\Report\XReport.XML, so GPInfo.GetGPFolder's result must end in a
                // backslash. Each call's result object replaces gpResResult, so a failure from
                // either call is returned as it is.
                if (!GPResult.FAILED(gpResResult = GPInfo.GetGPFolder(out strGPPath)))
                {
                    //Get the sid
                    if (!GPResult.FAILED(gpResResult = SysInfo.GetProcessUserSID(out _strUserSID)))
                    {
                        //Get the path of xml
                        _strReportXML = strGPPath + @"Users\" + _strUserSID + @"\Report\XReport.XML";
                        gpResResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_FAIL;
                GPResult.LogException("GetXmlFilePath(): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Get the Start and End Date from the xml file to calculate the duration.
        /// </summary>
        /// <returns>S_OK on success. Error Code on failure.</returns>
        public GPResult SetStartAndEndDate()
        {
            GPResult gpResResult = new GPResult();

            //Intialize the dates to current date.
            _dtStartDate = DateTime.Now;
            // Both dates start at the current time, so they hold a defined value when no document
            // is loaded.
            _dtEndDate = DateTime.Now;

            try
            {
                if (null == _xmlDocument)
                {
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XPathNavigator xPathNavigator = _xmlDocument.CreateNavigator();
                    if (null == xPathNavigator)
                    {
                        gpResResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        XPathNodeIterator xPathNodeIterator;
                        // Selects every DT element anywhere in the document.
                        if (!GPResult.FAILED(GetIterator(xPathNavigator, string.Format(CultureInfo.InvariantCulture, "{0}{1}", sTwoSlashes, "DT"), out xPathNodeIterator)))
                        {
                            if (null == xPathNodeIterator)
                            {
                                gpResResult.ErrorCode = GPResult.S_FALSE;
                            }
                            else
                            {
                                // The first MoveNext positions on the first DT so its date can
                                // seed both bounds; the do-while below rereads that same node
                                // before advancing.
                                xPathNodeIterator.MoveNext();

                                string strAttribute = xPathNodeIterator.Current.GetAttribute(string.Format(CultureInfo.InvariantCulture, "{0}", "N"), string.Empty);
                                // Only the day matters here, so the fixed
                                // MULTIPLE_DATES_TIME_STAMP time is paired with each date. The
                                // third argument is false here, while the job-level calls pass
                                // true.
                                _dtStartDate = GPReportUtilities.StringToDate(strAttribute, MULTIPLE_DATES_TIME_STAMP, false);
                                _dtEndDate = _dtStartDate;

                                // Keeps the earliest and the latest DT date regardless of document
                                // order. With DT nodes on three different days, the first and the
                                // third day become start and end in whatever order the nodes
                                // appear.
                                do
                                {
                                    strAttribute = xPathNodeIterator.Current.GetAttribute(string.Format(CultureInfo.InvariantCulture, "{0}", "N"), string.Empty);
                                    DateTime dtLocalDate = GPReportUtilities.StringToDate(strAttribute, MULTIPLE_DATES_TIME_STAMP, false);
                                    if (dtLocalDate > _dtEndDate)
                                    {
                                        _dtEndDate = dtLocalDate;
                                    }
                                    if (dtLocalDate < _dtStartDate)
                                    {
                                        _dtStartDate = dtLocalDate;
                                    }
                                } while (xPathNodeIterator.MoveNext());

                                // Refinement runs for the start first, then for the end; each
                                // rebuilds its date from the TM time stamps recorded on that day.
                                if (!GPResult.FAILED(ConvertStartDateToLocalDate()))
                                {
                                    if (!GPResult.FAILED(ConvertEndDateToLocalDate()))
                                    {
                                        gpResResult.ErrorCode = GPResult.S_OK;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetStartAndEndDate(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Replaces _dtStartDate with midnight of the day that StringToDate yields for the start
        /// date and the earliest parsable TM time stamp recorded on that day.
        /// </summary>
        private GPResult ConvertStartDateToLocalDate()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                if (null == _xmlDocument)
                {
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XPathNavigator xPathNavigator = _xmlDocument.CreateNavigator();
                    if (null == xPathNavigator)
                    {
                        gpResResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        // The InvariantCulture dd/MM/yyyy text must equal the DT N attribute
                        // exactly, because the XPath compares strings. It contains only digits and
                        // slashes, so it cannot close the quoted literal.
                        string strSmallestDate = _dtStartDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        // Selects every TM element directly under a PN of that day's DT, where the
                        // DT may lie anywhere under a UN element.
                        string strFinalNode = "//UN//DT[@N='" + strSmallestDate + "']//PN/TM";

                        //Fetch all the time stamps.
                        XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(strFinalNode);
                        if (null == xPathNodeIterator)
                        {
                            gpResResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            // Starts from 23:59:59 and keeps the smallest time found; if no TM
                            // parses, that starting value is passed on.
                            TimeSpan gpTimeMaxNoon = new TimeSpan(23, 59, 59);
                            TimeSpan gpTempTimeMaxNoon = new TimeSpan(0, 0, 0);
                            StringBuilder strBuilderTemp = new StringBuilder();

                            while (xPathNodeIterator.MoveNext())
                            {
                                //Add the Date and Time.
                                strBuilderTemp.Length = 0;
                                strBuilderTemp.Append(xPathNodeIterator.Current.GetAttribute("N", string.Empty));

                                // Time stamps that TimeSpan.TryParse rejects are skipped rather
                                // than failing the method.
                                if (TimeSpan.TryParse(strBuilderTemp.ToString(), out gpTempTimeMaxNoon))
                                {
                                    if (gpTempTimeMaxNoon < gpTimeMaxNoon)
                                    {
                                        gpTimeMaxNoon = gpTempTimeMaxNoon;
                                    }
                                }
                            }

                            // .Date drops the time again. The chosen time stamp therefore matters
                            // only through the day that StringToDate returns for it with true as
                            // the third argument.
                            _dtStartDate = GPReportUtilities.StringToDate(strSmallestDate, gpTimeMaxNoon.ToString(), true).Date;
                            gpResResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ConvertStartDateToLocalDate(): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Mirror of ConvertStartDateToLocalDate for the end: it uses the latest TM time of the
        /// last day and moves the result to the last second of that day.
        /// </summary>
        private GPResult ConvertEndDateToLocalDate()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                if (null == _xmlDocument)
                {
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XPathNavigator xPathNavigator = _xmlDocument.CreateNavigator();
                    if (null == xPathNavigator)
                    {
                        gpResResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        string strEndDate = _dtEndDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        string strFinalNode = "//UN//DT[@N='" + strEndDate + "']//PN/TM";

                        //Fetch all the time stamps.
                        XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(strFinalNode);
                        if (null == xPathNodeIterator)
                        {
                            gpResResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            // Starts from midnight and keeps the largest parsed time; with no
                            // parsable TM node, 00:00:00 is passed on.
                            TimeSpan gpTimeMaxNoon = new TimeSpan(0, 0, 0);
                            TimeSpan gpTempTimeMaxNoon = new TimeSpan(0, 0, 0);
                            StringBuilder strBuilderTemp = new StringBuilder();

                            while (xPathNodeIterator.MoveNext())
                            {
                                //Add the Date and Time.
                                strBuilderTemp.Length = 0;
                                strBuilderTemp.Append(xPathNodeIterator.Current.GetAttribute("N", string.Empty));

                                if (TimeSpan.TryParse(strBuilderTemp.ToString(), out gpTempTimeMaxNoon))
                                {
                                    if (gpTempTimeMaxNoon > gpTimeMaxNoon)
                                    {
                                        gpTimeMaxNoon = gpTempTimeMaxNoon;
                                    }
                                }
                            }

                            _dtEndDate = GPReportUtilities.StringToDate(strEndDate, gpTimeMaxNoon.ToString(), true).Date;

                            // After .Date, adding 23 h 59 min 59 s makes the end the last second
                            // of its day. For a one-day report, SetRange then sees a span just
                            // under one day, whose ceiling of 1 selects Range.Hour.
                            _dtEndDate = _dtEndDate.AddHours (23);
                            _dtEndDate = _dtEndDate.AddMinutes (59);
                            _dtEndDate = _dtEndDate.AddSeconds (59);


                            gpResResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ConvertEndDateToLocalDate " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Wrapper to GPResult.FAILED() on XPathNodeIterator.Select(strXPath).
        /// </summary>
        /// <param name="source">XPathNavigator object to be Selected on.</param>
        /// <param name="strXPath">string to be Selected.</param>
        /// <param name="iterator">return the output here on successfull execution of Select(). </param>
        /// <returns>Null on success. Error Code on failure.</returns>
        private static GPResult GetIterator(XPathNavigator source, string strXPath, out XPathNodeIterator iterator)
        {
            GPResult res = new GPResult();
            iterator = null;
            try
            {
                // Select throws XPathException for an invalid expression. The wrapper turns any
                // exception into S_FALSE with a logged message and leaves the iterator null.
                iterator = source.Select(strXPath);
                res.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                res.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetIterator(...): " + ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// Wrapper to GPResult.FAILED() on XPathNodeIterator.Select(strXPath).
        /// </summary>
        /// <param name="source">XPathNodeIterator object to be Selected on.</param>
        /// <param name="strXPath">string to be Selected.</param>
        /// <param name="nodeIterator">return the output here on successfull execution of Select(). </param>
        /// <returns>Null on success. Error Code on failure.</returns>
        private static GPResult GetIterator(XPathNodeIterator source, string strXPath, out XPathNodeIterator nodeIterator)
        {
            GPResult res = new GPResult();
            nodeIterator = null;
            try
            {
                // The expression is evaluated relative to the node the source iterator currently
                // stands on, so the caller must position it first. The source iterator itself is
                // not advanced.
                nodeIterator = source.Current.Select(strXPath);
                res.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                res.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetIterator(...):" + ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// Checks if the timestamp is with in appropriate range.
        /// </summary>
        /// <param name="strDate">Date from the XML file.</param>
        /// <param name="strTime">Time Stamp of the data next in XML file.</param>
        /// <param name="bIsTimeWithInRange">Data within acceptable range. TRUE - ignore. FALSE - not to ignore.</param>
        /// <returns>S_OK on Success. Error code on failure.</returns>
        private GPResult IsTimeWithInRange(string strDate, string strTime, out bool bIsTimeWithInRange)
        {
            GPResult gpResResult = new GPResult();
            bIsTimeWithInRange = false;

            try
            {
                DateTime dtTemp = GPReportUtilities.StringToDate(strDate, strTime, true);
                // Both ends are inclusive and only calendar days are compared, so the time stamp
                // affects the result only through the day StringToDate yields. A result of true
                // means the job is counted.
                if (_dtStartDate.Date <= dtTemp.Date && _dtEndDate.Date >= dtTemp.Date)
                {
                    bIsTimeWithInRange = true;
                }

                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("IsTimeWithInRange(..): " + e.ToString ());
            }
            return gpResResult;
        }

        /// <summary>
        /// Gets the printer name corresponding to the printer macro.
        /// </summary>
        /// <param name="strPritnerMacro">Printer Macro to search for.</param>
        /// <param name="strPrinterName">Printer name corresponding to the macro.</param>
        /// <returns>S_OK on success. Error Code on Failure.</returns>
        private GPResult FindPrinterName(string strPritnerMacro, out string strPrinterName, out string strDriverName, out string strPUN)
        {
            GPResult gpResResult = new GPResult();
            strPUN = string.Empty;
            strPrinterName = string.Empty;
            strDriverName = string.Empty;

            try
            {
                if (null == _xmlDocument)
                {
                    gpResResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XPathNavigator xPathNavigator = _xmlDocument.CreateNavigator();
                    if (null == xPathNavigator)
                    {
                        gpResResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        // Every MACRO element in the document is scanned on each call, and the
                        // first one whose Name matches wins.
                        XPathNodeIterator xPathNodeIterator = xPathNavigator.Select(string.Format(CultureInfo.InvariantCulture, "{0}{1}", sTwoSlashes, "MACRO"));
                        if (null == xPathNodeIterator)
                        {
                            gpResResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            while (xPathNodeIterator.MoveNext())
                            {
                                string strTemp = xPathNodeIterator.Current.GetAttribute("Name", string.Empty);
                                // Leading '@' characters are trimmed from the PN reference before
                                // comparing, so a PN N of "@7" matches a MACRO Name of "7".
                                if (strTemp == strPritnerMacro.TrimStart('@'))
                                {
                                    string strValue = xPathNodeIterator.Current.Value;
                                    //PUN,PrintNewName,DEvnew
                                    string[] arrTemp = strValue.Split(',');

                                    // The MACRO text is split on commas into unique name, display
                                    // name and driver name, in that order. Fewer than three parts
                                    // throws IndexOutOfRangeException, which is caught as S_FALSE.
                                    strPUN = arrTemp[0];
                                    strPrinterName = arrTemp[1];
                                    strDriverName = arrTemp[2];

                                    break;
                                }
                            }
                        }
                    }
                }
                // S_OK is also returned when no macro matched, leaving all three names empty.
                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                gpResResult.ErrorMessage = "FindPrinterName(...):" + e.ToString ();
            }

            return gpResResult;
        }

        /// <summary>
        /// Process xmlData only on GP, NGP, PGP and PaGP (Original printer).
        /// </summary>
        /// <param name="data">xmlData parameter contains Date, Timestamp, printer name and JOb entries under Printer Name</param>
        /// <returns>S_OK on Success. Error code on failure.</returns>
        private GPResult ProcessData(GPReportData data)
        {
            GPResult gpResResult = new GPResult();

            int nLocalPagesPrinted = 0;
            int nLocalPagesSaved = 0;
            int nTotalPagesPrinted = 0;
            // nColorId starts at 1, and legacy records keep that value because they carry no B
            // element.
            int nColorId = 1;
            double dLocalCostSpent = 0.0;
            double dLocalCostSaved = 0.0;
            double dLocalCostSpentForPAGP = 0.0;

            try
            {
                // A JB with no child elements is a legacy record held as text, and the old GP/NGP
                // regexes read pages and cost from JobData. Otherwise GetJobDetails reads the
                // child elements.
                if (0 == data.JobDataIterator.Count)//old value for completely saved GP/NGP
                {
                    // Before any MoveNext, the iterator's Current still stands on the JB the
                    // selection started from, so this reads the JB's own T attribute.
                    string strType = data.JobDataIterator.Current.GetAttribute("T", "");
                    Match gpGroupingMatch = Match.Empty;
                    // Only GP and NGP have legacy patterns. Any other type leaves Match.Empty,
                    // whose Success is false, so the job adds zeros but still reaches the chart
                    // and printer updates.
                    switch (strType)
                    {
                        case "GP":
                            gpGroupingMatch = Regex.Match(data.JobData, REGEX_FOR_OLD_GP);
                            break;
                        case "NGP":
                            gpGroupingMatch = Regex.Match(data.JobData, REGEX_FOR_OLD_NGP);
                            break;
                    }
                    if (gpGroupingMatch.Success)
                    {
                        // Example: a GP record with pageCount 10, savedPages 4 and perPageCost
                        // 0.05 gives 6 pages printed, cost spent 0.30 and cost saved 0.20. For
                        // NGP, savedPages is never read, so all 10 pages count as printed.
                        nTotalPagesPrinted = int.Parse(gpGroupingMatch.Groups["pageCount"].ToString(), CultureInfo.InvariantCulture);
                        if (strType.Equals("GP"))
                        {
                            nLocalPagesSaved = int.Parse(gpGroupingMatch.Groups["savedPages"].ToString(), CultureInfo.InvariantCulture);
                        }

                        // The regex admits only digits with an optional '.' fraction, so invariant
                        // parsing cannot fail on format. A very long digit run can still overflow
                        // int.Parse, which is caught as S_FALSE.
                        dLocalCostSpentForPAGP = double.Parse(gpGroupingMatch.Groups["perPageCost"].ToString(), CultureInfo.InvariantCulture);

                        nLocalPagesPrinted = nTotalPagesPrinted - nLocalPagesSaved;
                        dLocalCostSpent = nLocalPagesPrinted * dLocalCostSpentForPAGP;
                        dLocalCostSaved = nLocalPagesSaved * dLocalCostSpentForPAGP;
                    }
                }
                else if( 0 < data.JobDataIterator.Count && GPResult.FAILED(GetJobDetails(data.JobDataIterator, out nTotalPagesPrinted, out nLocalPagesPrinted, out nLocalPagesSaved, out dLocalCostSpent, out dLocalCostSaved, out nColorId)))
                {
                    // A failed detail read returns the fresh result object and adds nothing to any
                    // total for this job.
                    return gpResResult;
                }
                //Increment the values
                _gpReportSummary.PagesPrinted += nLocalPagesPrinted;
                // Totals grow across every job of a run; only ResetReportData sets them back to
                // zero.
                _gpReportSummary.PagesSaved += nLocalPagesSaved;
                _gpReportSummary.CostSpent += dLocalCostSpent;
                _gpReportSummary.CostSaved += dLocalCostSaved;

                // The job's own date and time select its chart bucket, using the same third
                // argument true as IsTimeWithInRange.
                DateTime dtLocalDate = GPReportUtilities.StringToDate(data.Date, data.Timestamp, true);
                if (!GPResult.FAILED(UpdateLineChartData(nLocalPagesPrinted, nLocalPagesSaved, dtLocalDate)))
                {
                    // Printer totals use the same local counts. The colour id comes from the B
                    // element through GetJobDetails, or is 1 for legacy records.
                    if (!GPResult.FAILED(UpdateTopPrinters(data.PrinterName, data.PrinterUniqueName, nLocalPagesPrinted, nLocalPagesSaved, nColorId)))
                    {
                        gpResResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ProcessData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Reads the F element as a printed flag and dispatches on the JB type T to the cost
        /// helpers. Outputs start at zero with colour code 1. Any T other than PAGP, GP or NGP
        /// leaves the result without S_OK.
        /// </summary>
        private static GPResult GetJobDetails(XPathNodeIterator iterator, out int nTotalPages, out int nPagesPrinted, out int nPagesSaved, out double dSpentCost, out double dSavedCost, out int nColorCode)
        {
            GPResult gpResResult = new GPResult();
            nPagesPrinted = 0;
            nPagesSaved = 0;
            dSpentCost = 0.0;
            dSavedCost = 0.0;
            nTotalPages = 0;
            nColorCode = 1;

            try
            {
                // Before any MoveNext the iterator stands on the JB, so T is the JB's type, and F,
                // B, J and the other elements are read as its children.
                string strType = iterator.Current.GetAttribute("T", "");

                XPathNodeIterator gpXPathNodeIterator;


                if (!GPResult.FAILED(GetIterator(iterator, "F", out gpXPathNodeIterator)))
                {
                    gpXPathNodeIterator.MoveNext();
                    //is file printed
                    int nIsFilePrinted = Convert.ToInt32(gpXPathNodeIterator.Current.Value, CultureInfo.InvariantCulture);
                    // F must hold an integer; non-numeric text makes Convert.ToInt32 throw, which
                    // is caught as E_FAIL.
                    switch (strType)
                    {
                        // PAGP: the original printer's cost is computed first, from W, Y and S.
                        case "PAGP":
                            if (GPResult.FAILED(GetJobCostForOriginalPrinter(iterator, out dSpentCost)))
                            {
                                break;
                            }
                            // When F is positive, the whole original cost is booked as saved and
                            // nothing as spent, with page counts left at zero.
                            if ( 0 < nIsFilePrinted)
                            {                                            
                                dSavedCost = dSpentCost;
                                dSpentCost = 0; 
                                gpResResult.ErrorCode = GPResult.S_OK;
                                return gpResResult;
                            }

                            double dCost;
                            // Otherwise the job's cost on the target printer comes from B, J, C
                            // and S. Its own savings value is kept unless the comparison below
                            // replaces it.
                            if (GPResult.FAILED(GetJobCostForTargetPrinter(iterator, out nTotalPages, out nPagesPrinted, out nPagesSaved, out dCost, out dSavedCost, out nColorCode)))
                            {
                                break;
                            }

                            // Example: an original cost of 1.20 and a target cost of 0.80 give
                            // saved 0.40 and spent 0.80. If the target costs as much or more,
                            // spent becomes the target cost and saved keeps the value
                            // GetJobCostForTargetPrinter returned.
                            if (0 < dSpentCost - dCost)
                            {
                                dSavedCost = dSpentCost - dCost;
                            }
                            dSpentCost = dCost;
                            gpResResult.ErrorCode = GPResult.S_OK;
                            break;
                        case "GP":
                        case "NGP":
                            // For GP and NGP, a positive F returns success with every output still
                            // zero, so the job adds nothing. Only an F of zero or less reads the
                            // target printer figures.
                            if (0 < nIsFilePrinted)//not saved GP
                            {
                                gpResResult.ErrorCode = GPResult.S_OK;
                                return gpResResult;
                            }
                            else//Completely saved GP or NGP                            
                            {
                                if (!GPResult.FAILED(GetJobCostForTargetPrinter(iterator, out nTotalPages, out nPagesPrinted, out nPagesSaved, out dSpentCost, out dSavedCost, out nColorCode)))
                                {
                                    gpResResult.ErrorCode = GPResult.S_OK;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_FAIL;
                GPResult.LogException("GetJobDetails(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Parses B (colour code), J (job settings), C (unit costs) and S (sides printed and saved,
        /// colour and black/white) under the JB, and turns them into page counts, cost spent and
        /// cost saved. Each stage runs only if the previous one matched. A regex miss sets E_FAIL
        /// with a message and leaves pages and costs at zero.
        /// </summary>
        private static GPResult GetJobCostForTargetPrinter(XPathNodeIterator iterator, out int nTotalPages, out int nPagesPrinted, out int nPagesSaved, out double dSpentCost, out double dSavedCost, out int nColorCode)
        {
            GPResult gpResResult = new GPResult();
            nPagesPrinted = 0;
            nPagesSaved = 0;
            nTotalPages = 0;
            nColorCode = 1; //GREY
            dSpentCost = 0.0;
            dSavedCost = 0.0;

            try
            {
                XPathNodeIterator gpXPathNodeIterator = null;

                if (!GPResult.FAILED(GetIterator(iterator, "B", out gpXPathNodeIterator)))
                {
                    string strPath = string.Empty;
                    Match gpGroupingMatch = null;

                    gpXPathNodeIterator.MoveNext();
                    // No B element marks the older layout: the colour code stays 1 and parsing
                    // goes on with J.
                    if (0 == gpXPathNodeIterator.Count)//OLD VALUE.
                    {
                        nColorCode = 1;
                        gpResResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        strPath = "\\s*(?<colorcode>\\d+)\\s*";
                        gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                        // A B element without digits returns at once with S_OK and colour code 1,
                        // so the job's pages and costs stay zero.
                        if (!gpGroupingMatch.Success)
                        {
                            nColorCode = 1;
                            gpResResult.ErrorCode = GPResult.S_OK;
                            return gpResResult;
                        }
                        else
                        {
                            int nTempColorCode = int.Parse(gpGroupingMatch.Groups["colorcode"].ToString(), CultureInfo.InvariantCulture);
                            // Only codes 0 to 2 are taken; any other number keeps the default of
                            // 1.
                            if (0 <= nTempColorCode && 2 >= nTempColorCode)
                            {
                                nColorCode = nTempColorCode;
                            }
                        }
                    }

                    if (!GPResult.FAILED(GetIterator(iterator, "J", out gpXPathNodeIterator)))
                    {
                        gpXPathNodeIterator.MoveNext();
                        // J holds six semicolon-separated fields; only the duplex flag, copies and
                        // colour flag are used.
                        strPath = "\\s*(?<paperSize>\\d+)\\s*;\\s*(?<isDuplex>[0-1])\\s*;\\s*(?<nUp>\\d+)\\s*;\\s*(?<copies>\\d+)\\s*;\\s*(?<isCollate>[0-1])\\s*;\\s*(?<isColor>[0-1])\\s*";
                        gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                        if (!gpGroupingMatch.Success)
                        {
                            gpResResult.ErrorMessage = "Invalid entries for Job characteristics";
                            gpResResult.ErrorCode = GPResult.E_FAIL;
                        }
                        else
                        {
                            int nIsDuplex = int.Parse(gpGroupingMatch.Groups["isDuplex"].ToString(), CultureInfo.InvariantCulture);
                            int nCopies = int.Parse(gpGroupingMatch.Groups["copies"].ToString(), CultureInfo.InvariantCulture);
                            int nIsColor = int.Parse(gpGroupingMatch.Groups["isColor"].ToString(), CultureInfo.InvariantCulture);

                            // Convert.ToBoolean maps the 0/1 colour flag to false/true; the regex
                            // allows no other value.
                            bool bIsColor = Convert.ToBoolean(nIsColor);

                            if(!GPResult.FAILED(GetIterator(iterator, "C", out gpXPathNodeIterator)))
                            {
                                gpXPathNodeIterator.MoveNext();
                                // C holds the sheet cost, the colour ink cost and the black/white
                                // ink cost, each a decimal with an optional fraction.
                                strPath = "\\s*(?<sheetCost>\\d+(\\.\\d+)?)\\s*;\\s*(?<colorInkCost>\\d+(\\.\\d+)?)\\s*;\\s*(?<bwInkCost>\\d+(\\.\\d+)?)\\s*";
                                gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                                if (!gpGroupingMatch.Success)
                                {
                                        gpResResult.ErrorMessage = "Invalid entries for Cost";
                                        gpResResult.ErrorCode = GPResult.E_FAIL;
                                }
                                else
                                {
                                        double dSheetCost = double.Parse(gpGroupingMatch.Groups["sheetCost"].ToString(), CultureInfo.InvariantCulture);
                                        double dColorInkCost = double.Parse(gpGroupingMatch.Groups["colorInkCost"].ToString(), CultureInfo.InvariantCulture);
                                        double dBwInkCost = double.Parse(gpGroupingMatch.Groups["bwInkCost"].ToString(), CultureInfo.InvariantCulture);

                                        if(!GPResult.FAILED(GetIterator(iterator, "S", out gpXPathNodeIterator)))
                                        {
                                            gpXPathNodeIterator.MoveNext();
                                            // S holds four side counts: colour printed, colour
                                            // saved, black/white printed and black/white saved,
                                            // all for one copy.
                                            strPath = "\\s*(?<colorPrintedSide>\\d+)\\s*;\\s*(?<colorSavedSide>\\d+)\\s*;\\s*(?<bwPrintedSide>\\d+)\\s*;\\s*(?<bwSavedSide>\\d+)\\s*";
                                            gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                                            if (!gpGroupingMatch.Success)
                                            {
                                                gpResResult.ErrorMessage = "Invalid entries for Statistic";
                                                gpResResult.ErrorCode = GPResult.E_FAIL;
                                            }
                                            else
                                            {
                                                int nPrintedColorSide = int.Parse(gpGroupingMatch.Groups["colorPrintedSide"].ToString(), CultureInfo.InvariantCulture);
                                                int nSavedColorSide = int.Parse(gpGroupingMatch.Groups["colorSavedSide"].ToString(), CultureInfo.InvariantCulture);
                                                int nPrintedBwSide = int.Parse(gpGroupingMatch.Groups["bwPrintedSide"].ToString(), CultureInfo.InvariantCulture);
                                                int nSavedBwSide = int.Parse(gpGroupingMatch.Groups["bwSavedSide"].ToString(), CultureInfo.InvariantCulture);
                                                int nTotalColorSides = nPrintedColorSide + nSavedColorSide;
                                                int nTotalBWSides = nPrintedBwSide + nSavedBwSide;

                                                // Pages printed and saved are sides times copies;
                                                // together they make nTotalPages.
                                                nPagesPrinted = (nPrintedColorSide + nPrintedBwSide) * nCopies;
                                                nPagesSaved = (nSavedColorSide + nSavedBwSide) * nCopies;
                                                int nPagesNotSaved = nTotalColorSides + nTotalBWSides;
                                                nTotalPages = nPagesPrinted + nPagesSaved;
                                                // Duplex halves the sheet count, rounded up: 7 sides
                                                // take 4 sheets duplex and 7 sheets simplex.
                                                int nSheetsNotSaved = (int)Math.Ceiling(nPagesNotSaved * (1.0 - 0.5 * nIsDuplex));

                                                double dActualInkCost;
                                                if (bIsColor)
                                                {
                                                    dActualInkCost = nPagesNotSaved * dColorInkCost;
                                                }
                                                else
                                                {
                                                    dActualInkCost = nPagesNotSaved * dBwInkCost;
                                                }

                                                // dCalculatedCost is what the job would cost with no
                                                // sides saved: every side at the ink rate chosen by
                                                // the job's colour flag, plus the sheets those sides
                                                // need, times copies.
                                                double dCalculatedCost = (dActualInkCost + (nSheetsNotSaved * dSheetCost)) * nCopies;


                                                int nPrintedSheets = (int)Math.Ceiling((nPrintedColorSide + nPrintedBwSide) * (1.0 - 0.5 * nIsDuplex));

                                                

                                                double dColorCost = nPrintedSheets * dSheetCost;
                                                double dPrintCost = (nPrintedBwSide * dBwInkCost) + (nPrintedColorSide * dColorInkCost);
                                                // dSpentCost prices only the printed sides, each at
                                                // its own colour or black/white rate, plus the
                                                // sheets they need, times copies.
                                                dSpentCost = (dColorCost + dPrintCost) * nCopies;

                                                //Calculate savings
                                                if (0 < dCalculatedCost - dSpentCost)
                                                {
                                                    // Example: 6 black/white sides printed, 4 saved, 2
                                                    // copies, duplex, black/white job, sheet cost 0.02,
                                                    // black/white ink 0.03. Calculated is (10 × 0.03 + 5
                                                    // × 0.02) × 2 = 0.80 and spent is (3 × 0.02 + 6 ×
                                                    // 0.03) × 2 = 0.48, so saved is 0.32, with 12 pages
                                                    // printed and 8 saved. A non-positive difference
                                                    // leaves saved at 0.
                                                    dSavedCost = dCalculatedCost - dSpentCost;
                                                }

                                                gpResResult.ErrorCode = GPResult.S_OK;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetJobCostForTargetPrinter(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Prices the job as sent to the original printer, from W (job settings in the same layout
        /// as J), Y (unit costs in the same layout as C) and S. Only dPrintCost is produced; a
        /// regex miss sets E_FAIL and leaves it at zero.
        /// </summary>
        private static GPResult GetJobCostForOriginalPrinter(XPathNodeIterator iterator, out double dPrintCost)
        {
            GPResult gpResResult = new GPResult();
            dPrintCost  = 0.0;

            try
            {
                XPathNodeIterator gpXPathNodeIterator = null;

                if (!GPResult.FAILED(GetIterator(iterator, "W", out gpXPathNodeIterator)))
                {
                    string strPath = string.Empty;
                    Match gpGroupingMatch = null;

                    gpXPathNodeIterator.MoveNext();
                    strPath = "\\s*(?<paperSize>\\d+)\\s*;\\s*(?<isDuplex>[0-1])\\s*;\\s*(?<nUp>\\d+)\\s*;\\s*(?<copies>\\d+)\\s*;\\s*(?<isCollate>[0-1])\\s*;\\s*(?<isColor>[0-1])\\s*";
                    gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                    if (!gpGroupingMatch.Success)
                    {
                        gpResResult.ErrorMessage = "Invalid entries for Job characteristics";
                        gpResResult.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        int nIsDuplex = int.Parse(gpGroupingMatch.Groups["isDuplex"].ToString(), CultureInfo.InvariantCulture);
                        int nCopies = int.Parse(gpGroupingMatch.Groups["copies"].ToString(), CultureInfo.InvariantCulture);
                        int nIsColor = int.Parse(gpGroupingMatch.Groups["isColor"].ToString(), CultureInfo.InvariantCulture);

                        bool bIsColor = Convert.ToBoolean(nIsColor);

                        if(!GPResult.FAILED(GetIterator(iterator, "Y", out gpXPathNodeIterator)))
                        {
                            gpXPathNodeIterator.MoveNext();
                            strPath = "\\s*(?<sheetCost>\\d+(\\.\\d+)?)\\s*;\\s*(?<colorInkCost>\\d+(\\.\\d+)?)\\s*;\\s*(?<bwInkCost>\\d+(\\.\\d+)?)\\s*";
                            gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                            if (!gpGroupingMatch.Success)
                            {
                                    gpResResult.ErrorMessage = "Invalid entries for Cost";
                                    gpResResult.ErrorCode = GPResult.E_FAIL;
                            }
                            else
                            {
                                    double dSheetCost = double.Parse(gpGroupingMatch.Groups["sheetCost"].ToString(), CultureInfo.InvariantCulture);
                                    double dColorInkCost = double.Parse(gpGroupingMatch.Groups["colorInkCost"].ToString(), CultureInfo.InvariantCulture);
                                    double dBwInkCost = double.Parse(gpGroupingMatch.Groups["bwInkCost"].ToString(), CultureInfo.InvariantCulture);

                                    if(!GPResult.FAILED(GetIterator(iterator, "S", out gpXPathNodeIterator)))
                                    {
                                        gpXPathNodeIterator.MoveNext();
                                        strPath = "\\s*(?<colorPrintedSide>\\d+)\\s*;\\s*(?<colorSavedSide>\\d+)\\s*;\\s*(?<bwPrintedSide>\\d+)\\s*;\\s*(?<bwSavedSide>\\d+)\\s*";
                                        gpGroupingMatch = Regex.Match(gpXPathNodeIterator.Current.Value, strPath);
                                        if (!gpGroupingMatch.Success)
                                        {
                                            gpResResult.ErrorMessage = "Invalid entries for Statistic";
                                            gpResResult.ErrorCode = GPResult.E_FAIL;
                                        }
                                        else
                                        {
                                            int nColorPagesPrinted = int.Parse(gpGroupingMatch.Groups["colorPrintedSide"].ToString(), CultureInfo.InvariantCulture);
                                            int nColorPagesSaved = int.Parse(gpGroupingMatch.Groups["colorSavedSide"].ToString(), CultureInfo.InvariantCulture);
                                            int nBwPagesPrinted = int.Parse(gpGroupingMatch.Groups["bwPrintedSide"].ToString(), CultureInfo.InvariantCulture);
                                            int nBwPagesSaved = int.Parse(gpGroupingMatch.Groups["bwSavedSide"].ToString(), CultureInfo.InvariantCulture);
                                            // nTotalColor adds the colour and black/white printed
                                            // sides, nTotalBw adds the saved sides, and nTotal is
                                            // every side of one copy.
                                            int nTotalColor = nColorPagesPrinted + nBwPagesPrinted;
                                            int nTotalBw = nColorPagesSaved + nBwPagesSaved;
                                            int nTotal = nTotalColor + nTotalBw;


                                            double dActualInkCost;
                                            if (bIsColor)
                                            {
                                                dActualInkCost = nTotal * dColorInkCost;
                                            }
                                            else
                                            {
                                                dActualInkCost = nTotal * dBwInkCost;
                                            }

                                            // Sheets are counted from the printed sides only,
                                            // halved and rounded up for duplex, while ink is
                                            // charged for all sides.
                                            int nTotalSheets = (int)Math.Ceiling(nTotalColor * (1.0 - 0.5 * nIsDuplex));
                                            
                                            double dSheetCost1 = nTotalSheets * dSheetCost;
                                            // Example with the figures used for the target
                                            // printer: ink is 10 × 0.03 = 0.30 and sheets are
                                            // ceil(6 × 0.5) = 3, costing 0.06, so the print cost
                                            // is (0.06 + 0.30) × 2 = 0.72.
                                            dPrintCost = (dSheetCost1 + dActualInkCost) * nCopies;
                                            gpResResult.ErrorCode = GPResult.S_OK;
                                        }
                                    }
                                }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("GetJobCostForOriginalPrinter(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Seeds _chartLinePoints with a zero point for every bucket between the range ends, keyed
        /// in the exact text format UpdateLineChartData builds. Empty periods therefore still
        /// appear, and jobs can only land in seeded buckets. The dictionary must already exist. Add
        /// throws on a repeated key, which ends as E_EXCEPTION.
        /// </summary>
        private GPResult PopulateKeys()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                Point ptZero = new Point(0, 0);
                _chartLinePoints.Clear();
                DateTime dtLocalTempDate;

                switch (_eSelectedRange)
                {
                    case Range.Hour:
                        dtLocalTempDate = _dtStartDate;
                        // Hour keys run from the start's hour up to 11 PM of that day in the
                        // invariant "h tt" form, for example "12 AM" to "11 PM" from a midnight
                        // start. The end date is not consulted.
                        _chartLinePoints.Add(dtLocalTempDate.ToString("h tt", CultureInfo.InvariantCulture), ptZero);
                        while (23 > dtLocalTempDate.Hour)
                        {
                            dtLocalTempDate = dtLocalTempDate.AddHours(1);
                            _chartLinePoints.Add(dtLocalTempDate.ToString("h tt", CultureInfo.InvariantCulture), ptZero);
                        }
                        break;

                    case Range.Day:
                        dtLocalTempDate = _dtStartDate;
                        // One key per day from start to end inclusive, in the current culture's
                        // short date form, stepping from the start's time of day.
                        while (dtLocalTempDate <= _dtEndDate)
                        {
                            _chartLinePoints.Add(dtLocalTempDate.ToShortDateString(), ptZero);
                            dtLocalTempDate = dtLocalTempDate.AddDays(1);
                        }
                        break;

                    case Range.Week:
                        dtLocalTempDate = _dtStartDate;

                        System.Globalization.DateTimeFormatInfo dtfi = DateTimeFormatInfo.CurrentInfo;
                        System.Globalization.Calendar cal = dtfi.Calendar;
                        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                        int StartWkOfYear = cal.GetWeekOfYear(_dtStartDate, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                        int EndWkOfYear = cal.GetWeekOfYear(_dtEndDate, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                        
                        int MaxWkOfAnYear = 0;

                        // Week keys are "Week N" from the start's week to the end's week, numbered
                        // by the current culture's calendar rules. If the end lies in an earlier
                        // year than the start, no key is added.
                        if( _dtStartDate.Date.Year <= _dtEndDate.Date.Year)
                        {
                            MaxWkOfAnYear = cal.GetWeekOfYear(new DateTime(_dtStartDate.Year, 12, 31), ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                            while (StartWkOfYear > 0 && StartWkOfYear != EndWkOfYear + 1)
                            {
                                _chartLinePoints.Add("Week " + StartWkOfYear.ToString(CultureInfo.InvariantCulture), ptZero);
                                StartWkOfYear++;
                                if (StartWkOfYear == EndWkOfYear + 1)
                                {
                                    break;
                                }
                                // After the last week of the start's year, taken from that year's
                                // last day, the numbering wraps to 1 and continues up to the end
                                // week.
                                if( StartWkOfYear == MaxWkOfAnYear + 1)
                                {
                                    StartWkOfYear = 1;
                                }
                            }
                        }
                        break;

                    case Range.Month:
                        dtLocalTempDate = _dtStartDate;
                        // Month keys use the invariant "MMM yyyy" form. The second condition adds
                        // the end's month when stepping by whole months from the start's day skips
                        // past the end date, for instance with a start on day 20 and an end on day
                        // 10 of a later month.
                        while (dtLocalTempDate <= _dtEndDate || dtLocalTempDate.Month == _dtEndDate.Month)
                        {
                            _chartLinePoints.Add(dtLocalTempDate.ToString("MMM yyyy", CultureInfo.InvariantCulture), ptZero);
                            dtLocalTempDate = dtLocalTempDate.AddMonths(1);
                        }
                        break;

                    case Range.Year:
                        dtLocalTempDate = _dtStartDate;
                        // One key per calendar year from start to end inclusive.
                        while (dtLocalTempDate.Year <= _dtEndDate.Year)
                        {
                            _chartLinePoints.Add(dtLocalTempDate.Year.ToString(CultureInfo.InvariantCulture), ptZero);
                            dtLocalTempDate = dtLocalTempDate.AddYears(1);
                        }
                        break;
                }

                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.E_EXCEPTION;
                GPResult.LogException("PopulateKeys(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Chooses the chart granularity from the span between the stored dates, rounded up to
        /// whole days: above 1095 days Year, above 180 Month, above 30 Week, above 1 Day, otherwise
        /// Hour. A start at midnight and an end at 23:59:59 the next day span 1.99999 days, whose
        /// ceiling is 2, hence Day; the same day gives 1, hence Hour.
        /// </summary>
        private GPResult SetRange()
        {
            GPResult gpResResult = new GPResult();

            try
            {
                //set the range to default
                _eSelectedRange = Range.None;

                //Based on difference in Dates Select the case
                TimeSpan ddt = _dtEndDate.Subtract(_dtStartDate);
                double daysDifference = Math.Ceiling(ddt.TotalDays);

                if (1095 < daysDifference)// 3yrs =  3*365 = 1095 days
                {
                    _eSelectedRange = Range.Year;
                }
                else if (180 < daysDifference) //6 months = 6*30 = 180days
                {
                    _eSelectedRange = Range.Month;
                }
                else if (30 < daysDifference) //1 month = 30days
                {
                    _eSelectedRange = Range.Week;
                }
                else if (1 < daysDifference)
                {
                    _eSelectedRange = Range.Day;
                }
                else
                {
                    // A span of one day or less, including a negative one when the end precedes
                    // the start, falls through to Hour.
                    _eSelectedRange = Range.Hour;
                }
                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetRange() : " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Adds one job's printed and saved pages to its chart bucket, creating and seeding the
        /// buckets on the first call after a reset.
        /// </summary>
        private GPResult UpdateLineChartData(int nPagesPrinted, int nPagesSaved, DateTime date)
        {
            GPResult gpResResult = new GPResult();

            try
            {
                //Initialise only when, it is not done before.
                if (null == _chartLinePoints)
                {
                    // Buckets are created here because the range is known only after SetRange.
                    // ResetReportData nulls the dictionary, so the next run seeds buckets for its
                    // own range.
                    _chartLinePoints = new Dictionary<string, Point>();
                    if (GPResult.FAILED(PopulateKeys()))
                    {
                        return gpResResult;
                    }
                }

                //Get the key for the point to be added.
                string strLinePointKey = string.Empty;
                // Each key must be produced in the same format PopulateKeys used. With Range.None
                // the key stays empty and matches nothing.
                switch (_eSelectedRange)
                {
                    case Range.Hour:
                        strLinePointKey = date.ToString("h tt", CultureInfo.InvariantCulture);
                        break;

                    case Range.Day:
                        strLinePointKey = date.ToShortDateString();
                        break;

                    case Range.Week:
                        System.Globalization.DateTimeFormatInfo dtfi = DateTimeFormatInfo.CurrentInfo;
                        System.Globalization.Calendar cal = dtfi.Calendar;
                        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                        int wkOfYear = 0;
                        wkOfYear = cal.GetWeekOfYear(date, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                        strLinePointKey = "Week " + wkOfYear.ToString(CultureInfo.InvariantCulture);
                        break;

                    case Range.Month:
                        strLinePointKey = date.ToString("MMM yyyy", CultureInfo.InvariantCulture);
                        break;

                    case Range.Year:
                        strLinePointKey = date.Year.ToString(CultureInfo.InvariantCulture);
                        break;
                }

                Point ptValue;
                // Jobs whose key was not seeded, such as an hour before the start's hour, are left
                // out of the chart without error but still count in the totals.
                if (_chartLinePoints.ContainsKey(strLinePointKey))
                {
                    _chartLinePoints.TryGetValue(strLinePointKey, out ptValue);
                    ptValue.X = ptValue.X + (int)nPagesPrinted;
                    ptValue.Y = ptValue.Y + (int)nPagesSaved;
                    // Point is a struct, so the changed copy has to be written back into the
                    // dictionary.
                    _chartLinePoints[strLinePointKey] = ptValue;

                    // Keeps the highest X or Y of any bucket so far; for a bucket at 12 printed
                    // and 8 saved, _iMaxY becomes at least 12.
                    _iMaxY = Math.Max(_iMaxY, Math.Max((int)ptValue.X, (int)ptValue.Y));
                }

                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("UpdateLineChartData(...): " + e.ToString ());
            }

            return gpResResult;
        }

        /// <summary>
        /// Keeps per-printer totals keyed by the unique printer name, so two printers sharing a
        /// display name stay separate until SetTopPrintersData gives them suffixes.
        /// </summary>
        private GPResult UpdateTopPrinters(string strPrinterName, string strPUN, int nPagesPrinted, int nPagesSaved, int nColorId)
        {
            GPResult gpResResult = new GPResult();

            try
            {
                GPPrinterStructure gpTempPrinterStatus;
                //Append if not already present.
                if (!_topPrintersData.ContainsKey(strPUN))
                {
                    gpTempPrinterStatus = new GPPrinterStructure();
                    gpTempPrinterStatus.ColorId = (uint)nColorId;
                    // Only a newly seen printer's name is formatted. Its return code is ignored,
                    // so a failing format keeps the raw name.
                    FormatPrinterName(ref strPrinterName);
                    gpTempPrinterStatus.Name = strPrinterName;
                    gpTempPrinterStatus.PrinterUniqueName = strPUN;
                    gpTempPrinterStatus.PagesPrinted = nPagesPrinted;
                    gpTempPrinterStatus.PagesSaved = nPagesSaved;
                    _topPrintersData.Add(strPUN, gpTempPrinterStatus);
                    gpResResult.ErrorCode = GPResult.S_OK;
                    return gpResResult;
                }

                //Update the values if it is already added.
                bool bTest = _topPrintersData.TryGetValue(strPUN, out gpTempPrinterStatus);
                if (true == bTest)
                {
                    // ColorId is overwritten with the latest job's colour code rather than
                    // accumulated.
                    gpTempPrinterStatus.ColorId = (uint)nColorId;
                    gpTempPrinterStatus.PagesPrinted += nPagesPrinted;
                    gpTempPrinterStatus.PagesSaved += nPagesSaved;
                }
                gpResResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("UpdateTopPrinters(...):" + e.ToString ());
            }

            return gpResResult;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The null check means that raising the event with no subscriber does nothing.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
