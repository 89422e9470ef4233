using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using Axes = OxyPlot.Axes;
using Series = OxyPlot.Series;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// A live plot over time: the time axis follows the newest point and shows a window of
    /// ZoomWindows seconds; the left axis grows in AxisYUnitValue steps to fit the points shown.
    /// </summary>
    public abstract class AnimationViewModelBase
    {
        /// <summary>
        /// Seconds shown at each zoom step, narrowest first.
        /// </summary>
        private static readonly int[] ZoomWindows = { 30, 60, 120, 300, 600 };
        private const int DefaultZoomIndex = 1;
        private int ZoomIndex = DefaultZoomIndex;
        private DateTime NewestTime = DateTime.Now;
        private readonly Axes.DateTimeAxis TimeAxis;

        public PlotModel PlotModel { get; } = new PlotModel();

        protected double AxisYUnitValue { get; set; }

        protected double AxisYMaxValue { get; set; }

        public bool CanZoomIn => ZoomIndex > 0;

        public bool CanZoomOut => ZoomIndex < ZoomWindows.Length - 1;

        protected AnimationViewModelBase()
        {
            TimeAxis = new Axes.DateTimeAxis
            {
                Position = Axes.AxisPosition.Bottom,
                StringFormat = "HH:mm:ss",
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MajorGridlineStyle = LineStyle.Solid,
            };
            PlotModel.Axes.Add(TimeAxis);
            UpdateTimeAxis(NewestTime);
        }

        public void HandleZoomIn()
        {
            if (CanZoomIn)
            {
                ZoomIndex--;
                UpdatePlotModel();
            }
        }

        public void HandleZoomOut()
        {
            if (CanZoomOut)
            {
                ZoomIndex++;
                UpdatePlotModel();
            }
        }

        /// <summary>
        /// Back to the default zoom, the axes fitted to the current points.
        /// </summary>
        public void ResetAxes()
        {
            ZoomIndex = DefaultZoomIndex;
            PlotModel.ResetAllAxes();
            UpdateTimeAxis(NewestTime);
            UpdatePlotModel();
        }

        public virtual void UpdatePlotModel()
        {
            PlotModel.InvalidatePlot(true);
        }

        protected void UpdateTimeAxis(DateTime newest)
        {
            NewestTime = newest;
            TimeAxis.Minimum = Axes.DateTimeAxis.ToDouble(newest.AddSeconds(-ZoomWindows[ZoomIndex]));
            TimeAxis.Maximum = Axes.DateTimeAxis.ToDouble(newest);
        }

        /// <summary>
        /// Sets the left axis to the smallest whole number of units, at least two, above the
        /// highest point in the time window. The window ends at the newest point, so only its
        /// start bounds the points (the end went through a DateTime round trip and may fall just
        /// short of that point).
        /// </summary>
        protected void AdjustYAxis()
        {
            double highest = PlotModel.Series.OfType<Series.LineSeries>()
                .SelectMany(series => (series.ItemsSource as IEnumerable<DataPoint>) ?? Enumerable.Empty<DataPoint>())
                .Where(point => point.X >= TimeAxis.Minimum)
                .Select(point => point.Y)
                .DefaultIfEmpty(0)
                .Max();
            AxisYMaxValue = Math.Max(2, Math.Floor(highest / AxisYUnitValue) + 1) * AxisYUnitValue;
            foreach (Axes.Axis axis in PlotModel.Axes.Where(axis => axis.Position == Axes.AxisPosition.Left))
            {
                axis.Maximum = AxisYMaxValue;
            }
        }
    }
}
