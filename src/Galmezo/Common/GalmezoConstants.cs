/*
 * String and numeric constants used across the Galmezo code: relative log folder paths, tool and
 * data file names, XML names for GalmezoConfig.xml, report subfolder names, and size and length
 * limits.
 */
namespace Galmezo.Common
{
    internal static class GalmezoConstants
    {
        /// <summary>
        /// Relative path with no root; the code that uses it chooses the base folder it is combined
        /// with.
        /// </summary>
        internal const string BrowserLogPath = @"Obrotro\ObrotroEnterpriseBrowser\User Data\logs";
        internal const long MaxLogFileSize = 5242880; //1024*1024*5 = 5242880 bytes = 5 MB
        internal const string CdfCollectorExe = "CdfCollector.exe";
        internal const string CdfCollectorExeConfig = "CdfCollector.exe.config";
        internal const string SettingXmlFile = "GalmezoConfig.xml";
        internal const string ManifestXmlFile = "Manifest.xml";
        internal const string PackingListFile = "PackingList.csv";
        /// <summary>
        /// XML node and attribute names in GalmezoConfig.xml; they must match the stored file exactly,
        /// or existing settings will not be read.
        /// </summary>
        internal const string CheckForUpdateXmlNode = "CheckForUpdate";
        internal const string DoNotShowUploadWarningXmlNode = "DoNotShowUploadWarning";
        internal const string EventLogCaptureSettingsXmlNode = "EventLogCaptureSettings";
        internal const string ApplicationLogXmlAttribute = "Application";
        internal const string SystemLogXmlAttribute = "System";
        internal const string NumberOfDaysXmlAttribute = "Days";
        internal const string CdfTraceSettingsXmlNode = "CdfTraceSettings";
        internal const string MaxLogSizeXmlAttribute = "MaxLogSize";
        internal const string LogLevelXmlAttribute = "LogLevel";
        internal const string ModulesXmlAttribute = "Modules";
        internal const string GalmezoReportSavePathXmlNode = "GalmezoReportSavePath";
        internal const string GalmezoConfigVersionXmlAttribute = "Version";
        /// <summary>
        /// Plain folder names with no separators, so they can be joined onto any base path.
        /// </summary>
        internal const string CdfDirName = "Cdf";
        internal const string EventLogDirName = "EventLog";
        internal const string SystemDataDirName = "System";
        internal const string InstallLogsDirName = "InstallLogs";
        
        internal const string UnleashLogsDirName = "UnleashLogs";
        internal const string UnleashLogFileName = "CWAFeatureFlagUpdaterV2.log";
        internal const string DiagnosticsPageSource = "DiagnosticsPage";
        internal const string ExplorerExe = "explorer.exe";
        /// <summary>
        /// Passed to explorer.exe directly before a file path; Explorer then opens the containing
        /// folder with that item selected.
        /// </summary>
        internal const string CommandLineForExplorerExe = "/select,";
        /// <summary>
        /// Lower and upper length bounds for the report directory.
        /// </summary>
        internal const short ReportDirMinLength = 3;
        internal const short ReportDirMaxLength = 200;
        internal const string ProcessSnapshotDirectoryName = "ProcessSnapshots";
        /// <summary>
        /// Relative and without a root like BrowserLogPath, but under the V2 folder rather than the
        /// one above.
        /// </summary>
        internal const string CrashpadReportsPath = @"Obrotro\ObrotroEnterpriseBrowserV2\User Data\Crashpad\reports";
    }
}
