using System;
using System.Windows;
using System.Windows.Media;

namespace GPCharts
{
    /// <summary>
    /// The report's pie of pages printed (red) against pages saved (green), drawn from
    /// GPReportSummary.PrintedSavedPieChartData. Its brushes are also the fills of the printers'
    /// colour labels (0 red, 1 yellow, 2 green) in the top-printers list.
    /// </summary>
    public class GPPieChart : FrameworkElement
    {
        public static readonly Brush RedImageBrush = Freeze(new SolidColorBrush(Colors.Red));
        public static readonly Brush YellowImageBrush = Freeze(new SolidColorBrush(Colors.Gold));
        public static readonly Brush GreenImageBrush = Freeze(new SolidColorBrush(Colors.Green));

        /// <summary>X: pages printed, Y: pages saved.</summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Point), typeof(GPPieChart),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender));

        public Point Data
        {
            get { return (Point)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private static Brush Freeze(Brush brush)
        {
            brush.Freeze();
            return brush;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double dTotal = Data.X + Data.Y;
            double dRadius = Math.Min(ActualWidth, ActualHeight) / 2;
            if (0 >= dTotal || 0 >= dRadius)
                return;

            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            // The printed share fills the circle, the saved share is cut from the top clockwise.
            drawingContext.DrawEllipse(0 == Data.X ? GreenImageBrush : RedImageBrush, null, center, dRadius, dRadius);
            if (0 == Data.X || 0 == Data.Y)
                return;

            double dAngle = 2 * Math.PI * Data.Y / dTotal;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(center, true, true);
                context.LineTo(new Point(center.X, center.Y - dRadius), false, false);
                context.ArcTo(new Point(center.X + dRadius * Math.Sin(dAngle), center.Y - dRadius * Math.Cos(dAngle)),
                              new Size(dRadius, dRadius), 0, dAngle > Math.PI, SweepDirection.Clockwise, false, false);
            }
            drawingContext.DrawGeometry(GreenImageBrush, null, geometry);
        }
    }
}
