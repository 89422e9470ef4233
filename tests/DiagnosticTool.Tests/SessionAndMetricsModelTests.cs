/*
 * Checks two UI models. The first test wraps properties of a PropertyItemControlModel. It asserts
 * that a session item lists, as dependencies, the configuration items wrapped with a category and
 * a value, and that the list is null when the property has no dependencies. The second test feeds
 * live bandwidth samples to the metrics and plot view models. It then asserts the axis ranges
 * after an update and the zoom limits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DiagnosticTool.UI.Model;
using Obrotro.DataProvider;
using OxyPlot.Axes;
using Xunit;

namespace DiagnosticTool.Tests
{
    public class SessionAndMetricsModelTests
    {
        [Fact]
        public void SessionDependenciesAreLabelledByCategoryAndSkipMissingItemsAndValues()
        {
            var model = new PropertyItemControlModel
            {
                ServerSupportedDataTrans = new ConfigItem { ItemValue = "UDP" },
                ClientSupportedDataTrans = new ConfigItem(),
                PolicyAudioOverUDP = new ConfigItem { ItemValue = "Enabled" },
                SessionDataTransport = new SessionItem { ItemValue = "UDP" },
            };
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(model);
            // These wrappers are built only for the effect checked below. The two wrapped items
            // are the only expected dependencies, each prefixed by the category passed here.
            // ClientSupportedDataTrans has no value and is not wrapped.
            new PropertyConfigItem(properties["ServerSupportedDataTrans"], model, "VDA");
            new PropertyConfigItem(properties["PolicyAudioOverUDP"], model, "Audio Policy");

            var session = new PropertySessionItem(properties["SessionDataTransport"], model, "Basic Info");

            Assert.Equal("Data Transport", session.DisplayName);
            Assert.Equal(
                new[] { "VDA - Supported Data Transport: UDP", "Audio Policy - Audio over UDP: Enabled" },
                session.SessionItemDependencies.Select(d => d.Configuration + ": " + d.Value));

            var withoutDependencies = new ModelWithPlainSessionItem { Plain = new SessionItem { ItemValue = "On" } };
            Assert.Null(new PropertySessionItem(TypeDescriptor.GetProperties(withoutDependencies)["Plain"], withoutDependencies, "Basic Info").SessionItemDependencies);
        }

        private class ModelWithPlainSessionItem : PropertyItemControlModel
        {
            public SessionItem Plain { get; set; }
        }

        [Fact]
        public void TheBandwidthPlotFollowsLiveSamplesRescalesAndStopsZoomingAtItsLimits()
        {
            DateTime now = DateTime.Now;
            var perfData = new MetricsPerfData { IsLive = true };
            perfData.CaptureUsage.Add(new MetricSample(now.AddSeconds(-2), 40));
            var metrics = new MetricsViewModel(perfData);
            var plot = new NetworkUsageViewModel(metrics);
            Assert.Single(plot.PlotModel.Series);

            // After a second sample of 250 and both updates, there are two points, the left axis
            // tops out at 300, and the time axis spans the 60 seconds ending at the newest sample.
            perfData.CaptureUsage.Add(new MetricSample(now, 250));
            metrics.UpdateModel();
            plot.UpdatePlotModel();

            Assert.Equal(2, metrics.RecvPackets.Count);
            Axis left = plot.PlotModel.Axes.Single(a => a.Position == AxisPosition.Left);
            Axis time = plot.PlotModel.Axes.Single(a => a.Position == AxisPosition.Bottom);
            Assert.Equal(300, left.Maximum);
            Assert.Equal(DateTimeAxis.ToDouble(now), time.Maximum, 6);
            Assert.Equal(DateTimeAxis.ToDouble(now.AddSeconds(-60)), time.Minimum, 6);

            // A single zoom-in already reaches the inner limit. Ten zoom-outs reach the outer
            // limit, where the window spans 600 seconds.
            plot.HandleZoomIn();
            Assert.False(plot.CanZoomIn);
            for (int i = 0; i < 10; i++)
            {
                plot.HandleZoomOut();
            }
            Assert.False(plot.CanZoomOut);
            Assert.Equal(DateTimeAxis.ToDouble(now.AddSeconds(-600)), time.Minimum, 6);
        }
    }
}
