/*
 * Declares two interfaces for bridging WPF and Win32 windows. IWindowExt pairs an HwndSource,
 * which hosts WPF content in a Win32 window, with an IFileDlgExt parent. IFileDlgExt is an
 * IWin32Window, so it exposes a Handle, and its settable properties hold a start location, an OK
 * caption, an OK-enabled flag and a fixed-size flag.
 */
using System.Windows.Interop;

namespace GPPreviewCode
{
    public interface IWindowExt
    {
        HwndSource Source
        {
            get;
            set;
        }

        IFileDlgExt ParentDlg
        {
            get;
            set;
        }
    }

    public interface IFileDlgExt : System.Windows.Interop.IWin32Window
    {
        AddonWindowLocation FileDlgStartLocation
        {
            get;
            set;
        }

        string FileDlgOkCaption
        {
            get;
            set;
        }

        bool FileDlgEnableOkBtn
        {
            get;
            set;
        }

        bool FixedSize
        {
            get;
            set;
        }

    }
}
