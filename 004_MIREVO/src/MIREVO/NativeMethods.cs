using System;
using System.Runtime.InteropServices;

namespace MIREVO
{
    /// <summary>
    /// Windows API functions the suite calls.
    /// </summary>
    public static class NativeMethods
    {
        public enum DeviceCapabilitiesFlags : short
        {
            DC_PAPERS = 2,
            DC_DUPLEX = 7,
            DC_COPIES = 18,
            DC_ORIENTATION = 17,
            DC_COLLATE = 22,
            DC_COLORDEVICE = 32
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "DocumentPropertiesW", SetLastError = true)]
        public static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string strDeviceName,
                                                    IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "DeviceCapabilitiesW", SetLastError = true)]
        public static extern int DeviceCapabilities(string strDevice, string strPort, DeviceCapabilitiesFlags fwCapability,
                                                    IntPtr pOutput, IntPtr pDevMode);
    }
}
