/*
 * Paints an image cell the default way, then draws a grey divider along its bottom edge. When the
 * grid is disabled, it also lays a translucent white wash over the cell. Errors during painting
 * are logged rather than thrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVO;
using GartaTec.GPViewController;

namespace GartaTec.GPView
{
    public class CustomDGVImageCell : DataGridViewImageCell
    {
        #region Variables
        private Pen m_penLine = new Pen(new SolidBrush(Color.FromArgb(126, 126, 126)));
        /// <summary>
        /// An alpha of 100 out of 255 lightens the cell without hiding it.
        /// </summary>
        private Brush m_brushDisabled = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
        #endregion

        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                // Bottom is exclusive, so at 100% scaling, where ScaleX(1) gives 1, the line sits
                // on the cell's last pixel row.
                graphics.DrawLine(m_penLine, cellBounds.Left, cellBounds.Bottom - ((int)ViewController.ScaleX(1)), cellBounds.Right - ((int)ViewController.ScaleX(1)), cellBounds.Bottom - ((int)ViewController.ScaleX(1)));

                // The overlay is drawn after the divider, so the divider is washed out too.
                if (!(this.DataGridView.Enabled))
                {
                    graphics.FillRectangle(m_brushDisabled, cellBounds);
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("Paint() :-" + ex.ToString());
            }
        }
    }
}
