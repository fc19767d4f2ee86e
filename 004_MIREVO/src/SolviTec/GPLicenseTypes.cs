using System;
using System.Runtime.InteropServices;
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// The licence record GPLicenseManager stores (encrypted) in the registry; the previous unique
    /// ids follow it in the same blob (PrevUIDCount of them).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GPLICENSEINFO
    {
        public EGPLicenseType LicenseType;
        [MarshalAs(UnmanagedType.U1)]
        public bool TrialExpired;
        public uint NumDaysElapsed;
        public uint PrevUIDCount;
        public uint TrialDays;
        public uint UniqueID;
        /// <summary>
        /// Dates as "dd/MM/yyyy".
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string InstallDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string ExpiryDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string PreviousDay;
    }

    /// <summary>
    /// What a decoded licence key holds.
    /// </summary>
    public class GPLicenseKeyData
    {
        public uint LicenseCount;
        public DateTime LicenseExpiry;
        public string Signature;
        public uint UniqueID;
        public bool IsTrialExtendable;
        public ELicenseType LicenseType;
        public ETrialDuration LicenseDuration;
    }

    /// <summary>
    /// The text encoding of licence keys: Base32 with the digits and the letters other than
    /// i, l, o and u, five bits a character, most significant first, any case.
    /// </summary>
    public class Base32Encoder
    {
        private const string ALPHABET = "0123456789abcdefghjkmnpqrstvwxyz";

        public GPResult Decode(string strEncoded, out byte[] byteDecoded)
        {
            GPResult gpResult = new GPResult();
            byteDecoded = null;
            byte[] byteOut = new byte[strEncoded.Length * 5 / 8];
            int nBits = 0, nBuffer = 0, nIndex = 0;
            foreach (char c in strEncoded.ToLowerInvariant())
            {
                int nValue = ALPHABET.IndexOf(c);
                if (0 > nValue)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Base32 character '" + c + "'.";
                    return gpResult;
                }
                nBuffer = (nBuffer << 5) | nValue;
                nBits += 5;
                if (8 <= nBits)
                {
                    nBits -= 8;
                    byteOut[nIndex++] = (byte)(nBuffer >> nBits);
                }
            }
            byteDecoded = byteOut;
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }
    }

    /// <summary>
    /// Messages to the service dialog (the resident registration and welcome program, a host),
    /// whose window is titled "GP_CALISTENER_TITLE_" + user SID.
    /// </summary>
    public static class SDLGCommunicator
    {
        private const uint WM_APP = 0x8000;
        public const uint WM_SDLG_LICENSE_UPDATE_NOTIFICATION = WM_APP + 5;
        public const uint WM_SDLG_SHOW_WELCOME_SCREEN = WM_APP + 6;

        public static GPResult SendLicenseUpdateNotification()
        {
            return PostToServiceDialog(WM_SDLG_LICENSE_UPDATE_NOTIFICATION);
        }

        public static GPResult InvokeWelcomeScreen()
        {
            return PostToServiceDialog(WM_SDLG_SHOW_WELCOME_SCREEN);
        }

        private static GPResult PostToServiceDialog(uint unMsg)
        {
            GPResult gpResult = new GPResult();
            string strUserSID;
            if (GPResult.FAILED(gpResult = SysInfo.GetProcessUserSID(out strUserSID)))
            {
                return gpResult;
            }
            IntPtr hServiceDlg = NativeMethods.FindWindow("GP_CALISTENER_CLASS", "GP_CALISTENER_TITLE_" + strUserSID);
            if (IntPtr.Zero == hServiceDlg || !NativeMethods.PostMessage(hServiceDlg, unMsg, UIntPtr.Zero, UIntPtr.Zero))
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
                gpResult.ErrorMessage = Marshal.GetLastWin32Error() + " - The service dialog window is not reachable.";
                return gpResult;
            }
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }
    }
}
