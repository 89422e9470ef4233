/*
 * Holds process-wide static state and helpers for a diagnostic collection tool. It creates working
 * folders on first use: an app temp folder, a randomly named report folder, and a timestamped
 * collection folder with subfolders. It also extracts the settings XML, copies trace files into
 * the report folder, and builds a cached summary of the system in text, XML and CSV. Paths build
 * on each other: AppTempDirectory backs the log, config and collector paths, while GalmezoConfig
 * backs GalmezoReportDirectory, which in turn backs the collection and trace paths. Init must run
 * before any report path is read, because it assigns GalmezoConfig, and Stop deletes the
 * registered report folders and collector files before saving settings.
 */
using System.Xml;
using System.Linq;
using Microsoft.Win32;
using DiagnosticTool;
using System.Reflection;
using Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using Galmezo.BusinessLogic;
using CtxUtility;
using Shared;
using System;
using System.Globalization;
using System.Security;



namespace Galmezo.Common
{
    /// <summary>
    /// Every member is static, so the cached path fields below are shared by the whole process.
    /// ResetSettings clears only the two collection paths. The GalmezoReportDirectory setter clears
    /// only the report folder. The temp and log paths stay cached for the life of the process.
    /// </summary>
    internal class StaticMethods
    {
        private const string DiagnosticToolsFolderName = "DiagnosticTools";
        private const string obrotroBaseFolderName = "Obrotro";
        private const string LogsFolderName = "Logs";
        /// <summary>
        /// Null or empty means the next read of GalmezoDataCollectionPath builds a new timestamped
        /// folder. ResetSettings is what sets it back to null.
        /// </summary>
        private static string mGalmezoDataCollectionPath = null;
        /// <summary>
        /// Cached subfolder of the current collection folder. ResetSettings clears it together with
        /// mGalmezoDataCollectionPath so it never points into an older collection folder.
        /// </summary>
        private static string mSystemDataCollectionPath = null;
        /// <summary>
        /// Set on the first read of DiagnosticToolLogFilePath and never cleared, so the size check
        /// and rotation run at most once per process.
        /// </summary>
        private static string mLogFilePath = null;
        /// <summary>
        /// The same file name is used at both ends, so CopyEtlFile writes the trace into the
        /// persistent folder under the name it had in the collector output folder.
        /// </summary>
        private const string TraceOutputFileName = "RcvrLogs.etl";
        /// <summary>
        /// Set by ExtractConfigFile only after it writes a fresh copy of the embedded config. Init
        /// reads it to apply a default trace level, then clears it.
        /// </summary>
        private static bool bNewConfigXml = false;
        /// <summary>
        /// The three renderings below are rebuilt together from one snapshot by GetEnvironmentInfo.
        /// If any of them is null or empty, the next call collects everything again.
        /// </summary>
        private static string mEnvironmentInfoText = null;
        private static string mEnvironmentInfoXml = null;
        private static string mEnvironmentInfoCsv = null;
        /// <summary>
        /// Serialises collection so that two callers cannot run the system probes and overwrite the
        /// cached strings at the same time.
        /// </summary>
        private static object mEnvironmentInfoLock = new object();
        /// <summary>
        /// Cached once computed. The folder creation result is not checked, so the path is kept
        /// even if creation failed.
        /// </summary>
        private static string mAppTempDirectory = null;
        /// <summary>
        /// Stays null until a folder has actually been created, so a failed attempt is retried on
        /// the next read.
        /// </summary>
        private static string mGalmezoReportDirectory = null;
        /// <summary>
        /// Folders removed by DeleteTempFiles during Stop. Because this is a set, registering the
        /// same path twice adds it only once.
        /// </summary>
        private static HashSet<string> mDeleteUponExitFolders = new HashSet<string>();
        /// <summary>
        /// Handed out by reference through DataPointCollectionList, so entries added through that
        /// property are what GetPackingListCsvString writes out.
        /// </summary>
        private static List<DataPointCollection> mDataPointCollectionList = new List<DataPointCollection>();

        // Isolated-probe helper. Runs one system-info probe and contains any 
        // exception it throws so the caller keeps going with a fallback value.
        internal static T AssignOrDefault<T>(string probe, Func<T> collect, T fallback = default(T))
        {
            try
            {
                return collect();
            }
            catch (Exception ex)
            {
                // Logs under the GetEnvironmentInfo source whoever the caller is, first naming the
                // probe and then recording the exception details.
                IncidentLog.AddError("GetEnvironmentInfo", "System-info probe '{0}' failed.", probe);
                IncidentLog.AddException("GetEnvironmentInfo", ex);
                // With no explicit fallback this is default(T). For GetMemory that is 0, which
                // GetEnvironmentInfo then reports as 0 MB rather than failing the whole summary.
                return fallback;
            }
        }

        internal static string AssemblyName
        {
            get
            {
                // Uses the entry assembly, so the name is that of the launched executable even
                // when this class lives in another assembly.
                return Assembly.GetEntryAssembly().GetName().Name;
            }
        }

        internal static string AssemblyFileVersion
        {
            get
            {
                // Assumes the executable file is named after the entry assembly and sits in
                // ExePath. For example, assembly name Tool gives ExePath\Tool.exe.
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Path.Combine(ExePath, AssemblyName + ".exe"));
                // A null version info object yields the placeholder "0.0" instead of a null
                // version string.
                return (info != null) ? info.FileVersion : "0.0";

            }
        }

        internal static string ExePath
        {
            get
            {
                // The folder holding the entry assembly. GetDeploymentDate reads the creation time
                // of this folder.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        internal static string AppTempDirectory
        {
            get
            {
                // Checking for empty as well as null means any empty value is also treated as not
                // yet computed.
                if (string.IsNullOrEmpty(mAppTempDirectory))
                {
                    // One folder per executable name under the user temp path. For example, temp
                    // path C:\Temp\ and name Tool give C:\Temp\Tool.
                    mAppTempDirectory = Path.Combine(Path.GetTempPath(), AssemblyName);
                    // The boolean result is ignored. Later paths built on this folder only work if
                    // it exists.
                    GalmezoUtility.CreateDirectory(mAppTempDirectory);
                }

                return mAppTempDirectory;
            }
        }

        /// <summary>
        /// Created lazily under GalmezoConfig.GalmezoReportRoot with a random folder name, so Init must
        /// have set GalmezoConfig before the first read. If that folder cannot be created, a random
        /// folder under AppTempDirectory is tried instead. A folder that is created is registered
        /// for deletion on exit. If both attempts fail, the user is notified, null is returned, and
        /// the next read tries again.
        /// </summary>
        internal static string GalmezoReportDirectory
        {
            get
            {
                if (mGalmezoReportDirectory == null)
                {
                    // Path.GetRandomFileName returns a short random name, so each process, and
                    // each reset through the setter, gets a separate folder under the configured
                    // root.
                    string proposedPath = Path.Combine(GalmezoConfig.GalmezoReportRoot, Path.GetRandomFileName());
                    IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Creating report folder {0}", proposedPath);
                    // A false result sends control to the temp-folder fallback. A true result
                    // skips straight to caching and registration.
                    bool result = GalmezoUtility.CreateDirectory(proposedPath);
                    if (result == false)
                    {
                        // The fallback is a different random name under AppTempDirectory, which
                        // this read creates on first use.
                        proposedPath = Path.Combine(AppTempDirectory, Path.GetRandomFileName());
                        IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Trying to Create report folder {0}", proposedPath);
                        result = GalmezoUtility.CreateDirectory(proposedPath);
                    }

                    if (result == true)
                    {
                        mGalmezoReportDirectory = proposedPath;
                        // Registered only on success, so DeleteTempFiles never tries to remove a
                        // folder that was never created.
                        mDeleteUponExitFolders.Add(mGalmezoReportDirectory);
                    }
                    else
                    {
                        // The field stays null here, so callers such as PersistentCDFTracePath
                        // receive null when they combine with it.
                        ConfirmationDialogFactory.Current.Notify(DiagnosticTool.Properties.Resources.ErrorCreatingReportString);
                    }

                }

                return mGalmezoReportDirectory;
            }
            // The assigned value is ignored; any assignment clears the cache. The previous folder
            // stays in mDeleteUponExitFolders, so it is still deleted on Stop while the next read
            // creates a fresh folder.
            set
            {
                mGalmezoReportDirectory = null;
            }
        }

        internal static void CopyEtlFile()
        {
            try
            {
                // Reads from the collector's output folder and writes into the CDF folder of the
                // current report, overwriting any earlier copy there.
                string source = Path.Combine(LogCollectorUtils.GetCdfCollectorOutputDir(), TraceOutputFileName);
                // This line does not create the destination folder. If the folder is missing, or
                // the report folder is null, the copy or the path combine throws and the catch
                // below logs it.
                string destination = Path.Combine(PersistentCDFTracePath, TraceOutputFileName);

                // A missing source is only a warning, so the caller continues without the trace
                // file.
                if (File.Exists(source))
                {
                    IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Copying ETL file source {0}. Destination {1}", source, destination);
                    File.Copy(source, destination, true);
                }
                else
                {
                    IncidentLog.AddWarning(MethodBase.GetCurrentMethod().Name, "ETL file does not exist at expected location {0}", source);
                }

            }

            catch (Exception ex)
            {
                IncidentLog.AddError(MethodBase.GetCurrentMethod().Name, "Exception while ETL file copy {0}.", ex.ToString());
            }
        }

        internal static void CopyCtlFile()
        {
            try
            {
                // Unlike the ETL copy, the CTL file is copied only when the destination does not
                // exist yet, so the first copy into a report folder is kept.
                string destination = Path.Combine(PersistentCDFTracePath, "TraceProviders.ctl");
                if (!File.Exists(destination))
                {
                    string source = LogCollectorUtils.GetCdfCollectorCtlOutputPath();
                    // When the source is missing nothing is logged, which differs from
                    // CopyEtlFile's warning.
                    if (File.Exists(source))
                    {
                        IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Copying CTL file source {0}. Destination {1}", source, destination);
                        File.Copy(source, destination, true);
                    }
                }
            }

            catch (Exception ex)
            {
                IncidentLog.AddError(MethodBase.GetCurrentMethod().Name, "Exception while CTL file copy {0}.", ex.ToString());
            }
        }

        internal static bool LaunchCDFCollectorUsingService()
        {
            // Defaults to true, so a missing key, a missing value, or any read failure keeps the
            // service launch path.
            bool launchUsingService = true;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro", false))
                {
                    if (key != null)
                    {
                        // The value is cast to string. A non-string registry value throws
                        // InvalidCastException, which the empty catch swallows, leaving the result
                        // true.
                        string strLaunchUsingService = (string)key.GetValue("LaunchCDFCollectorUsingService", null);
                        if (!string.IsNullOrEmpty(strLaunchUsingService))
                        {
                            // Only the text "False", compared case-insensitively, disables the
                            // service launch. For example, "false" gives false, while "0" or "No"
                            // give true.
                            if (string.Compare(strLaunchUsingService, "False", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                launchUsingService = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return launchUsingService;
        }

        internal static string PersistentCDFTracePath
        {
            get
            {
                // Not cached and not created. Each read goes through GalmezoReportDirectory, which
                // may create the report folder on first access.
                return Path.Combine(GalmezoReportDirectory, GalmezoConstants.CdfDirName);
            }
        }

        internal static string DiagnosticToolLogFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(mLogFilePath))
                {
                    mLogFilePath = Path.Combine(AppTempDirectory, AssemblyName + ".log");
                    // The FileInfo is built before the existence test, but its Length is only read
                    // after File.Exists passes, because Length throws for a missing file.
                    FileInfo mLogFileInfo = new FileInfo(mLogFilePath);
                    if (File.Exists(mLogFilePath) && mLogFileInfo.Length > GalmezoConstants.MaxLogFileSize) // > 5 MB
                    {
                        // Every *.old file in the temp folder is removed, not just this log's,
                        // before the move. File.Move fails when the target already exists.
                        string[] files = Directory.GetFiles(AppTempDirectory, "*.old");
                        foreach (var item in files)
                        {
                            File.Delete(item);
                        }
                        // For example, Tool.log becomes Tool.log.old and logging restarts in an
                        // empty Tool.log. If the delete or move throws, mLogFilePath is already
                        // set, so rotation is not retried in this process.
                        File.Move(mLogFilePath, mLogFilePath + ".old");
                    }
                }

                return mLogFilePath;
            }
        }

        internal static string ConfigXmlFilePath
        {
            get
            {
                // This path and the two collector paths below are only combined, never checked or
                // created. Both collector files are deleted by DeleteTempFiles on Stop.
                return Path.Combine(AppTempDirectory, GalmezoConstants.SettingXmlFile);
            }
        }

        internal static string CdfCollectorExePath
        {
            get
            {
                return Path.Combine(AppTempDirectory, GalmezoConstants.CdfCollectorExe);
            }
        }

        internal static string CdfCollectorExeConfigPath
        {
            get
            {
                return Path.Combine(AppTempDirectory, GalmezoConstants.CdfCollectorExeConfig);
            }
        }

        internal static string CTXReceiverAoLogsPath
        {
            get
            {
                // Looked for only directly under the user temp path. The result is null, not
                // empty, when the folder is absent, unlike HdxRtcLogsPath.
                string CTXReceiverAoLogsPath = Path.Combine(Path.GetTempPath(), "CTXReceiverLogs");
                if (Directory.Exists(CTXReceiverAoLogsPath))
                {
                    return CTXReceiverAoLogsPath;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// All CTXReceiverLogs folders located under a per-install Receiver
        /// folder in any Program Files / Program Files (x86) root we can find.
        /// Each entry includes the install-hint tag of the install it came from.
        /// Empty list if none exist.
        /// </summary>
        internal static System.Collections.Generic.IReadOnlyList<(string folderPath, string installHint)> CTXReceiverAoLogsFromInstallPaths
        {
            get
            {
                // A new list is built on every read, with one entry for each receiver root that
                // has the subfolder. The install hint is passed through unchanged.
                var results = new System.Collections.Generic.List<(string, string)>();
                foreach (var (receiverRoot, hint) in Galmezo.BusinessLogic.GalmezoUtility.GetProgramFilesLogPaths())
                {
                    string candidate = Path.Combine(receiverRoot, "CTXReceiverLogs");
                    if (Directory.Exists(candidate))
                        results.Add((candidate, hint));
                }
                return results;
            }
        }

        /// <summary>
        /// All AOTListenerService log folders under per-install Receiver
        /// folders. Empty list if none exist.
        /// </summary>
        internal static System.Collections.Generic.IReadOnlyList<(string folderPath, string installHint)> AOTListenerServiceLogsPaths
        {
            get
            {
                var results = new System.Collections.Generic.List<(string, string)>();
                // Same scan as CTXReceiverAoLogsFromInstallPaths, but it looks for the
                // AOTListenerService subfolder under each receiver root.
                foreach (var (receiverRoot, hint) in Galmezo.BusinessLogic.GalmezoUtility.GetProgramFilesLogPaths())
                {
                    string candidate = Path.Combine(receiverRoot, "AOTListenerService");
                    if (Directory.Exists(candidate))
                        results.Add((candidate, hint));
                }
                return results;
            }
        }

        internal static string GalmezoDataCollectionPath
        {
            get
            {
                if (string.IsNullOrEmpty(mGalmezoDataCollectionPath))
                {
                    string logFileName = AssemblyName;
                    // The name has the form AssemblyName_yyyyMMdd_HHmmssfff in UTC with
                    // millisecond precision. The invariant culture keeps the digits and calendar
                    // from following the user's locale.
                    string utcDateTimePostFix = string.Format("{0}_{1}", logFileName, DateTime.UtcNow.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture)); // log bundle name with UTC time stamp
                
                    // Built inside the report folder. If GalmezoReportDirectory returned null,
                    // Path.Combine throws here and nothing is cached.
                    mGalmezoDataCollectionPath = Path.Combine(GalmezoReportDirectory, utcDateTimePostFix);
                    GalmezoUtility.CreateDirectory(mGalmezoDataCollectionPath);
                }

                return mGalmezoDataCollectionPath;
            }
        }

        /// <summary>
        /// Not cached. Each read combines and creates the folder again, under whatever
        /// GalmezoDataCollectionPath currently is.
        /// </summary>
        internal static string EventLogCollectionPath
        {
            get
            {
                string path = Path.Combine(GalmezoDataCollectionPath, GalmezoConstants.EventLogDirName);
                // Creating a folder that already exists leaves it in place, so repeated reads are
                // harmless.
                GalmezoUtility.CreateDirectory(path);
                return path;
            }
        }

        internal static string SystemDataCollectionPath
        {
            get
            {
                if (string.IsNullOrEmpty(mSystemDataCollectionPath))
                {
                    // Cached like the collection path. After ResetSettings the next read nests it
                    // inside the new timestamped collection folder.
                    mSystemDataCollectionPath = Path.Combine(GalmezoDataCollectionPath, GalmezoConstants.SystemDataDirName);
                    GalmezoUtility.CreateDirectory(mSystemDataCollectionPath);
                }

                return mSystemDataCollectionPath;
            }
        }

        internal static string HdxRtcLogsPath
        {
            get
            {
                // A missing registry value converts to an empty string. Directory.Exists of an
                // empty string is false, so control falls back to the temp path.
                string HdxRtcLogsPath = Convert.ToString(CtxUtility.CtxRegistry.GetValue(Registry.CurrentUser, @"SOFTWARE\Obrotro\HdxMediaStream", "LogsPath"));
                if (!Directory.Exists(HdxRtcLogsPath))
                {
                    HdxRtcLogsPath = Path.GetTempPath();
                }

                // The HdxRtcEngine subfolder is appended whichever base was chosen. For example,
                // with no registry value the candidate is temp\HdxRtcEngine.
                HdxRtcLogsPath = Path.Combine(HdxRtcLogsPath, "HdxRtcEngine");
                if (!Directory.Exists(HdxRtcLogsPath))
                {
                    // An empty string, not null, signals that no log folder exists.
                    return string.Empty;
                }
                return HdxRtcLogsPath;
            }
        }

        /// <summary>
        /// Null until Init assigns it. GalmezoReportDirectory reads its report root, and Stop
        /// checks for null before saving.
        /// </summary>
        internal static GalmezoSettings GalmezoConfig
        {
            get;
            set;
        }

        internal static List<DataPointCollection> DataPointCollectionList
        {
            get
            {
                return mDataPointCollectionList;
            }
        }

        /// <summary>
        /// A value-type snapshot filled by GetEnvironmentInfo and passed by value to the three
        /// formatters. Under default(EnvironmentInfo), unset strings and arrays are null, which the
        /// formatters check for.
        /// </summary>
        private struct EnvironmentInfo
        {
            internal Galmezo.BusinessLogic.SystemInfo.OS osInfo;
            internal Galmezo.BusinessLogic.SystemInfo.CPU cpuInfo;
            internal Int64 memoryInMegaBytes;
            internal string rcvrVersion;
            internal string ieVersion;
            internal string firefoxVersion;
            internal string chromeVersion;
            internal string operaVersion;
            internal string defaultBrowser;
            internal Galmezo.BusinessLogic.SystemInfo.Screen[] screenList;
            internal Galmezo.BusinessLogic.SystemInfo.Network[] networkList;
            internal string activeXFlash64Version;
            internal string activeXFlash32Version;
            internal string NPAPIFlash64Version;
            internal string NPAPIFlash32Version;
            internal Galmezo.BusinessLogic.SystemInfo.FileSystemInfo[] fileSystemList;
        }

        // Public variables and methods
        internal static void Init()
        {
            // Extract resource XML file if it doesn't exist or if it's malformed
            ExtractConfigFile();

            // The settings object is created only after ExtractConfigFile, so a missing or
            // malformed config file has already been replaced by then.
            GalmezoConfig = new GalmezoSettings();
            if (bNewConfigXml)
            {
                // Applies Level1 only to a freshly extracted config. Through
                // ConvertStringToTraceLevel that stores 9 for receiver 4.3 or later, 5 for older
                // receivers, and 0 when no receiver version is found.
                GalmezoConfig.CdfTraceLogLevel = ConvertStringToTraceLevel(CdfTraceLevel.Level1.ToString());
                GalmezoConfig.SaveSettings();
                // Cleared so that a later Init call does not overwrite a trace level the user has
                // since changed.
                bNewConfigXml = false;
            }
        }

        private static void DeleteTempFiles()
        {
            foreach (String folder in mDeleteUponExitFolders)
            {
                // Up to five attempts per folder with no delay between them. A success breaks out
                // early, each failure is logged, and after the fifth failure the loop moves on to
                // the next folder.
                for (int i = 1; i <= 5; i++)
                {
                    try
                    {
                        IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Deleting report folder {0}", folder);
                        System.IO.Directory.Delete(folder, true);
                        break;
                    }
                    catch (Exception ex)
                    {
                        IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
            }

            try
            {
                // File.Delete does nothing for a missing file. If the first delete throws, the
                // config file is not deleted, because both share one try block.
                File.Delete(CdfCollectorExePath);
                File.Delete(CdfCollectorExeConfigPath);
            }
            catch (Exception ex)
            {
                IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        internal static void Stop()
        {
            // Temporary folders are deleted before settings are saved. The null check covers Stop
            // being called when Init never assigned GalmezoConfig.
            DeleteTempFiles();
            if (GalmezoConfig != null)
                GalmezoConfig.SaveSettings();
        }

        internal static void ResetSettings()
        {
            // The report folder and log path are not touched, so the next collection folder is
            // created under the same report folder with a new timestamp.
            mGalmezoDataCollectionPath = null;
            mSystemDataCollectionPath = null;
        }

        /// <summary>
        /// Writes the embedded GalmezoConfig.xml to the temp folder when the file is missing or cannot
        /// be parsed as XML. Only XmlException counts as malformed. Other load errors, such as
        /// access failures, propagate to the caller.
        /// </summary>
        internal static void ExtractConfigFile()
        {
            string configXmlFilePath = StaticMethods.ConfigXmlFilePath; // Extract the config to Temp directory
            bool shouldExtract = false;
            if (!File.Exists(configXmlFilePath))
            {
                shouldExtract = true;
            }
            else
            {
                // With XmlResolver set to null, Load does not resolve external resources that the
                // file references. The document is only parsed to prove the file is well formed.
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                try
                {
                    doc.Load(configXmlFilePath);
                }
                catch (XmlException)
                {
                    shouldExtract = true;
                }
            }

            if (shouldExtract)
            {
                Assembly thisExe = Assembly.GetExecutingAssembly();

                // Get the embedded GalmezoConfig.xml file
                var resourceName = thisExe.GetManifestResourceNames().FirstOrDefault(rn => rn.CustomEndsWith(GalmezoConstants.SettingXmlFile, StringComparison.Ordinal));

                using (System.IO.Stream input = thisExe.GetManifestResourceStream(resourceName))
                using (System.IO.Stream output = File.Create(configXmlFilePath))
                {
                    CtxUtils.CopyStream(input, output);
                }
                // Signals Init that the settings came from the embedded default and need the
                // initial trace level applied.
                bNewConfigXml = true;
            }
        }

        internal static string GetPackingListCsvString()
        {
            StringBuilder csv = new StringBuilder();
            //Header
            csv.AppendLine("DataPath,Status,ErrorMsg,Duration(ms)");

            foreach (DataPointCollection dp in DataPointCollectionList)
            {
                // Path and error are quoted by ConvertToCsv, status is wrapped in brackets, and
                // duration is written raw. For example, path a,b with status X, a null error and
                // duration 12 gives "a,b",[X],,12.
                csv.AppendLine(String.Format("{0},[{1}],{2},{3}", ConvertToCsv(dp.DataPath), dp.Status, ConvertToCsv(dp.ErrorMsg), dp.Duration));
            }
            return csv.ToString();
        }

        internal static string GetEnvironmentInfo(string format = "text", bool bReset = false)
        {
            IncidentLog.AddInfo(MethodBase.GetCurrentMethod().Name, "Get system information in {0} format", format);

            lock (mEnvironmentInfoLock)
            {
                // Collection reruns on request, or whenever any of the three cached strings is
                // missing, so a run that failed part-way is retried on the next call.
                if (bReset || string.IsNullOrEmpty(mEnvironmentInfoText) || string.IsNullOrEmpty(mEnvironmentInfoXml) || string.IsNullOrEmpty(mEnvironmentInfoCsv))
                {
                    try
                    {
                        IncidentLog.AddVerbose(MethodBase.GetCurrentMethod().Name, "System information collection started");

                        // Each probe is wrapped by AssignOrDefault, which logs a failing probe
                        // and falls back to a default value.
                        EnvironmentInfo info = default(EnvironmentInfo);
                        info.osInfo = AssignOrDefault("GetOSInfo", SystemInfoWMI.GetOSInfo);
                        info.cpuInfo = AssignOrDefault("GetProcessorInfo", SystemInfoWMI.GetProcessorInfo);
                        // Fills in a missing OS architecture from the CPU data width. For example,
                        // a width of 64 yields "64-bit", while a width of 0 leaves the field
                        // empty.
                        if (string.IsNullOrEmpty(info.osInfo.Architecture) && info.cpuInfo.DataWidth > 0)
                        {
                            info.osInfo.Architecture = string.Format("{0}-bit", info.cpuInfo.DataWidth);
                        }
                        // Integer division by 1,048,576 truncates. For example, 8589934592 becomes
                        // 8192, and a failed probe yields 0.
                        info.memoryInMegaBytes = AssignOrDefault("GetMemory", SystemInfoWMI.GetMemory) / (1024 * 1024);

                        info.rcvrVersion = AssignOrDefault("GetReceiverVersion", ReceiverInfo.GetReceiverVersion);
                        // Receiver and browser versions that come back null or empty are replaced
                        // with "Not Installed" here, so all three formats show the same word.
                        if (string.IsNullOrEmpty(info.rcvrVersion))
                        {
                            info.rcvrVersion = "Not Installed";
                        }
                        info.ieVersion = AssignOrDefault("GetIEVersion", BrowserInfo.GetIEVersion);
                        if (string.IsNullOrEmpty(info.ieVersion))
                        {
                            info.ieVersion = "Not Installed";
                        }
                        info.firefoxVersion = AssignOrDefault("GetFirefoxVersion", BrowserInfo.GetFirefoxVersion);
                        if (string.IsNullOrEmpty(info.firefoxVersion))
                        {
                            info.firefoxVersion = "Not Installed";
                        }
                        info.chromeVersion = AssignOrDefault("GetChromeVersion", BrowserInfo.GetChromeVersion);
                        if (string.IsNullOrEmpty(info.chromeVersion))
                        {
                            info.chromeVersion = "Not Installed";
                        }
                        info.operaVersion = AssignOrDefault("GetOperaVersion", BrowserInfo.GetOperaVersion);
                        if (string.IsNullOrEmpty(info.operaVersion))
                        {
                            info.operaVersion = "Not Installed";
                        }
                        // The default browser gets no substitution and may stay null, which the
                        // formatters print as empty.
                        info.defaultBrowser = AssignOrDefault("GetDefaultBrowser", BrowserInfo.GetDefaultBrowser);
                        // The array probes fall back to empty arrays, so a failed probe produces
                        // zero display, adapter or drive entries instead of a null.
                        info.screenList = AssignOrDefault("GetScreenInfo", SystemInfo.GetScreenInfo, Array.Empty<Galmezo.BusinessLogic.SystemInfo.Screen>());
                        info.networkList = AssignOrDefault("GetNetworkInfo", SystemInfoWMI.GetNetworkInfo, Array.Empty<Galmezo.BusinessLogic.SystemInfo.Network>());
                        info.fileSystemList = AssignOrDefault("GetFileSystemInfo", SystemInfoWMI.GetFileSystemInfo, Array.Empty<Galmezo.BusinessLogic.SystemInfo.FileSystemInfo>());
                        // Flash versions are left as returned. Each formatter decides how to show
                        // missing ones.
                        info.activeXFlash64Version = AssignOrDefault("GetActiveXFlash64Version", FlashPlayerInfo.GetActiveXFlash64Version);
                        info.activeXFlash32Version = AssignOrDefault("GetActiveXFlash32Version", FlashPlayerInfo.GetActiveXFlash32Version);
                        info.NPAPIFlash64Version = AssignOrDefault("GetNPAPIFlash64Version", FlashPlayerInfo.GetNPAPIFlash64Version);
                        info.NPAPIFlash32Version = AssignOrDefault("GetNPAPIFlash32Version", FlashPlayerInfo.GetNPAPIFlash32Version);

                        // Generate the strings
                        mEnvironmentInfoText = CreateEnvironmentInfoText(info);
                        mEnvironmentInfoXml = CreateEnvironmentInfoXML(info);
                        mEnvironmentInfoCsv = CreateEnvironmentInfoCSV(info);

                        IncidentLog.AddVerbose(MethodBase.GetCurrentMethod().Name, "System information collection finished");
                    }
                    catch (Exception ex)
                    {
                        IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
                    }
                }
            }

            // Matching is case-insensitive, so "XML" selects the XML form, and any unrecognised
            // name such as "json" falls back to text.
            switch (format.ToLowerInvariant())
            {
                case "text":
                    return mEnvironmentInfoText;
                case "xml":
                    return mEnvironmentInfoXml;
                case "csv":
                    return mEnvironmentInfoCsv;
                default:
                    return mEnvironmentInfoText;
            }
        }

        // Helper functions
        private static string CreateEnvironmentInfoXML(EnvironmentInfo theInfo)
        {
            // The declaration is passed to the constructor without a line break, so <Galmezo> follows
            // it on the same line. Flash versions that are empty become "Not Installed" here,
            // whereas the text and CSV forms write one combined line instead.
            StringBuilder envInfoXML = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            envInfoXML.AppendLine("<Galmezo>");
            envInfoXML.AppendLine("<SystemInfo>");
            // Only display names and network adapter strings pass through SecurityElement.Escape.
            // All other values are inserted exactly as they are.
            envInfoXML.AppendLine(String.Format("<OSName>{0}</OSName>", theInfo.osInfo.Name));
            envInfoXML.AppendLine(String.Format("<OSVersion>{0}</OSVersion>", theInfo.osInfo.Version));
            envInfoXML.AppendLine(String.Format("<OSArchitecture>{0}</OSArchitecture>", theInfo.osInfo.Architecture));
            envInfoXML.AppendLine(String.Format("<ReceiverVersion>{0}</ReceiverVersion>", theInfo.rcvrVersion));
            envInfoXML.AppendLine(String.Format("<MainCPU>{0}</MainCPU>", theInfo.cpuInfo.MainCPU));
            envInfoXML.AppendLine(String.Format("<NumOfCPUCores>{0}</NumOfCPUCores>", theInfo.cpuInfo.NumberOfCores));
            envInfoXML.AppendLine(String.Format("<CPUSpeed>{0}</CPUSpeed>", theInfo.cpuInfo.Speed));
            envInfoXML.AppendLine(String.Format("<NumOfCPUs>{0}</NumOfCPUs>", theInfo.cpuInfo.NumberOfCPUs));
            envInfoXML.AppendLine(String.Format("<RAM>{0} MB</RAM>", theInfo.memoryInMegaBytes));

            envInfoXML.AppendLine("<Displays>");
            for (int i = 0; (theInfo.screenList != null) && (i < theInfo.screenList.Length); i++)
            {
                // The resolution attribute is built from three numbers. For example, 1920, 1080
                // and 32 give "1920x1080 (32bpp)".
                envInfoXML.AppendLine(String.Format("<Display Name=\"{0}\" Primary=\"{1}\" Resolution=\"{2}\" />",
                    SecurityElement.Escape(theInfo.screenList[i].Name), theInfo.screenList[i].IsPrimary, String.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            envInfoXML.AppendLine("</Displays>");

            envInfoXML.AppendLine("<NetworkAdapters>");
            for (int i = 0; (theInfo.networkList != null) && (i < theInfo.networkList.Length); i++)
            {
                envInfoXML.AppendLine("<NetworkAdapter>");
                envInfoXML.AppendLine(String.Format("<Type>{0}</Type>", SecurityElement.Escape(theInfo.networkList[i].Type)));
                envInfoXML.AppendLine(String.Format("<Name>{0}</Name>", SecurityElement.Escape(theInfo.networkList[i].Name)));
                envInfoXML.AppendLine(String.Format("<Description>{0}</Description>", SecurityElement.Escape(theInfo.networkList[i].Description)));
                envInfoXML.AppendLine(String.Format("<Speed>{0}</Speed>", theInfo.networkList[i].Speed));
                envInfoXML.AppendLine(String.Format("<Status>{0}</Status>", SecurityElement.Escape(theInfo.networkList[i].Status)));
                envInfoXML.AppendLine("</NetworkAdapter>");
            }
            envInfoXML.AppendLine("</NetworkAdapters>");

            envInfoXML.AppendLine("<Drives>");
            for (int i = 0; (theInfo.fileSystemList != null) && (i < theInfo.fileSystemList.Length); ++i)
            {
                envInfoXML.AppendLine("<Drive>");
                // Each Drive element wraps an inner self-closing Drive element that carries the
                // letter and file system as attributes.
                envInfoXML.AppendLine(String.Format("<Drive Letter=\"{0}\" FileSystem=\"{1}\" />",
                    theInfo.fileSystemList[i].DriveLetter, theInfo.fileSystemList[i].FileSystem));
                envInfoXML.AppendLine("</Drive>");
            }
            envInfoXML.AppendLine("</Drives>");

            envInfoXML.AppendLine(String.Format("<IEVersion>{0}</IEVersion>", theInfo.ieVersion));
            envInfoXML.AppendLine(String.Format("<DefaultBrowser>{0}</DefaultBrowser>", theInfo.defaultBrowser));

            envInfoXML.AppendLine(String.Format("<ActivxFlashVersion32bit>{0}</ActivxFlashVersion32bit>", string.IsNullOrEmpty(theInfo.activeXFlash32Version) ? "Not Installed" : theInfo.activeXFlash32Version));
            envInfoXML.AppendLine(String.Format("<ActivxFlashVersion64bit>{0}</ActivxFlashVersion64bit>", string.IsNullOrEmpty(theInfo.activeXFlash64Version) ? "Not Installed" : theInfo.activeXFlash64Version));
            envInfoXML.AppendLine(String.Format("<NPAPIFlashVersion32bit>{0}</NPAPIFlashVersion32bit>", string.IsNullOrEmpty(theInfo.NPAPIFlash32Version) ? "Not Installed" : theInfo.NPAPIFlash32Version));
            envInfoXML.AppendLine(String.Format("<NPAPIFlashVersion64bit>{0}</NPAPIFlashVersion64bit>", string.IsNullOrEmpty(theInfo.NPAPIFlash64Version) ? "Not Installed" : theInfo.NPAPIFlash64Version));

            envInfoXML.AppendLine("</SystemInfo>");
            envInfoXML.AppendLine("</Galmezo>");
            return envInfoXML.ToString();
        }

        private static string CreateEnvironmentInfoText(EnvironmentInfo theInfo)
        {
            StringBuilder envInfoText = new StringBuilder();

            // Receiver and browser fields arrive already defaulted by GetEnvironmentInfo, so only
            // the default browser can print empty here.
            envInfoText.AppendLine("OS Name: " + theInfo.osInfo.Name);
            envInfoText.AppendLine("OS Version: " + theInfo.osInfo.Version);
            envInfoText.AppendLine("OS Architecture: " + theInfo.osInfo.Architecture);
            envInfoText.AppendLine("Receiver Version: " + theInfo.rcvrVersion);
            envInfoText.AppendLine("IE Version: " + theInfo.ieVersion);
            envInfoText.AppendLine("Default Browser: " + theInfo.defaultBrowser);
            envInfoText.AppendLine("Main CPU: " + theInfo.cpuInfo.MainCPU);
            envInfoText.AppendLine("Number of CPU cores: " + theInfo.cpuInfo.NumberOfCores.ToString());
            envInfoText.AppendLine("Current CPU Speed: " + theInfo.cpuInfo.Speed.ToString());
            envInfoText.AppendLine("Number of CPUs: " + theInfo.cpuInfo.NumberOfCPUs.ToString());
            envInfoText.AppendLine(String.Format("Total Memory: {0} MB", theInfo.memoryInMegaBytes));
            // The count is 0 when the screen list is null, matching the loop below, which then
            // writes nothing.
            envInfoText.AppendLine(String.Format("Number of monitors: {0}", theInfo.screenList != null ? theInfo.screenList.Length : 0));
            for (int i = 0; (theInfo.screenList != null) && (i < theInfo.screenList.Length); i++)
            {
                if (theInfo.screenList[i].IsPrimary)
                {
                    // Displays are numbered from 1. For example, the second screen, when primary,
                    // prints "Display 2: name (Primary)".
                    envInfoText.AppendLine(String.Format("Display {0}: {1} (Primary)", i + 1, theInfo.screenList[i].Name));
                }
                else
                {
                    envInfoText.AppendLine(String.Format("Display {0}: {1}", i + 1, theInfo.screenList[i].Name));
                }
                envInfoText.AppendLine(String.Format("Resolution {0}: {1}", i + 1, String.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            for (int i = 0; (theInfo.networkList != null) && (i < theInfo.networkList.Length); i++)
            {
                envInfoText.AppendLine(String.Format("Network interface type {0}: {1}", i + 1, theInfo.networkList[i].Type));
                envInfoText.AppendLine(String.Format("Network interface name {0}: {1}", i + 1, theInfo.networkList[i].Name));
                envInfoText.AppendLine(String.Format("Network interface description {0}: {1}", i + 1, theInfo.networkList[i].Description));
                // The speed value is printed exactly as the probe returned it, under a label that
                // names megabits.
                envInfoText.AppendLine(String.Format("Network interface speed (Mbit) {0}: {1}", i + 1, theInfo.networkList[i].Speed));
                envInfoText.AppendLine(String.Format("Network interface status {0}: {1}", i + 1, theInfo.networkList[i].Status));
            }
            for (int i = 0; (theInfo.fileSystemList != null) && (i < theInfo.fileSystemList.Length); ++i)
            {
                envInfoText.AppendLine(String.Format("Drive {0}, {1}", theInfo.fileSystemList[i].DriveLetter, theInfo.fileSystemList[i].FileSystem));
            }
            // A single "Not installed" line appears only when both versions are empty. Otherwise
            // only the non-empty versions are listed, 32-bit first.
            if (string.IsNullOrEmpty(theInfo.activeXFlash64Version) && string.IsNullOrEmpty(theInfo.activeXFlash32Version))
            {
                envInfoText.AppendLine("ActiveX Flash Version: Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.activeXFlash32Version))
                {
                    envInfoText.AppendLine("32-bit ActiveX Flash Version: " + theInfo.activeXFlash32Version);
                }
                if (!string.IsNullOrEmpty(theInfo.activeXFlash64Version))
                {
                    envInfoText.AppendLine("64-bit ActiveX Flash Version: " + theInfo.activeXFlash64Version);
                }
            }

            // Uses the same rule as ActiveX: one combined line when both are empty, otherwise each
            // present version on its own line.
            if (string.IsNullOrEmpty(theInfo.NPAPIFlash64Version) && string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
            {
                envInfoText.AppendLine("NPAPI Flash Version: Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
                {
                    envInfoText.AppendLine("32-bit NPAPI Flash Version: " + theInfo.NPAPIFlash32Version);
                }
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash64Version))
                {
                    envInfoText.AppendLine("64-bit NPAPI Flash Version: " + theInfo.NPAPIFlash64Version);
                }
            }

            return envInfoText.ToString();
        }

        private static string CreateEnvironmentInfoCSV(EnvironmentInfo theInfo)
        {
            // The header is passed to the constructor and then ended with the bare AppendLine, so
            // every row below begins on a new line.
            StringBuilder envInfoCSV = new StringBuilder("Name,Value");
            envInfoCSV.AppendLine();
            // Text values go through ConvertToCsv and are quoted. The numeric CPU and memory
            // values below are appended unquoted.
            envInfoCSV.AppendLine("OS Name," + ConvertToCsv(theInfo.osInfo.Name));
            envInfoCSV.AppendLine("OS Version," + ConvertToCsv(theInfo.osInfo.Version));
            envInfoCSV.AppendLine("OS Architecture," + ConvertToCsv(theInfo.osInfo.Architecture));
            envInfoCSV.AppendLine("Receiver Version," + ConvertToCsv(theInfo.rcvrVersion));
            envInfoCSV.AppendLine("IE Version," + ConvertToCsv(theInfo.ieVersion));
            envInfoCSV.AppendLine("Default Browser," + ConvertToCsv(theInfo.defaultBrowser));
            envInfoCSV.AppendLine("Main CPU," + ConvertToCsv(theInfo.cpuInfo.MainCPU));
            envInfoCSV.AppendLine("Number of CPU cores," + theInfo.cpuInfo.NumberOfCores.ToString());
            envInfoCSV.AppendLine("Current CPU Speed," + theInfo.cpuInfo.Speed.ToString());
            envInfoCSV.AppendLine("Number of CPUs," + theInfo.cpuInfo.NumberOfCPUs.ToString());
            // The unit is part of the value cell. For example, 8192 MB of memory writes Total
            // Memory,8192 MB.
            envInfoCSV.AppendLine("Total Memory," + theInfo.memoryInMegaBytes.ToString() + " MB");
            envInfoCSV.AppendLine(String.Format("Number of monitors,{0}", theInfo.screenList != null ? theInfo.screenList.Length : 0));
            for (int i = 0; (theInfo.screenList != null) && (i < theInfo.screenList.Length); i++)
            {
                if (theInfo.screenList[i].IsPrimary)
                {
                    // Display, network and drive values in these loops are written without
                    // ConvertToCsv.
                    envInfoCSV.AppendLine(String.Format("Display {0},{1} (Primary)", i + 1, theInfo.screenList[i].Name));
                }
                else
                {
                    envInfoCSV.AppendLine(String.Format("Display {0}, {1}", i + 1, theInfo.screenList[i].Name));
                }
                envInfoCSV.AppendLine(String.Format("Resolution {0},{1}", i + 1, String.Format("{0}x{1} ({2}bpp)", theInfo.screenList[i].HorizontalResolution, theInfo.screenList[i].VerticalResolution, theInfo.screenList[i].BitsPerPixel)));
            }
            for (int i = 0; (theInfo.networkList != null) && (i < theInfo.networkList.Length); i++)
            {
                envInfoCSV.AppendLine(String.Format("Network interface type {0},{1}", i + 1, theInfo.networkList[i].Type));
                envInfoCSV.AppendLine(String.Format("Network interface name {0},{1}", i + 1, theInfo.networkList[i].Name));
                envInfoCSV.AppendLine(String.Format("Network interface description {0},{1}", i + 1, theInfo.networkList[i].Description));
                envInfoCSV.AppendLine(String.Format("Network interface speed (Mbit) {0},{1}", i + 1, theInfo.networkList[i].Speed));
                envInfoCSV.AppendLine(String.Format("Network interface status {0},{1}", i + 1, theInfo.networkList[i].Status));
            }
            for (int i = 0; (theInfo.fileSystemList != null) && (i < theInfo.fileSystemList.Length); ++i)
            {
                envInfoCSV.AppendLine(String.Format("Drive {0}, {1}", theInfo.fileSystemList[i].DriveLetter, theInfo.fileSystemList[i].FileSystem));
            }
            // Follows the same combined or per-version rule as the text form, but the version
            // values are quoted through ConvertToCsv.
            if (string.IsNullOrEmpty(theInfo.activeXFlash64Version) && string.IsNullOrEmpty(theInfo.activeXFlash32Version))
            {
                envInfoCSV.AppendLine("ActiveX Flash Version,Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.activeXFlash32Version))
                {
                    envInfoCSV.AppendLine("32-bit ActiveX Flash Version," + ConvertToCsv(theInfo.activeXFlash32Version));
                }
                if (!string.IsNullOrEmpty(theInfo.activeXFlash64Version))
                {
                    envInfoCSV.AppendLine("64-bit ActiveX Flash Version," + ConvertToCsv(theInfo.activeXFlash64Version));
                }
            }
            if (string.IsNullOrEmpty(theInfo.NPAPIFlash64Version) && string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
            {
                envInfoCSV.AppendLine("NPAPI Flash Version,Not installed");
            }
            else
            {
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash32Version))
                {
                    envInfoCSV.AppendLine("32-bit NPAPI Flash Version," + ConvertToCsv(theInfo.NPAPIFlash32Version));
                }
                if (!string.IsNullOrEmpty(theInfo.NPAPIFlash64Version))
                {
                    envInfoCSV.AppendLine("64-bit NPAPI Flash Version," + ConvertToCsv(theInfo.NPAPIFlash64Version));
                }
            }

            return envInfoCSV.ToString();
        }

        internal static string ConvertToCsv(string strTmp)
        {
            // Null returns an unquoted empty string, whereas any non-null input, even an empty
            // one, comes back wrapped in quotes.
            if (strTmp == null)
            {
                return string.Empty;
            }

            string tmp = null;
            for (int i = 0; i < strTmp.Length; i++)
            {
                char c = strTmp[i];
                if (c == ',')
                {
                    tmp += c;
                }
                else if (c == '\"')
                {
                    // Embedded double quotes are doubled, as CSV quoting requires.
                    tmp += "\"\"";
                }
                else if (c == '\r')
                {
                    // A carriage return is dropped unless it is the last character, so an embedded
                    // CRLF becomes a bare LF inside the quoted value.
                    if (i + 1 == strTmp.Length)
                    {
                        tmp += c;
                    }
                }
                else if (c == '\n')
                {
                    tmp += c;
                }
                else
                {
                    tmp += c;
                }
            }

            // An empty input never enters the loop and leaves tmp null, so the result is just "".
            // For example, a"b followed by CR, LF and c becomes "a""b", an LF, then c", all
            // enclosed in quotes.
            tmp = '"' + tmp + '"';
            return tmp;
        }

        internal static short ConvertStringToTraceLevel(string traceLevel)
        {
            // The mapping depends on the installed receiver's file version. With no version
            // information, or an empty level, the result is 0.
            FileVersionInfo receiverVersion = ReceiverInfo.GetReceiverVersionInfo();
            if (string.IsNullOrEmpty(traceLevel) || (receiverVersion == null))
            {
                return 0;
            }
            // Level2 maps to 16 whatever the receiver version, so it is tested before the version
            // split.
            if (traceLevel == CdfTraceLevel.Level2.ToString())
            {
                return 16;
            }
            // The boundary is version 4.3. For example, 4.2 takes the else branch, while 4.3 and
            // 5.0 take this one.
            if ((receiverVersion.FileMajorPart > 4) || ((receiverVersion.FileMajorPart == 4) && (receiverVersion.FileMinorPart >= 3)))
            {
                if (traceLevel == CdfTraceLevel.Level0.ToString())
                {
                    // For receivers at 4.3 or later, Level0 maps to 8 and Level1 maps to 9.
                    return 8;
                }
                if (traceLevel == CdfTraceLevel.Level1.ToString())
                {
                    return 9;
                }
            }
            else
            {
                if (traceLevel == CdfTraceLevel.Level0.ToString())
                {
                    // For older receivers, Level0 maps to 1 and Level1 maps to 5.
                    return 1;
                }
                if (traceLevel == CdfTraceLevel.Level1.ToString())
                {
                    return 5;
                }
            }

            // Any other level name, such as one not among the three compared above, maps to 0.
            return 0;
        }

        internal static DateTime GetDeploymentDate()
        {
            // ExePath is the executable's folder rather than the file, so this returns that
            // folder's creation time in UTC.
            return File.GetCreationTimeUtc(ExePath);
        }
    }
}
