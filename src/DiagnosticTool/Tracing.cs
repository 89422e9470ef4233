using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Galmezo.BusinessLogic;
using Galmezo.Common;
using Galmezo.DiagReportPage;
using Logging;

namespace DiagnosticTool
{
    /// <summary>
    /// The CDF trace session and the log bundle, shared by the command line and the window.
    /// </summary>
    internal sealed class Tracing
    {
        private static readonly TimeSpan CollectorStopTimeout = TimeSpan.FromSeconds(30);
        private readonly object collectorLock = new object();
        private Process collector;

        internal static Tracing Instance { get; } = new Tracing();

        /// <summary>
        /// The bundle written by the last successful SaveFile.
        /// </summary>
        internal string SavedFilePath { get; private set; }

        internal bool IsTracing => collector != null;

        /// <summary>
        /// Takes a level name (Low, Medium, Verbose) and saves the collector level it maps to.
        /// </summary>
        internal void SettingsChanged(string traceLevel)
        {
            var level = (CdfTraceLevel)Enum.Parse(typeof(CdfTraceLevel), traceLevel, true);
            var collectorLevelName = ((CdfTraceLevel)((int)CdfTraceLevel.Level0 + (int)level)).ToString();
            StaticMethods.GalmezoConfig.CdfTraceLogLevel = StaticMethods.ConvertStringToTraceLevel(collectorLevelName);
            StaticMethods.GalmezoConfig.SaveSettings();
            IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Trace level {0} gives collector level {1}", traceLevel, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
        }

        /// <summary>
        /// Starts the CDF collector when none runs; otherwise stops it and keeps its trace for the
        /// bundle.
        /// </summary>
        internal void StartStopLogging()
        {
            lock (collectorLock)
            {
                if (collector == null)
                {
                    StartCollector();
                    return;
                }
                StopCollector();
            }
            GalmezoUtility.CreateDirectory(StaticMethods.PersistentCDFTracePath);
            StaticMethods.CopyEtlFile();
            StaticMethods.CopyCtlFile();
        }

        /// <summary>
        /// Stops a running collector and keeps nothing.
        /// </summary>
        internal void StopActiveTrace()
        {
            lock (collectorLock)
            {
                if (collector != null)
                {
                    StopCollector();
                }
            }
        }

        private void StartCollector()
        {
            string outputDir = LogCollectorUtils.GetCdfCollectorOutputDir();
            foreach (string oldFile in Directory.GetFiles(outputDir))
            {
                File.Delete(oldFile);
            }
            File.Copy(Path.Combine(StaticMethods.ExePath, GalmezoConstants.CdfCollectorExe), StaticMethods.CdfCollectorExePath, true);
            string config = Path.Combine(StaticMethods.ExePath, GalmezoConstants.CdfCollectorExeConfig);
            if (File.Exists(config))
            {
                File.Copy(config, StaticMethods.CdfCollectorExeConfigPath, true);
            }

            var startInfo = new ProcessStartInfo(StaticMethods.CdfCollectorExePath,
                string.Format("{0} \"{1}\"", StaticMethods.GalmezoConfig.CdfTraceLogLevel, outputDir))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                CreateNoWindow = true,
            };
            IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Starting {0} {1}", startInfo.FileName, startInfo.Arguments);
            collector = Process.Start(startInfo);
        }

        /// <summary>
        /// Closing its standard input tells the collector to finish its trace files and exit.
        /// </summary>
        private void StopCollector()
        {
            try
            {
                collector.StandardInput.Close();
                if (!collector.WaitForExit((int)CollectorStopTimeout.TotalMilliseconds))
                {
                    IncidentLog.AddWarning(MethodBase.GetCurrentMethod().Name, "CDF collector did not stop in time; ending it");
                    collector.Kill();
                }
            }
            finally
            {
                collector.Dispose();
                collector = null;
            }
        }

        /// <summary>
        /// Builds the bundle folder: system information in three formats, each log folder that
        /// exists, the trace kept by the last stop, and PackingList.csv listing every item.
        /// </summary>
        internal void Collect()
        {
            StaticMethods.ResetSettings();
            StaticMethods.DataPointCollectionList.Clear();
            StaticMethods.GetEnvironmentInfo("text", true);
            foreach (var (format, extension) in new[] { ("text", "txt"), ("xml", "xml"), ("csv", "csv") })
            {
                AddDataPoint(Path.Combine(GalmezoConstants.SystemDataDirName, "SystemInfo." + extension),
                    target => File.WriteAllText(target, StaticMethods.GetEnvironmentInfo(format)));
            }

            CopyFolder(StaticMethods.CTXReceiverAoLogsPath, "CTXReceiverLogs");
            foreach (var (folderPath, installHint) in StaticMethods.CTXReceiverAoLogsFromInstallPaths)
            {
                CopyFolder(folderPath, "CTXReceiverLogs_" + installHint);
            }
            foreach (var (folderPath, installHint) in StaticMethods.AOTListenerServiceLogsPaths)
            {
                CopyFolder(folderPath, "AOTListenerService_" + installHint);
            }
            CopyFolder(StaticMethods.HdxRtcLogsPath, "HdxRtcEngine");
            CopyFolder(StaticMethods.PersistentCDFTracePath, GalmezoConstants.CdfDirName);

            File.WriteAllText(Path.Combine(StaticMethods.GalmezoDataCollectionPath, GalmezoConstants.PackingListFile), StaticMethods.GetPackingListCsvString());
        }

        /// <summary>
        /// Copies a log folder into the bundle; a folder that does not exist is listed as
        /// NOT_FOUND.
        /// </summary>
        private static void CopyFolder(string source, string bundlePath)
        {
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
            {
                StaticMethods.DataPointCollectionList.Add(new DataPointCollection { DataPath = bundlePath, Status = DataCollectionStatus.NOT_FOUND });
                return;
            }
            AddDataPoint(bundlePath, target =>
            {
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(target, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy, true);
                }
            });
        }

        /// <summary>
        /// Runs one item's collection into its place in the bundle and lists it with its status,
        /// error and duration.
        /// </summary>
        private static void AddDataPoint(string bundlePath, Action<string> collect)
        {
            var dataPoint = new DataPointCollection { DataPath = bundlePath, Status = DataCollectionStatus.IN_PROGRESS };
            StaticMethods.DataPointCollectionList.Add(dataPoint);
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                string target = Path.Combine(StaticMethods.GalmezoDataCollectionPath, bundlePath);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                collect(target);
                dataPoint.Status = DataCollectionStatus.COMPLETED;
            }
            catch (Exception ex)
            {
                dataPoint.Status = DataCollectionStatus.FAILED;
                dataPoint.ErrorMsg = ex.Message;
                IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
            }
            dataPoint.Duration = watch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Zips the bundle folder into destination (a folder, with the bundle's own name, or the
        /// file itself when useDefaultLogName is false). False, with the error logged, on failure.
        /// </summary>
        internal bool SaveFile(bool useDefaultLogName, string destination)
        {
            try
            {
                string source = StaticMethods.GalmezoDataCollectionPath;
                string target = Path.GetFullPath(useDefaultLogName ? Path.Combine(destination, Path.GetFileName(source) + ".zip") : destination);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Delete(target);
                ZipFile.CreateFromDirectory(source, target);
                SavedFilePath = target;
                IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Log bundle saved at {0}", target);
                return true;
            }
            catch (Exception ex)
            {
                IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
        }
    }
}
