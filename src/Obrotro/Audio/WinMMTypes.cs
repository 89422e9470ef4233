using System;
using System.Runtime.InteropServices;

namespace Obrotro.Audio
{
    /// <summary>
    /// winmm's MMRESULT codes (mmsystem.h).
    /// </summary>
    public enum MM_ERROR : uint
    {
        MMSYSERR_NOERROR = 0,
        MMSYSERR_ERROR = 1,
        MMSYSERR_BADDEVICEID = 2,
        MMSYSERR_NOTENABLED = 3,
        MMSYSERR_ALLOCATED = 4,
        MMSYSERR_INVALHANDLE = 5,
        MMSYSERR_NODRIVER = 6,
        MMSYSERR_NOMEM = 7,
        MMSYSERR_NOTSUPPORTED = 8,
        MMSYSERR_BADERRNUM = 9,
        MMSYSERR_INVALFLAG = 10,
        MMSYSERR_INVALPARAM = 11,
        MMSYSERR_HANDLEBUSY = 12,
        MMSYSERR_INVALIDALIAS = 13,
        MMSYSERR_BADDB = 14,
        MMSYSERR_KEYNOTFOUND = 15,
        MMSYSERR_READERROR = 16,
        MMSYSERR_WRITEERROR = 17,
        MMSYSERR_DELETEERROR = 18,
        MMSYSERR_VALNOTFOUND = 19,
        MMSYSERR_NODRIVERCB = 20,
        MMSYSERR_MOREDATA = 21,
        WAVERR_BADFORMAT = 32,
        WAVERR_STILLPLAYING = 33,
        WAVERR_UNPREPARED = 34,
        WAVERR_SYNC = 35,
    }

    /// <summary>
    /// Driver messages sent through waveInMessage and waveOutMessage.
    /// </summary>
    public enum MM_DRV_ENUM : uint
    {
        DRV_QUERYDEVICEINTERFACE = 0x0800 + 12,
        DRV_QUERYDEVICEINTERFACESIZE = 0x0800 + 13,
        DRVM_MAPPER_PREFERRED_GET = 0x2000 + 21,
    }

    /// <summary>
    /// The dwFlags callback types of waveInOpen and waveOutOpen.
    /// </summary>
    public enum MM_CALLBACK_TYPE : uint
    {
        CALLBACK_NULL = 0x00000000,
        CALLBACK_WINDOW = 0x00010000,
        CALLBACK_THREAD = 0x00020000,
        CALLBACK_FUNCTION = 0x00030000,
        CALLBACK_EVENT = 0x00050000,
    }

    public enum MM_WOM : uint
    {
        WOM_OPEN = 0x3BB,
        WOM_CLOSE = 0x3BC,
        WOM_DONE = 0x3BD,
    }

    public enum MM_WIM : uint
    {
        WIM_OPEN = 0x3BE,
        WIM_CLOSE = 0x3BF,
        WIM_DATA = 0x3C0,
    }

    [Flags]
    public enum WaveHdrFlags : uint
    {
        WHDR_DONE = 0x00000001,
        WHDR_PREPARED = 0x00000002,
        WHDR_BEGINLOOP = 0x00000004,
        WHDR_ENDLOOP = 0x00000008,
        WHDR_INQUEUE = 0x00000010,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WAVEHDR
    {
        public IntPtr lpData;
        public uint dwBufferLength;
        public uint dwBytesRecorded;
        public IntPtr dwUser;
        public WaveHdrFlags dwFlags;
        public uint dwLoops;
        public IntPtr lpNext;
        public IntPtr reserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct WAVEOUTCAPS
    {
        public ushort wMid;
        public ushort wPid;
        public uint vDriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPname;
        public uint dwFormats;
        public ushort wChannels;
        public ushort wReserved1;
        public uint dwSupport;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct WAVEINCAPS
    {
        public ushort wMid;
        public ushort wPid;
        public uint vDriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPname;
        public uint dwFormats;
        public ushort wChannels;
        public ushort wReserved1;
    }

    /// <summary>
    /// MMTIME: wType says which member of the union is valid.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct MmTime
    {
        [FieldOffset(0)] public uint wType;
        [FieldOffset(4)] public uint ms;
        [FieldOffset(4)] public uint sample;
        [FieldOffset(4)] public uint cb;
        [FieldOffset(4)] public uint ticks;
    }

    /// <summary>
    /// waveInProc / waveOutProc.
    /// </summary>
    public delegate void WaveDelegate(IntPtr hwi, uint uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2);
}
