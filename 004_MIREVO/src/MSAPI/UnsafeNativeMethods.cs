/*
 * Declares GDI and user32 calls for reading device-context metrics such as pixels per inch. A DC
 * from GetDC goes back through ReleaseDC, and one from CreateDC through DeleteDC.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAPI
{
    /// <summary>
    /// Windows GDI and user32 functions called without a permission demand.
    /// </summary>
    public static class UnsafeNativeMethods
    {
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(HandleRef hDC, int nIndex);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        /// <summary>
        /// Given the WINSPOOL driver name and a printer name, this makes a printer DC; a zero
        /// device mode uses the printer's defaults.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateDCW")]
        public static extern IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pDevMode);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hDC);
    }
}
