/*
 * Follows the field order of the Win32 WINDOWINFO struct used by GetWindowInfo, which expects
 * cbSize to hold the struct's byte size.
 */
using System.Runtime.InteropServices;

namespace MIREVO
{
    [StructLayout(LayoutKind.Sequential)]    
	public struct WINDOWINFO 
	{
		 uint cbSize;
		 RECT rcWindow;
		 RECT rcClient;
		 uint dwStyle;
		 uint dwExStyle;
		 uint dwWindowStatus;
		 uint cxWindowBorders;
		 uint cyWindowBorders;
		 ushort atomWindowType;
		 ushort wCreatorVersion;
	};
}
