using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// The command line's jobs, run as a user runs them (stubs/run).
    /// </summary>
    public class CommandLineJobTests
    {
        [Fact]
        public void HelpPrintsTheHelpTextAndNoActionIsInvalid()
        {
            using (var temp = new TempFolder())
            {
                Assert.Contains("DiagnosticTool - Command Line Interface", ProgramRun.Run(temp.Path, "-help"));
                // A -dir option with no action makes an invalid command line.
                Assert.Contains("Invalid Commandline!.", ProgramRun.Run(temp.Path, "-dir=" + temp.Path));
            }
        }

        [Fact]
        public void CollectExistingSavesOneBundleWithSystemInfoLogsAndPackingList()
        {
            using (var temp = new TempFolder())
            {
                // The tool looks for this folder in the run's temp folder, which ProgramRun sets
                // as TMPDIR.
                string receiverLogs = Directory.CreateDirectory(Path.Combine(temp.Path, "CTXReceiverLogs")).FullName;
                File.WriteAllText(Path.Combine(receiverLogs, "receiver.log"), "receiver log line");
                string outDir = Path.Combine(temp.Path, "out");

                string output = ProgramRun.Run(temp.Path, "-collectexisting", "-dir=" + outDir, "-showoutput");

                string bundle = Assert.Single(Directory.GetFiles(outDir));
                Assert.Contains("Log file saved at: " + bundle, output);
                using (ZipArchive zip = ZipFile.OpenRead(bundle))
                {
                    string Read(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
                    string systemInfo = Read("System/SystemInfo.txt");
                    Assert.Contains("Receiver Version: Not Installed", systemInfo);
                    // The expected figure comes from the same source: /proc/meminfo reports kB.
                    // For example, 16318480 kB / 1024 = 15936 MB.
                    string memTotal = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)[1];
                    Assert.Contains("Total Memory: " + long.Parse(memTotal) / 1024 + " MB", systemInfo);
                    Assert.Contains("<ReceiverVersion>Not Installed</ReceiverVersion>", Read("System/SystemInfo.xml"));
                    Assert.StartsWith("Name,Value", Read("System/SystemInfo.csv"));
                    Assert.Equal("receiver log line", Read("CTXReceiverLogs/receiver.log"));
                    // Each line is trimmed so that CRLF line endings compare equal.
                    string[] packingList = Read("PackingList.csv").Trim().Split('\n').Select(l => l.Trim()).ToArray();
                    Assert.Equal("DataPath,Status,ErrorMsg,Duration(ms)", packingList[0]);
                    Assert.Contains(packingList, l => l.StartsWith("\"System/SystemInfo.csv\",[COMPLETED],"));
                    Assert.Contains(packingList, l => l.StartsWith("\"CTXReceiverLogs\",[COMPLETED],"));
                    // With no trace taken, Cdf is still listed, marked NOT_FOUND.
                    Assert.Contains(packingList, l => l.StartsWith("\"Cdf\",[NOT_FOUND],"));
                }
                // The incident log is written under TMPDIR as well.
                string incidentLog = File.ReadAllText(Path.Combine(temp.Path, "DiagnosticTool", "DiagnosticTool.log"));
                Assert.Contains("DiagnosticTool Version: ", incidentLog);
                Assert.Contains("Collecting existing logs...", incidentLog);
            }
        }

        [Fact]
        public void CollectExistingDefaultsToTheDesktopAndReportsAFolderItCannotWrite()
        {
            using (var temp = new TempFolder())
            {
                // With HOME set to the temp folder and no -dir, the bundle goes to HOME/Desktop.
                using (var run = new ProgramRun(temp.Path, temp.Path, "-collectexisting"))
                {
                    Assert.Contains("Log file saved at: " + Path.Combine(temp.Path, "Desktop"), run.WaitForExit());
                }
                string blocker = Path.Combine(temp.Path, "file");
                File.WriteAllText(blocker, string.Empty);

                // A folder cannot be created under a regular file, so the save is made to fail.
                string output = ProgramRun.Run(temp.Path, "-collectexisting", "-dir=" + Path.Combine(blocker, "out"));

                Assert.Contains("Failed to save the log file.", output);
                Assert.DoesNotContain("Log file saved at", output);
            }
        }
    }
}
