// Stand-ins for the Windows Core Audio API (WASAPI) device and renderer, which are not had here.
// MMDevice is a plain device record; WasapiRender "plays" by reading the wave stream through at
// the format's byte rate without sound, then raises PlaybackEnd.
using System;
using System.IO;
using System.Threading;

namespace Obrotro.Audio.WASAPI
{
    public class MMDevice : IAudioDevice
    {
        public MMDevice(string deviceId, string deviceFriendlyName, EDeviceType deviceType)
        {
            DeviceId = deviceId;
            DeviceFriendlyName = deviceFriendlyName;
            DeviceType = deviceType;
        }

        public string DeviceFriendlyName { get; }
        public string DeviceId { get; }
        public EDeviceType DeviceType { get; }
        public bool DefaultDevice { get; set; }

        public override string ToString() => DefaultDevice ? DeviceFriendlyName + " [Default]" : DeviceFriendlyName;

        public void Dispose()
        {
        }
    }

    public class WasapiRender : IAudioRender
    {
        private volatile bool stopping;

        public IAudioDevice AudioDevice { get; set; }
        public WaveFormat WaveFormat { get; set; }
        public Stream WaveReader { get; set; }
        public SynchronizationContext SyncContext { get; set; }
        public event EventHandler<EventArgs> PlaybackEnd;

        public void Start()
        {
            if (AudioDevice == null)
            {
                throw new ArgumentNullException("Null audio device");
            }
            stopping = false;
            new Thread(() =>
            {
                var buffer = new byte[Math.Max(1, (int)WaveFormat.nAvgBytesPerSec / 10)];
                while (!stopping && WaveReader.Read(buffer, 0, buffer.Length) > 0)
                {
                    Thread.Sleep(100);
                }
                var handler = PlaybackEnd;
                if (handler != null)
                {
                    if (SyncContext != null)
                    {
                        SyncContext.Post(state => handler(this, EventArgs.Empty), null);
                    }
                    else
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopping = true;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
