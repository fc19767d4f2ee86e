/*
 * Matches the Win32 window procedure signature for message callbacks.
 */
using System;

namespace MSAPI
{
    public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}
