using System.Windows;
using System.Windows.Media;

namespace TalriVo
{
    /// <summary>
    /// Shows a visual tree built on another thread inside a HostVisual of the window (the
    /// processing animation runs on its own dispatcher).
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget m_VisualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            m_VisualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get { return m_VisualTarget.RootVisual; }
            set
            {
                Visual oldRoot = m_VisualTarget.RootVisual;
                m_VisualTarget.RootVisual = value;
                RootChanged(oldRoot, value);
                UIElement rootElement = value as UIElement;
                if (null != rootElement)
                {
                    rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        public override bool IsDisposed
        {
            get { return false; }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return m_VisualTarget;
        }
    }

    /// <summary>
    /// The picture of a filter's toolbar button, shown at its own pixel size.
    /// </summary>
    public class GPBitmap : System.Windows.Controls.Image
    {
        public GPBitmap()
        {
            Stretch = Stretch.None;
            SnapsToDevicePixels = true;
        }
    }
}
