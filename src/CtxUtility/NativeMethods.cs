/*
 * Declares the kernel32 import that reports the process id of a named pipe's connected client.
 */
using System;
using System.Runtime.InteropServices;

namespace CtxUtility
{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetNamedPipeClientProcessId(IntPtr pipe, ref int clientProcessId);
    }
}
