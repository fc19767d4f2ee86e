using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVO;

namespace GartaTec.GPView
{
    public class HoverEventArgs : EventArgs
    {
        public HoverEventArgs(int nHoveredIndex)
        {
            HoveredIndex = nHoveredIndex;
        }

        public int HoveredIndex { get; private set; }
    }

    public delegate void HoverEventHandler(object sender, HoverEventArgs e);

    /// <summary>
    /// A flat button in the window's style.
    /// </summary>
    public class MetroButton : Button
    {
        public MetroButton()
        {
            FlatStyle = FlatStyle.Flat;
            UseVisualStyleBackColor = false;
        }
    }

    /// <summary>
    /// A flat owner-drawn combo box that tells which item of its open list is under the mouse.
    /// </summary>
    public class MetroComboBox : ComboBox
    {
        private static MetroComboBox metroComboBox = null;
        private int m_nHoveredIndex = -1;

        /// <summary>
        /// Raised while the list is open, when the item under the mouse changes.
        /// </summary>
        public event HoverEventHandler Hover;

        /// <summary>
        /// Shared instance used only to draw items of other combo boxes.
        /// </summary>
        public static MetroComboBox GetInstance
        {
            get
            {
                if (metroComboBox == null)
                {
                    metroComboBox = new MetroComboBox();
                }
                return metroComboBox;
            }
        }

        public MetroComboBox()
        {
            FlatStyle = FlatStyle.Flat;
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Draws an item's background, its text, and the focus rectangle.
        /// </summary>
        public GPResult DrawComboBoxItem(DrawItemEventArgs e, string strText, bool bEnabled)
        {
            GPResult gpResult = new GPResult();
            try
            {
                e.DrawBackground();
                Color textColor = !bEnabled ? SystemColors.GrayText :
                                  (0 != (e.State & DrawItemState.Selected)) ? SystemColors.HighlightText : e.ForeColor;
                TextRenderer.DrawText(e.Graphics, strText, e.Font, e.Bounds, textColor,
                                      TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                e.DrawFocusRectangle();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DrawComboBoxItem(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (DroppedDown && 0 <= e.Index && 0 != (e.State & DrawItemState.Selected) && e.Index != m_nHoveredIndex)
            {
                m_nHoveredIndex = e.Index;
                if (null != Hover)
                {
                    Hover(this, new HoverEventArgs(e.Index));
                }
            }
            base.OnDrawItem(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            m_nHoveredIndex = -1;
            base.OnDropDownClosed(e);
        }
    }
}
