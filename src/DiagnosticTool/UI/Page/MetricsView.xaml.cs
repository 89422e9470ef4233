/*
 * Drives a live metrics panel with network and audio plot tabs backed by one MetricsViewModel.
 * ResetDataModel binds a model: on first use it builds the tabs, the one-second DispatcherTimer
 * and the shutdown hook through Initialize, and on later calls it rebuilds the plot views. Each
 * timer tick has the model refresh its counters and both plots redraw, while ImportPerfData stops
 * the timer and loads recorded data instead. ResetDataModel must run before any tick or import
 * that needs the plot views and timer to exist, which ImportPerfData ensures by creating a model
 * when none is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DiagnosticTool.UI.Model;
using Obrotro.DataProvider;
using Obrotro.Utils;

namespace DiagnosticTool.UI.Page
{
    public partial class MetricsView : UserControl
    {
        public MetricsViewModel DataModel { get; private set; }

        /// <summary>
        /// Tick period in seconds, fed to TimeSpan.FromSeconds.
        /// </summary>
        const int UpdateInterval = 1; // second
        DispatcherTimer MetricsTimer;
        /// <summary>
        /// Set once Initialize has created the tabs, the timer and the shutdown handler, so they
        /// are never created twice.
        /// </summary>
        private bool PlotViewInit = false;

        private NetworkUsageView _NetworkMetricsView = null;
        private AudioMetricsView _AudioMetricsView = null;

        /// <summary>
        /// Label colors for counters that are valid (black) or not (gray).
        /// </summary>
        private SolidColorBrush BlackBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
        private SolidColorBrush GrayBrush = new SolidColorBrush(System.Windows.Media.Colors.Gray);

        public MetricsView()
        {
            InitializeComponent();
        }

        public void ResetDataModel(MetricsViewModel model)
        {
            DataModel = model;
            // Setting DataContext lets XAML bindings follow the new model.
            this.DataContext = DataModel;

            /* Initialize the view */
            if (PlotViewInit == false)
            {
                Initialize();
            }
            else
            {
                /* Rebind both plot views to the new model */
                ((TabItem)MetricsTabs.Items[0]).Content = _NetworkMetricsView = new NetworkUsageView(DataModel);
                ((TabItem)MetricsTabs.Items[1]).Content = _AudioMetricsView = new AudioMetricsView(DataModel);
            }

            /* Update performance counter enable/disable status */
            UpdatePerfCounterState();

            /* Resume update if necessary */
            if (DataModel.IsActive == true && (MetricsTimer.IsEnabled == false))
            {
                // The timer restarts only for an active model and only when it is not already
                // running, so a model that is not active leaves updates paused.
                MetricsTimer.Start();
            }
        }

        public void ImportPerfData(MetricsPerfData perfData)
        {
            // Stopping first keeps a tick from refreshing the model while recorded data is being
            // loaded; on the first import MetricsTimer is still null.
            if (MetricsTimer != null && MetricsTimer.IsEnabled == true)
            {
                MetricsTimer.Stop();
            }

            if (DataModel == null)
            {
                // With no model yet, ResetDataModel builds the plot views and the timer, and
                // starts the timer if this model is active.
                MetricsViewModel model = new MetricsViewModel(perfData);
                ResetDataModel(model);
            }
            else
            {
                /* Set performance counters metrics, icon state, etc. */
                DataModel.ImportPerfData(perfData);
            }

            // Both views exist here, because Initialize ran either just above or during an earlier
            // ResetDataModel.
            _NetworkMetricsView.Model.ResetAxes();
            _AudioMetricsView.Model.ResetAxes();
        }

        /// <summary>
        /// Timer tick handler; it runs on the dispatcher thread every UpdateInterval second while
        /// the timer is running.
        /// </summary>
        private void UpdatePerfCounter(object sender, EventArgs e)
        {
            try
            {
                /* Update performance counter data and plot data */
                DataModel.UpdateModel();
                if (_NetworkMetricsView != null)
                {
                    _NetworkMetricsView.Model.UpdatePlotModel();
                }
                if (_AudioMetricsView != null)
                {
                    _AudioMetricsView.Model.UpdatePlotModel();
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the timer, so updates stay paused until a later ResetDataModel
                // restarts it for an active model.
                MetricsTimer.Stop();
                Logger.Instance.TraceException(ex, "Failed to update performance counters, {0}", ex.Message);
            }
        }

        /// <summary>
        /// Runs once. It builds both plot views against the current DataModel; a later
        /// ResetDataModel builds them again for its model.
        /// </summary>
        private void Initialize()
        {
            if (PlotViewInit == false)
            {
                /* Add network metrics view */
                _NetworkMetricsView = new NetworkUsageView(DataModel);
                TabItem networkTab = new TabItem() { Header = "Network", Content = _NetworkMetricsView };
                MetricsTabs.Items.Add(networkTab);
                // The network tab starts out selected, so the zoom buttons are first set from the
                // network plot model.
                MetricsTabs.SelectedItem = networkTab;
                UpdateZoomInOutStatus(_NetworkMetricsView.Model);

                /* Add audio metrics view */
                _AudioMetricsView = new AudioMetricsView(DataModel);
                TabItem audioTab = new TabItem() { Header = "Audio", Content = _AudioMetricsView };
                MetricsTabs.Items.Add(audioTab);

                MetricsTimer = new DispatcherTimer();
                MetricsTimer.Tick += UpdatePerfCounter;
                MetricsTimer.Interval = TimeSpan.FromSeconds(UpdateInterval);

                // Stops the timer when the dispatcher shuts down.
                this.Dispatcher.ShutdownStarted += new EventHandler(DispatcherShutdownStarted);
                PlotViewInit = true;
            }
        }

        private void UpdatePerfCounterState()
        {
            // Each counter label is black when the model marks it valid and gray otherwise.
            if (DataModel.IsValidRenderUsage == true)
            {
                LabelRenderNetwork.Foreground = BlackBrush;
            }
            else
            {
                LabelRenderNetwork.Foreground = GrayBrush;
            }


            if (DataModel.IsValidCaptureUsage == true)
            {
                LabelCaptureNetwork.Foreground = BlackBrush;
            }
            else
            {
                LabelCaptureNetwork.Foreground = GrayBrush;
            }

            if (DataModel.IsValidEdtRtt == true)
            {
                LabelIcaRtt.Foreground = BlackBrush;
            }
            else
            {
                LabelIcaRtt.Foreground = GrayBrush;
            }

            if (DataModel.IsValidAverageLantency == true)
            {
                LabelAverageLatency.Foreground = BlackBrush;
            }
            else
            {
                LabelAverageLatency.Foreground = GrayBrush;
            }
            if (DataModel.IsValidCapturePacketLoss == true)
            {
                LabelCapturePacketLoss.Foreground = BlackBrush;
            }
            else
            {
                LabelCapturePacketLoss.Foreground = GrayBrush;
            }
        }

        private void DispatcherShutdownStarted(object sender, EventArgs e)
        {
            if (MetricsTimer.IsEnabled == true)
            {
                MetricsTimer.Stop();
            }
        }

        private void Button_Click_ZoomIn(object sender, EventArgs e)
        {
            // Tab index 0 is the network view and 1 is the audio view, matching the order in which
            // Initialize adds them.
            if (MetricsTabs.SelectedIndex == 0)
            {
                if (_NetworkMetricsView != null)
                {
                    _NetworkMetricsView.Model.HandleZoomIn();
                    UpdateZoomInOutStatus(_NetworkMetricsView.Model);
                }
            }
            else if(MetricsTabs.SelectedIndex == 1)
            {
                if (_AudioMetricsView != null)
                {
                    _AudioMetricsView.Model.HandleZoomIn();
                    UpdateZoomInOutStatus(_AudioMetricsView.Model);
                }
            }
        }

        private void Button_Click_ZoomOut(object sender, EventArgs e)
        {

            // Same tab-to-view mapping as zoom in; the button states are refreshed after each
            // step.
            if (MetricsTabs.SelectedIndex == 0)
            {
                if (_NetworkMetricsView != null)
                {
                    _NetworkMetricsView.Model.HandleZoomOut();
                    UpdateZoomInOutStatus(_NetworkMetricsView.Model);
                }
            }
            else if (MetricsTabs.SelectedIndex == 1)
            {
                if (_AudioMetricsView != null)
                {
                    _AudioMetricsView.Model.HandleZoomOut();
                    UpdateZoomInOutStatus(_AudioMetricsView.Model);
                }
            }
        }

        private void UpdateZoomInOutStatus(AnimationViewModelBase model)
        {
            // A null model leaves both buttons as they are.
            if (model == null)
                return;

            if (model.CanZoomIn == true)
            {
                ButtonZoomIn.IsEnabled = true;
            }
            else
            {
                ButtonZoomIn.IsEnabled = false;
            }

            if (model.CanZoomOut == true)
            {
                ButtonZoomOut.IsEnabled = true;
            }
            else
            {
                ButtonZoomOut.IsEnabled = false;
            }
        }
    }
}
