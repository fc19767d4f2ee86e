using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using MIREVO;

namespace TalriVo
{
    /// <summary>
    /// Draws, over the page view, the rubber band the user drags (the tracker) and the outlines
    /// of the page elements it selected. Element outlines are kept in fixed-page units, as
    /// PreviewUI hit-tests them, and drawn scaled to the page view's size with a transparent fill,
    /// so a click anywhere inside one reaches the adorner.
    /// </summary>
    public class RubberbandAdorner : Adorner
    {
        private static readonly Brush TrackerBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x30, 0x00, 0x9D, 0xDB)));
        private static readonly Pen OutlinePen = Freeze(new Pen(new SolidColorBrush(Color.FromRgb(0x00, 0x9D, 0xDB)), 1));

        private Rect m_Tracker = Rect.Empty;
        public List<StructPathFigureRect> lstRect = new List<StructPathFigureRect>();

        public RubberbandAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        public bool IsTracker
        {
            // A tracker without area (a reset to new Rect()) is no rubber band.
            get { return !m_Tracker.IsEmpty && m_Tracker.Width > 0 && m_Tracker.Height > 0; }
        }

        public Rect Tracker
        {
            get { return m_Tracker; }
        }

        public Rect AddTrackerRect
        {
            set { m_Tracker = value; InvalidateVisual(); }
        }

        public Point FixedpageWidthHeight { get; set; }
        public Point DocumentViewWidthHeight { get; set; }
        public Point PrevDocumentViewWidthHeight { get; set; }

        /// <summary>
        /// The page view's new size: the outlines are drawn again.
        /// </summary>
        public Point DocumentViewWidthHeightChange
        {
            set
            {
                DocumentViewWidthHeight = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// A selected element's outline, in fixed-page units.
        /// </summary>
        public StructPathFigureRect AddRect
        {
            set
            {
                lstRect.Add(value);
                InvalidateVisual();
            }
        }

        public void UpdateTrackerRect(Point pTopLeft, double dWidth, double dHeight)
        {
            m_Tracker = new Rect(pTopLeft.X, pTopLeft.Y, dWidth, dHeight);
            InvalidateVisual();
        }

        public void RemoveTrackerRect()
        {
            m_Tracker = Rect.Empty;
            InvalidateVisual();
        }

        public void RemoveSelectionRects()
        {
            lstRect.Clear();
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsTracker)
            {
                drawingContext.DrawRectangle(TrackerBrush, OutlinePen, m_Tracker);
            }
            if (0 >= FixedpageWidthHeight.X || 0 >= FixedpageWidthHeight.Y)
            {
                return;
            }
            foreach (StructPathFigureRect pageRect in lstRect)
            {
                // The page view's laid-out size: a zoom's new size is known only after layout.
                StructPathFigureRect figureRect = Scale(pageRect, AdornedElement.RenderSize.Width / FixedpageWidthHeight.X,
                                                        AdornedElement.RenderSize.Height / FixedpageWidthHeight.Y);
                StreamGeometry outline = new StreamGeometry();
                using (StreamGeometryContext context = outline.Open())
                {
                    context.BeginFigure(figureRect.pTopLeft, false, true);
                    context.PolyLineTo(new[] { figureRect.pTopRight, figureRect.pBottomRight, figureRect.pBottomLeft }, true, false);
                }
                drawingContext.DrawGeometry(Brushes.Transparent, OutlinePen, outline);
            }
        }

        private static StructPathFigureRect Scale(StructPathFigureRect figureRect, double dScaleX, double dScaleY)
        {
            figureRect.pTopLeft = new Point(figureRect.pTopLeft.X * dScaleX, figureRect.pTopLeft.Y * dScaleY);
            figureRect.pTopRight = new Point(figureRect.pTopRight.X * dScaleX, figureRect.pTopRight.Y * dScaleY);
            figureRect.pBottomRight = new Point(figureRect.pBottomRight.X * dScaleX, figureRect.pBottomRight.Y * dScaleY);
            figureRect.pBottomLeft = new Point(figureRect.pBottomLeft.X * dScaleX, figureRect.pBottomLeft.Y * dScaleY);
            return figureRect;
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }
    }
}
