/*
 * Stand-in for the Windows API on Linux (Mono runs of the suite).
 *
 * The code keeps its real [DllImport("kernel32.dll")], user32, gdi32, winspool declarations;
 * stubs/dllmap.config maps those DLL names onto this library. Each function does the plain
 * thing Linux has, or answers as Windows does when the thing is absent. This file is not
 * part of the product.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <wctype.h>
#include <unistd.h>
#include <sys/syscall.h>

/* kernel32 GetCurrentThreadId: the native id of the calling thread. */
uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}

/* winspool: no printer driver is installed here, so every printer name is unknown (-1). */
int DocumentPropertiesW(void *hWnd, void *hPrinter, const uint16_t *pDeviceName,
                        void *pDevModeOutput, void *pDevModeInput, int fMode)
{
    return -1;
}

int DeviceCapabilitiesW(const uint16_t *pDevice, const uint16_t *pPort, short fwCapability,
                        void *pOutput, void *pDevMode)
{
    return -1;
}

/* gdi32/user32 device contexts: there is no display or printer device, so none is opened. */
void *CreateDCW(const uint16_t *pDriver, const uint16_t *pDevice, const uint16_t *pOutput,
                const void *pDevMode)
{
    return 0;
}

int DeleteDC(void *hDC) { return 0; }
void *GetDC(void *hWnd) { return 0; }
int ReleaseDC(void *hWnd, void *hDC) { return 0; }
int GetDeviceCaps(void *hDC, int nIndex) { return 0; }

/* winspool GetPrinterDriverDirectoryW: there is no driver directory here. */
int GetPrinterDriverDirectoryW(const uint16_t *pName, const uint16_t *pEnvironment, int Level,
                               uint16_t *pDriverDirectory, int cbBuf, int *pcbNeeded)
{
    return 0;
}

/* winspool SetDefaultPrinterW: there is no such printer here. */
int SetDefaultPrinterW(const uint16_t *pszPrinter) { return 0; }
/* No spooler here: no printer opens. */
int OpenPrinterW(const uint16_t *pPrinterName, void **phPrinter, void *pDefault) { if (phPrinter) *phPrinter = 0; return 0; }
int StartDocPrinterW(void *hPrinter, int Level, void *pDocInfo) { return 0; }
int WritePrinter(void *hPrinter, const void *pBuf, int cbBuf, int *pcWritten) { if (pcWritten) *pcWritten = 0; return 0; }
int EndDocPrinter(void *hPrinter) { return 0; }
int ClosePrinter(void *hPrinter) { return 0; }

/* user32 windows of other programs: none exists here, so none is found or reached. */
void *FindWindowW(const uint16_t *lpClassName, const uint16_t *lpWindowName) { return 0; }
int PostMessageW(void *hWnd, uint32_t Msg, uintptr_t wParam, uintptr_t lParam) { return 0; }
intptr_t SendMessageW(void *hWnd, uint32_t Msg, uintptr_t wParam, intptr_t lParam) { return 0; }
void *GetForegroundWindow(void) { return 0; }
uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *lpdwProcessId)
{
    if (lpdwProcessId)
        *lpdwProcessId = 0;
    return 0;
}
int AttachThreadInput(uint32_t idAttach, uint32_t idAttachTo, int fAttach) { return 0; }
int SetForegroundWindow(void *hWnd) { return 0; }
void *SetFocus(void *hWnd) { return 0; }
int AllowSetForegroundWindow(uint32_t dwProcessId) { return 1; }
/* No window here, so no system menu to add to. */
void *GetSystemMenu(void *hWnd, int bRevert) { return 0; }
int InsertMenuW(void *hMenu, uint32_t uPosition, uint32_t uFlags, uintptr_t uIDNewItem, const uint16_t *lpNewItem) { return 0; }

/* kernel32 lstrcmpiW: case-insensitive comparison of two UTF-16 strings. */
int lstrcmpiW(const uint16_t *lpString1, const uint16_t *lpString2)
{
    if (!lpString1 || !lpString2)
        return lpString1 ? 1 : (lpString2 ? -1 : 0);
    for (;; lpString1++, lpString2++) {
        wint_t c1 = towlower(*lpString1), c2 = towlower(*lpString2);
        if (c1 != c2)
            return c1 < c2 ? -1 : 1;
        if (!c1)
            return 0;
    }
}
