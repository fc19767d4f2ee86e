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
