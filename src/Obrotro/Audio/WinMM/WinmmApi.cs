/*
 * Declares P/Invoke bindings to the Windows multimedia library winmm.dll for waveform audio output
 * and input, plus constants for channel counts and the default device. In the usual WinMM order,
 * waveOutOpen or waveInOpen returns a handle that every later call takes. Each buffer header is
 * prepared before it is written or queued, and unprepared once the driver hands it back. Reset and
 * close come last. Most calls report failure through an MM_ERROR return value rather than by
 * throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Audio.WinMM
{
    internal class WinmmApi
    {
        #region Wavein and WaveOut DLL Functions

        /// <summary>
        /// Device IDs for the other waveOut calls run from zero to one less than this count, so two
        /// devices give IDs 0 and 1.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern uint waveOutGetNumDevs();

        /// <summary>
        /// cbwoc must be the marshalled size of WAVEOUTCAPS. CharSet.Auto binds the Unicode entry
        /// point on current Windows, so the struct's string field must marshal with the same
        /// character set.
        /// </summary>
        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutGetDevCaps(
            uint deviceId,
            out WAVEOUTCAPS pwoc,
            uint cbwoc
            );

        /// <summary>
        /// The rate is a 16.16 fixed-point multiplier: 0x00010000 plays at normal speed and
        /// 0x00008000 at half speed. Drivers that do not support rate changes return an error.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern MM_ERROR waveOutSetPlaybackRate(
        IntPtr hwo,
        uint pdwRate
        );

        [DllImport("winmm.dll")]
        public static extern MM_ERROR waveOutGetPlaybackRate(
        IntPtr hwo,
        ref uint pdwRate
        );

        /// <summary>
        /// The low word is the left channel and the high word the right, each from 0 to 0xFFFF. For
        /// example, 0xFFFF0000 gives a silent left and a full right channel.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern MM_ERROR waveOutSetVolume(
        IntPtr hwo,
        uint dwVolume
        );

        [DllImport("winmm.dll")]
        public static extern MM_ERROR waveOutGetVolume(
        IntPtr hwo,
        out uint dwVolume
        );

        /// <summary>
        /// The type field of MmTime requests a time format, and the driver may substitute a format
        /// it supports.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern MM_ERROR waveOutGetPosition(
        IntPtr hwo,
        ref MmTime lpInfo,
        uint uSize
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveOutPause(
        IntPtr hwo
        );

        /// <summary>
        /// On success hwo receives the device handle. Passing WAVE_MAPPER as the device ID lets the
        /// system pick a device that accepts the format.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveOutOpen(
        ref IntPtr hwo,
        uint uDeviceID,
        ref WaveFormat lpFormat,

        IntPtr dwCallback,
        uint dwInstance,
        [MarshalAs(UnmanagedType.U4)] uint dwFlags
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveOutGetID(
                IntPtr hwo,
                ref uint uDeviceID
                );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveOutClose(
        IntPtr hwo
        );

        /// <summary>
        /// The header must already be prepared, and its data buffer must stay at a fixed address
        /// until the driver marks it done.
        /// </summary>
        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutWrite(
                               IntPtr hwo,
                [In, Out] ref WAVEHDR hdr,
                               uint uSize
                               );

        /// <summary>
        /// Stops playback and returns every queued buffer as done, so the buffers can be unprepared
        /// before the handle is closed.
        /// </summary>
        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutReset(
        IntPtr hwo
        );

        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutRestart(
        IntPtr hwo
        );

        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutPrepareHeader(
        IntPtr hwo,
        [In, Out] ref WAVEHDR hdr,
        uint uSize
        );

        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveOutUnprepareHeader(
        IntPtr hwo,
        ref WAVEHDR hdr,
        uint cbwh
        );

        /// <summary>
        /// The meaning of dw1 and dw2 depends on the message sent.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveOutMessage(
        IntPtr hwo,
        MM_DRV_ENUM msg,
        IntPtr dw1,
        IntPtr dw2
        );

        [DllImport("winmm.dll")]
        public static extern uint waveInGetNumDevs();

        [DllImport("winmm.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern MM_ERROR waveInGetDevCaps(
            uint deviceId,
            out WAVEINCAPS pwic,
            uint cbwic
            );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInReset(IntPtr hwi);

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInOpen(
          ref IntPtr hwi,
           uint deviceId,
           ref WaveFormat wfx,
           IntPtr dwCallBack,
           uint dwInstance,
           uint dwFlags
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInGetID(
                IntPtr hwi,
                ref uint uDeviceID
                );

        /// <summary>
        /// Recording fills buffers queued with waveInAddBuffer in order, so at least one buffer
        /// should be queued before starting.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInStart(
          IntPtr hwi
        );

        /// <summary>
        /// Unlike waveInReset, stopping returns only the buffer being filled and keeps the rest
        /// queued.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInStop(
          IntPtr hwi
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInUnprepareHeader(
        IntPtr hwi,
        [In, Out] ref WAVEHDR hdr,
        uint cbwh
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInPrepareHeader(
        IntPtr hwi,
        [In, Out] ref WAVEHDR hdr,
        uint cbwh
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInAddBuffer(
        IntPtr hwi,
        [In, Out] ref WAVEHDR hdr,
        uint cbwh
        );

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInClose(IntPtr hwi);

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MM_ERROR waveInMessage(
        IntPtr hwi,
        MM_DRV_ENUM msg,
        IntPtr dw1,
        IntPtr dw2
        );

        #endregion

        #region Constants

        public const ushort WAVE_CHANNEL_MONO = 1;
        public const ushort WAVE_CHANNEL_STEREO = 2;
        /// <summary>
        /// All bits set, the unsigned form of device ID -1, selects the system wave mapper instead
        /// of a numbered device.
        /// </summary>
        public const uint WAVE_MAPPER = 0xFFFFFFFF;

        #endregion
    }
}
