/*
 * Holds one line's data: named points, a maximum Y and three text labels, all plain settable
 * values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GPReportApp
{ 
    public class LineData
    {
        private Dictionary<string, Point> points;
        
        public LineData()
        {
            points = new Dictionary<string, Point>();
        }

        /// <summary>
        /// Get-only, so callers add points to this one dictionary, which is keyed by unique names.
        /// </summary>
        public Dictionary<string, Point> Points
        {
            get
            {
                return points;
            }
        }

        public int MaxY { get; set; }
        public string StartText { get; set; }
        public string MidText { get; set; }
        public string EndText { get; set; }
    }
}
