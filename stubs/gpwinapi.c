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
