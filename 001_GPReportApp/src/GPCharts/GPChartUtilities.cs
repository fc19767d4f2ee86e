/*
 * Extension method that adds an offset to a point one component at a time; (1,2) translated by
 * (3,4) gives (4,6).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace GPCharts
{
    public static class GPChartUtilities
    {
        public static Point Translate(this Point origin, Point offset)
        {
            return new Point(origin.X + offset.X, origin.Y + offset.Y);
        }
    }
}
