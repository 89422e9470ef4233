using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Xunit;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// The main window, driven through its own buttons (needs an X display: the README's test
    /// command runs under xvfb-run).
    /// </summary>
    public class DiagnosticToolFormTests
    {
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        [Fact]
        public void ButtonsShowAFailedSaveThenTraceSaveCloseAndReturnTheFolder()
        {
            using (var temp = new TempFolder())
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(temp.Path, "Desktop"));
                try
                {
                    ProgramDomain.Run(temp.Path, TraceThroughTheWindow);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
                }
            }
        }

        private static void TraceThroughTheWindow()
        {
            string temp = (string)AppDomain.CurrentDomain.GetData("temp");
            string blocker = Path.Combine(temp, "file");
            File.WriteAllText(blocker, string.Empty);
            string desktop = Path.Combine(temp, "Desktop");
            string statusAfterFailure = null;
            bool stopEnabledWhileTracing = false;

            using (var form = new DiagnosticToolForm())
            {
                form.Shown += (sender, e) =>
                {
                    Find<TextBox>(form, "outputFolderTextBox").Text = Path.Combine(blocker, "out");
                    Find<Button>(form, "collectButton").PerformClick();
                    statusAfterFailure = Find<TextBox>(form, "statusTextBox").Text;

                    Find<ComboBox>(form, "traceLevelComboBox").SelectedIndex = 2;
                    Find<TextBox>(form, "outputFolderTextBox").Text = string.Empty;
                    Find<Button>(form, "startTraceButton").PerformClick();
                    stopEnabledWhileTracing = Find<Button>(form, "stopTraceButton").Enabled && !Find<Button>(form, "collectButton").Enabled;
                    Find<Button>(form, "stopTraceButton").PerformClick();
                };

                string folder = form.ShowDialog(true);

                Assert.StartsWith("Failed to save the log file.", statusAfterFailure);
                Assert.True(stopEnabledWhileTracing);
                Assert.Equal(desktop, folder);
                string bundle = Assert.Single(Directory.GetFiles(desktop));
                Assert.Equal("Log file saved at: " + bundle, Find<TextBox>(form, "statusTextBox").Text);
                using (ZipArchive zip = ZipFile.OpenRead(bundle))
                {
                    Assert.Contains("Stop: ", new StreamReader(zip.GetEntry("Cdf/RcvrLogs.etl").Open()).ReadToEnd());
                }
            }
        }
    }
}
