/*
 * Window used as an extension panel of a save dialog: on construction it sets the label of its
 * checkbox from a localized resource string, and on load it paints its background with the system
 * control colour. Its IWindowExt properties only store the hosting HwndSource and the parent
 * dialog, for other code to set and read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GPPreviewCode
{
    /// <summary>
    /// Interaction logic for GPExtendedSaveDailog.xaml
    /// </summary>
    public partial class GPExtendedSaveDailog : Window,IWindowExt
    {
        private HwndSource _source;
        private IFileDlgExt _parentDlg;

        /// <summary>
        /// Contrsutor
        /// </summary>
        public GPExtendedSaveDailog()
        {
            // InitializeComponent creates the XAML elements, so m_chkbOpen is only usable after
            // this call.
            InitializeComponent();
            m_chkbOpen.Content = Properties.GPStringResource.IDS_OPENPDFAFTERSAVING;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Background = SystemColors.ControlBrush;
        }

        #region IWindowExt Members
        /// <summary>
        /// Plain storage with no checks; null is allowed.
        /// </summary>
        public System.Windows.Interop.HwndSource Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public IFileDlgExt ParentDlg
        {
            get { return _parentDlg; }
            set { _parentDlg = value; }
        }
        #endregion
    }
}
