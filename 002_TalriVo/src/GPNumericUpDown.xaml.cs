/*
 * Edits a whole number from 1 to 999. Keystrokes are filtered before they reach the text, arrow
 * keys and the rbUp/rbDown handlers step the stored _Value, and losing focus runs GetCopies to
 * parse, clamp and write the value back. Because of this, the text can run ahead of _Value while
 * the user types. The hover and focus handlers swap the content host's background between white
 * and a gradient brush.
 */
namespace TalriVo {
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Globalization;
    using MIREVO;
    using TalriVo.Properties;

    /// <summary>
    /// Interaction logic for GPNumericUpDown.xaml
    /// </summary>
    public sealed partial class GPNumericUpDown : UserControl {

        #region Constructor(s)
        public GPNumericUpDown() {
            InitializeComponent();
            txtNumber.PreviewTextInput += new TextCompositionEventHandler(txtNumber_PreviewTextInput);
            txtNumber.PreviewKeyDown += new KeyEventHandler(txtNumber_PreviewKeyDown);
            txtNumber.LostFocus += new RoutedEventHandler(txtNumber_LostFocus);
            txtNumber.Loaded += new RoutedEventHandler(txtNumber_Loaded);

            txtNumber.MouseEnter += new System.Windows.Input.MouseEventHandler(txtNumber_MouseEnter);
            txtNumber.MouseLeave += new System.Windows.Input.MouseEventHandler(txtNumber_MouseLeave);
            txtNumber.GotFocus += new RoutedEventHandler(txtNumber_GotFocus);
        }

        /// <summary>
        /// The template's PART_ContentHost only exists once the template is applied, so it is
        /// looked up here; the mouse and focus handlers below use _Viewer and so rely on Loaded
        /// having run first.
        /// </summary>
        private void txtNumber_Loaded(object sender, RoutedEventArgs e) {
            ControlTemplate templ = txtNumber.Template;
            _Viewer = templ.FindName("PART_ContentHost", txtNumber) as ScrollViewer;
            _BackgroundBrush = FindName("BulgedBorderBrush") as LinearGradientBrush;
        }
        #endregion

        #region Private method(s)
        private void txtNumber_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            // A focused box stays white when the pointer leaves; the gradient only comes back on
            // LostFocus.
            if (!txtNumber.IsFocused) {
                _Viewer.Background = _BackgroundBrush;
            }
        }

        private void txtNumber_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            _Viewer.Background = Brushes.White;
        }

        private void txtNumber_GotFocus(object sender, RoutedEventArgs e) {
            _Viewer.Background = Brushes.White;
        }

        private void txtNumber_LostFocus(object sender, RoutedEventArgs e) {

            // Commits whatever was typed, clamped into range, and shows the resulting value.
            uint copies;
            // GetCopies sets _Value, and rewriting the box afterwards also corrects text it leaves
            // alone, so a typed "0" is shown as "1".
            GetCopies(out copies);
            txtNumber.Text = _Value.ToString(CultureInfo.InvariantCulture);
            
            _Viewer.Background = _BackgroundBrush;
        }

        private void txtNumber_PreviewKeyDown(object sender, KeyEventArgs e) {

            if (Key.Up == e.Key) {
                IncreaseValue();
                e.Handled = true;
            }
            if (Key.Down == e.Key) {
                DecreaseValue();
                e.Handled = true;
            }

            if (Key.Space == e.Key) {
                e.Handled = true;
            }
        }

        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            try {
                uint _TempValue;

                // Each input chunk must parse as an unsigned integer, so "7" passes while "a" or
                // "-" is dropped.
                if (false == uint.TryParse(e.Text, out _TempValue)) {
                    e.Handled = true;
                }

                // With _MaxValue at 999 the limit is three characters: typing into "123" is
                // refused unless text is selected, in which case the digit replaces the selection.
                if (_MaxValue.ToString(CultureInfo.InvariantCulture).Length == txtNumber.Text.Length && 0 == txtNumber.SelectedText.Length) {
                    e.Handled = true;
                }
            } catch (Exception ex) {
                GPResult.LogException("txtNumber_PreviewTextInput(...) :- " + ex.ToString());
            }
        }

        private void rbUp_Click(object sender, RoutedEventArgs e) {
            IncreaseValue();
        }

        private void rbDown_Click(object sender, RoutedEventArgs e) {
            DecreaseValue();
        }

        /// <summary>
        /// Any command bound to this handler in the markup is reported as unavailable and the query
        /// is marked handled, so the box never runs it.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            e.Handled = true;
        }
        #endregion

        #region Public method(s)
        public void GetCopies(out uint nCopies) {
            nCopies = 1;
            try {
                if (string.IsNullOrEmpty(txtNumber.Text))
                    _Value = 1;
                else {
                    try {
                        // Convert.ToUInt32 throws on non-numeric text or values above
                        // uint.MaxValue such as "4294967296"; leading zeros are accepted, so "007"
                        // gives 7.
                        uint _Temp = System.Convert.ToUInt32(txtNumber.Text, CultureInfo.InvariantCulture);
                        if (_MaxValue < _Temp) {
                            _Value = _MaxValue;
                            txtNumber.Text = _Value.ToString(CultureInfo.InvariantCulture);
                        } else if (0 == _Temp) { 
                            _Value = 1;
                        }
                        else
                            _Value = _Temp;
                    } catch (Exception) {
                        // On a parse failure _Value keeps its last good value and the box is reset
                        // to show it.
                        txtNumber.Text = _Value.ToString(CultureInfo.InvariantCulture);
                    } 
                    nCopies = _Value;
                }
            } catch (Exception e) {
                GPResult.LogException("GetCopies(...) :- " + e.ToString());
            }
        }

        public void IncreaseValue() {
            // Steps from the committed _Value, not from digits typed since the last commit; at 999
            // nothing happens.
            if (_MaxValue == _Value) return;
            _Value++;
            txtNumber.Text = _Value.ToString(CultureInfo.InvariantCulture);
        }

        public void DecreaseValue() {
            if (_MinValue == _Value) return;
            _Value--;
            txtNumber.Text = _Value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Private Members(s)

        private uint _Value = _MinValue;
        private ScrollViewer _Viewer;
        private LinearGradientBrush _BackgroundBrush;

        #endregion

        #region Constant(s)
        const uint _MaxValue = 999;
        const uint _MinValue = 1;
        #endregion
    }
}
