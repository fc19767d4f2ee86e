using System.Drawing;
using System.Windows.Forms;

namespace GartaTec.GPView
{
    /// <summary>
    /// A licence-key box whose one-pixel border is drawn in BorderColor (the view marks a wrong
    /// key with it).
    /// </summary>
    public class MyMaskedTextBox : MaskedTextBox
    {
        private const int WM_PAINT = 0x000F;
        private Color m_BorderColor = SystemColors.WindowFrame;

        public Color BorderColor
        {
            get { return m_BorderColor; }
            set { m_BorderColor = value; Invalidate(); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (WM_PAINT == m.Msg && BorderStyle.None != BorderStyle)
            {
                using (Graphics graphics = Graphics.FromHwnd(Handle))
                using (Pen pen = new Pen(m_BorderColor))
                {
                    graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }
    }
}
