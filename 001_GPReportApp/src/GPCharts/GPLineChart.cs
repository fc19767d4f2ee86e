namespace GPCharts
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using MIREVO;
    using GPReportApp;

    /// <summary>
    /// Interaction logic for GPLinechart.xaml
    /// This class is a user control and is used to display the Green printing points pictorially over any given period of time
    /// This also includes the functionality of representing PrintedGP and SavedGP individually on the chart
    /// </summary>
    public sealed partial class GPLineChart : UserControl
    {
        //Member constants
        private const double _WidthXAxis = 600;
        private const double _HeightYAxis = 230;

        #region Private members

        /// A list of points along with their legend to be plotted on the graph
        private Dictionary<string, Point> _arrayList = new Dictionary<string, Point>();
        private bool _bIsPrintedAndSavedSame;
        private Point? _previousPrintedPoint;
        private Point? _previousSavedPoint;
        private double _scaleFactor = 10;
        private double _legendTextLength = 100;
        private Ellipse _dataPointEllipse = new Ellipse();

        //Member values
        private double _maxYAxisValue;
        private double _maxXAxisValue;
        private ScaleTransform Scal = new ScaleTransform(1, -1, 10, 10);
        private TranslateTransform Trans = new TranslateTransform(0, 0);
        private TransformGroup transGrp = new TransformGroup();
        private SolidColorBrush _axesColor = Brushes.Gray;
        private SolidColorBrush _gridLineColor = Brushes.Silver;
        private SolidColorBrush _blackForeground = Brushes.Black;
        
        /// This is used for marking the co-ordinates and graph values for the chart
        private TextBlock _textBlockForLegend;

        /// This will help in setting the markers to show the Y axis values
        private double _yAxisMarkerValue;

        /// This will help in sethting the markers to show the X axis values
        private double _xAxisMarkerValue;

        /// This is used to represent whether the data point belongs to Printed or Saved GP
        private bool _IsPrinted;
        private double _scaleYAxis;
        private double _scaleXAxis;
        private double _scalingYAxisPerPixel;
        private double _scalingXAxisPerPixel;
        private Grid _dataPointGrid = new Grid();
        private SolidColorBrush _brushForPrinted;
        private SolidColorBrush _brushForSaved;
        private double _fontSize = 12;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public GPLineChart()
        {
            // InitializeComponent must run before the resource lookups below, since FindResource
            // needs the XAML resources loaded.
            this.InitializeComponent();
            // Every redraw is driven by this handler, so the chart only changes when a new data
            // context is assigned.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(GPNewLineChart_DataContextChanged);
            // Canvas text is drawn through this group. The plot canvas is flipped vertically so Y
            // grows upward, and the -1 scale here flips each label back so it reads upright.
            this.transGrp.Children.Add(this.Scal);
            this.transGrp.Children.Add(this.Trans);
            this._brushForPrinted = (SolidColorBrush)this.FindResource("brushPrinted");
            this._brushForSaved = (SolidColorBrush)this.FindResource("brushSaved");
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// This event will be raised when ever the data context is changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments indicates the new and old values of the datacontext</param>
        void GPNewLineChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null context returns early, so whatever was drawn for the previous context stays
            // on screen.
            if (e.NewValue == null)
            {
                return;
            }

            // Each entry maps a label to a Point whose X holds the printed count and whose Y holds
            // the saved count. It is not a plot position.
            LineData cg = (LineData)e.NewValue;
            this._arrayList = cg.Points;
            this._maxYAxisValue = cg.MaxY;
            this.startText.Text = string.Empty;
            this.endText.Text = string.Empty;
            // The start and end captions are only filled when there are no points or the range is
            // a day or week. Otherwise they stay empty.
            if (cg.Points == null || GPReportXmlParser.Instance.ERange == Range.Day || Range.Week == GPReportXmlParser.Instance.ERange)
            {
                this.startText.Text = cg.StartText;
                this.endText.Text = cg.EndText;
                // When both captions are missing, today's short date is shown at both ends.
                if (string.IsNullOrEmpty(cg.StartText) && string.IsNullOrEmpty(cg.EndText))
                {
                    this.startText.Text = DateTime.Now.ToShortDateString();
                    this.endText.Text = DateTime.Now.ToShortDateString();
                }
            }

            // A zero maximum counts as no data, even when points exist.
            if (cg.Points == null || 0 == this._maxYAxisValue)
            {
                this.DataNotAvailableText.Visibility = Visibility.Visible;
            }
            else
            {
                this.DataNotAvailableText.Visibility = Visibility.Hidden;
            }

            if (this._arrayList != null)
            {
                // X runs over entry indices, so five entries give a maximum X of 4.
                this._maxXAxisValue = this._arrayList.Count - 1;
            }

            // Draw the graph
            this.DrawGraph();
        }        
        /// <summary>
        /// This event will be fired when ever the mouse leaves the data point grid
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hide the data point indicator
            this._dataPointEllipse.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This event will be fired when ever mouse enter into the data point
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this._dataPointGrid = sender as Grid;
            this._dataPointEllipse = this._dataPointGrid.Children[1] as Ellipse;
            // Make data point indicator visible
            this._dataPointEllipse.Visibility = Visibility.Visible;
        }
        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// This method will draw the complete graph
        /// </summary>
        private void DrawGraph()
        {
            // The canvas is rebuilt from scratch on every call. Axes go in first so the data lines
            // and dots are added after them.
            this.clippedPlotCanvas.Children.Clear();
            this.DrawXAxis();
            this.DrawYAxis();

            // Lines and dots are only drawn when there is a positive maximum. Axes are always
            // drawn.
            if (null != this._arrayList && 0 < this._maxYAxisValue)
            {
                int i = 1;

                foreach (KeyValuePair<string, Point> chartData in this._arrayList)
                {
                    double yData = chartData.Value.Y;
                    double xData = chartData.Value.X;
                    // When printed equals saved, both dots land on the same spot, so the tooltip
                    // of each dot shows both values.
                    this._bIsPrintedAndSavedSame = (yData == xData) ? true : false;
                    var point = new Point();
                    // The plot X is the entry's position in dictionary enumeration order, starting
                    // at 0.
                    point.X = i - 1;
                    point.Y = xData;
                    // Printed is drawn before saved for each entry. Both calls read and update
                    // their own previous point.
                    this.DrawPrintedLine(point, chartData.Key);
                    point.Y = yData;
                    this.DrawSavedLine(point, chartData.Key);

                    i++;
                }

                // Clear the previous points after representing all GP in graph
                this._previousPrintedPoint = null;
                // Clearing these stops the next redraw from joining its first point to the last
                // point of this one.
                this._previousSavedPoint = null;
            }
        }

        /// <summary>
        /// This is used to draw the x axis on the graph with proper markers
        /// </summary>
        /// <remarks>
        /// X axis Height = 0
        /// </remarks>
        private void DrawXAxis()
        {
            // The X axis lies at canvas Y = 0, which is the bottom edge because the canvas is
            // flipped.
            Line XAxis = new Line();
            XAxis.X1 = 0;
            XAxis.Y1 = 0;

            // Fixed Value
            // Since we are align the graph to the left side
            // The 600 will be the max width we have and it will be taken as a fixed value
            XAxis.X2 = GPLineChart._WidthXAxis;
            XAxis.Y2 = 0;
            XAxis.Stroke = this._axesColor;
            this.clippedPlotCanvas.Children.Add(XAxis);

            // The marker arithmetic below divides by _maxXAxisValue. With a single entry it is 0,
            // and the step and per-pixel values become infinite.
            if (this._arrayList != null)
            {
                // This is the marker values
                // ie any (value /10) 10 axis values will be drawn
                this._xAxisMarkerValue = Math.Ceiling((_maxXAxisValue + 5) / this._scaleFactor);

                // This is the distance of each line from one to another
                this._scaleXAxis = (float)this._xAxisMarkerValue * 100f / this._maxXAxisValue * 595 / 100;

                // This is not completely scaling
                this._scalingXAxisPerPixel = ((100 / this._maxXAxisValue) * 5.95);

                double i = 0;
                double count = 1;

                // Labels are looked up by index, so keysList must keep the same order the points
                // are drawn in.
                List<string> keysList = this._arrayList.Keys.ToList<string>();

                do
                {
                    if (count <= keysList.Count && 0 < keysList.Count)
                    {
                        // A label close enough to the end to fall within one step of it is checked
                        // against the final label. The final label is always drawn after the loop.
                        if (count + this._xAxisMarkerValue >= keysList.Count)
                        {
                            // keysList[(int)_maxXAxisValue] is the last key, since _maxXAxisValue
                            // is Count - 1.
                            bool overlaps = this.IsOverapingWithNext(i, keysList[(int)count - 1], (this._maxXAxisValue * this._scalingXAxisPerPixel), keysList[(int)this._maxXAxisValue]);
                            if (!overlaps)
                            {
                                this.AddMarkerLineToXAxis(i, keysList[(int)count - 1]);
                            }
                        }
                        else
                        {
                            bool overlaps = false;
                            // The first label has no predecessor to collide with, so it is never
                            // skipped.
                            if (1 != count)
                            {
                                // The previous label sits one step left, both in pixels (i -
                                // _scaleXAxis) and in entries (count - step).
                                overlaps = this.IsOverapingWithPrev(i, keysList[(int)count - 1], i - this._scaleXAxis, keysList[(int)count - (int)this._xAxisMarkerValue - 1]);
                            }

                            if (!overlaps)
                            {
                                this.AddMarkerLineToXAxis(i, keysList[(int)count - 1]);
                            }
                        }
                    }

                    // Add offset for next line
                    i = i + this._scaleXAxis;
                    // count is 1-based, so the label for count is keysList[count - 1].
                    count = count + this._xAxisMarkerValue;
                }
                while ((count <= this._maxXAxisValue) && (i <= (GPLineChart._WidthXAxis - this._legendTextLength)));

                if (keysList.Count > 0)
                {
                    // The last key is always labelled at the right end. This is why labels near
                    // the end are only tested for overlap with it.
                    this.AddMarkerLineToXAxis((this._maxXAxisValue * this._scalingXAxisPerPixel), keysList[(int)this._maxXAxisValue]);
                }
            }
        }

        /// <summary>
        /// This method is used to find if the given string node is overlapping with the previous node string
        /// </summary>
        /// <param name="dNodeXPos">Current node's x pos</param>
        /// <param name="nodeString">current node string</param>
        /// <param name="dNextNodeXPos">Next node's x pos</param>
        /// <param name="prevNodeString">prev node string</param>
        /// <returns>true if overlaps</returns>
        private bool IsOverapingWithNext(double dNodeXPos, string nodeString, double dNextNodeXPos, string prevNodeString)
    {
        // The GPResult is only filled in locally. On an exception the method returns false, so the
        // label is still drawn.
        GPResult lastErr = new GPResult();
        bool bOverlaps = false;

        try
        {
                Point nodePoint = this.GetNodeLeftRightCoordinates(dNodeXPos, nodeString);
                Point prevPoint = this.GetNodeLeftRightCoordinates(dNextNodeXPos, prevNodeString);

                // nodePoint.Y is this label's right edge and prevPoint.X is the next label's left
                // edge. There is no overlap only when a gap remains between them.
                if (nodePoint.Y < prevPoint.X)
                {
                    bOverlaps = false;
                }
                else
                {
                    bOverlaps = true;
                }

                lastErr.ErrorCode = GPResult.S_OK;
        }
        catch (Exception e)
        {
                lastErr.ErrorCode = GPResult.E_EXCEPTION;
                lastErr.ErrorMessage = "GetRightPosition(...)" + e.ToString();
        }

        return bOverlaps;
    }

        /// <summary>
        /// This method is used to find if the given string node is overlapping with the previous node string
        /// </summary>
        /// <param name="dNodeXPos">Current node's x pos</param>
        /// <param name="nodeString">current node string</param>
        /// <param name="dPrevNodeXPos">Next node's x pos</param>
        /// <param name="prevNodeString">prev node string</param>
        /// <returns>true if overlaps</returns>
        private bool IsOverapingWithPrev(double dNodeXPos, string nodeString, double dPrevNodeXPos, string prevNodeString)
    {
        GPResult lastErr = new GPResult();
        bool bOverlaps = false;

        try
        {
                Point nodePoint = this.GetNodeLeftRightCoordinates(dNodeXPos, nodeString);
                Point prevPoint = this.GetNodeLeftRightCoordinates(dPrevNodeXPos, prevNodeString);

                // This label's left edge must lie right of the previous label's right edge.
                // Touching edges count as an overlap.
                if (nodePoint.X > prevPoint.Y)
                {
                    bOverlaps = false;
                }
                else
                {
                    bOverlaps = true;
                }

                lastErr.ErrorCode = GPResult.S_OK;
        }
        catch (Exception e)
        {
                lastErr.ErrorCode = GPResult.E_EXCEPTION;
                lastErr.ErrorMessage = "GetRightPosition(...)" + e.ToString();
        }

        return bOverlaps;
    }

        /// <summary>
        /// This method is used to find the left and right amounts of string so as to find if they are colliding with next/prev string
        /// </summary>
        /// <param name="dNodeXPos">current node XPos</param>
        /// <param name="strNodeText">node string</param>
        /// <returns>retruns a point with X as left amount of the string and Y as right amount of the string</returns>
        private Point GetNodeLeftRightCoordinates(double dNodeXPos, string strNodeText)
    {
        // On failure the method returns (0, 0), which makes both edges sit at the origin.
        GPResult lastErr = new GPResult();

        // Intilaise x pos to 0 and y pos to 0
        Point returnRightPos = new Point(0, 0);

        try
        {
            // This uses the same font and size as AddMarkerLineToXAxis, so the measured width
            // matches the drawn label.
            FormattedText dt = new FormattedText(strNodeText, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), this._fontSize, this._blackForeground);

                // Left amount
                returnRightPos.X = dNodeXPos - (dt.Width / 2);

                // Right amount
                returnRightPos.Y = dNodeXPos + (dt.Width / 2);
            lastErr.ErrorCode = GPResult.S_OK;
        }
        catch (Exception e)
        {
            lastErr.ErrorCode = GPResult.E_EXCEPTION;
            lastErr.ErrorMessage = "GetRightPosition(...)" + e.ToString();
        }

        return returnRightPos;
    }

        /// <summary>
        /// This method is used to add markers on the X axis to represent the X axis values
        /// </summary>
        /// <param name="location">Location for the marker</param>
        /// <param name="keyValue">value to be represented</param>
        private void AddMarkerLineToXAxis(double location, string keyValue)
        {
            this._textBlockForLegend = new TextBlock();
            FormattedText dt = new FormattedText(keyValue, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), this._fontSize, this._blackForeground);
            this._textBlockForLegend.Text = dt.Text;
            this._textBlockForLegend.Foreground = this._blackForeground;
            // The width of the latest label limits how far the X-marker loop can go before it
            // stops.
            this._legendTextLength = dt.Width;
            // Because of the flipped canvas, a negative Top puts the label below the X axis. The
            // 10 px is the gap.
            Canvas.SetTop(this._textBlockForLegend, -(dt.Height + 10));
            // This centres the label horizontally on its marker position.
            Canvas.SetLeft(this._textBlockForLegend, location - (dt.Width / 2));
            // A single TransformGroup instance is shared by every label.
            this._textBlockForLegend.RenderTransform = this.transGrp;
            this.clippedPlotCanvas.Children.Add(this._textBlockForLegend);
        }

        /// <summary>
        /// This is used to draw the Y axis on the graph with proper markers
        /// </summary>
        /// <remarks>
        /// Y axis x offset value = 0
        /// </remarks>
        private void DrawYAxis()
        {
            Line YAxis = new Line();
            YAxis.X1 = 0;
            YAxis.Y1 = 0;
            YAxis.X2 = 0;

            // Fixed Height
            YAxis.Y2 = GPLineChart._HeightYAxis;
            YAxis.Stroke = this._axesColor;
            this.clippedPlotCanvas.Children.Add(YAxis);

            if (null != this._arrayList && 0 < this._maxYAxisValue)
            {
                // this is used to find the scaling factor for the x axis
                // ie any(value/10) markers
                this._yAxisMarkerValue = Math.Ceiling(this._maxYAxisValue / this._scaleFactor);
                // Maxima of 10 or more are rounded up to a whole number of steps, so 47 becomes
                // 50. Smaller maxima are kept as they are, and the step becomes 1.
                if (this._scaleFactor <= this._maxYAxisValue)
                {
                    this._maxYAxisValue = this._yAxisMarkerValue * this._scaleFactor;
                }

                // this is used to find the actual distance between each line
                this._scaleYAxis = ((float)this._yAxisMarkerValue * (100 / this._maxYAxisValue)) * 2.25;

                // This is used to find the scaling factor per pixel
                this._scalingYAxisPerPixel = ((100 / this._maxYAxisValue) * 2.25);

                double i = 0;
                double count = 0;
                do
                {
                    this.AddMarkerLineToYAxis(i, count);
                    i = i + this._scaleYAxis;

                    // Add the y axis value for that line
                    count = count + this._yAxisMarkerValue;
                }
                while ((count <= this._maxYAxisValue + this._yAxisMarkerValue) && (i <= GPLineChart._HeightYAxis));
            }
        }

        /// <summary>
        /// This method will add markers to the Y axis 
        /// </summary>
        /// <param name="location">The location for the marker to be drawn</param>
        /// <param name="yaxisvalue">The value that should be displayed beside the marker</param>
        private void AddMarkerLineToYAxis(double location, double yaxisvalue)
        {
            // The origin is skipped because the X axis already marks zero and no "0" label is
            // wanted.
            if (0 != location && 0 != yaxisvalue)
            {
                Line marker = new Line();
                marker.X1 = 0;
                marker.Y1 = location;

                // Fixed Value using this we can avoid values crossing the y axis
                // and help to left align the graph values
                marker.X2 = GPLineChart._WidthXAxis;
                marker.Y2 = location;
                marker.Stroke = this._gridLineColor;
                marker.Opacity = 0.4;
                marker.SnapsToDevicePixels = true;
                this.clippedPlotCanvas.Children.Add(marker); // Add Marking Notation to Canvas

                this._textBlockForLegend = new TextBlock();
                // The number is formatted with the invariant culture, but the text is measured
                // with the current culture.
                FormattedText dt = new FormattedText(yaxisvalue.ToString(CultureInfo.InvariantCulture), Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), this._fontSize, this._blackForeground);
                this._textBlockForLegend.Text = dt.Text;
                this._textBlockForLegend.Foreground = this._blackForeground;
                // Top is centred on the gridline in flipped coordinates. The extra 4 px is a fixed
                // nudge.
                Canvas.SetTop(this._textBlockForLegend, location - (dt.Height / 2) - 4);
                // The label is placed to the left of the Y axis, 10 px clear of it.
                Canvas.SetLeft(this._textBlockForLegend, -(dt.Width + 10));
                this._textBlockForLegend.RenderTransform = this.transGrp;
                this.clippedPlotCanvas.Children.Add(this._textBlockForLegend);
            }
        }

        /// <summary>
        /// This method is responsible for drawing the printed lines on the graph and also clears
        /// </summary>
        /// <param name="p2">This will have the current point on the graph (after getting scaled)</param>
        /// <param name="xData">Date for the point</param>
        private void DrawPrintedLine(Point p2, string xData)
        {
            this._IsPrinted = true;
            // No line is drawn for the first point, or when the point equals the previous one.
            // Only a dot is drawn in those cases.
            if (p2 != this._previousPrintedPoint && null != this._previousPrintedPoint)
            {
                var line = new Line();
                // Stored points hold the data values, so they are scaled to pixels each time they
                // are drawn.
                line.X1 = this._previousPrintedPoint.Value.X * this._scalingXAxisPerPixel;
                line.Y1 = this._previousPrintedPoint.Value.Y * this._scalingYAxisPerPixel;
                line.X2 = p2.X * this._scalingXAxisPerPixel;
                line.Y2 = p2.Y * this._scalingYAxisPerPixel;
                line.Stroke = this._brushForPrinted;
                line.StrokeThickness = 2;
                this.clippedPlotCanvas.Children.Add(line);
                UIElement cdp = this.CreateChartDataPoint(line.X2, line.Y2, this._brushForPrinted, xData);
                this.clippedPlotCanvas.Children.Add(cdp);
            }
            else
            {
                UIElement cdp = this.CreateChartDataPoint(p2.X * this._scalingXAxisPerPixel, p2.Y * this._scalingYAxisPerPixel, this._brushForPrinted, xData);
                this.clippedPlotCanvas.Children.Add(cdp);
            }

            // This is saved unscaled, ready for the next entry's segment.
            this._previousPrintedPoint = p2;
        }

        /// <summary>
        /// This method is responsible for drawing the Saved GP's on the graph
        /// </summary>
        /// <param name="p2">This is the current point on the graph (after getting scaled)</param>
        /// <param name="xData">Date for the point</param>
        private void DrawSavedLine(Point p2, string xData)
        {
            this._IsPrinted = false;
            // This follows the same rule as the printed series, with its own previous point.
            if (_previousSavedPoint != p2 && null != this._previousSavedPoint)
            {
                var line = new Line();
                line.X1 = this._previousSavedPoint.Value.X * this._scalingXAxisPerPixel;
                line.Y1 = this._previousSavedPoint.Value.Y * this._scalingYAxisPerPixel;
                line.X2 = p2.X * this._scalingXAxisPerPixel;
                line.Y2 = p2.Y * this._scalingYAxisPerPixel;
                line.Stroke = this._brushForSaved;
                line.StrokeThickness = 2;
                this.clippedPlotCanvas.Children.Add(line);
                UIElement cdp = this.CreateChartDataPoint(line.X2, line.Y2, this._brushForSaved, xData);
                this.clippedPlotCanvas.Children.Add(cdp);
            }
            else
            {
                UIElement cdp = this.CreateChartDataPoint(p2.X * this._scalingXAxisPerPixel, p2.Y * this._scalingYAxisPerPixel, this._brushForSaved, xData);
                this.clippedPlotCanvas.Children.Add(cdp);
            }

            this._previousSavedPoint = p2;
        }

        /// <summary>
        /// This method will return a UI element of ellipse to represent a data point
        /// </summary>
        /// <param name="x">x value to be marked on graph</param>
        /// <param name="y">y value to be marked on graph</param>
        /// <param name="ellipseColor">color of the ellipse to be indicated</param>
        /// <param name="xData">date for which the values are being indicated</param>
        /// <returns>returns a UI Element so that we can do mouse over activity</returns>
        private UIElement CreateChartDataPoint(double x, double y, Brush ellipseColor, string xData)
        {
            Grid chartDataGrid = new Grid();
            try
            {
                // grid_MouseEnter takes Children[1] as the indicator. This depends on the outline
                // circle being added first and the indicator second.
                chartDataGrid.MouseEnter += new MouseEventHandler(this.grid_MouseEnter);
                chartDataGrid.MouseLeave += new MouseEventHandler(this.grid_MouseLeave);
                Ellipse grayCircle = new Ellipse();
                grayCircle.Width = 8;
                grayCircle.Height = 8;
                grayCircle.StrokeThickness = 1.2;
                Grid.SetRow(grayCircle, 0);
                Grid.SetColumn(grayCircle, 0);
                chartDataGrid.Children.Add(grayCircle);
                Ellipse indicatorCircle = new Ellipse();
                indicatorCircle.Stroke = ellipseColor;
                indicatorCircle.Fill = ellipseColor;
                grayCircle.Stroke = ellipseColor;
                grayCircle.Fill = Brushes.White;
                if (this._bIsPrintedAndSavedSame)
                {
                    // The value is recovered by dividing the pixel Y by the per-pixel scale. For
                    // 4.5 px per unit, y = 99 gives 22.
                    chartDataGrid.ToolTip = string.Format(CultureInfo.CurrentCulture, global::GPReportApp.Properties.UIStrings.IDS_APP_TOOLTIP_PRINTED_TEXT, (Math.Round(y / this._scalingYAxisPerPixel)).ToString(CultureInfo.CurrentCulture)) + "\n" + string.Format(CultureInfo.InvariantCulture, global::GPReportApp.Properties.UIStrings.IDS_APP_TOOLTIP_SAVED_TEXT, (Math.Round(y / this._scalingYAxisPerPixel)).ToString(CultureInfo.CurrentCulture)) + "\n" + xData;
                }
                else if (this._IsPrinted)
                {
                    chartDataGrid.ToolTip = string.Format(CultureInfo.CurrentCulture, global::GPReportApp.Properties.UIStrings.IDS_APP_TOOLTIP_PRINTED_TEXT, (Math.Round(y / this._scalingYAxisPerPixel)).ToString(CultureInfo.CurrentCulture)) + "\n" + xData;
                }
                else
                {
                    chartDataGrid.ToolTip = string.Format(CultureInfo.CurrentCulture, global::GPReportApp.Properties.UIStrings.IDS_APP_TOOLTIP_SAVED_TEXT, (Math.Round(y / this._scalingYAxisPerPixel)).ToString(CultureInfo.CurrentCulture)) + "\n" + xData;
                }

                indicatorCircle.Width = 3;
                indicatorCircle.Height = 3;
                indicatorCircle.StrokeThickness = 0.2;
                indicatorCircle.Visibility = Visibility.Hidden;
                Grid.SetRow(indicatorCircle, 0);
                Grid.SetColumn(indicatorCircle, 0);
                chartDataGrid.Children.Add(indicatorCircle);
                // The grid is 8 px wide because of the outline circle, so subtracting 4 centres it
                // on the point.
                Point pt = new Point(x, y);
                double size = 8;
                chartDataGrid.SetValue(Canvas.LeftProperty, pt.X - (size / 2));
                chartDataGrid.SetValue(Canvas.TopProperty, pt.Y - (size / 2));
                // A Z-index of 2 keeps dots above the lines, which all have the default of 0, so
                // hover works on them.
                chartDataGrid.SetValue(Panel.ZIndexProperty, 2);
            }
            catch (Exception exception)
            {
                // On an exception, the partly built grid is still returned and added to the
                // canvas.
                GPResult.LogException("CreateChartDataPoint(...) " + exception.ToString());
            }
            return chartDataGrid;
        }
        #endregion
    }
}
