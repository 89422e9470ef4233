using System.Collections.Generic;
using System.Linq;
using Obrotro.DataProvider;
using OxyPlot;
using OxyPlot.Axes;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// The metrics plotted by the metrics view, taken from perf data. The point lists are the
    /// series' sources and stay the same objects; while the data is live, UpdateModel adds the
    /// samples that have arrived since.
    /// </summary>
    public class MetricsViewModel
    {
        private MetricsPerfData PerfData;

        public LinkedList<DataPoint> RecvPackets { get; } = new LinkedList<DataPoint>();
        public LinkedList<DataPoint> SentPackets { get; } = new LinkedList<DataPoint>();
        public LinkedList<DataPoint> EdtRttsPoints { get; } = new LinkedList<DataPoint>();
        public LinkedList<DataPoint> CaptureLossPoints { get; } = new LinkedList<DataPoint>();

        public MetricsViewModel(MetricsPerfData perfData)
        {
            ImportPerfData(perfData);
        }

        public bool IsActive => PerfData.IsLive;
        public bool IsValidCaptureUsage => PerfData.CaptureUsage.Count > 0;
        public bool IsValidRenderUsage => PerfData.RenderUsage.Count > 0;
        public bool IsValidEdtRtt => PerfData.EdtRtt.Count > 0;
        public bool IsValidAverageLantency => PerfData.AverageLatency.Count > 0;
        public bool IsValidCapturePacketLoss => PerfData.CapturePacketLoss.Count > 0;

        /// <summary>
        /// Replaces every series' points with the given data.
        /// </summary>
        public void ImportPerfData(MetricsPerfData perfData)
        {
            PerfData = perfData;
            RecvPackets.Clear();
            SentPackets.Clear();
            EdtRttsPoints.Clear();
            CaptureLossPoints.Clear();
            UpdateModel();
        }

        /// <summary>
        /// Adds the samples not yet in each series.
        /// </summary>
        public void UpdateModel()
        {
            Append(RecvPackets, PerfData.CaptureUsage);
            Append(SentPackets, PerfData.RenderUsage);
            Append(EdtRttsPoints, PerfData.EdtRtt);
            Append(CaptureLossPoints, PerfData.CapturePacketLoss);
        }

        private static void Append(LinkedList<DataPoint> points, List<MetricSample> samples)
        {
            lock (samples)
            {
                foreach (MetricSample sample in samples.Skip(points.Count).ToList())
                {
                    points.AddLast(new DataPoint(DateTimeAxis.ToDouble(sample.Time), sample.Value));
                }
            }
        }
    }
}
