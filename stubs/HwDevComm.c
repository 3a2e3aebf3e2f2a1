/* Stand-in for the face-recognition attendance device's native library (HwDevComm.dll),
 * for running MachineConnectivity.ExecuteCommad where there is no device.
 * Own code written from its callers. HwDev_Execute hands back the command it received
 * as the reply, NUL-terminated; HwDev_Finish frees that reply. */
#include <stdlib.h>
#include <string.h>

typedef int (*CallBack)(unsigned int nTotal, unsigned int nDone);

int HwDev_Execute(const char *pDevInfoBuf, int nDevInfoLen, const char *pSendBuf, int nSendLen,
                  char **pRecvBuf, unsigned int *pRecvLen, CallBack pFuncTotalDone)
{
    char *reply = malloc(nSendLen + 1);
    if (reply == NULL)
        return -1;
    memcpy(reply, pSendBuf, nSendLen);
    reply[nSendLen] = '\0';
    if (pFuncTotalDone != NULL)
        pFuncTotalDone(nSendLen, nSendLen);
    *pRecvBuf = reply;
    *pRecvLen = nSendLen;
    return 0;
}

int HwDev_Finish(char **pRecvBuf)
{
    free(*pRecvBuf);
    *pRecvBuf = NULL;
    return 0;
}
