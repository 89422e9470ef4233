/*
 * Drives the tool's window inside its own application domain through ProgramDomain, which runs a
 * step on the window thread once the form is open and then closes it. One test runs the tool's own
 * exe with a client installed and the desktop redirected into the temp folder. It checks that a
 * second launch is refused, that a save into an impossible folder fails, and that a trace ends up
 * as a bundle on the desktop. The other test runs the host program and checks the folder its
 * callback received.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Xunit;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// The window, started as the program and a host start it and driven through its own buttons
    /// (needs an X display: the README's test command runs under xvfb-run).
    /// </summary>
    public class DiagnosticToolFormTests
    {
        /// <summary>
        /// Searches child controls recursively by name and takes the first match; it throws if no
        /// control has that name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        [Fact]
        public void TheWindowTracesAtTheChosenLevelSavesOnTheDesktopAndTurnsAwayALaunchMeanwhile()
        {
            using (new InstalledClient())
            using (var temp = new TempFolder())
            {
                // Points the desktop at temp/Desktop, where the save with an empty folder is
                // expected to land. The finally clears the variable so later tests in this process
                // don't inherit it.
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(temp.Path, "Desktop"));
                try
                {
                    ProgramDomain.Run(temp.Path, "DiagnosticTool.exe", TraceThroughTheWindow);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
                }
            }
        }

        private static void TraceThroughTheWindow(Form window)
        {
            string temp = (string)AppDomain.CurrentDomain.GetData("temp");
            // A second launch runs as a separate process sharing this temp folder. It must be
            // turned away while the window is open and must not begin collecting.
            string launch = ProgramRun.Run(temp, "-collectexisting", "-showoutput");
            Assert.Contains("DiagnosticTool is already running.", launch);
            Assert.DoesNotContain("Collecting existing logs", launch);

            // Using a plain file as a parent folder makes the save path impossible to create,
            // which forces the failure message.
            string blocker = Path.Combine(temp, "file");
            File.WriteAllText(blocker, string.Empty);
            Find<TextBox>(window, "outputFolderTextBox").Text = Path.Combine(blocker, "out");
            Find<Button>(window, "collectButton").PerformClick();
            Assert.StartsWith("Failed to save the log file.", Find<TextBox>(window, "statusTextBox").Text);

            Find<ComboBox>(window, "traceLevelComboBox").SelectedIndex = 2;
            Find<TextBox>(window, "outputFolderTextBox").Text = string.Empty;
            Find<Button>(window, "startTraceButton").PerformClick();
            Assert.True(Find<Button>(window, "stopTraceButton").Enabled && !Find<Button>(window, "collectButton").Enabled);
            Find<Button>(window, "stopTraceButton").PerformClick();

            string bundle = Assert.Single(Directory.GetFiles(Path.Combine(temp, "Desktop")));
            Assert.Equal("Log file saved at: " + bundle, Find<TextBox>(window, "statusTextBox").Text);
            using (ZipArchive zip = ZipFile.OpenRead(bundle))
            {
                string etl = new StreamReader(zip.GetEntry("Cdf/RcvrLogs.etl").Open()).ReadToEnd();
                Assert.StartsWith("Level: 16", etl);
                Assert.Contains("Stop: ", etl);
            }
        }

        [Fact]
        public void AHostShowsTheWindowAsADialogAndReceivesTheFolderOfTheSavedBundle()
        {
            using (var temp = new TempFolder())
            {
                // The host exe is this test assembly. Its Main shows the window and stores the
                // callback's folder, which Run reads back and returns.
                string folder = ProgramDomain.Run(temp.Path, Path.GetFileName(typeof(HostProgram).Assembly.Location), CollectIntoOut);

                Assert.Equal(Path.Combine(temp.Path, "out"), folder);
                Assert.Single(Directory.GetFiles(folder));
            }
        }

        private static void CollectIntoOut(Form window)
        {
            Find<TextBox>(window, "outputFolderTextBox").Text = Path.Combine((string)AppDomain.CurrentDomain.GetData("temp"), "out");
            Find<Button>(window, "collectButton").PerformClick();
        }
    }
}
