/*
 * Describes the log directories to copy into a diagnostic report bundle and lists the files in
 * them. BuildProgramFilesLogSources turns two Program Files roots into at most three EpaLogSource
 * entries, skipping blank roots and directories already added. EnumerateFilesWithRelativePaths
 * then lists one source directory, pairing each file's full path with its path under that
 * directory through GetRelativePath. Directories are not checked when sources are built; a missing
 * one simply yields an empty file list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Galmezo.DiagReportPage
{
    /// <summary>One log directory to copy: absolute source path and relative path inside the report bundle.</summary>
    internal sealed class EpaLogSource
    {
        internal EpaLogSource(string sourceDirectory, string bundleRelativePath, bool recurse)
        {
            SourceDirectory = sourceDirectory;
            BundleRelativePath = bundleRelativePath;
            Recurse = recurse;
        }

        internal string SourceDirectory { get; }

        /// <summary>Relative folder inside the bundle (for example <c>Secure Access Client\x64</c>).</summary>
        internal string BundleRelativePath { get; }

        internal bool Recurse { get; }
    }

    /// <summary>Known log locations for Obrotro Endpoint Analysis (EPA) and the Secure Access Client (AGEE).</summary>
    internal static class EpaLogPaths
    {
        internal const string ObrotroFolder = "Obrotro";
        internal const string EpaFolder = "EPA";
        internal const string AgeeFolder = "AGEE";
        internal const string EndpointAnalysisFolder = "Secure Access Endpoint Analysis";
        internal const string SecureAccessClientFolder = "Secure Access Client";
        internal const string LogsSubFolder = "Logs";

        /// <summary>
        /// Windows sets this variable to the 64-bit Program Files folder, even inside a 32-bit
        /// process.
        /// </summary>
        internal const string ProgramFiles64EnvVar = "ProgramW6432";

        /// <summary>
        /// Product log folders under <c>Program Files</c>: Endpoint Analysis and the x64 and x86 Secure Access Client installs.
        /// </summary>
        internal static IReadOnlyList<EpaLogSource> BuildProgramFilesLogSources(
            string programFiles64,
            string programFilesX86)
        {
            var sources = new List<EpaLogSource>();

            void AddProductLogs(string root, string productFolder, string architectureFolder)
            {
                if (string.IsNullOrWhiteSpace(root))
                {
                    return;
                }

                var dir = Path.Combine(root, ObrotroFolder, productFolder, LogsSubFolder);
                // If both roots are the same folder, the x86 client directory equals the x64 one,
                // so it is dropped and the files stay labelled x64.
                foreach (var existing in sources)
                {
                    if (string.Equals(existing.SourceDirectory, dir, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }

                // Gives "Secure Access Endpoint Analysis" when no architecture is passed, or for
                // example "Secure Access Client\x64".
                string relative = string.IsNullOrEmpty(architectureFolder)
                    ? productFolder
                    : Path.Combine(productFolder, architectureFolder);
                sources.Add(new EpaLogSource(dir, relative, recurse: false));
            }

            AddProductLogs(programFiles64, EndpointAnalysisFolder, null);
            AddProductLogs(programFiles64, SecureAccessClientFolder, "x64");
            AddProductLogs(programFilesX86, SecureAccessClientFolder, "x86");

            return sources;
        }

        internal static IReadOnlyList<(string FullPath, string RelativePath)> EnumerateFilesWithRelativePaths(
            string rootDirectory,
            bool recurse)
        {
            var files = new List<(string FullPath, string RelativePath)>();
            if (string.IsNullOrWhiteSpace(rootDirectory) || !Directory.Exists(rootDirectory))
            {
                return files;
            }

            // Makes the root absolute so that the enumerated paths begin with the same prefix that
            // GetRelativePath removes.
            string normalizedRoot = new DirectoryInfo(rootDirectory).FullName;
            var options = new EnumerationOptions
            {
                RecurseSubdirectories = recurse,
                IgnoreInaccessible = true,
                AttributesToSkip = FileAttributes.ReparsePoint,
            };

            foreach (string fullPath in Directory.EnumerateFiles(normalizedRoot, "*", options))
            {
                files.Add((fullPath, GetRelativePath(normalizedRoot, fullPath)));
            }

            return files;
        }

        internal static string GetRelativePath(string rootDirectory, string fullPath)
        {
            // Adding exactly one separator stops root "C:\L" from matching "C:\L2\a.log"; with
            // root "C:\L\", "C:\L\sub\a.log" gives "sub\a.log".
            string rootWithSeparator = rootDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;

            if (fullPath.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                return fullPath.Substring(rootWithSeparator.Length);
            }

            // A path outside the root falls back to its bare file name.
            return Path.GetFileName(fullPath);
        }
    }
}
