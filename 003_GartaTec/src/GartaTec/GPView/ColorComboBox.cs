/*
 * Provides a color picker: a button that shows the current color as a swatch with a drop-down
 * arrow, and opens a grid of color cells when clicked. ColorComboBox wraps a private
 * ColorComboButton and forwards SelectedColor, Extended and the ColorChanged event to it. Opening
 * the button creates a PopupWindow, a ToolStripDropDown that hosts the button's single ColorPopup.
 * A mouse click, Enter or Space on a cell records that color and closes the drop-down, and closing
 * makes PopupWindow raise ColorChanged. ColorComboButton accepts that report only when
 * ColorPopup's ColorClicked flag is set, then passes it up to ColorComboBox's subscribers, while a
 * 30 ms timer restores the button once the drop-down is hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MIREVO;
using SolviTec;
using GartaTec.GPViewController;

namespace GartaTec.GPView
{
    /// <summary>
    /// Outer user control whose only child is the ColorComboButton, kept at the origin and resized
    /// to fill the control whenever the control's size changes.
    /// </summary>
    public class ColorComboBox : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Subscriber list for ColorChanged, combined and removed by hand in the event accessors
        /// and invoked only from colorComboButton_ColorChanged.
        /// </summary>
        private ColorChangedHandler m_colorChanged;

        /// <summary>
        /// Creates a color control button that can be added to the forms. 
        /// It also returns a value of the color selected.
        /// </summary>
        private ColorComboButton m_oColorComboButton = null;
        /// <summary>
        /// Reads and writes the inner button's stored color directly; setting it raises no
        /// ColorChanged and does not itself invalidate the button. The popup picks up the new value
        /// on the next click, when ColorCombo_Click copies it across.
        /// </summary>
        public EColorID SelectedColor
        {
            get { return m_oColorComboButton.SelectedColor; }
            set { m_oColorComboButton.SelectedColor = value; }
        }

        /// <summary>
        /// Passes through to the popup's ExtendedColors, whose setter rebuilds all of the popup's
        /// color cells on each assignment.
        /// </summary>
        public bool Extended
        {
            get { return m_oColorComboButton.Extended; }
            set { m_oColorComboButton.Extended = value; }
        }


        /// <summary>
        /// The event is raised when our control's color is changed by the end-user
        /// </summary>
        public event ColorChangedHandler ColorChanged
        {
            add { m_colorChanged = (ColorChangedHandler)System.Delegate.Combine(m_colorChanged, value); }
            remove { m_colorChanged = (ColorChangedHandler)System.Delegate.Remove(m_colorChanged, value); }
        }

        public ColorComboBox()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // Relays the inner button's color changes so that outside handlers receive this
            // control, not the private button, as the sender.
            m_oColorComboButton.ColorChanged += new ColorChangedHandler(this.colorComboButton_ColorChanged);
        }

        // Method that handles the button color changed events.
        public void colorComboButton_ColorChanged(object sender, ColorChangeArgs e)
        {
            GPResult result = new GPResult();
            try
            {
                // The inner button's arguments are passed on unchanged; an exception from any
                // handler is caught here and kept only in the local result, so it does not reach
                // the button.
                if (m_colorChanged != null)
                {
                    m_colorChanged(this, e);
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "colorComboButton_ColorChanged(...) :- " +
                                      ex.ToString();
            }
        }

        private void ColorComboBox_SizeChanged(object sender, EventArgs e)
        {
            GPResult result = new GPResult();
            try
            {
                // Pins the button at the top-left and gives it this control's size, so the whole
                // surface of the control is the clickable button.
                this.m_oColorComboButton.Location = new Point(0, 0);
                this.m_oColorComboButton.Size = this.Size;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ColorComboBox_SizeChanged(...) :- " +
                                      ex.ToString();
            }
        }

        /// <summary>
        /// Lets a caller open the drop-down from code. Checked is forced to true first because
        /// ColorCombo_Click returns without opening anything while the button is unchecked.
        /// </summary>
        public void Clicked(object sender, EventArgs e)
        {
            this.m_oColorComboButton.Checked = true;
            this.m_oColorComboButton.ColorCombo_Click(sender, e);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_oColorComboButton = new ColorComboButton();
            this.SuspendLayout();
            // 
            // button
            // 
            this.m_oColorComboButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.m_oColorComboButton.Extended = true;
            this.m_oColorComboButton.Location = new System.Drawing.Point(0, 0);
            this.m_oColorComboButton.TabIndex = 0;
            this.m_oColorComboButton.Name = "button";
            this.m_oColorComboButton.SelectedColor = EColorID.Green;
            this.m_oColorComboButton.Size = new System.Drawing.Size(103, 23);

            // 
            // ColorComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_oColorComboButton);
            this.Name = "ColorComboBox";
            this.Size = new System.Drawing.Size(103, 23);
            this.SizeChanged += new System.EventHandler(this.ColorComboBox_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// CheckBox drawn as a push button, where Checked stands for the drop-down being open. It
        /// owns one ColorPopup for its whole life and builds a new PopupWindow around it on every
        /// opening click.
        /// </summary>
        private class ColorComboButton : System.Windows.Forms.CheckBox
        {
            private ColorChangedHandler m_colorChanged;

            public event ColorChangedHandler ColorChanged
            {
                add { m_colorChanged = (ColorChangedHandler)System.Delegate.Combine(m_colorChanged, value); }
                remove { m_colorChanged = (ColorChangedHandler)System.Delegate.Remove(m_colorChanged, value); }
            }

            /// <summary>
            /// Most recently opened drop-down. After the first opening it stays non-null, so
            /// OnCheckStatus keeps resetting the button on every tick once that drop-down is
            /// hidden.
            /// </summary>
            private PopupWindow m_oPopupWnd;
            private ColorPopup m_oColorPopup = new ColorPopup();

            /// <summary>
            /// Color painted on the button face, and the value that the popup's choice is compared
            /// with to decide whether ColorChanged fires.
            /// </summary>
            private EColorID m_selectedColor = EColorID.Green;
            public EColorID SelectedColor
            {
                get { return m_selectedColor; }
                set { m_selectedColor = value; }
            }

            public bool Extended
            {
                get { return m_oColorPopup.ExtendedColors; }
                set { m_oColorPopup.ExtendedColors = value; }
            }


            /// <summary>
            /// Parameterless form used by the outer control's designer code, which then sets
            /// Extended to true and the color to Green.
            /// </summary>
            public ColorComboButton()
                : this(false, EColorID.Green)
            {
            }
            /// <summary>
            /// Polling timer behind OnCheckStatus; it is started in the constructor and stopped
            /// only in Dispose.
            /// </summary>
            private System.Windows.Forms.Timer timer = new Timer();
            public ColorComboButton(bool extended, EColorID eSelectedColor)
            {
                this.SuspendLayout();

                this.Appearance = System.Windows.Forms.Appearance.Button;
                // AutoSize is off and the text is blanked because ColorCombo_Paint, attached
                // below, paints the whole face itself.
                this.AutoSize = false;
                this.Size = new System.Drawing.Size(103, 23);
                this.Text = string.Empty;

                this.Paint += new PaintEventHandler(this.ColorCombo_Paint);
                this.Click += new EventHandler(this.ColorCombo_Click);
                this.KeyDown += new KeyEventHandler(this.ColorCombo_KeyDown);
                this.timer.Tick += new EventHandler(this.OnCheckStatus);
                // Every 30 ms the timer runs OnCheckStatus, which is how the button notices that
                // the drop-down has closed.
                this.timer.Interval = 30;
                this.timer.Start();

                this.m_oColorPopup.ExtendedColors = extended;

                // Default selected Color on Window open
                this.m_oColorPopup.SelectedColor = m_selectedColor = eSelectedColor;

                this.ResumeLayout(false);
            }

            /// <summary>
            /// Stops and disposes the polling timer so it does not keep ticking against a disposed
            /// button.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.timer.Stop();
                    this.timer.Dispose();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Runs after the CheckBox's own click handling has toggled Checked, so a click that
            /// leaves the button unchecked only resyncs the popup's selection and returns.
            /// </summary>
            public void ColorCombo_Click(object sender, EventArgs e)
            {
                GPResult result = new GPResult();
                try
                {
                    // The color to preselect is read from the sender cast as ColorComboButton. The
                    // popup's cells are synced before the Checked test, so they match the face
                    // whenever the drop-down appears.
                    ColorComboButton oColorComboButton = (sender as ColorComboButton);
                    this.m_oColorPopup.SelectedColor = oColorComboButton.m_selectedColor;
                    if (this.Checked == false)
                    {
                        return;
                    }

                    // Each opening wraps the same ColorPopup in a fresh drop-down, so the popup
                    // keeps its cells and selection between openings.
                    this.m_oPopupWnd = new PopupWindow(this.m_oColorPopup);
                    Rectangle bounds = Bounds;
                    // Bounds is relative to the parent, so the parent converts it to screen
                    // coordinates. The drop-down goes just below the button and 29 pixels left of
                    // it: a button at screen (500, 200) with height 23 opens it at (471, 223).
                    bounds = Parent.RectangleToScreen(bounds);

                    Point pt = new Point(
                        bounds.Left - 29,
                        bounds.Bottom);

                    // Subscribed before Show so that the color report raised from OnClosed reaches
                    // OnColorChanged.
                    this.m_oPopupWnd.ColorChanged += new ColorChangedHandler(this.OnColorChanged);

                    this.m_oPopupWnd.Show(pt);
                    this.m_oPopupWnd.BringToFront();

                    // Disabling the button stops further clicks from opening a second drop-down
                    // and fades the arrow in DrawArrow. OnCheckStatus turns it back on.
                    this.Enabled = false;
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "ColorCombo_Click(...) :- " +
                                          ex.ToString();
                }
            }

            public void ColorCombo_KeyDown(object sender, KeyEventArgs e)
            {
                // Key value 13 is Enter. It runs the click path with this button as the sender and
                // marks the key as handled.
                if (13 == e.KeyValue)
                {
                    ColorCombo_Click(sender, new EventArgs());
                    e.Handled = true;
                }
            }


            /// <summary>
            /// Called from PopupWindow.OnClosed on every close, including a dismissal such as
            /// clicking outside the drop-down. The ColorClicked flag separates a real pick from a
            /// dismissal, and it is cleared so the next close starts unset.
            /// </summary>
            protected void OnColorChanged(object sender, ColorChangeArgs e)
            {
                GPResult result = new GPResult();
                try
                {
                    if (this.m_oColorPopup.ColorClicked)
                    {
                        this.m_oColorPopup.ColorClicked = false;
                        // The event fires only for a new color that has at least one subscriber.
                        // With Green shown, picking Green stores Green silently, while picking
                        // another color stores it and notifies. The stored color is updated in
                        // both cases.
                        if (m_colorChanged != null && e.ColorID != this.m_selectedColor)
                        {
                            this.m_selectedColor = e.ColorID;
                            m_colorChanged(this, e);
                        }
                        else
                        {
                            this.m_selectedColor = e.ColorID;
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "OnColorChanged(...) :- " +
                                          ex.ToString();
                }
            }

            /// <summary>
            /// Paints the face from scratch: a Control-colored background, the swatch on the left,
            /// the arrow on the right and a grey outline. If ViewController.ScaleX and ScaleY
            /// return their argument unchanged, the default 103×23 size gives a swatch of (6, 3,
            /// 82, 16), an arrow area starting at x 81 with width 19, and an outline of (0, 0, 102,
            /// 22).
            /// </summary>
            private void ColorCombo_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
            {
                GPResult result = new GPResult();
                try
                {
                    e.Graphics.FillRectangle(SystemBrushes.Control, this.ClientRectangle);
                    Rectangle colorRect = new Rectangle(this.ClientRectangle.Left + (int)ViewController.ScaleX(6),
                                                       this.ClientRectangle.Top + (int)ViewController.ScaleY(3),
                                                       this.ClientRectangle.Width - (int)ViewController.ScaleX(21),
                                                       this.ClientRectangle.Height - (int)ViewController.ScaleY(7));
                    // The gradient brush for the swatch is built by GPColorLabelMap from the
                    // stored color and the swatch rectangle.
                    LinearGradientBrush brushColor = GPColorLabelMap.GetBrush(colorRect, this.m_selectedColor);
                    DrawColor(e.Graphics, colorRect, brushColor);

                    Rectangle arrowRect = new Rectangle(this.ClientRectangle.Right - (int)ViewController.ScaleX(22),
                                                       this.ClientRectangle.Top,
                                                       (int)ViewController.ScaleX(19),
                                                       this.ClientRectangle.Height);
                    DrawArrow(e.Graphics, arrowRect);
                    e.Graphics.DrawRectangle(new Pen(Color.FromArgb(143, 143, 143)), new Rectangle(0, 0, this.Width - (int)ViewController.ScaleX(1), this.Height - (int)ViewController.ScaleY(1)));
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "ColorCombo_Paint(...) :- " +
                                          ex.ToString();
                }
            }


            /// <summary>
            ///	Called to draw the specified color button to the device at the rectangle indicated.
            /// </summary>
            private void DrawColor(Graphics gDC, Rectangle rect, System.Drawing.Brush brush)
            {
                GPResult result = new GPResult();
                try
                {
                    // The fill goes down first and the WindowFrame-colored outline is drawn over
                    // its edge.
                    gDC.FillRectangle(brush, rect);

                    Pen pen = new Pen(SystemColors.WindowFrame);
                    gDC.DrawRectangle(pen, rect);

                    result.ErrorCode = GPResult.S_OK;
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "DrawColor(...) :- " +
                                          ex.ToString();
                }
            }

            /// <summary>
            ///	Called to draw the direction arrow to the device at the rectangle indicated.
            /// </summary>
            private void DrawArrow(Graphics gDA, Rectangle rect)
            {
                GPResult result = new GPResult();
                try
                {
                    //Construct arrow polygon inline the array rect centered
                    //in the rectangle...the arrow is isoceles triangle with
                    //the width = 8 pixels and the height = 6 pixels
                    System.Drawing.Point[] pts = new System.Drawing.Point[3];

                    // The reference point (midX, midY) lies about 4 scaled units right of the
                    // rectangle's center and 6 below it. For the default arrow area (81, 0, 19,
                    // 23) at unit scale, midX = 81 + 27 / 2 = 94 and midY = 0 + 6 + 11 = 17, which
                    // gives a downward triangle (90, 14), (98, 14), (94, 20).
                    int midX = rect.Left + ((rect.Right - rect.Left + (int)ViewController.ScaleX(8)) / 2);
                    int midY = rect.Top + (int)ViewController.ScaleY(6) + ((rect.Bottom - rect.Top) / 2);

                    pts[0].X = midX - (int)ViewController.ScaleX(4);
                    pts[0].Y = midY - (int)ViewController.ScaleY(3);
                    pts[1].X = midX + (int)ViewController.ScaleX(4);
                    pts[1].Y = midY - (int)ViewController.ScaleY(3);
                    pts[2].X = midX;
                    pts[2].Y = midY + (int)ViewController.ScaleY(3);
                    // Alpha 100 instead of 255 fades the arrow while the button is disabled, which
                    // is while the drop-down is open.
                    SolidBrush brushArrow = new SolidBrush(Color.FromArgb(this.Enabled ? 255 : 100, SystemColors.WindowText));

                    gDA.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    gDA.FillPolygon(brushArrow, pts);
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "DrawArrow(...) :- " +
                                          ex.ToString();
                }
            }

            /// <summary>
            /// One color cell in the popup. Its color is kept in Tag and read back by ColorID and
            /// by the popup's click and key handlers. As radio buttons in one container, checking
            /// one cell unchecks its siblings.
            /// </summary>
            private class CustomRadioButton : System.Windows.Forms.RadioButton
            {
                public CustomRadioButton(EColorID eColorID)
                {
                    this.ClientSize = new System.Drawing.Size(36, 25);
                    this.Appearance = System.Windows.Forms.Appearance.Button;
                    this.Name = "button1";
                    this.Visible = true;
                    this.Tag = eColorID; //this is the color assigned to this color button!
                    this.FlatAppearance.BorderSize = 0;
                    this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                    this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintButton);
                }

                public EColorID ColorID
                {
                    get { return (EColorID)this.Tag; }
                }

                private void OnPaintButton(object sender, PaintEventArgs e)
                {
                    Rectangle rect = this.ClientRectangle;
                    // Insets the swatch 4 pixels from the top-left and shrinks it by 9 in each
                    // dimension; a 36×25 client area gives (4, 4, 27, 16).
                    rect = new Rectangle(rect.Left + 4, this.ClientRectangle.Top + 4,
                                                       this.ClientRectangle.Width - 9,
                                                       this.ClientRectangle.Height - 9);
                    LinearGradientBrush brushColor = GPColorLabelMap.GetBrush(rect, ColorID);
                    e.Graphics.FillRectangle(brushColor, rect);
                    e.Graphics.DrawRectangle(new Pen(Color.Black), rect);

                }
            }
            /// <summary>
            /// Grid of color cells shown inside the drop-down. It keeps the chosen color and a
            /// ColorClicked flag, which the owning button reads and clears after the drop-down
            /// closes.
            /// </summary>
            private class ColorPopup : System.Windows.Forms.UserControl
            {

                /// <summary>
                /// One cell per EColorID value, in Enum.GetValues order. SelectedColor's setter
                /// relies on this array having that order and length, which SetupButtons provides.
                /// </summary>
                private CustomRadioButton[] arrColorControl;

                private bool extended;
                private EColorID eSelectedColorID = EColorID.Green;
                public bool ExtendedColors
                {
                    get { return this.extended; }
                    // Each assignment clears and recreates every cell, which also replaces
                    // arrColorControl.
                    set { this.extended = value; SetupButtons(); }
                }

                public EColorID SelectedColor
                {
                    get { return this.eSelectedColorID; }
                    set
                    {
                        eSelectedColorID = value;
                        int index = 0;
                        // Walks the enum in the same order the cells were created and checks only
                        // the cell whose color matches: if Green is the third value,
                        // arrColorControl[2] is checked and every other cell is unchecked.
                        foreach (EColorID iColorID in System.Enum.GetValues(typeof(EColorID)))
                        {
                            arrColorControl[index].Checked = (eSelectedColorID == iColorID);
                            index++;
                        }
                    }
                }

                /// <summary>
                /// Set by a mouse click or Enter/Space on a cell and cleared by the owning button
                /// in OnColorChanged. It tells a pick apart from any other way the drop-down
                /// closes.
                /// </summary>
                private bool bColorClicked;

                public bool ColorClicked
                {
                    get { return bColorClicked; }
                    set { bColorClicked = value; }
                }

                #region Component Designer generated code
                /// <summary>
                /// Required method for Designer support - do not modify 
                /// the contents of this method with the code editor.
                /// </summary>
                private void InitializeComponent()
                {
                    this.SuspendLayout();
                    this.Name = "Color Popup";
                    this.Text = string.Empty;

                    this.ResumeLayout(false);
                }
                #endregion

                public ColorPopup()
                {
                    // This call is required by the Windows.Forms Designer.
                    this.InitializeComponent();

                    // The cells must exist before SelectedColor is first assigned, because its
                    // setter indexes arrColorControl.
                    this.SetupButtons();
                    this.Paint += new PaintEventHandler(this.OnPaintBorder);
                }

                /// <summary>
                ///	Creates one color button per color, five to a row
                /// </summary>
                private GPResult SetupButtons()
                {
                    GPResult result = new GPResult();
                    try
                    {
                        // Removing the old children first keeps repeated calls from stacking
                        // cells. The selection in eSelectedColorID survives and is applied to the
                        // new cells below.
                        this.Controls.Clear();
                        int x = 3;
                        int y = 3;
                        int columns = 5; //number of color columns per row
                        int iColorCount = System.Enum.GetValues(typeof(EColorID)).GetLength(0);
                        arrColorControl = new CustomRadioButton[iColorCount];
                        int index = 0;

                        // A fixed 112×30 client size is set before the cells are placed, whatever
                        // their count; PopupWindow later sizes itself from this content size.
                        this.ClientSize = new System.Drawing.Size(112, 30);

                        foreach (EColorID iColorID in System.Enum.GetValues(typeof(EColorID)))
                        {
                            // Cells run left to right, five per row, starting at (3, 3) and
                            // stepping 36 across and 39 down: index 4 lands at (147, 3), index 5
                            // wraps to (3, 42) and index 7 sits at (75, 42).
                            if (index > 0 && (index % columns) == 0)
                            {
                                y += 3 + 36; // Start another Row of Color
                                x = 3;
                            }

                            // Each cell is wired to the popup's mouse and key handlers, and the
                            // cell that matches the kept selection starts checked.
                            arrColorControl[index] = new CustomRadioButton(iColorID);
                            arrColorControl[index].Location = new System.Drawing.Point(x, y);
                            this.Controls.Add(arrColorControl[index]);
                            arrColorControl[index].MouseClick += new MouseEventHandler(this.ColorPopup_MouseClick);
                            arrColorControl[index].KeyDown += new KeyEventHandler(this.ColorPopup_KeyDown);
                            if (eSelectedColorID == arrColorControl[index].ColorID)
                            {
                                arrColorControl[index].Checked = true;
                            }
                            x += 3 + 33; //size of button + space

                            index++;
                        }
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                        result.ErrorMessage = "SetupButtons(...) :- " +
                                             ex.ToString();
                    }
                    return result;
                }

                /// <summary>
                /// Records the color and sets the flag before closing, because closing leads to
                /// PopupWindow.OnClosed, which reads SelectedColor and reports it. The cast expects
                /// the popup's parent to be the hosting ToolStripDropDown.
                /// </summary>
                private void ColorPopup_MouseClick(object sender, System.Windows.Forms.MouseEventArgs arg)
                {
                    GPResult result = new GPResult();
                    try
                    {
                        bColorClicked = true;
                        eSelectedColorID = (EColorID)((CustomRadioButton)sender).Tag;
                        ((ToolStripDropDown)Parent).Close();
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                        result.ErrorMessage = "ColorClicked(...) :- " +
                                             ex.ToString();
                    }
                }

                private void ColorPopup_KeyDown(object sender, KeyEventArgs args)
                {
                    // Enter (13) and Space act like a mouse click on the focused cell, in the same
                    // order: flag, then color, then close.
                    if (13 == args.KeyValue || 32 == args.KeyValue) //32 == Space
                    {
                        bColorClicked = true;
                        eSelectedColorID = (EColorID)((CustomRadioButton)sender).Tag;
                        ((ToolStripDropDown)Parent).Close();
                    }
                }
                private void OnPaintBorder(object sender, System.Windows.Forms.PaintEventArgs e)
                {
                    GPResult result = new GPResult();
                    try
                    {
                        Graphics origObject = e.Graphics;
                        // Outlines the popup in the same grey as the button's border.
                        origObject.DrawRectangle(new Pen(Color.FromArgb(143, 143, 143)), new Rectangle(0, 0, this.Width - (int)ViewController.ScaleX(1), this.Height - (int)ViewController.ScaleY(1)));
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                        result.ErrorMessage = "SetupButtons(...) :- " +
                                              ex.ToString();
                    }
                }
            }
            /// <summary>
            /// Drop-down that hosts a ColorPopup through a ToolStripControlHost and reports the
            /// popup's color each time it closes.
            /// </summary>
            private class PopupWindow : System.Windows.Forms.ToolStripDropDown
            {
                private ColorChangedHandler m_colorChanged;
                public event ColorChangedHandler ColorChanged
                {
                    add { m_colorChanged = (ColorChangedHandler)System.Delegate.Combine(m_colorChanged, value); }
                    remove { m_colorChanged = (ColorChangedHandler)System.Delegate.Remove(m_colorChanged, value); }
                }

                private System.Windows.Forms.ToolStripControlHost m_oToolStripControlHost;
                private ColorPopup m_ColorPopupContent;

                // Get the selected color
                public EColorID SelectedColor
                {
                    // Read at the moment of the call, so OnClosed reports whatever color the popup
                    // held when the drop-down closed.
                    get { return m_ColorPopupContent.SelectedColor; }
                }

                //this is to remove the grey border around the control
                private class GPRenderer : ToolStripSystemRenderer
                {
                    protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
                    {
                    }
                }

                public PopupWindow(ColorPopup content)
                {
                    GPResult result = new GPResult();
                    try
                    {
                        if (content == null)
                        {
                            throw new ArgumentNullException("content");
                        }
                        this.m_ColorPopupContent = content;
                        this.AutoSize = false;
                        this.ResizeRedraw = true;

                        // With the border-less renderer and no drop shadow, the only visible frame
                        // is the outline painted by ColorPopup itself.
                        this.Renderer = new GPRenderer();
                        this.DropShadowEnabled = false;

                        this.m_oToolStripControlHost = new ToolStripControlHost(content);
                        // All padding and margins are zeroed so the hosted popup sits flush at the
                        // drop-down's origin.
                        this.Padding = this.Margin = this.m_oToolStripControlHost.Padding =
                                      this.m_oToolStripControlHost.Margin = System.Windows.Forms.Padding.Empty;
                        this.MinimumSize = content.MinimumSize;
                        // The drop-down and the popup are both capped one pixel larger than the
                        // popup's current size; a 112×30 popup gives a 113×31 drop-down.
                        this.MaximumSize = new Size(content.Size.Width + 1, content.Size.Height + 1);
                        content.MaximumSize = new Size(content.Size.Width + 1, content.Size.Height + 1);

                        this.Size = new Size(content.Size.Width + 1, content.Size.Height + 1);
                        content.Location = Point.Empty;

                        this.Items.Add(this.m_oToolStripControlHost);
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                        result.ErrorMessage = "PopupWindow(...) :- " +
                                              ex.ToString();
                    }
                }

                /// <summary>
                /// Runs on every close, whatever the reason, and sends the hosted popup's current
                /// color. Whether that counts as a pick is left to the subscriber, which checks
                /// ColorClicked.
                /// </summary>
                protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
                {
                    GPResult result = new GPResult();
                    try
                    {
                        if (m_colorChanged != null)
                        {
                            m_colorChanged(this, new ColorChangeArgs(this.SelectedColor));
                        }
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                        result.ErrorMessage = "OnClosed(...) :- " +
                                              ex.ToString();
                    }
                }
            }
            /// <summary>
            ///	There is no event to tell you that the color popup window has closed, so we
            ///	check our m_oPopupWnd member to see if it is null, if not then we check its
            ///	visiable status.
            /// </summary>
            private void OnCheckStatus(Object myObject, EventArgs myEventArgs)
            {
                GPResult result = new GPResult();
                try
                {
                    // Once the latest drop-down is hidden, the button is unchecked and re-enabled
                    // so the next click can open a new one. While it is visible, or before the
                    // first opening when the field is still null, the tick changes nothing.
                    if (this.m_oPopupWnd != null && !this.m_oPopupWnd.Visible)
                    {
                        this.Checked = false;
                        this.Enabled = true;
                    }
                    result.ErrorCode = GPResult.S_OK;
                }
                catch (Exception ex)
                {
                    result.ErrorCode = GPResult.E_EXCEPTION;
                    result.ErrorMessage = "OnCheckStatus(...) :- " +
                                          ex.ToString();
                }
            }
        }
    }
}
