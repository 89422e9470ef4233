/*
 * Builds an OxyPlot chart of network bandwidth and ICA round-trip time from a MetricsViewModel.
 * The constructor sets the Y scale values and adds a fixed left axis. It then adds up to three
 * line series, each only when its validity flag on the model is set, and each bound to one of the
 * model's point collections. UpdatePlotModel moves the time axis to the newest point of the first
 * series, calls AdjustYAxis, and then runs the base update.
 */
using Obrotro.Utils;
using System.Collections.Generic;
using System.Windows;
using Axes = OxyPlot.Axes;
using Series = OxyPlot.Series;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// Handle network capture usage and render usage for view
    /// </summary>
    public class NetworkUsageViewModel : AnimationViewModelBase
    {
        #region Constructor
        public NetworkUsageViewModel(MetricsViewModel model)
        {
            // These inherited scale values are set before the axis is built, because the axis
            // takes AxisYMaxValue as its starting Maximum of 200.
            AxisYUnitValue = 100;
            AxisYMaxValue = 200;

            // Pan and zoom are off, so the user cannot move this axis. The -10 floor keeps a line
            // at zero above the bottom edge.
            Axes.LinearAxis verticalAxisLeft = new Axes.LinearAxis()
            {
                Title = "",
                Position = Axes.AxisPosition.Left,
                Minimum = -10,
                Maximum = AxisYMaxValue,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
            };

            PlotModel.Axes.Add(verticalAxisLeft);

            if (model.IsValidCaptureUsage)
            {
                // ItemsSource is given a reference to the model's collection, not a copy of it.
                var serie = new Series.LineSeries
                {
                    Title = "Bandwidth - Client to Server (Microphone)",
                    DataFieldX = "Time",
                    DataFieldY = "Value",
                    ItemsSource = model.RecvPackets,
                    Color = OxyPlot.OxyColor.Parse("#FF0000"),
                    MarkerType = OxyPlot.MarkerType.None,
                    StrokeThickness = 1
                };

                PlotModel.Series.Add(serie);
            }

            if (model.IsValidRenderUsage)
            {
                var serie = new Series.LineSeries
                {
                    Title = "Bandwidth - Server to Client (Speaker)",
                    DataFieldX = "Time",
                    DataFieldY = "Value",
                    ItemsSource = model.SentPackets,
                    Color = OxyPlot.OxyColor.Parse("#0000FF"),
                    MarkerType = OxyPlot.MarkerType.None,
                    StrokeThickness = 1
                };

                PlotModel.Series.Add(serie);
            }

            if (model.IsValidEdtRtt)
            {
                var serie = new Series.LineSeries
                {
                    Title = "ICA RTT",
                    DataFieldX = "Time",
                    DataFieldY = "Value",
                    ItemsSource = model.EdtRttsPoints,
                    Color = OxyPlot.OxyColor.Parse("#FFA500"),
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
            // With no series there is nothing to follow, for example when all three validity flags
            // were false. In that case AdjustYAxis and the base update are skipped too.
            if (PlotModel.Series.Count == 0) return;

            // Series[0] is whichever series was added first. If capture usage is invalid but
            // render usage is valid, it is the server-to-client series. Its source is read as a
            // LinkedList of DataPoint, whose Last node is the newest sample.
            var lineSeries = PlotModel.Series[0] as Series.LineSeries;
            var linkedList = lineSeries.ItemsSource as LinkedList<OxyPlot.DataPoint>;

            if (linkedList.Count > 0)
            {
                // X holds a date as a double, and ToDateTime turns it back into a DateTime. An
                // empty list leaves the time axis unchanged.
                UpdateTimeAxis(Axes.DateTimeAxis.ToDateTime(linkedList.Last.Value.X));
            }

            AdjustYAxis();

            base.UpdatePlotModel();
        }

        #endregion
    }
}
