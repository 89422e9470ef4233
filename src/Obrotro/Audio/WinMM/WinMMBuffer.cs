/*
 * Wraps one WinMM wave header and its pinned byte buffer for either playback or recording,
 * preparing the header against an open device handle on construction and unpreparing it on
 * dispose. For render, QueueNextBuffer refills the buffer from the stream, re-prepares the header
 * with the bytes read and writes it to the device. For capture, it clears the done flag and hands
 * the same buffer back to the device. DoneBuffer and DoneBufferLength expose the data and its
 * valid length, and CalcPeakValue turns 8- or 16-bit PCM bytes into a peak level.
 */
using Obrotro.Utils;

using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Obrotro.Audio.WinMM
{
    class WinMMBuffer : IDisposable
    {
        private EDeviceType DeviceType;
        /// <summary>
        /// Set to zero by Dispose, and that zero is the only marker that release has already run.
        /// </summary>
        private IntPtr WaveHandle;
        private Stream WaveStream;
        private int BufferSize;
        private byte[] WaveBuffer;
        /// <summary>
        /// Keeps WaveBuffer fixed in memory so the address stored in lpData stays valid while the
        /// device uses it.
        /// </summary>
        private GCHandle BufferHandle;
        /// <summary>
        /// The header lives in a one-element array pinned for the buffer's life, because the driver
        /// keeps its address while the buffer is queued.
        /// </summary>
        private WAVEHDR[] WaveHeaders = new WAVEHDR[1];
        /// <summary>
        /// Returning by ref means every call that passes WaveHeader by ref hands over the pinned
        /// array element itself, not a local copy.
        /// </summary>
        private ref WAVEHDR WaveHeader => ref this.WaveHeaders[0];
        private GCHandle HeaderHandle;
        private IntPtr UserId;

        public byte[] DoneBuffer { get { return this.WaveBuffer; } }

        public int DoneBufferLength
        {
            get
            {
                // Render reports the length set for the last write, that is, the bytes read from
                // the stream. Capture reports what the device filled, which can be less than
                // BufferSize.
                if (this.DeviceType == EDeviceType.Render)
                    return (int)this.WaveHeader.dwBufferLength;
                else
                    return (int)this.WaveHeader.dwBytesRecorded;
            }
        }

        /// <summary>
        /// Throws on a zero handle or on a type other than render or capture. bufferSize sets both
        /// the array size and the header length, and userId is stored in dwUser so it travels with
        /// the header.
        /// </summary>
        public WinMMBuffer(EDeviceType deviceType, IntPtr hWave, int bufferSize, Stream waveStream, IntPtr userId)
        {
            if (hWave == IntPtr.Zero)
            {
                throw new ArgumentNullException("Wave handle is null");
            }

            if (deviceType != EDeviceType.Render && deviceType != EDeviceType.Capture)
            {
                throw new ArgumentException("Device type must be capture or render");
            }

            this.DeviceType = deviceType;

            this.WaveHandle = hWave;
            this.BufferSize = bufferSize;
            this.WaveStream = waveStream;
            this.UserId = userId;

            this.WaveBuffer = new byte[bufferSize];
            this.BufferHandle = GCHandle.Alloc(this.WaveBuffer, GCHandleType.Pinned);

            this.WaveHeader = new WAVEHDR();
            // Pinning the array, rather than a boxed struct, keeps the header's address stable so
            // the field writes below land in the pinned memory.
            this.HeaderHandle = GCHandle.Alloc(this.WaveHeaders, GCHandleType.Pinned);

            this.WaveHeader.lpData = BufferHandle.AddrOfPinnedObject();
            this.WaveHeader.dwBufferLength = (uint)bufferSize;
            this.WaveHeader.dwLoops = 1;
            this.WaveHeader.dwUser = UserId;

            MM_ERROR result;
            if (this.DeviceType == EDeviceType.Render)
            {
                result = WinmmApi.waveOutPrepareHeader(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
            }
            else
            {
                result = WinmmApi.waveInPrepareHeader(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
            }

            if (result != MM_ERROR.MMSYSERR_NOERROR)
            {
                throw new Win32ErrorException((int)result, "Prepare wave out header failed");
            }
        }

        ~WinMMBuffer()
        {
            // Dispose(bool) treats both paths alike, so the finalizer also unprepares the header
            // and frees both pinned handles.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the handle below makes a second Dispose a no-op. The pinned handles are
            // freed only inside this branch.
            if (this.WaveHandle != IntPtr.Zero)
            {
                if (this.DeviceType == EDeviceType.Render)
                {
                    WinmmApi.waveOutUnprepareHeader(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
                }
                else
                {
                    WinmmApi.waveInUnprepareHeader(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
                }
                this.WaveHandle = IntPtr.Zero;

                if (this.BufferHandle.IsAllocated)
                {
                    this.BufferHandle.Free();
                }
                if (this.HeaderHandle.IsAllocated)
                {
                    this.HeaderHandle.Free();
                }
            }
        }

        public bool IsPrepared
        {
            get { return (this.WaveHeader.dwFlags & WaveHdrFlags.WHDR_PREPARED) == WaveHdrFlags.WHDR_PREPARED; }
        }

        public bool InQueue
        {
            get { return (this.WaveHeader.dwFlags & WaveHdrFlags.WHDR_INQUEUE) == WaveHdrFlags.WHDR_INQUEUE; }
        }

        public bool IsDone
        {
            get { return (this.WaveHeader.dwFlags & WaveHdrFlags.WHDR_DONE) == WaveHdrFlags.WHDR_DONE; }
        }

        /// <summary>
        /// Returns false only when render finds the stream exhausted, true after a successful
        /// submit, and throws on a device error.
        /// </summary>
        public bool QueueNextBuffer()
        {
            MM_ERROR result;

            if (this.DeviceType == EDeviceType.Render)
            {
                int readSize = this.WaveStream.Read(this.WaveBuffer, 0, this.BufferSize);

                // With bufferSize 4096 and 1000 bytes left, the header is written with length
                // 1000. The next call reads 0 and returns false without touching the device.
                if (readSize == 0)
                {
                    return false;
                }

                WinmmApi.waveOutUnprepareHeader(this.WaveHandle, ref WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));

                this.WaveHeader.dwBufferLength = (uint)readSize;
                // Clearing every flag, including prepared, puts the header in a blank state before
                // it is prepared again with the new length.
                this.WaveHeader.dwFlags = 0;   // Reset done flag

                WinmmApi.waveOutPrepareHeader(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));

                result = WinmmApi.waveOutWrite(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
            }
            else
            {
                // Only the done flag is cleared, so the header keeps the prepared state set in the
                // constructor.
                this.WaveHeader.dwFlags &= ~WaveHdrFlags.WHDR_DONE;

                result = WinmmApi.waveInAddBuffer(this.WaveHandle, ref this.WaveHeader, (uint)Marshal.SizeOf(typeof(WAVEHDR)));
            }

            if (result != MM_ERROR.MMSYSERR_NOERROR)
            {
                throw new Win32ErrorException((int)result, "Commit wave buffer failed");
            }

            // Keeps this object, and so its finalizer, alive until the device call above has
            // returned.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Takes the largest sample, scales it to 0..1 and maps it to (max − 0.5) × 2. Only the
        /// positive peak counts, so an all-negative buffer gives a negative result, and bufferSize
        /// 0 gives −1. Bit depths other than 8 and 16 return 0.
        /// </summary>
        public static float CalcPeakValue(uint bits, byte[] buffer, int bufferSize)
        {
            float peakValue = 0.0f;

            if (bits == 8)
            {
                float maxValue = 0.0f;

                for (int i = 0; i < bufferSize; ++i)
                {
                    // Unsigned 8-bit samples map 0..255 onto 0..1, silence (128) at the middle.
                    float curValue = buffer[i] / (float)byte.MaxValue;
                    maxValue = Math.Max(maxValue, curValue);
                }

                // For example, a max byte of 255 gives 1.0, while 128 (silence) gives about
                // 0.0039.
                peakValue = (maxValue - 0.5F) * 2;
            }
            else if (bits == 16)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(buffer, 0, bufferSize));

                float maxValue = 0.0f;

                // Reads bufferSize/2 little-endian samples, so an odd trailing byte is ignored.
                for (int i = 0; i < bufferSize / 2; ++i)
                {
                    // Shifts the signed sample onto 0..65535. The max 32767 gives 1.0 and the peak
                    // 1.0, while 0 gives about 0.500008 and a peak near 0.000015.
                    float curValue = (reader.ReadInt16() + (float)Int16.MaxValue + 1) / UInt16.MaxValue;
                    maxValue = Math.Max(maxValue, curValue);
                }

                peakValue = (maxValue - 0.5F) * 2;

                reader.Close();
            }

            return peakValue;
        }
    }
}
