/*
 * Hosts a network usage plot whose NetworkUsageViewModel is built from the shared MetricsViewModel
 * and set as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

using OxyPlot;
using OxyPlot.Series;
using DiagnosticTool.UI.Model;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// NetworkUsageView.xaml
    /// </summary>
    /// 
    public partial class NetworkUsageView : UserControl
    {
        /// <summary>
        /// MetricsView reaches this to reset axes, redraw and zoom.
        /// </summary>
        public NetworkUsageViewModel Model { get; set; }

        public NetworkUsageView(MetricsViewModel metricsModel)
        {
            InitializeComponent();
            Model = new NetworkUsageViewModel(metricsModel);
            DataContext = Model;
        }
    }
}
