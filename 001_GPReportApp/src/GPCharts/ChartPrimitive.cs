/*
 * Collects chart points into straight line segments and tracks their bounding box. Each AddPoint
 * call after the first adds a LineGeometry joining the new point to the previous one in the shared
 * GeometryGroup, and widens MinPoint and MaxPoint. The first point only seeds the bounds, the
 * previous-point marker and the path figure's start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GPCharts
{
    /// <summary>
    /// Similar to a Map Annotation, these are primitives added to the chart and drawn after the chart is drawn.
    /// </summary>
    public class ChartPrimitive
    {
        /// <summary>
        /// Widens the bounds one component at a time, so the X and Y extremes can come from
        /// different points: after (1,5) then (3,2), MinPoint is (1,2) and MaxPoint is (3,5).
        /// </summary>
        protected void UpdateMinMax(Point point)
        {
            _minPoint.X = Math.Min(_minPoint.X, point.X);
            _minPoint.Y = Math.Min(_minPoint.Y, point.Y);
            _maxPoint.X = Math.Max(_maxPoint.X, point.X);
            _maxPoint.Y = Math.Max(_maxPoint.Y, point.Y);
        }

        List<Point> _points;
        public Color DataPointColor { get { return _dataPointColor; } set { _dataPointColor = value; } }
        double _lineThickness = 2;
        Point   _minPoint;
        Point   _maxPoint;
        bool    _filled;
        GeometryGroup _linegeometry = new GeometryGroup();
        PathFigure _paths;
        Brush _lineColor;
        Color _dataPointColor;
        Point _prevPoint;
       

        public ChartPrimitive()
        {
            _lineColor = Brushes.Red;
            _points = new List<Point>();
            // These are the bounds reported while no point has been added.
            _minPoint = new Point(0, 0);
            _maxPoint = new Point(0, 0);
            _paths = new PathFigure();
         }


        public void AddPoint(double x, double y)
        {
            AddPoint(new Point(x, y));
        }

        public void AddPoint(Point point)
        {
            // Only a point after the first has a predecessor to join, so n points produce n-1
            // segments.
            if (_points.Count > 0)
            {
                UpdateMinMax(point);
                _linegeometry.Children.Add(new LineGeometry(_prevPoint, point));
                _prevPoint = point;
            }
            else
            {
                // Seeding both bounds with the first point keeps the constructor's (0,0) out of
                // them.
                _minPoint = point;
                _maxPoint = point;
                _paths.StartPoint = point;
                _prevPoint = point;
            }

            _points.Add(point);

        }

        public PathGeometry PathGeometry
        {
            get
            {
                // Each read builds a new PathGeometry around the same figure, which holds only the
                // first point as its StartPoint.
                PathGeometry microsoftStyle = new PathGeometry() { Figures = { _paths } };
                return microsoftStyle;
            }
        }

        public GeometryGroup GeometryGroup
        {
            get { return _linegeometry; }
        }

        public Point MinPoint { get { return _minPoint; } }
        public Point MaxPoint { get { return _maxPoint; } }
        public Brush LineColor { get { return _lineColor; } set { _lineColor = value; } }
        public bool Filled { get { return _filled; } set { _filled = value; } }
        public double LineThickness { get { return _lineThickness; } set { _lineThickness = value; } }
    }
}
