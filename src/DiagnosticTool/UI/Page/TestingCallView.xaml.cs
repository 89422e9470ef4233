/*
 * Fills RenderDeviceList with the WinMM render devices when the control is built and preselects
 * one. The speaker-test button then opens OutputTestWindow modally, handing it this view and owned
 * by the window that holds the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrotro.Audio;
using Obrotro.Audio.WinMM;
using Obrotro.Utils;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// TestingCallView.xaml: choose a speaker from the WinMM render devices (the default one first
    /// selected) and open the speaker test on it.
    /// </summary>
    public partial class TestingCallView : UserControl
    {
        public TestingCallView()
        {
            InitializeComponent();
            LoadRenderDevices();
        }

        /// <summary>
        /// Null when nothing is selected, for example after a failed or empty enumeration.
        /// </summary>
        public IAudioDevice SelectedRenderDevice => RenderDeviceList.SelectedItem as IAudioDevice;

        private void LoadRenderDevices()
        {
            try
            {
                using (var enumerator = new WinMMEnumerator())
                {
                    string defaultId = enumerator.GetDefaultDevice(EDeviceType.Render);
                    foreach (IAudioDevice device in enumerator.EnumerateDevices(EDeviceType.Render))
                    {
                        // Each device whose id equals defaultId is marked default, and every other
                        // device is cleared.
                        device.DefaultDevice = device.DeviceId == defaultId;
                        RenderDeviceList.Items.Add(device);
                        // The first device is taken as a fallback and a default one replaces it;
                        // with devices A, B (default) and C, the selection goes to A, then to B,
                        // and stays on B.
                        if (device.DefaultDevice || RenderDeviceList.SelectedItem == null)
                        {
                            RenderDeviceList.SelectedItem = device;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; devices added before the failure stay listed and the
                // view still opens.
                Logger.Instance.TraceException(ex, "Failed to enumerate render devices, {0}", ex.Message);
            }
        }

        private void Button_Click_TestSpeaker(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the test window closes.
            new OutputTestWindow(this) { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
