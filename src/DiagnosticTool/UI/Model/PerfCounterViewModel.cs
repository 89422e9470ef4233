/*
 * Charts recording packet loss from a MetricsViewModel with OxyPlot. The constructor sets a Y
 * scale of unit 10 and max 20, adds a fixed left axis, and adds one line series only when capture
 * packet loss is valid. UpdatePlotModel then follows the newest loss point on the time axis before
 * it calls AdjustYAxis and the base update.
 */
using Obrotro.Utils;
using System.Collections.Generic;
using Axes = OxyPlot.Axes;
using Series = OxyPlot.Series;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// Handle recording packet loss for view
    /// </summary>
    public class PerfCounterViewModel : AnimationViewModelBase
    {
        #region Constructor
        public PerfCounterViewModel(MetricsViewModel model)
        {
            // Assigned before the axis is created, so the axis Maximum starts at 20.
            AxisYUnitValue = 10;
            AxisYMaxValue = 20;

            // The -5 floor keeps a zero-loss line above the axis bottom. Pan and zoom are
            // disabled.
            Axes.LinearAxis verticalAxisLeft = new Axes.LinearAxis()
            {
                Title = "",
                Position = Axes.AxisPosition.Left,
                Minimum = -5,
                Maximum = AxisYMaxValue,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
            };

            PlotModel.Axes.Add(verticalAxisLeft);

           
            if (model.IsValidCapturePacketLoss)
            {
                var serie = new Series.LineSeries
                {
                    Title = "Recording Packet Loss",
                    ItemsSource = model.CaptureLossPoints,
                    DataFieldX = "Time",
                    DataFieldY = "Value",
                    Color = OxyPlot.OxyColor.Parse("#FF0000"),
                    MarkerType = OxyPlot.MarkerType.None,
                    StrokeThickness = 1
                };

                PlotModel.Series.Add(serie);
            }
        }
        #endregion

        #region Public method
        /// <summary>
        /// Update plot model
        /// </summary>
        public override void UpdatePlotModel()
        {
            // When capture packet loss was invalid, no series exists and the update stops here, so
            // the base update is skipped as well.
            if (PlotModel.Series.Count == 0) return;

            // At most one series is ever added, so Series[0] is the loss series. Its
            // CaptureLossPoints source is read as a LinkedList, and its Last node gives the newest
            // time.
            var lineSeries = PlotModel.Series[0] as Series.LineSeries;
            var linkedList = lineSeries.ItemsSource as LinkedList<OxyPlot.DataPoint>;

            if (linkedList.Count > 0)
            {
                UpdateTimeAxis(Axes.DateTimeAxis.ToDateTime(linkedList.Last.Value.X));
            }

            AdjustYAxis();

            base.UpdatePlotModel();
        }

        #endregion
    }
}
