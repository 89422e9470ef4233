// Stand-in for Application.SetHighDpiMode and HighDpiMode, which net48 lacks. SystemAware and the
// per-monitor modes make the process DPI aware through user32's SetProcessDPIAware, as net48 can.
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    internal enum HighDpiMode
    {
        DpiUnaware,
        SystemAware,
        PerMonitor,
        PerMonitorV2,
        DpiUnawareGdiScaled
    }

    internal static class ApplicationHighDpiMode
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        extension(Application)
        {
            public static bool SetHighDpiMode(HighDpiMode highDpiMode)
            {
                return highDpiMode == HighDpiMode.DpiUnaware || highDpiMode == HighDpiMode.DpiUnawareGdiScaled || SetProcessDPIAware();
            }
        }
    }
}
