using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace GPPreviewCode
{
    /// <summary>
    /// Icon shown by GPMessageBox.
    /// </summary>
    public enum GPMessageBoxImage
    {
        Exclamation,
        Question
    }

    /// <summary>
    /// The application's message box: text, caption, an icon, OK / OK-Cancel / Yes-No buttons and
    /// an optional "do not show again" check box, which the caller reads after ShowDialog.
    /// </summary>
    public partial class GPMessageBox : Window
    {
        /// <summary>
        /// True only when the dialog was closed with OK (or Yes).
        /// </summary>
        bool _bIsOK = false;

        public GPMessageBox(string strText, string strCaption, GPMessageBoxButton eButton, bool bShowCheckBox, GPMessageBoxImage eImage)
        {
            InitializeComponent();
            Title = strCaption;
            txtMsg.Text = strText;
            tbCheckBoxContent.Text = Properties.GPStringResource.IDS_GPMESSAGEBOX_CHECKBOX_TEXT;
            gridCheckBox.Visibility = bShowCheckBox ? Visibility.Visible : Visibility.Collapsed;

            System.Drawing.Icon icon = (GPMessageBoxImage.Question == eImage) ? System.Drawing.SystemIcons.Question
                                                                              : System.Drawing.SystemIcons.Exclamation;
            imageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (GPMessageBoxButton.YesNo == eButton)
            {
                btnOK.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_YES_CONTENT;
                btnCancel.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_NO_CONTENT;
            }
            else
            {
                btnOK.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_OK_CONTENT;
                btnCancel.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_CANCEL_CONTENT;
                btnCancel.Visibility = (GPMessageBoxButton.OKCancel == eButton) ? Visibility.Visible : Visibility.Collapsed;
            }
            btnOK.Click += new RoutedEventHandler(OnbtnOK_Click);
        }

        public bool IsOK
        {
            get { return _bIsOK; }
        }

        private void OnbtnOK_Click(object sender, RoutedEventArgs e)
        {
            _bIsOK = true;
            this.Close();
        }
    }
}
