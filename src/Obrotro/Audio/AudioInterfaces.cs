using System;
using System.IO;
using System.Threading;

namespace Obrotro.Audio
{
    public enum EDeviceType
    {
        Capture,
        Render,
        Both
    }

    public enum WaveState
    {
        Stopped,
        Opened,
        Running,
        Stopping
    }

    /// <summary>
    /// An audio endpoint; DeviceId is what a renderer or recorder opens.
    /// </summary>
    public interface IAudioDevice : IDisposable
    {
        string DeviceFriendlyName { get; }
        string DeviceId { get; }
        EDeviceType DeviceType { get; }
        bool DefaultDevice { get; set; }
    }

    public interface IDeviceEnumerator : IDisposable
    {
        IAudioDevice[] EnumerateDevices(EDeviceType deviceType);
        string GetDefaultDevice(EDeviceType deviceType);
        IAudioDevice GetDevice(string deviceId);
    }

    /// <summary>
    /// Plays WaveReader, in WaveFormat, on AudioDevice; PlaybackEnd is posted to SyncContext when
    /// one is set.
    /// </summary>
    public interface IAudioRender : IDisposable
    {
        IAudioDevice AudioDevice { get; set; }
        WaveFormat WaveFormat { get; set; }
        Stream WaveReader { get; set; }
        SynchronizationContext SyncContext { get; set; }
        event EventHandler<EventArgs> PlaybackEnd;
        void Start();
        void Stop();
    }

    /// <summary>
    /// Records from AudioDevice, in WaveFormat, into WaveWriter and raises DataReceived for each
    /// buffer.
    /// </summary>
    public interface IAudioCapture : IDisposable
    {
        IAudioDevice AudioDevice { get; set; }
        WaveFormat WaveFormat { get; set; }
        Stream WaveWriter { get; set; }
        SynchronizationContext SyncContext { get; set; }
        event EventHandler<WaveArrivalEventArgs> DataReceived;
        event EventHandler<EventArgs> RecordingStopped;
        void Start();
        void Stop();
    }

    public class WaveArrivalEventArgs : EventArgs
    {
        public WaveArrivalEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
