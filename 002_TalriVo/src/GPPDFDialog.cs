/*
 * Runs a modal PDF dialog in two phases. ShowProgress wraps this control in a lazily built Window
 * showing an animation and the generation text. ShowCompleted queues a switch to the completion
 * text and the Mail, Save and Close buttons, and CloseDialog tears the window down. The caller
 * attaches its own handlers through MailPDF, SavePDF and CancelPDF. The close buttons, Escape and
 * the window's Closed event all funnel into CloseWindow, which raises btnClose's Click so the
 * caller's cancel handler runs.
 */
namespace TalriVo {
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using MIREVO;
    using System.Windows.Threading;
    using TalriVo.Properties;
    using Microsoft.Win32;

    public partial class GPPDFDialog : UserControl, IGPPDFProgressDialog {

        #region Public method(s)
        public GPPDFDialog() {
            InitializeComponent();
            // Pressing either button raises btnClose's Click through CloseWindow, ahead of the
            // button's own click handling.
            btnCloseWindow.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(CloseWindow);
            btnClose.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(CloseWindow);
        }
        #endregion Public method(s)

        #region Public Properties
        public Button MailPDF {  get { return btnMail; } }
        public Button SavePDF { get { return btnSave; } }
        public Button CancelPDF { get { return btnClose; } }
        #endregion Public Properties

        #region Public Methods

        #region IGPPDFProgressDialog implementation(s)
        public GPResult ShowProgress(Window Owner) {
            GPResult _Result = new GPResult();
            try {

                // The window and its handlers are made once per window lifetime; CloseDialog nulls
                // the field so the next call builds a fresh one.
                if (null == m_PDFDialogWindow) {
                    m_PDFDialogWindow = new Window();
                    m_PDFDialogWindow.PreviewKeyDown += new KeyEventHandler(PDFDialogWindow_PreviewKeyDown);
                    m_PDFDialogWindow.Closed += new EventHandler(PDFDialogWindow_Closed);
                    m_PDFDialogWindow.TabIndex = 3;
                }


                ucAnimationControl.Visibility = Visibility.Visible;
                txtTitleDescription.Text = GPStringResource.IDS_PDF_GENERATIONTEXT;
                spButtons.Visibility = Visibility.Hidden;

                m_PDFDialogWindow.Owner = Owner;
                m_PDFDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_PDFDialogWindow.Style = FindResource("WindowStyle") as Style;
                m_PDFDialogWindow.Content = this;
                // ShowDialog runs a nested message loop and returns only when the window closes,
                // so work queued with BeginInvoke, as ShowCompleted does, runs inside that loop;
                // S_OK is set only after closing.
                m_PDFDialogWindow.ShowDialog();  

                _Result.ErrorCode = GPResult.S_OK;
            } catch (System.Exception _Exc) {
                _Result.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("ShowProgress(...):" + _Exc.ToString());
            }
            return _Result;
        }


        public GPResult ShowCompleted(Window Owner) {
            GPResult _Result = new GPResult(string.Empty, GPResult.S_OK);

            try {
                // BeginInvoke queues the update on the control's dispatcher and returns at once,
                // so S_OK here means only that it was queued, and the GPResult of
                // ShowDialogAnimationCompleted does not reach the caller.
                this.Dispatcher.BeginInvoke(new ProgressDialogDelegate(ShowDialogAnimationCompleted), DispatcherPriority.Normal, Owner);
            } catch (Exception _e) {
                _Result.ErrorCode = GPResult.E_EXCEPTION;
                _Result.ErrorMessage = "ShowCompleted(...) :- " + _e.ToString();
            }

            return _Result;
        }

        public GPResult CloseDialog() {
            GPResult _Result = new GPResult(string.Empty, GPResult.S_OK);
            try {
                // Detaching Closed before Close keeps this close from calling CloseWindow and
                // raising btnClose's Click again; removal with a new delegate works because
                // delegates compare by target and method.
                m_PDFDialogWindow.PreviewKeyDown -= new KeyEventHandler(PDFDialogWindow_PreviewKeyDown);
                m_PDFDialogWindow.Closed -= new EventHandler(PDFDialogWindow_Closed);

                m_PDFDialogWindow.Close();
                // Clearing Content detaches this control from the old window so it can become the
                // content of the next one.
                m_PDFDialogWindow.Content = null;
                m_PDFDialogWindow = null;

            } catch (Exception _e) {
                _Result.ErrorCode = GPResult.E_EXCEPTION;
                _Result.ErrorMessage = "CloseDialog(...) :- " + _e.ToString();
            }
            return _Result;
        }
        #endregion  IGPPDFProgressDialog implementation(s)

        #endregion

        #region Private Methods

        private GPResult ShowDialogAnimationCompleted(Window Owner) {
            GPResult _Result = new GPResult();

            try {
                ucAnimationControl.Visibility = Visibility.Hidden;
                txtTitleDescription.Text = GPStringResource.IDS_PDF_COMPLETIONTEXT;
                txtTitleDescription.Visibility = Visibility.Visible;
                
                // Registry.GetValue returns null when the key is missing, which ?? catches, and
                // the third argument when the key has no default value, so "default mail client"
                // is used in both cases.
                object _RegValue = Registry.GetValue("HKEY_LOCAL_MACHINE" + "\\SOFTWARE\\Clients\\Mail", "", "default mail client") ?? "default mail client";
                string sMessage = string.Format(GPStringResource.IDS_TOOLBARPDFTOOLS_MAILPDF_TEXT, _RegValue.ToString());  
                // The text block lives inside btnMail's template, so it is looked up there; if the
                // template is not applied the lookup yields null and the text is left unchanged.
                TextBlock _txtMail = btnMail.Template.FindName("txtMailText", btnMail) as TextBlock;
                if(null != _txtMail)
                     _txtMail.Text = sMessage;

                spButtons.Visibility = Visibility.Visible;

                ucAnimationControl.Dispose();
                _Result.ErrorCode = GPResult.S_OK;
            } catch (System.Exception _Exc) {
                _Result.ErrorCode = GPResult.E_EXCEPTION;
                _Result.ErrorMessage = "ShowDialogAnimationCompleted(...) :- " + _Exc.ToString();
            }
            return _Result;
        }

        private void CloseWindow(object sender, RoutedEventArgs e) {
            try {
                // Raising Click lets the handlers attached through CancelPDF run for every close
                // path; the arguments passed in are ignored and may be null.
                btnClose.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, btnClose));
            } catch (Exception _Exc) {
                GPResult.LogException("CloseWindow(...): " + _Exc.ToString());
            }
        }

        private void DragDialogWindow(object sender, MouseButtonEventArgs e) {
            try {
                // DragMove needs the left mouse button to be down; otherwise it throws and the
                // exception is only logged.
                if (null != m_PDFDialogWindow)
                    m_PDFDialogWindow.DragMove();
            } catch (Exception _Exc) {
                GPResult.LogException("DragDialogWindow(...): " + _Exc.ToString());
            }
        }

        private void PDFDialogWindow_Closed(object sender, EventArgs e) {
            try {
                CloseWindow(sender, null);
            } catch (Exception _Exc) {
                GPResult.LogException("PDFDialogWindow_Closed(...): " + _Exc.ToString());
            }
        }

        private void PDFDialogWindow_PreviewKeyDown(object sender, KeyEventArgs e) {
            try {
                //By Pass : If Esc is pressed then close the dialog
                if (Key.Escape == e.Key) {
                    CloseWindow(sender, e);
                }

                // Elements with no tab index set report int.MaxValue and get no arrow handling; a
                // source that is not a UIElement makes GetTabIndex throw, which is logged.
                int nTabIndex = KeyboardNavigation.GetTabIndex(e.OriginalSource as UIElement);

                //Navigate between the buttons in case of Right & Left Arrows.
                if (3 == nTabIndex) {
                    if (Key.Right == e.Key || Key.Down == e.Key) {
                        btnMail.Focus();
                        e.Handled = true;
                    }
                }

                if (3 == nTabIndex) {
                    if (Key.Left == e.Key || Key.Up == e.Key) {
                        btnClose.Focus();
                        e.Handled = true;
                    }
                }

                // For indices 0 to 2 only Left and Right move focus, cycling: 0 goes left to
                // btnClose and right to btnSave, 1 left to btnMail and right to btnClose, 2 left
                // to btnSave and right to btnMail.
                if (0 == nTabIndex) {
                    if ( Key.Left == e.Key ) {
                        btnClose.Focus();
                        e.Handled = true;
                    }
                }

                if (1 == nTabIndex) {
                    if (Key.Left == e.Key) {
                        btnMail.Focus();
                        e.Handled = true;
                    }
                }

                if (2 == nTabIndex) {
                    if (Key.Left == e.Key) {
                        btnSave.Focus();
                        e.Handled = true;
                    }               
                }

                if (0 == nTabIndex) {
                    if (Key.Right == e.Key) {
                        btnSave.Focus();
                        e.Handled = true;
                    }
                }

                if (1 == nTabIndex) {
                    if (Key.Right == e.Key) {
                        btnClose.Focus();
                        e.Handled = true;
                    }
                }

                if (2 == nTabIndex) {
                    if (Key.Right == e.Key) {
                        btnMail.Focus();
                        e.Handled = true;
                    }
                }

            } catch (Exception _Exc) {
                GPResult.LogException("PDFDialogWindow_PreviewKeyDown(...): " + _Exc.ToString());
            }
        }

        #endregion Private Methods

        #region Private members
        private Window m_PDFDialogWindow = null;
        #endregion Private Members

        #region Delegates
        private delegate GPResult ProgressDialogDelegate(Window Owner);
        #endregion Delegates
    }
}
