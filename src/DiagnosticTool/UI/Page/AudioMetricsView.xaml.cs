using System.Windows.Controls;
using DiagnosticTool.UI.Model;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// AudioMetricsView.xaml: the audio metrics (recording packet loss) plot.
    /// </summary>
    public partial class AudioMetricsView : UserControl
    {
        public PerfCounterViewModel Model { get; set; }

        public AudioMetricsView(MetricsViewModel metricsModel)
        {
            InitializeComponent();
            Model = new PerfCounterViewModel(metricsModel);
            DataContext = Model;
        }
    }
}
