using System;
using System.Windows;

namespace GPPreviewCode
{
    /// <summary>
    /// The common Save dialog with an add-on window of the caller's (ChildWnd, e.g. the "open the
    /// PDF after saving" option) shown beside it while it is open.
    /// </summary>
    public class SaveFileDialog<T> : IFileDlgExt where T : Window, IWindowExt, new()
    {
        private readonly Microsoft.Win32.SaveFileDialog _saveFileDialog = new Microsoft.Win32.SaveFileDialog();
        private readonly T _childWnd = new T();

        public SaveFileDialog(bool bShowInTaskbar)
        {
            _childWnd.ShowInTaskbar = bShowInTaskbar;
            _childWnd.SizeToContent = SizeToContent.WidthAndHeight;
            _childWnd.WindowStyle = WindowStyle.ToolWindow;
            _childWnd.ParentDlg = this;
            FileDlgStartLocation = AddonWindowLocation.BottomRight;
            FileDlgEnableOkBtn = true;
        }

        public T ChildWnd { get { return _childWnd; } }

        public string DefaultExt { get { return _saveFileDialog.DefaultExt; } set { _saveFileDialog.DefaultExt = value; } }
        public bool AddExtension { get { return _saveFileDialog.AddExtension; } set { _saveFileDialog.AddExtension = value; } }
        public bool ValidateNames { get { return _saveFileDialog.ValidateNames; } set { _saveFileDialog.ValidateNames = value; } }
        public string Filter { get { return _saveFileDialog.Filter; } set { _saveFileDialog.Filter = value; } }
        public string Title { get { return _saveFileDialog.Title; } set { _saveFileDialog.Title = value; } }
        public string InitialDirectory { get { return _saveFileDialog.InitialDirectory; } set { _saveFileDialog.InitialDirectory = value; } }
        public bool OverwritePrompt { get { return _saveFileDialog.OverwritePrompt; } set { _saveFileDialog.OverwritePrompt = value; } }
        public string FileName { get { return _saveFileDialog.FileName; } set { _saveFileDialog.FileName = value; } }

        /// <summary>
        /// Shows the add-on window at FileDlgStartLocation of the work area, then the dialog,
        /// owned by the window that was active: the add-on is shown without activation, so the
        /// dialog does not take it as its owner and disable it.
        /// </summary>
        public bool? ShowDialog()
        {
            Window owner = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsActive)
                    owner = window;
            }
            Rect rectWorkArea = SystemParameters.WorkArea;
            _childWnd.WindowStartupLocation = WindowStartupLocation.Manual;
            _childWnd.ShowActivated = false;
            _childWnd.Show();
            _childWnd.Left = (AddonWindowLocation.Bottom == FileDlgStartLocation) ? rectWorkArea.Left : rectWorkArea.Right - _childWnd.ActualWidth;
            _childWnd.Top = (AddonWindowLocation.Right == FileDlgStartLocation) ? rectWorkArea.Top : rectWorkArea.Bottom - _childWnd.ActualHeight;
            try
            {
                return _saveFileDialog.ShowDialog(owner);
            }
            finally
            {
                _childWnd.Hide();
            }
        }

        #region IFileDlgExt
        public AddonWindowLocation FileDlgStartLocation { get; set; }
        public string FileDlgOkCaption { get; set; }
        public bool FileDlgEnableOkBtn { get; set; }
        public bool FixedSize { get; set; }

        public IntPtr Handle
        {
            get { return (null == _childWnd.Source) ? IntPtr.Zero : _childWnd.Source.Handle; }
        }
        #endregion
    }
}
