/* Stand-in for kernel32.dll's global-memory calls that MachineConnectivity makes, for Mono
 * off Windows: a block is plain heap memory, and locking it gives back the same address. */
#include <stdlib.h>

void *GlobalAlloc(int uFlags, int dwBytes)
{
    return malloc(dwBytes);
}

void *GlobalLock(void *hMem)
{
    return hMem;
}

int GlobalUnlock(void *hMem)
{
    return 0;
}

void *GlobalFree(void *hMem)
{
    free(hMem);
    return NULL;
}
