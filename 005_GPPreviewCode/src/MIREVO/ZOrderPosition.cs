/*
 * Values equal the Win32 HWND_TOP, HWND_BOTTOM, HWND_TOPMOST and HWND_NOTOPMOST handles used by
 * SetWindowPos.
 */
namespace MIREVO
{
    public enum ZOrderPosition : int
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2,
    }
}
