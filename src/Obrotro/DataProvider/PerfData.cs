using System;
using System.Collections.Generic;

namespace Obrotro.DataProvider
{
    /// <summary>
    /// One audio session's configuration and state as the session view imports it: values keyed by
    /// the name of the item they fill (for example "PolicyAdaptiveAudio" with "Enabled"), and the
    /// session's devices.
    /// </summary>
    public class CAMPerfData
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public List<CAMDeviceData> Devices { get; } = new List<CAMDeviceData>();
    }

    public class CAMDeviceData
    {
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string DeviceId { get; set; }
        public string DeviceState { get; set; }
        public string DeviceCodec { get; set; }
    }

    /// <summary>
    /// Network and audio metrics over time, oldest sample first. While IsLive, samples are still
    /// being added (under a lock on the list) and the metrics view follows them.
    /// </summary>
    public class MetricsPerfData
    {
        public bool IsLive { get; set; }
        public List<MetricSample> CaptureUsage { get; } = new List<MetricSample>();
        public List<MetricSample> RenderUsage { get; } = new List<MetricSample>();
        public List<MetricSample> EdtRtt { get; } = new List<MetricSample>();
        public List<MetricSample> AverageLatency { get; } = new List<MetricSample>();
        public List<MetricSample> CapturePacketLoss { get; } = new List<MetricSample>();
    }

    public struct MetricSample
    {
        public MetricSample(DateTime time, double value)
        {
            Time = time;
            Value = value;
        }

        public DateTime Time { get; }
        public double Value { get; }
    }
}
