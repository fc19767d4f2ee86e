/*
 * Declares a window-procedure callback delegate, using IntPtr aliases for Win32 handle and
 * message-parameter types.
 */
using System;

namespace MSAPI
{
    using HWND = IntPtr;
    using WPARAM = IntPtr;
    using LPARAM = IntPtr;
    using LRESULT = IntPtr;

    public delegate LRESULT WndProc(HWND hWnd, int msg, WPARAM wParam, LPARAM lParam);
}
