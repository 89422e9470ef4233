/*
 * Wraps one run of the program as a child process started through sh and the repository's
 * stubs/run script, with TMPDIR and optionally HOME overridden. Standard output and error are
 * merged line by line into one buffer under a lock, because the two asynchronous readers fire on
 * separate threads. Output, WaitForOutput and WaitForExit all read that shared buffer. Dispose
 * kills a run that is still going, so a using block leaves no process behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// Runs the program as a user does, through stubs/run, with its own temp folder (TMPDIR) so
    /// that runs do not share the single-instance lock, the incident log or the report folders.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        private readonly StringBuilder output = new StringBuilder();
        private readonly Process process;

        /// <summary>
        /// Walks up from the test binaries' folder, parent by parent, to the first folder that
        /// contains stubs/run.
        /// </summary>
        private static string RepositoryRoot
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "stubs", "run")))
                {
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                }
                return folder;
            }
        }

        internal ProgramRun(string tempDirectory, string home, params string[] args)
        {
            // Each argument is wrapped in double quotes so that spaces inside it survive the
            // shell's word splitting.
            var startInfo = new ProcessStartInfo("sh", "\"" + Path.Combine(RepositoryRoot, "stubs", "run") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            startInfo.EnvironmentVariables["TMPDIR"] = tempDirectory;
            if (home != null)
            {
                startInfo.EnvironmentVariables["HOME"] = home;
            }
            process = new Process { StartInfo = startInfo };
            // e.Data is null when the stream ends, which appends one empty line.
            process.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.ErrorDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        internal string Output
        {
            get { lock (output) { return output.ToString(); } }
        }

        internal bool HasExited => process.HasExited;

        /// <summary>
        /// Waits for the run to end and returns all it printed; fails the test after a minute.
        /// </summary>
        internal string WaitForExit()
        {
            if (!process.WaitForExit(60000))
            {
                process.Kill();
                throw new TimeoutException("The program did not exit: " + Output);
            }
            // The untimed overload also waits for the asynchronous readers to drain, so Output is
            // complete when it is returned.
            process.WaitForExit();
            return Output;
        }

        /// <summary>
        /// Waits until the run has printed text.
        /// </summary>
        internal void WaitForOutput(string text)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 100 ms. It fails early if the process exits without printing the text,
            // or after 60 seconds.
            while (!Output.Contains(text))
            {
                if (process.HasExited || watch.Elapsed > TimeSpan.FromSeconds(60))
                {
                    throw new TimeoutException("Expected \"" + text + "\" in: " + Output);
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        internal static string Run(string tempDirectory, params string[] args)
        {
            using (var run = new ProgramRun(tempDirectory, null, args))
            {
                return run.WaitForExit();
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.Dispose();
        }
    }
}
