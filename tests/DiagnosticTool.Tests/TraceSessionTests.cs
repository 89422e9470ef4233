/*
 * Each test gives all its launches one temp folder, so they share that folder's single-instance
 * lock and pipe while staying apart from other tests. The tracing run is waited on until it prints
 * StaysAlive. Later launches then run to completion, and the tracing run's own output shows how it
 * handled them.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// Trace sessions across launches: the first command-line copy keeps running and later
    /// launches forward their arguments to it over the pipe.
    /// </summary>
    public class TraceSessionTests
    {
        /// <summary>
        /// Text the tracing run prints before any further launch is sent to it.
        /// </summary>
        private const string StaysAlive = "Process will stay alive";

        [Fact]
        public void StopTracingFromAnotherLaunchSavesTheBundleWithTheTraceAtTheStartDirectory()
        {
            using (new InstalledClient())
            using (var temp = new TempFolder())
            using (var tracing = new ProgramRun(temp.Path, null, "-starttracing", "-loglevel=2", "-dir=" + Path.Combine(temp.Path, "out"), "-showoutput"))
            {
                tracing.WaitForOutput(StaysAlive);
                Assert.Contains("Started tracing with Verbose trace level...", tracing.Output);

                // The stopping launch names a different folder, yet the bundle is expected in the
                // folder given at start.
                ProgramRun.Run(temp.Path, "-stoptracing", "-dir=" + Path.Combine(temp.Path, "elsewhere"));

                string output = tracing.WaitForExit();
                string bundle = Assert.Single(Directory.GetFiles(Path.Combine(temp.Path, "out")));
                Assert.Contains("Log file saved at: " + bundle, output);
                using (ZipArchive zip = ZipFile.OpenRead(bundle))
                {
                    string etl = new StreamReader(zip.GetEntry("Cdf/RcvrLogs.etl").Open()).ReadToEnd();
                    Assert.StartsWith("Level: 16", etl);
                    Assert.Contains("Stop: ", etl);
                    Assert.NotNull(zip.GetEntry("Cdf/TraceProviders.ctl"));
                }
            }
        }

        [Fact]
        public void ForwardedCommandsFollowTheSessionRulesAndExitStopsWithoutSaving()
        {
            using (var temp = new TempFolder())
            using (var tracing = new ProgramRun(temp.Path, null, "-starttracing", "-loglevel=7", "-dir=" + Path.Combine(temp.Path, "out"), "-showoutput"))
            {
                tracing.WaitForOutput(StaysAlive);
                // Level 7 is rejected and falls back. No client is installed in this test.
                Assert.Contains("Invalid log level: 7. Defaulting to Medium level.", tracing.Output);

                ProgramRun.Run(temp.Path, "-collectexisting");
                tracing.WaitForOutput("Error: Cannot collect existing logs while tracing is active.");
                ProgramRun.Run(temp.Path, "-starttracing");
                tracing.WaitForOutput("Error: Tracing is already active.");
                Assert.False(tracing.HasExited);

                // After -exit, the out folder must not exist, and the trace stays in the temp
                // folder's CdfCollectorOutput.
                ProgramRun.Run(temp.Path, "-exit");

                Assert.Contains("Exiting DiagnosticTool...", tracing.WaitForExit());
                Assert.False(Directory.Exists(Path.Combine(temp.Path, "out")));
                string etl = File.ReadAllText(Path.Combine(temp.Path, "DiagnosticTool", "CdfCollectorOutput", "RcvrLogs.etl"));
                Assert.Contains("Stop: ", etl);
            }
        }

        [Fact]
        public void StopTracingWithNoSessionIsRefused()
        {
            using (var temp = new TempFolder())
            {
                // Run with no tracing launch alive, -stoptracing prints an error and saves
                // nothing.
                string output = ProgramRun.Run(temp.Path, "-stoptracing", "-dir=" + temp.Path);

                Assert.Contains("Error: No active tracing session.", output);
                Assert.DoesNotContain("Log file saved at", output);
            }
        }
    }
}
