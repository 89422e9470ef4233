/*
 * Wraps one waveIn or waveOut device, addressed by its enumeration index, behind IAudioDevice.
 * Each constructor fixes the device kind from the caps structure it receives, and that kind
 * decides which WinMM calls Volume, DeviceInstanceId and CheckAccess make. The instance id is
 * queried from the driver on first read and then cached. Volume is read and written through the
 * driver on every access, and only for render devices.
 */
using System;
using System.Runtime.InteropServices;
using Obrotro.Utils;

namespace Obrotro.Audio.WinMM
{
    public class WinMMDevice : IAudioDevice
    {
        /// <summary>
        /// Display name taken from the caps structure; both friendly-name properties return it.
        /// </summary>
        private string _DeviceName;
        /// <summary>
        /// Zero-based WinMM index; capture and render indices each start at zero, so the same
        /// number can name one device of each kind.
        /// </summary>
        private int _DeviceId;
        /// <summary>
        /// Null until DeviceInstanceId is first read; the helpers return an empty string rather
        /// than null on failure, so a failed query is cached and not retried.
        /// </summary>
        private string _DeviceInstanceId;
        private EDeviceType _DeviceType;

        public WinMMDevice(int id, WAVEINCAPS caps)
        {
            _DeviceId = id;
            _DeviceName = caps.szPname;
            _DeviceType = EDeviceType.Capture;
        }

        public WinMMDevice(int id, WAVEOUTCAPS caps)
        {
            _DeviceId = id;
            _DeviceName = caps.szPname;
            _DeviceType = EDeviceType.Render;
        }

        public void Dispose()
        {

        }

        public override string ToString()
        {
            // DefaultDevice is never set inside this class; the caller marks it, for example after
            // comparing DeviceId with the enumerator's default id.
            if (DefaultDevice)
            {
                return DeviceFriendlyName + " [Default]";
            }
            return DeviceFriendlyName;
        }

        public string DeviceFriendlyName
        {
            get
            {
                return _DeviceName;
            }            
        }

        public string InterfaceFriendlyName
        {
            get
            {
                return _DeviceName;
            }
        }

        public string DeviceId
        {
            get
            {
                // Decimal text of the index; CheckAccess parses it back to a number before opening
                // the device.
                return _DeviceId.ToString();
            }
        }

        public string DeviceInstanceId
        {
            get
            {
                if (_DeviceInstanceId == null)
                {
                    // Calls the waveIn or waveOut helper matching the kind; a device of any other
                    // kind keeps returning null.
                    if (DeviceType == EDeviceType.Capture)
                    {
                        _DeviceInstanceId = WaveInInstanceId();
                    }
                    else if (DeviceType == EDeviceType.Render)
                    {
                        _DeviceInstanceId = WaveOutInstanceId();
                    }
                }
                return _DeviceInstanceId;
            }
        }

        public EDeviceType DeviceType
        {
            get
            {
                return _DeviceType;
            }
        }

        public float Volume
        {
            get
            {
                UInt32 sumVol = 0;

                if(_DeviceType == EDeviceType.Render)
                {
                    // The device index is passed in place of an open handle. The returned word
                    // holds the left channel in its low 16 bits and the right channel in its high
                    // 16 bits.
                    var err = WinmmApi.waveOutGetVolume(new IntPtr(_DeviceId), out sumVol);
                    if (err != MM_ERROR.MMSYSERR_NOERROR)
                    {
                        throw new Win32ErrorException((int)err, "Wave out get volume failed");
                    }

                    var left = (sumVol & 0x0000ffff);
                    var right = ((sumVol & 0xffff0000) >> 16);

                    // The quieter channel wins: 0x8000FFFF gives left 0xFFFF and right 0x8000, so
                    // the result is 32768 / 65535, about 0.5.
                    var vol = Math.Min(left, right);
                    return (float)vol / 0xffff;
                }

                // Capture devices always report full volume.
                return 1.0f;
            }

            set
            {
                // Only values outside [0, 1] are refused here; NaN fails both comparisons and
                // passes through.
                if(value < 0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("value", "Volume should be in range of [0.0, 1.0]");
                }

                if (_DeviceType == EDeviceType.Render)
                {
                    //Left channel and right channel should be the same volume
                    UInt32 vol = (UInt32)(value * 0xffff);
                    // The scaled value is truncated and copied into both halves: 0.5 gives 32767
                    // (0x7FFF) and a word of 0x7FFF7FFF.
                    UInt32 convertVol = vol | (vol << 16);
                    // A failing call surfaces as Win32ErrorException carrying the MMRESULT code.
                    var err = WinmmApi.waveOutSetVolume(new IntPtr(_DeviceId), convertVol);
                    if (err != MM_ERROR.MMSYSERR_NOERROR)
                    {
                        throw new Win32ErrorException((int)err, "Wave out set volume failed");
                    }
                }
                // Do not support capture volume 
            }
        }

        private string WaveOutInstanceId()
        {
            string instanceId = "";
            IntPtr size_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)));
            // The first message writes the interface string's length in bytes into size_ptr; the
            // second fills a buffer of exactly that length.
            MM_ERROR err = WinmmApi.waveOutMessage(new IntPtr(_DeviceId), MM_DRV_ENUM.DRV_QUERYDEVICEINTERFACESIZE, size_ptr, IntPtr.Zero);
            if(err == MM_ERROR.MMSYSERR_NOERROR)
            {
                //Get the size of instance id
                Int32 size = Marshal.ReadInt32(size_ptr);

                IntPtr id_ptr = Marshal.AllocHGlobal(size);
                // The buffer length goes in the last message parameter; PtrToStringUni then reads
                // UTF-16 text up to the terminating null.
                err = WinmmApi.waveOutMessage(new IntPtr(_DeviceId), MM_DRV_ENUM.DRV_QUERYDEVICEINTERFACE, id_ptr, new IntPtr(size));
                if(err == MM_ERROR.MMSYSERR_NOERROR)
                {
                    instanceId = Marshal.PtrToStringUni(id_ptr);
                }
                else
                {
                    Logger.Instance.TraceError("Query render device instance string error, {0}", err);
                }

                // Both unmanaged buffers are freed whichever branch runs, with errors only logged
                // and an empty string returned.
                Marshal.FreeHGlobal(id_ptr);
            }
            else
            {
                Logger.Instance.TraceError("Query render device instance size error, {0}", err);
            }

            Marshal.FreeHGlobal(size_ptr);
            return instanceId;
        }

        /// <summary>
        /// Same two-step size-then-string query as WaveOutInstanceId, sent through waveInMessage
        /// for capture indices.
        /// </summary>
        private string WaveInInstanceId()
        {
            string instanceId = "";
            IntPtr size_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)));
            MM_ERROR err = WinmmApi.waveInMessage(new IntPtr(_DeviceId), MM_DRV_ENUM.DRV_QUERYDEVICEINTERFACESIZE, size_ptr, IntPtr.Zero);
            
            if (err == MM_ERROR.MMSYSERR_NOERROR)
            {
                //Get the size of instance id
                Int32 size = Marshal.ReadInt32(size_ptr);

                IntPtr id_ptr = Marshal.AllocHGlobal(size);
                err = WinmmApi.waveInMessage(new IntPtr(_DeviceId), MM_DRV_ENUM.DRV_QUERYDEVICEINTERFACE, id_ptr, new IntPtr(size));

                if (err == MM_ERROR.MMSYSERR_NOERROR)
                {
                    instanceId = Marshal.PtrToStringUni(id_ptr);
                }
                else
                {
                    Logger.Instance.TraceError("Query capture device instance string error, {0}", err);
                }

                Marshal.FreeHGlobal(id_ptr);
            }
            else
            {
                Logger.Instance.TraceError("Query capture device instance size error, {0}", err);
            }

            Marshal.FreeHGlobal(size_ptr);
            return instanceId;
        }

        public bool DefaultDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Probes whether the device can be opened by opening it with a default-constructed
        /// WaveFormat and no callback, then closing the handle at once. Any open error yields
        /// false, and nothing is thrown.
        /// </summary>
        public bool CheckAccess()
        {
            bool bSuccess = true;
            IntPtr hDriver = IntPtr.Zero;
            WaveFormat waveformat = new WaveFormat();

            if (DeviceType == EDeviceType.Capture)
            {
                var err = WinmmApi.waveInOpen(ref hDriver, UInt32.Parse(DeviceId), ref waveformat, IntPtr.Zero, 0, 0);
                if(err != MM_ERROR.MMSYSERR_NOERROR)
                {
                    bSuccess = false;
                }
                else
                {
                    WinmmApi.waveInClose(hDriver);
                }
            }
            else if (DeviceType == EDeviceType.Render)
            {
                var err = WinmmApi.waveOutOpen(ref hDriver, UInt32.Parse(DeviceId), ref waveformat, IntPtr.Zero, 0, 0);
                if (err != MM_ERROR.MMSYSERR_NOERROR)
                {
                    bSuccess = false;
                }
                else
                {
                    WinmmApi.waveOutClose(hDriver);
                }
            }

            return bSuccess;
        }
    }
}
