/*
 * Declares Windows entry points for printer work through winspool.drv (capabilities, device modes,
 * driver folder, default printer, raw print jobs) and for window handling through user32 (finding,
 * messaging, foreground and focus, system menu). Each string-taking import names its W entry point
 * and uses Unicode, so strings marshal as UTF-16. Where SetLastError is set, a caller can read
 * Marshal.GetLastWin32Error right after a failed call. A raw job uses one handle through
 * OpenPrinter, StartDocPrinter, WritePrinter as often as needed, EndDocPrinter, then ClosePrinter.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MIREVO
{
    /// <summary>
    /// Windows API functions the suite calls.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// DeviceCapabilities query codes. DC_DUPLEX, DC_COLLATE and DC_COLORDEVICE answer 1 for
        /// yes. DC_PAPERS fills an array of 16-bit paper codes, and with a zero output pointer it
        /// returns only their count.
        /// </summary>
        public enum DeviceCapabilitiesFlags : short
        {
            DC_PAPERS = 2,
            DC_DUPLEX = 7,
            DC_COPIES = 18,
            DC_ORIENTATION = 17,
            DC_COLLATE = 22,
            DC_COLORDEVICE = 32
        }

        /// <summary>
        /// With fMode 0, this returns the byte size that the full device mode needs, public part
        /// plus the driver's private bytes. A caller allocates that much before a second call with
        /// the input or output buffer flags.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "DocumentPropertiesW", SetLastError = true)]
        public static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string strDeviceName,
                                                    IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "DeviceCapabilitiesW", SetLastError = true)]
        public static extern int DeviceCapabilities(string strDevice, string strPort, DeviceCapabilitiesFlags fwCapability,
                                                    IntPtr pOutput, IntPtr pDevMode);

        /// <summary>
        /// cbBuf and pcbNeeded count bytes, but the builder's capacity counts UTF-16 characters, so
        /// a capacity of 260 characters goes with a cbBuf of 520.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "GetPrinterDriverDirectoryW", SetLastError = true)]
        public static extern bool GetPrinterDriverDirectory(string strServerName, string strEnvironment, int nLevel,
                                                            StringBuilder sbDriverDirectory, int cbBuf, ref int pcbNeeded);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindWindowW", SetLastError = true)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "PostMessageW", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint unMsg, UIntPtr wParam, UIntPtr lParam);

        /// <summary>
        /// Unlike PostMessage, this waits until the target window has handled the message, and it
        /// does not set the last error.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint unMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "SetDefaultPrinterW", SetLastError = true)]
        public static extern bool SetDefaultPrinter(string strPrinterName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(HandleRef hWnd, out int nProcessId);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// Joins the input state of two threads so that focus and foreground calls act across them;
        /// a second call with fAttach false undoes it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool AllowSetForegroundWindow(int nProcessId);

        /// <summary>
        /// With bRevert false, this returns the window's own copy of its system menu, which
        /// InsertMenu can then change.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "InsertMenuW")]
        public static extern bool InsertMenu(IntPtr hMenu, int nPosition, uint unFlags, uint unIDNewItem, string strNewItem);

        /// <summary>
        /// DOC_INFO_1 of StartDocPrinter: a null output file prints, a path prints to that file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DOC_INFO_1
        {
            public string pDocName;
            public string pOutputFile;
            public string pDatatype;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "OpenPrinterW", SetLastError = true)]
        public static extern bool OpenPrinter(string strPrinterName, out IntPtr hPrinter, IntPtr pDefault);

        /// <summary>
        /// Level 1 means docInfo is a DOC_INFO_1. The call returns the job id, or 0 on failure.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "StartDocPrinterW", SetLastError = true)]
        public static extern int StartDocPrinter(IntPtr hPrinter, int nLevel, ref DOC_INFO_1 docInfo);

        /// <summary>
        /// nWritten can come back below nCount, so a caller compares the two.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool WritePrinter(IntPtr hPrinter, byte[] byBuffer, int nCount, out int nWritten);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Returns 0 for strings equal apart from case, otherwise a negative or positive value for
        /// their order.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int lstrcmpiW(string strString1, string strString2);
    }

    /// <summary>
    /// InsertMenu flags.
    /// </summary>
    public enum MenuFlags : uint
    {
        MF_STRING = 0x00000000,
        /// <summary>
        /// MF_BYPOSITION makes nPosition a zero-based position rather than a command id. MF_STRING
        /// is zero, so OR-ing it in only marks the item as text.
        /// </summary>
        MF_BYPOSITION = 0x00000400
    }
}
