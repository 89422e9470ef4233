/*
 * Lists WinMM capture and render devices by walking indices from zero up to each API's device
 * count and wrapping each index with its caps in a WinMMDevice. Both yields capture devices before
 * render devices in one array. The default device is reported as the wave mapper's preferred index
 * in text form, the same form as WinMMDevice.DeviceId, so callers can match the two.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Obrotro.Utils;

namespace Obrotro.Audio.WinMM
{
    public class WinMMEnumerator : IDeviceEnumerator
    {
        public WinMMEnumerator()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Any type other than Capture, Render or Both throws ArgumentException; with no devices
        /// present the result is an empty array.
        /// </summary>
        public IAudioDevice[] EnumerateDevices(EDeviceType deviceType)
        {
            List<IAudioDevice> audioDevices = new List<IAudioDevice>();
            if (deviceType == EDeviceType.Capture)
            {
                EnumCaptureDevices(ref audioDevices);
            }
            else if (deviceType == EDeviceType.Render)
            {
                EnumRenderDevices(ref audioDevices);
            }
            else if (deviceType == EDeviceType.Both)
            {
                EnumCaptureDevices(ref audioDevices);
                EnumRenderDevices(ref audioDevices);
            }
            else
            {
                throw new ArgumentException("Invalid device type");
            }
            return audioDevices.ToArray();
        }

        public string GetDefaultDevice(EDeviceType deviceType)
        {
            // Stays an empty string when the mapper query fails, so callers get no exception for
            // that case.
            string id = "";
            if (deviceType == EDeviceType.Capture)
            {
                // Two four-byte buffers receive the message outputs; both are freed after the call
                // whether or not it succeeded.
                IntPtr pMessageOutput = Marshal.AllocHGlobal(4);
                IntPtr pMessageInput = Marshal.AllocHGlobal(4);
                // WAVE_MAPPER as the device id addresses the wave mapper. The mapper answers
                // DRVM_MAPPER_PREFERRED_GET with the preferred device index in the first buffer.
                var err = WinmmApi.waveInMessage(new IntPtr(unchecked((int)WinmmApi.WAVE_MAPPER)), MM_DRV_ENUM.DRVM_MAPPER_PREFERRED_GET, pMessageOutput, pMessageInput);
                if(err == MM_ERROR.MMSYSERR_NOERROR)
                {
                    // Read as a signed 32-bit index and turned into decimal text.
                    id = Marshal.ReadInt32(pMessageOutput).ToString();
                }
                Marshal.FreeHGlobal(pMessageOutput);
                Marshal.FreeHGlobal(pMessageInput);
            }
            else if (deviceType == EDeviceType.Render)
            {
                IntPtr pMessageOutput = Marshal.AllocHGlobal(4);
                IntPtr pMessageInput = Marshal.AllocHGlobal(4);
                // Same mapper query as the capture branch, sent through the waveOut API.
                var err = WinmmApi.waveOutMessage(new IntPtr(unchecked((int)WinmmApi.WAVE_MAPPER)), MM_DRV_ENUM.DRVM_MAPPER_PREFERRED_GET, pMessageOutput, pMessageInput);
                if (err == MM_ERROR.MMSYSERR_NOERROR)
                {
                    id = Marshal.ReadInt32(pMessageOutput).ToString();
                }
                Marshal.FreeHGlobal(pMessageOutput);
                Marshal.FreeHGlobal(pMessageInput);
            }
            else
            {
                // Both is refused here because a single id can only come from one API.
                throw new ArgumentException("Invalid device type");
            }

            return id;
        }

        public IAudioDevice GetDevice(string deviceId)
        {
            return null;
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, which lets EnumerateDevices
        /// collect both kinds in one list.
        /// </summary>
        public void EnumCaptureDevices(ref List<IAudioDevice> audioDevices)
        {
            UInt32 waveInDevices = WinmmApi.waveInGetNumDevs();
            Logger.Instance.TraceDebug("Found {0} capture devices", waveInDevices);
             
            WAVEINCAPS device = new WAVEINCAPS();
            // The loop index becomes the device's id, so positions 0 to count-1 map directly to
            // WinMM device ids.
            for (int i = 0; i < waveInDevices; i++)
            {
                // The structure's size is passed so the API knows how much of the caps buffer to
                // fill.
                WinmmApi.waveInGetDevCaps((UInt32)i, out device, (UInt32)Marshal.SizeOf(typeof(WAVEINCAPS)));
                string deviceName = device.szPname;
                Logger.Instance.TraceDebug("Capture device name: {0}", deviceName);
                audioDevices.Add(new WinMMDevice(i, device));
            }
        }

        public void EnumRenderDevices(ref List<IAudioDevice> audioDevices)
        {
            UInt32 waveOutDevices = WinmmApi.waveOutGetNumDevs();
            Logger.Instance.TraceDebug("Found {0} render devices", waveOutDevices);

            WAVEOUTCAPS device = new WAVEOUTCAPS();
            // Render indices start again at zero, independent of the capture indices.
            for (int i = 0; i < waveOutDevices; i++)
            {
                WinmmApi.waveOutGetDevCaps((UInt32)i, out device, (UInt32)Marshal.SizeOf(typeof(WAVEOUTCAPS)));
                string deviceName = device.szPname;
                Logger.Instance.TraceDebug("Render device name: {0}", deviceName);
                audioDevices.Add(new WinMMDevice(i, device));
            }
        }
    }
}
