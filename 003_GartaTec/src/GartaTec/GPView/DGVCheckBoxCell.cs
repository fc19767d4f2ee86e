/*
 * Draws a check-box cell normally, then writes the cell's Tag string as a single-line label to the
 * right of the check box. Label text that does not fit is trimmed with an ellipsis. It then adds a
 * grey bottom divider and, when the grid is disabled, a translucent white wash. Exceptions during
 * painting are logged instead of propagated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaTec.GPViewController;
using MIREVO;

namespace GartaTec.GPView
{
    internal class DGVCheckBoxCell : DataGridViewCheckBoxCell
    {
        #region Variables
        private Font m_FontSmall = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        private Pen m_penLine = new Pen(new SolidBrush(Color.FromArgb(126, 126, 126)));
        private Brush m_brushDisabled = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
        #endregion

        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                // The content bounds are relative to the cell, so cellBounds.X is added below; the
                // label starts 10 scaled pixels past the box's right edge.
                Rectangle checkBoxbound = GetContentBounds(rowIndex);
                // The width subtracts a fixed 37 scaled pixels whatever the box position. For
                // example, a 150-pixel cell at 100% scaling gives a 113-pixel text area.
                Rectangle addressBounds = new Rectangle()
                {
                    X = cellBounds.X + checkBoxbound.Right + (int)ViewController.ScaleX(10),
                    Y = cellBounds.Y + (int)ViewController.ScaleY(9),
                    Width = cellBounds.Width - (int)ViewController.ScaleX(37),
                    Height = checkBoxbound.Height + (int)ViewController.ScaleY(5),
                };

                // NoWrap with EllipsisCharacter keeps long text on one line, ending it with "..."
                // where it stops fitting.
                StringFormat stringFormat = new StringFormat()
                {
                    Trimming = StringTrimming.EllipsisCharacter,
                    FormatFlags = StringFormatFlags.NoWrap
                };

                // Tag must hold a string. Any other type fails the cast and the exception is
                // logged, which also skips the divider and the overlay.
                if (this.Tag != null)
                    graphics.DrawString((String)this.Tag, m_FontSmall, Brushes.Black, addressBounds, stringFormat);

                //Draw bottom boundary for next item
                graphics.DrawLine(m_penLine, cellBounds.Left, cellBounds.Bottom - ((int)ViewController.ScaleX(1)), cellBounds.Right - ((int)ViewController.ScaleX(1)), cellBounds.Bottom - ((int)ViewController.ScaleX(1)));

                if (!(this.DataGridView.Enabled))
                {
                    graphics.FillRectangle(m_brushDisabled, cellBounds);
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("Paint() :- " + ex.ToString());
            }
        }

    }
}
