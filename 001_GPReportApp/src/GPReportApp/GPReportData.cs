namespace GPReportApp
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Xml.XPath;

    /// <summary>
    /// This class contains the XML schema for GPReport.dat
    /// </summary>
    internal class GPReportDataSchema
    {
        /// <summary>
        /// This is the root node in the report file
        /// </summary>
        public const string REPORT_ROOT_NODE = "Report";

        /// <summary>
        /// All the jobs for the day occur under this node
        /// </summary>
        public const string REPORT_DATE_NODE = "DT";

        /// <summary>
        /// All the jobs for the given hour occur under this node
        /// </summary>
        public const string REPORT_TIME_NODE = "TM";

        /// <summary>
        /// All the jobs for the given user occur under this node
        /// </summary>
        public const string REPORT_USERNAME_NODE = "UN";

        /// <summary>
        /// All the jobs for the given printer occur under this node
        /// </summary>
        public const string REPORT_PRINTERNAME_NODE = "PN";

        /// <summary>
        /// Each individual job detail occurs under this node
        /// </summary>
        public const string REPORT_JOBDETAIL_NODE = "JB";

        /// <summary>
        /// This node holds all the extended macros for the given job
        /// </summary>
        public const string REPORT_MACROS_NODE = "MACROS";

        /// <summary>
        /// Contains a particular extended macro
        /// </summary>
        public const string REPORT_MACRO_NODE = "MACRO";

        /// <summary>
        /// Date attribute exists under the date node
        /// </summary>
        public const string REPORT_DATE_ATTRIBUTE = "N";

        /// <summary>
        /// Time attribute exists under the time node
        /// </summary>
        public const string REPORT_TIME_ATTRIBUTE = "N";

        /// <summary>
        /// Username attribute exists under the username node
        /// </summary>
        public const string REPORT_USERNAME_ATTRIBUTE = "N";

        /// <summary>
        /// Printname attribute exists under the username node
        /// </summary>
        public const string REPORT_PRINTERNAME_ATTRIBUTE = "N";

        /// <summary>
        /// This denotes whether the job detail is produced by GP mode0 or GP mode 1
        /// </summary>
        public const string REPORT_JOBDETAIL_TYPE_ATTRIBUTE = "T";

        /// <summary>
        /// Name of the extended macro
        /// </summary>
        public const string REPORT_MACRO_NAME_ATTRIBUTE = "Name";

        /// <summary>
        /// Value of the extended macro
        /// </summary>
        public const string REPORT_MACRO_VALUE_ATTRIBUTE = "Value";

        /// <summary>
        /// Job Type equal to Printed And Saved GP. So XX.X% for the given amount
        /// </summary>
        public const string REPORT_JOB_GP_TYPE = "GP";

        /// <summary>
        /// Job Type equal to Printed And Saved GP. So XX.X% for the given amount
        /// </summary>
        public const string REPORT_JOB_PAGP_TYPE = "PAGP";

        /// <summary>
        /// Job Type equal to Printed GP.This means we printed X pages
        /// </summary>
        public const string REPORT_JOB_PGP_TYPE = "PGP";

        /// <summary>
        /// Job Type equal to No GP.This means we printed X pages
        /// </summary>
        public const string REPORT_JOB_NGP_TYPE = "NGP";

        /// <summary>
        /// Prevents a default instance of the GPReportDataSchema class from being created. 
        /// This class is static
        /// </summary>
        private GPReportDataSchema()
        {
        }
    }

    /// <summary>
    /// This class contains the data context schema for the DataSet containing the Printed and Saved GP data
    /// </summary>
    internal class GPReportDataContextSchema
    {
        /// <summary>
        /// This represents the printers data table name.
        /// This table holds the all the printers and the total printed and saved for that Printer
        /// </summary>
        public const string DATATABLE_PRINTERS_NAME = "Printers";

        /// <summary>
        /// This represents the name of the printer column name which will be added to Printers dataset.
        /// </summary>
        public const string DATATABLE_PRINTERS_COLUMN_PRINTER_NAME = "PrinterName";

        /// <summary>
        /// This represents the name of the isblackandwhite which will be added to Printers dataset.
        /// </summary>
        public const string DATATABLE_PRINTERS_COLUMN_PRINTER_COLORID = "ColorId";

        /// <summary>
        /// This represents the name of the saved column which will be added to all the data tables created.
        /// </summary>
        public const string DATATABLE_COLUMN_SAVED_NAME = "Saved";

        /// <summary>
        /// This represents the name of the printed column which will be added to all the data tables created.
        /// </summary>
        public const string DATATABLE_COLUMN_PRINTED_NAME = "Printed";
        
        /// <summary>
        /// This represents the applications data table name.
        /// This table holds the all the applications and the total printed and saved for that application
        /// </summary>
        public const string DATATABLE_APP_NAME = "Applications";

        /// <summary>
        /// This represents the name of the App Name column which will be added to applications dataset.
        /// </summary>
        public const string DATATABLE_APP_COLUMN_APP_NAME = "AppName";
        
        /// <summary>
        /// Prevents a default instance of the GPReportDataContextSchema class from being created.
        /// This class is static.
        /// </summary>
        private GPReportDataContextSchema()
        {
        }
    }
    /// <summary>
    /// This class will hold the intermediate GP Report data
    /// </summary>
    public class GPReportData
    {
        /// <summary>
        /// This is process data receieved from GPLib for a given user-date-printer combo.
        /// All of process data information is parsed here.
        /// This is the leaf node information for a GP Report.
        /// </summary>
        private string _jobData;

        /// <summary>
        /// This represents the jobdataiterator for childnode processing.
        /// </summary>
        private XPathNodeIterator _jobDataIterator;

        /// <summary>
        /// This is the printername for which the GPData is being held in this structure
        /// </summary>
        private string _printerName;

        /// <summary>
        /// This is the strPUN for which the GPData is being held in this structure
        /// </summary>
        private string _strPUN;

        /// <summary>
        /// This is the date for which the GPData is being held in this structure
        /// </summary>
        private string _date;

        /// <summary>
        /// This represents the time stamp in the xml file
        /// </summary>
        private string _timeStamp;

        /// <summary>
        /// Gets or Sets the timestamp of the report data
        /// </summary>
        public string Timestamp
        {
            get
            {
                return _timeStamp;
            }

            set
            {
                _timeStamp = value;
            }
        }

        /// <summary>
        /// Gets or Sets the job data iterator.
        /// </summary>
        public XPathNodeIterator JobDataIterator
        {
            get
            {
                return _jobDataIterator;
            }

            set
            {
                _jobDataIterator = value;
            }
        }

        /// <summary>
        /// Gets or Sets the printer Name
        /// </summary>
        public string PrinterName
        {
            get
            {
                return _printerName;
            }

            set
            {
                _printerName = value;
            }
        }

        /// <summary>
        /// Gets or Sets the strPUN
        /// </summary>
        public string PrinterUniqueName
        {
            get
            {
                return _strPUN;
            }

            set
            {
                _strPUN = value;
            }
        }

        /// <summary>
        /// Gets or Sets the date
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }

            set
            {
                _date = value;
            }
        }

        /// <summary>
        /// Gets or Sets the jobdata
        /// </summary>
        public string JobData
        {
            get
            {
                return _jobData;
            }

            set
            {
                _jobData = value;
            }
        }        
    }

    /// <summary>
    /// This class will hold the base GP Report data
    /// This class will be the common structure for any given time period
    /// For different time periods, the derived structures will be used
    /// </summary>
    public class GPBaseStructure
    {
        /// <summary>
        /// This represents the total pages of the document including all the copies
        /// </summary>
        private int _ntotalPages;

        /// <summary>
        /// This represents the total pages printed (Not Blank)
        /// </summary>
        private int _npagesPrinted;

        /// <summary>
        /// This represents the total pages saved (Blank pages)
        /// </summary>
        private int _npagesSaved;

        /// <summary>
        /// This represents the total occurences or number of jobs
        /// This member also contains the total jobs for the already printed and saved pages 
        /// </summary>
        private int _noccurences;

        /// <summary>
        /// Gets or Sets how many pages are printed.
        /// </summary>
        public int PagesPrinted
        {
            get
            {
                return _npagesPrinted;
            }

            set
            {
                _npagesPrinted = value;
            }
        }

        /// <summary>
        /// Gets or Sets how many pages are saved.
        /// </summary>        
        public int PagesSaved
        {
            get
            {
                return _npagesSaved;
            }

            set
            {
                _npagesSaved = value;
            }
        }

        /// <summary>
        /// Gets or Sets the total occurences.
        /// </summary>
        public int Occurrences
        {
            get
            {
                return _noccurences;
            }

            set
            {
                _noccurences = value;
            }
        }

        /// <summary>
        /// Gets or Sets the total pages of the document
        /// </summary>
        public int TotalPages
        {
            get
            {
                return _ntotalPages;
            }

            set
            {
                _ntotalPages = value;
            }
        }

        public uint ColorId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// This is the class that will hold all the data related to the printers.
    /// It should be derived from the GP Base Structure so that we get all the pages printed, pages saved informatiom.
    /// In-addition to that it also holds the printer name.
    /// </summary>
    public class GPPrinterStructure : GPBaseStructure, IComparable<GPPrinterStructure>
    {
        /// <summary>
        /// This structure stores the printer name for the list of GP data belonging to a particular printer.
        /// </summary>
        private string _sName;

        /// <summary>
        /// Gets or sets the printer name 
        /// </summary>
        public string Name
        {
            get
            {
                return _sName;
            }

            set
            {
                _sName = value;
            }
        }

        /// <summary>
        /// Gets or Sets the PUN
        /// </summary>
        public string PrinterUniqueName
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the GPPrinterStructure class
        /// </summary>
        public GPPrinterStructure()
        {
            _sName = string.Empty;
        }

        #region IComparable<GPPrinterStructure> Members

        /// <summary>
        /// This takes an existing GPPrinterStructure and compares it with itself and return the appropriate value
        /// </summary>
        /// <param name="other">This is the GPPrinterStructure instance which would be used for comparing itself</param>
        /// <returns>
        /// if comparison returns 0, then both comparer and comparee are similar
        /// if comparison returns 1, then comparer shows more GP than comparee
        /// else comparision returns -1, then comparer shows less GP than comparee
        /// the compareto method is added to create a sorted list of printers with most printed pages at the top</returns>
        public int CompareTo(GPPrinterStructure other)
        {
            // This will sort based on no of pages printed
            if (other.PagesPrinted == PagesPrinted)
            {
                // Equal printed counts fall back to the name, compared case-insensitively and in
                // ascending order.
                return string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            }

            // The arguments are reversed to give descending order, so printers with more printed
            // pages sort first.
            return other.PagesPrinted.CompareTo(this.PagesPrinted);
        }

        #endregion
    }

    /// <summary>
    /// These are shared static helpers with no instance state.
    /// </summary>
    public static class GPReportUtilities
    {
        private static double ONE_OUNCE = 15.999;
        private static double OUNCE_SAVE_COEFF = 11.45937778;
        private static string _resourceFile = "GPReportApp.Properties.Resources.resources";
        private static string _resourcePrefix = "IDS_APP_";
        private static string _appNamesResourceFile = "GPReportApp.Properties.AppNames";
        
        /// <summary>
        /// This is a plain linear scale of the page count. For 16 pages: 16 * 11.45937778 / 15.999
        /// ≈ 11.46.
        /// </summary>
        public static double ConvertToLbs(double pagesSaved)
        {
            return (pagesSaved * OUNCE_SAVE_COEFF / ONE_OUNCE);
        }

        public static DateTime StringToDate(string date, string time, bool returnLocal)
        {
            // Dates are read as day/month/year, in that order. The pattern is not anchored, so
            // extra text around the match is ignored.
            string sRegDate = @"(?<day>\d+)/(?<month>\d+)/(?<year>\d+)";
            string sRegTime = @"(?<hour>\d+):(?<min>\d+)";
            Match datematch = Regex.Match(date, sRegDate);
            // If either pattern fails to match, the group text cannot be parsed and Int16.Parse
            // throws. Callers get an exception, not a default date.
            Match timematch = Regex.Match(time, sRegTime);

            // Seconds are always 0. Out-of-range parts, such as month 13, make the DateTime
            // constructor throw.
            DateTime dt = new DateTime(Int16.Parse(datematch.Groups["year"].ToString(), CultureInfo.InvariantCulture),
                                        Int16.Parse(datematch.Groups["month"].ToString(), CultureInfo.InvariantCulture),
                                        Int16.Parse(datematch.Groups["day"].ToString(), CultureInfo.InvariantCulture),
                                        Int16.Parse(timematch.Groups["hour"].ToString(), CultureInfo.InvariantCulture),
                                        Int16.Parse(timematch.Groups["min"].ToString(), CultureInfo.InvariantCulture),
                                        0);
            if (returnLocal)
            {
                // The built DateTime has Unspecified kind, which ToLocalTime treats as UTC. The
                // input is therefore converted from UTC to local time.
                return dt.ToLocalTime();
            }
            else
            {
                // The value is returned as parsed, with Unspecified kind.
                return dt;
            }
        }
    }
}
