/*
 * A tab control that draws its own flat tab strip and ignores the system tab look. UserPaint plus
 * double buffering routes all drawing through OnPaint into DrawControl. DrawControl fills the
 * background, draws a thick line along the top of the page area, then clips and calls DrawTab for
 * each tab. A change of selected tab invalidates the control, so the highlight moves to the new
 * tab. Pens, brushes and the font are fields shared by each paint pass and released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace GartaTec.GPView
{
    public class FlatTabControl : System.Windows.Forms.TabControl
    {
        /// <summary>
        /// Both added and subtracted in the clip width in DrawControl, so it has no net effect
        /// there.
        /// </summary>
        private const int m_nMargin = 0x5;
        private System.ComponentModel.Container components;

        private Color m_BackColor = SystemColors.Window;                        

        /// <summary>
        /// Fill for the selected tab while enabled. It matches m_pen and the top line colour.
        /// </summary>
        private Brush m_brushTabBackground = new SolidBrush(Color.FromArgb(0, 157, 219));
        private Pen m_pen = new Pen(new SolidBrush(Color.FromArgb(0, 157, 219)));
        private Pen m_penDisabled = new Pen(Brushes.LightGray);

        private Font m_FontMedium;
        private Brush m_brForeColor = new SolidBrush(Color.White);
        private Brush m_brForeColorBlack = new SolidBrush(SystemColors.WindowText);
        private Brush m_brForeColorGray = new SolidBrush(Color.LightGray);
        #region internal functions
        #region construction, dispose, layout
        /// <summary>
        /// The font is built after InitializeComponent and is disposed along with the other drawing
        /// objects.
        /// </summary>
        public FlatTabControl()
        {
            //Init
            this.InitializeComponent();
                      
            //Init Fonts
            m_FontMedium = new Font("Segoe UI", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);

            //
            //Finalize, so we get WM_PAINT messages...
            //
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer | 
                ControlStyles.OptimizedDoubleBuffer,
                true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Without this repaint the highlight would stay on the previously selected tab until
            // something else invalidated the control.
            SelectedIndexChanged += new EventHandler(FlatTabControl_SelectedIndexChanged);
        }

        /// <summary>
        /// Cleanup resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed drawing objects are released only on explicit disposal, not on the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                m_pen.Dispose();
                m_penDisabled.Dispose();

                m_FontMedium.Dispose();

                m_brForeColor.Dispose();
                m_brushTabBackground.Dispose();
                m_brForeColorGray.Dispose();
                m_brForeColorBlack.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

		#region overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Runs after base.OnPaint, so this drawing lands on top of whatever the base drew.
            this.DrawControl(e.Graphics);

        }
        internal void DrawControl(Graphics g)
		{                        
            //Exit if control is not visible...
            if (!this.Visible)
                return;

			// paint the background in the window color
            Rectangle r = this.ClientRectangle;
            Rectangle r2 = this.DisplayRectangle;

            // The client area and the page area are both filled with the window colour so no
            // system tab styling shows through.
            Brush brush = new SolidBrush(System.Drawing.SystemColors.Window);

            g.FillRectangle(brush, r);
            g.FillRectangle(brush, r2);
            brush.Dispose();
            
            // draw the top line that separates the tab
            Pen p1 = new Pen(new SolidBrush(Color.FromArgb(0, 157, 219)), 6);
            // Both pens are created on every paint and disposed right after use; only the one
            // matching Enabled draws.
            Pen p2 = new Pen(Brushes.LightGray, 6);

            
            if (!this.Enabled)
            {
                // The 6-pixel line runs along the top edge of the display rectangle, grey when
                // disabled and blue when enabled.
                g.DrawLine(p2, r2.Left, r2.Top, r2.Width, r2.Top);
            }
            else
            {
                g.DrawLine(p1, r2.Left, r2.Top, r2.Width, r2.Top);
            }

            p1.Dispose();
            p2.Dispose();

            // clip the tab control area
            System.Drawing.Region clipRegion = g.Clip;
            // The clip spans the display rectangle horizontally and the full client height, so
            // tabs above the page area still draw.
            System.Drawing.Rectangle clip = new Rectangle(r2.Left, r.Top, r2.Width + m_nMargin- m_nMargin, r.Height);
            g.SetClip(clip);

            // draw the tabs                        
            for (int i = 0; i <TabCount; i++)
                DrawTab(g, TabPages[i], i);            

            // Restoring the saved clip keeps the tab clip from affecting later drawing with this
            // Graphics.
            g.Clip = clipRegion;

            if (SelectedTab != null)
            {
                // The selected page's BackColor is set to the window colour on each paint to match
                // the background fill.
                SelectedTab.BackColor = SystemColors.Window;
            }
        }
        internal void DrawTab(Graphics g, TabPage tabPage, int nIndex)
        {            
            Rectangle r = GetTabRect (nIndex);

            // GetTabRect is converted to RectangleF for DrawString, which centres the text both
            // ways.
            RectangleF tabTextRect = GetTabRect(nIndex);
            
            bool bSelected = (SelectedIndex == nIndex);

            Pen pen=null;
           
            StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
            
            // The selected tab gets a solid fill and white text. Unselected tabs have no fill and
            // black or grey text.
            if (bSelected)
            {
                if (!this.Enabled)
                {
                    g.FillRectangle(m_brForeColorGray, GetTabRect(nIndex));
                    pen = m_penDisabled;
                }
                else
                {
                    g.FillRectangle(m_brushTabBackground, GetTabRect(nIndex));
                    pen = m_pen;
                }

                // The two lines at Bottom and Bottom+1 make a 2-pixel underline, inset one pixel
                // at each end.
                g.DrawLine(pen, r.Left + 1, r.Bottom, r.Right - 1, r.Bottom);
                g.DrawLine(pen, r.Left + 1, r.Bottom + 1, r.Right - 1, r.Bottom + 1);

                g.DrawString(tabPage.Text, m_FontMedium, m_brForeColor, tabTextRect, stringFormat);
            }
            else
            {
                if (!this.Enabled)
                {                    
                    g.DrawString(tabPage.Text, m_FontMedium, m_brForeColorGray , tabTextRect, stringFormat);
                    pen = m_penDisabled;
                }
                else
                {
                    g.DrawString(tabPage.Text, m_FontMedium, m_brForeColorBlack, tabTextRect, stringFormat);
                    pen = m_pen;
                }
                // Unselected tabs get the same 2-pixel underline, so only the fill and text colour
                // mark the selection.
                g.DrawLine(pen, r.Left + 1, r.Bottom, r.Right - 1, r.Bottom);
                g.DrawLine(pen, r.Left + 1, r.Bottom+1, r.Right - 1, r.Bottom +1 );
            }
        }
        #endregion
        
		#region event handlers        
        protected override void OnCreateControl()
        {
            base.OnCreateControl ();            
        }
        
		private void FlatTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        #endregion

		#region custom properties
        [Browsable(true)]
        public Color myBackColor
        {
            get { return m_BackColor; }
            // Setting the value invalidates, so the control repaints after each assignment.
            set { m_BackColor = value; this.Invalidate(); }
        }        
        #endregion
        
		/// <summary>
		/// Only creates the component container that Dispose releases.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
