/*
 * A dialog where the user picks a trace level and output folder, then starts or stops a trace or
 * collects existing logs. Each button builds a CommandLine and hands it to CommandProcessor. A
 * save counts as successful only if Tracing.Instance.SavedFilePath changes, and the new file's
 * folder is kept for ShowDialog to return. Button states follow Tracing.Instance.IsTracing after
 * every command, and closing the window stops any running trace.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DiagnosticTool.CLI;
using Galmezo.BusinessLogic;

namespace DiagnosticTool
{
    /// <summary>
    /// The main window. Its buttons run the same commands as the command line through
    /// CommandProcessor, so the same state rules apply.
    /// </summary>
    public partial class DiagnosticToolForm : Form
    {
        private bool closeAfterSave = false;
        /// <summary>
        /// Overwritten by each successful save, so ShowDialog returns the folder of the last bundle
        /// saved.
        /// </summary>
        private string savedFolder = string.Empty;

        public DiagnosticToolForm()
        {
            InitializeComponent();
            Text = BrandingHelper.BrandingHelper.BrandName;
            traceLevelComboBox.Items.AddRange(new object[] { CdfTraceLevel.Low, CdfTraceLevel.Medium, CdfTraceLevel.Verbose });
            // The combo is a DropDownList with Medium preselected, so RunCommand's cast of
            // SelectedItem to CdfTraceLevel always has a value.
            traceLevelComboBox.SelectedItem = CdfTraceLevel.Medium;
            outputFolderTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Tracing.Instance is shared, so a trace may already be running when the window opens;
            // the buttons start from that state.
            UpdateButtons();
        }

        /// <summary>
        /// Shows the window modally; with closeAfterSave it closes once a bundle is saved. Returns
        /// the folder of the saved bundle, or an empty string when none was saved.
        /// </summary>
        public string ShowDialog(bool closeAfterSave)
        {
            this.closeAfterSave = closeAfterSave;
            // Blocks until the window closes, so savedFolder is final when it is read.
            base.ShowDialog();
            return savedFolder;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = outputFolderTextBox.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    outputFolderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void startTraceButton_Click(object sender, EventArgs e)
        {
            RunCommand(CommandLineAction.StartTracing);
            statusTextBox.Text = Tracing.Instance.IsTracing
                ? $"Tracing at {traceLevelComboBox.SelectedItem} level. Reproduce the issue, then stop the trace."
                : "The trace could not be started.";
        }

        private void stopTraceButton_Click(object sender, EventArgs e)
        {
            RunCommand(CommandLineAction.StopTracing);
        }

        private void collectButton_Click(object sender, EventArgs e)
        {
            RunCommand(CommandLineAction.CollectExisting);
        }

        /// <summary>
        /// Runs one command; for the commands that save, shows where the bundle went or that saving
        /// failed.
        /// </summary>
        private void RunCommand(CommandLineAction action)
        {
            // A failed command leaves the old path in place; for example, if C:\a.zip was saved
            // earlier and this save fails, the path is still C:\a.zip and failure is reported.
            string previousFile = Tracing.Instance.SavedFilePath;
            UseWaitCursor = true;
            try
            {
                new CommandProcessor().ProcessCommandLine(new CommandLine
                {
                    Action = action,
                    LogLevel = (int)(CdfTraceLevel)traceLevelComboBox.SelectedItem,
                    DestinationPath = string.IsNullOrEmpty(outputFolderTextBox.Text) ? null : outputFolderTextBox.Text,
                });
            }
            finally
            {
                UseWaitCursor = false;
                // Runs even when the command throws; the exception then skips the status update
                // below.
                UpdateButtons();
            }
            // Starting saves nothing, so the saved-path check would always report failure; the
            // start handler writes its own status instead.
            if (action == CommandLineAction.StartTracing)
            {
                return;
            }
            string savedFile = Tracing.Instance.SavedFilePath;
            if (string.IsNullOrEmpty(savedFile) || savedFile == previousFile)
            {
                statusTextBox.Text = "Failed to save the log file. Please check the output folder and permissions.";
                return;
            }
            statusTextBox.Text = "Log file saved at: " + savedFile;
            savedFolder = Path.GetDirectoryName(savedFile);
            if (closeAfterSave)
            {
                // Closing from within the click handler ends the modal ShowDialog.
                Close();
            }
        }

        private void UpdateButtons()
        {
            bool tracing = Tracing.Instance.IsTracing;
            startTraceButton.Enabled = !tracing;
            collectButton.Enabled = !tracing;
            stopTraceButton.Enabled = tracing;
            // The level is locked while tracing, and Stop is enabled only then.
            traceLevelComboBox.Enabled = !tracing;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Runs for every close, including closeAfterSave; the running trace is stopped without
            // being kept.
            Tracing.Instance.StopActiveTrace();
            base.OnFormClosing(e);
        }
    }
}
