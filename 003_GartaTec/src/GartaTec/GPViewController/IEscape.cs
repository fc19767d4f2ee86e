using System;
using System.Runtime.InteropServices;
using GartaTec.GPView;
using GartaTec.GPViewData;
using MIREVO;

namespace GartaTec.GPViewController
{
    /// <summary>
    /// Sends an escape to a handler (the controller or a view) by its ID.
    /// </summary>
    public interface IEscape
    {
        GPResult Escape(Int32 nEscHandlerID, Int32 nEscid, Object Data);
    }

    public interface IEscCallback
    {
        GPResult OnEscape(Int32 EscID, Object Data);
    }

    public interface IView
    {
        GPResult Activate();
        GPResult DeActivate();
    }

    /// <summary>
    /// The views of the settings window, one slot each in the controller.
    /// </summary>
    public enum EGPViews
    {
        eGeneralView,
        eAboutView,
        eLicenseView
    }

    public struct TabsData
    {
        public SettingsView m_SettingsView;
        public ViewData m_ViewData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr PointerData;
        public int cb;
        public IntPtr Data;
    }

    public enum EConfigMessages : uint
    {
        WM_COPYDATA = 0x004A
    }

    public enum WindowsMessage : uint
    {
        WM_CLOSE = 0x0010
    }
}
