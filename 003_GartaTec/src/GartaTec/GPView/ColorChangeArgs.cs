/*
 * Carries one EColorID value as event data and declares the handler signature that color-change
 * events use to pass it to subscribers.
 */
using System;
using System.Windows.Forms;
using SolviTec;


namespace GartaTec.GPView
{
    using GartaTec.GPViewController;

    public delegate void ColorChangedHandler(object sender, ColorChangeArgs e);

    public class ColorChangeArgs : EventArgs
    {
        private SolviTec.EColorID colorID;

        public ColorChangeArgs(SolviTec.EColorID colorID)
        {
            this.colorID = colorID;
        }

        public SolviTec.EColorID ColorID
        {
            get
            {
                return this.colorID;
            }
            set
            {
                // The setter lets a receiver overwrite the ID that was given to the constructor.
                this.colorID = value;
            }
        }
    }
}
