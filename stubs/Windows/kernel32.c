/* Stand-in for Windows' kernel32.dll, built into kernel32.dll.so for Linux: only the
   functions that RvBatchTransmit's jobs reach. */
#define _GNU_SOURCE
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}
