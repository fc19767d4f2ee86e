using System.Windows.Media;

namespace GPCharts
{
    /// <summary>
    /// The fills of the printers' colour labels (0 red, 1 yellow, 2 green), as the top-printers
    /// list shows them.
    /// </summary>
    public static class GPPieChart
    {
        public static readonly Brush RedImageBrush = Freeze(new SolidColorBrush(Colors.Red));
        public static readonly Brush YellowImageBrush = Freeze(new SolidColorBrush(Colors.Gold));
        public static readonly Brush GreenImageBrush = Freeze(new SolidColorBrush(Colors.Green));

        private static Brush Freeze(Brush brush)
        {
            brush.Freeze();
            return brush;
        }
    }
}
