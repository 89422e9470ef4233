/*
 * Opens a named global file mapping read-only and maps a view of it, exposing no accessor for the
 * mapped data. Attach returns false on a failed open, a failed map or any exception. A failed map
 * leaves the mapping handle open until Detach. Detach releases whatever is held and zeroes both
 * fields, so repeat calls only log. Dispose and the finalizer both just call Detach.
 */
using Obrotro.Utils;

using System;

namespace Obrotro.DataProvider.ShareMem
{
    internal class CtxAudioSharedMemory : IDisposable
    {
        private IntPtr SharedMemHandle;
        private IntPtr SharedMemBuffer;

        public CtxAudioSharedMemory()
        {
        }

        ~CtxAudioSharedMemory()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            this.Detach();
        }

        public bool Attach()
        {
            try
            {
                this.SharedMemHandle = Kernel32.OpenFileMapping((UInt32)(FileMapAccess.FileMapRead), false, "Global\\CtxAudioSharedMem");
                if (IntPtr.Zero == this.SharedMemHandle)
                {
                    Logger.Instance.TraceError("Open audio shared memory failed");
                    return false;
                }

                // Offset 0 with size 0 maps the whole mapping from its start.
                this.SharedMemBuffer = Kernel32.MapViewOfFile(this.SharedMemHandle, FileMapAccess.FileMapRead, 0, 0, 0);
                if (IntPtr.Zero == this.SharedMemBuffer)
                {
                    Logger.Instance.TraceError("Attach audio shared memory successfully failed");
                    return false;
                }

                Logger.Instance.TraceDebug("Attach audio shared memory successfully");

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Detach()
        {
            // The view is unmapped before the mapping handle that backs it is closed.
            if (IntPtr.Zero != this.SharedMemBuffer)
            {
                Kernel32.UnmapViewOfFile(this.SharedMemBuffer);
                this.SharedMemBuffer = IntPtr.Zero;
            }

            if (IntPtr.Zero != this.SharedMemHandle)
            {
                Kernel32.CloseHandle(this.SharedMemHandle);
                this.SharedMemHandle = IntPtr.Zero;
            }

            Logger.Instance.TraceDebug("Detach audio shared memory successfully");
        }
    }
}
