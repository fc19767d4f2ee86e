/*
 * Makes one Visual the only visual child of an element, so a Visual that is not a UIElement can
 * sit in the element tree. Setting Child detaches the previous visual before attaching the new
 * one, and the two overrides report that child to WPF.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace TalriVo
{
    /// <summary>
    /// Places a Visual (the processing animation drawn on its own thread through a HostVisual)
    /// in the element tree.
    /// </summary>
    [ContentProperty("Child")]
    public class VisualWrapper : FrameworkElement
    {
        private Visual m_Child;

        public Visual Child
        {
            get { return m_Child; }
            set
            {
                // The old child is detached first, because a Visual may have only one visual
                // parent.
                if (null != m_Child)
                {
                    RemoveVisualChild(m_Child);
                }
                m_Child = value;
                if (null != m_Child)
                {
                    AddVisualChild(m_Child);
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get { return (null != m_Child) ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (null == m_Child || 0 != index)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return m_Child;
        }
    }
}
