/*
 * Sends a text command to a device through the native HwDevComm library and returns its text
 * reply. ExecuteCommad encodes the command and copies it into a block from GlobalAlloc and
 * GlobalLock. It then calls HwDev_Execute with the device descriptor and that block, copies the
 * native reply into a managed string, and hands the reply buffer back through HwDev_Finish. The
 * send block is unlocked and freed in finally, and BeCalled can serve as the progress callback.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace NorvaLia
{
    public class MachineConnectivity
    {
        // use to locate HwDevcomm.dll to use.
        public const string HwDevCommDLL = "HwDevComm.dll";
        public const string HDCP_UtilsDLL = "HDCP_Utils.dll";

        [System.Runtime.InteropServices.DllImport(HwDevCommDLL, EntryPoint = "HwDev_Execute", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int HwDev_Execute(String pDevInfoBuf, int nDevInfoLen, IntPtr pSendBuf, int nSendLen, ref IntPtr pRecvBuf, ref uint pRecvLen, CallBack pFuncTotalDone);

        [System.Runtime.InteropServices.DllImport(HwDevCommDLL, EntryPoint = "HwDev_Finish", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int HwDev_Finish(ref IntPtr pRecvBuf);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GlobalAlloc")]
        public static extern IntPtr GlobalAlloc(int uFlags, int dwBytes);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
        public static extern IntPtr GlobalFree(IntPtr hMem);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        /// <summary>
        /// Returns -1 when the send block cannot be allocated or locked, otherwise HwDev_Execute's
        /// own return code. The lengths passed on are pDevInfoBuf.Length and the encoded byte
        /// count. Any exception is printed and rethrown as OperationCanceledException carrying only
        /// the original message.
        /// </summary>
        public int ExecuteCommad(String pDevInfoBuf, int nDevInfoLen, String pSendBuf, int nSendLen, ref String pRecvBuf, ref uint pRecvLen, CallBack pFuncTotalDone)
        {
            int retMachineConnect = 0;
            byte[] tmpBuf = null;
            IntPtr hMem = IntPtr.Zero;
            IntPtr recvBuf = IntPtr.Zero;

            try
            {
                tmpBuf = System.Text.Encoding.Default.GetBytes(pSendBuf);
                int sndLen = tmpBuf.Length;
                // Flag 0 requests fixed memory, so GlobalLock returns the same address; the bytes
                // get no terminating zero because their length is passed explicitly.
                hMem = GlobalAlloc(0, sndLen);

                if (hMem == IntPtr.Zero)
                    return -1;

                hMem = GlobalLock(hMem);

                if (hMem == IntPtr.Zero)
                    return -1;

                Marshal.Copy(tmpBuf, 0, hMem, sndLen);

                retMachineConnect = HwDev_Execute(pDevInfoBuf, pDevInfoBuf.Length, hMem, sndLen, ref recvBuf, ref pRecvLen, pFuncTotalDone);

                // The reply is read up to its first zero byte and must be copied before
                // HwDev_Finish releases recvBuf; a zero recvBuf gives a null pRecvBuf.
                pRecvBuf = Marshal.PtrToStringAnsi(recvBuf);

                HwDev_Finish(ref recvBuf);
            }
            catch (Exception e)
            {
                retMachineConnect = -1;
                Console.Write(e.ToString());
                throw new OperationCanceledException(e.Message);
            }
            finally
            {
                // Also runs after the early -1 returns, when hMem may still be zero.
                GlobalUnlock(hMem);
                GlobalFree(hMem);
                tmpBuf = null;
            }
            return retMachineConnect;
        }

        /// <summary>
        /// Always returns 0; has the CallBack signature, so it can be passed as pFuncTotalDone.
        /// </summary>
        public int BeCalled(uint nTotal, uint nDone)
        {
            return 0;
        }
    }
}
