/*
 * Draws a data grid text cell that adds a caption from the cell's Tag beside its normal content.
 * Paint first lets the base class draw the cell, then adds a grey bottom separator line. When the
 * grid is disabled it lays a translucent white wash over the cell. Last it draws the caption in
 * small fonts, on one line or two depending on how many newline-separated parts it has. Any
 * exception while painting is passed to the logger and not rethrown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GartaTec.GPView
{
    public class CustomDVGTextBoxColumn : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Font for a single-line caption and for the first line of a two-line caption.
        /// </summary>
        private Font m_FontSmall = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        /// <summary>
        /// Font for the second line of a two-line caption.
        /// </summary>
        private Font m_FontSmaller = new Font("Segoe UI", 6.5f, FontStyle.Regular, GraphicsUnit.Point, 0);
Pen m_penLine = new Pen(new SolidBrush(Color.FromArgb(126, 126, 126)), 1);
/// <summary>
/// Alpha 100 of 255 gives a partly see-through white, so the base-painted cell stays faintly
/// visible under it.
/// </summary>
Brush m_brushDisabled = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
		/// <summary>
        /// Used to paint a TextBox cell
        /// </summary>
        protected override void Paint(Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
                                      DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Exceptions are logged in the catch and not rethrown, so a failed paint leaves the
            // cell partly drawn.
            try
			{
				base.Paint(graphics , clipBounds , cellBounds , rowIndex , elementState , value ,
                           formattedValue , errorText , cellStyle ,
                           advancedBorderStyle , paintParts);

				// The caption starts to the right of the base content, at contentBounds.Right plus
				// a scaled 10.
				System.Drawing.Rectangle contentBounds = base.GetContentBounds(rowIndex);
				// The separator sits one scaled unit above the cell bottom and stops one scaled
				// unit short of the right edge.
				graphics.DrawLine(m_penLine, cellBounds.Left  , cellBounds.Bottom - (int)GPViewController.ViewController.ScaleX(1)  , cellBounds.Right - (int)GPViewController.ViewController.ScaleX(1) , cellBounds.Bottom - (int)GPViewController.ViewController.ScaleX(1));

				// Default caption box, 8 scaled units below the cell top, used when the caption
				// has one line or more than two parts.
				System.Drawing.Rectangle cellbounds = new System.Drawing.Rectangle(cellBounds.X + contentBounds.Right + (int)GPViewController.ViewController.ScaleX(10), cellBounds.Y + (int)GPViewController.ViewController.ScaleY(8),
                                              cellBounds.Width - (int)GPViewController.ViewController.ScaleX(25),
                                              contentBounds.Height + (int)GPViewController.ViewController.ScaleY(17));

                // The wash covers the base painting only; the caption drawn after it stays at full
                // strength.
                if(!this.DataGridView.Enabled)
                {
                    graphics.FillRectangle(m_brushDisabled ,cellBounds );
                }

                if (this.Tag != null)
                {
                    StringFormat sf = new StringFormat();
                    string strCaption = this.Tag.ToString();
                    // NoWrap with EllipsisCharacter keeps each caption line to one row and trims
                    // overflow with an ellipsis.
                    sf.FormatFlags = StringFormatFlags.NoWrap ;
                    sf.Trimming = StringTrimming.EllipsisCharacter;

                    //sets the actual placement              
                    string[] aryStr = strCaption.Split('\n');
                    // For example, "Name\nDetail" splits into two parts: "Name" in the small font
                    // and "Detail" in the smaller font beneath it.
                    if (2 == aryStr.Length)
                    {
                        // A two-line caption starts higher, 2 scaled units below the cell top
                        // instead of 8, to make room for the second line.
                        cellbounds = new Rectangle(cellBounds.X + contentBounds.Right + (int)GPViewController.ViewController.ScaleX(10), cellBounds.Y + (int)GPViewController.ViewController.ScaleY(2),
                                              cellBounds.Width - (int)GPViewController.ViewController.ScaleX(25),
                                              contentBounds.Height + (int)GPViewController.ViewController.ScaleY(15));

                        graphics.DrawString(aryStr[0], m_FontSmall, Brushes.Black, cellbounds , sf);
                                            
                        // The measured height of the first line sets where the second line starts.
                        SizeF stringSize = graphics.MeasureString(aryStr[0] , m_FontSmall);
                        Rectangle cellbounds1 = new Rectangle(cellBounds.X + contentBounds.Right + (int)GPViewController.ViewController.ScaleX(10), cellBounds.Y + (int)stringSize.Height + (int)GPViewController.ViewController.ScaleY(2),
                                              cellBounds.Width - (int)GPViewController.ViewController.ScaleX(25),
                                              contentBounds.Height + (int)GPViewController.ViewController.ScaleY(17));

                        graphics.DrawString(aryStr[1], m_FontSmaller, Brushes.Black, cellbounds1, sf);
                                      
                    }
                    else if (1 == aryStr.Length)
                    {
                        // Split always returns at least one element, so this branch covers a Tag
                        // with no newline.
                        graphics.DrawString(aryStr[0], m_FontSmall, Brushes.Black, cellbounds, sf);
                    }
                    else
                    {
                        // Three or more parts fall through to here, and the whole unsplit string
                        // is drawn in one box.
                        graphics.DrawString(strCaption , m_FontSmall, Brushes.Black, cellbounds, sf);
                    }
                }
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException( "Paint() :- " + ex.ToString());
            }
        }

    }
}
