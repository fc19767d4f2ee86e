/*
 * Adorner that draws a marker at DataLockPoint over the adorned element, and draws nothing when
 * its transform has no inverse or no data lock is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Documents;

namespace GPCharts
{
    class GPAdorner : System.Windows.Documents.Adorner
    {
        MatrixTransform _elementTransform;
        bool _bHasDataLock;
        Point _dataLockPoint;
        protected override void OnRender(DrawingContext drawingContext)
        {

            // Inverse is null when the matrix cannot be inverted, for example at zero scale.
            GeneralTransform _imageTransformFromModel = _elementTransform.Inverse;
            Pen crossPen = new Pen(_adornerBrush, 0.7);
            double     crossSize = 2;

            if (_imageTransformFromModel == null)
                return;

            if (_bHasDataLock)
            {
                // Draws a 3-by-2 filled ellipse, then a 2.5-radius ring at width 3 in the brush,
                // overdrawn at width 2 in white, leaving a white ring with brush-coloured edges.
                drawingContext.DrawEllipse(_adornerBrush, crossPen, DataLockPoint, crossSize * 1.5, crossSize );
                drawingContext.DrawEllipse(null, new Pen(_adornerBrush, 3.0), DataLockPoint, crossSize + 0.5, crossSize + 0.5);
                drawingContext.DrawEllipse(null, new Pen(new SolidColorBrush(Colors.White), 2.0), DataLockPoint, crossSize + 0.5, crossSize + 0.5);
            }
        }

        Brush _adornerBrush = new SolidColorBrush(Colors.Black);

        public GPAdorner(UIElement adornedElement, MatrixTransform shapeTransform, Brush brush)
            : base(adornedElement)
        {
            _elementTransform = shapeTransform;
      
            // Lets mouse input pass through to the adorned element.
            this.IsHitTestVisible = false;
            _adornerBrush = brush;
        }

        public Point DataLockPoint { get { return _dataLockPoint; } }
    }
}
