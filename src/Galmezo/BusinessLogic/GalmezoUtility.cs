using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Logging;

namespace Galmezo.BusinessLogic
{
    internal static class GalmezoUtility
    {
        /// <summary>
        /// Creates the folder if needed; false, with the error logged, when it cannot be made.
        /// </summary>
        internal static bool CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
        }

        /// <summary>
        /// The client's install folder under each Program Files root that exists (64-bit, x86,
        /// and the process's own), each once, with the root's tag as the install hint.
        /// </summary>
        internal static IEnumerable<(string receiverRoot, string installHint)> GetProgramFilesLogPaths()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var roots = new[]
            {
                (Environment.GetEnvironmentVariable("ProgramW6432"), "x64"),
                (Environment.GetEnvironmentVariable("ProgramFiles(x86)"), "x86"),
                (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "default"),
            };
            foreach (var (root, hint) in roots)
            {
                if (string.IsNullOrEmpty(root))
                {
                    continue;
                }
                string receiverRoot = Path.Combine(root, "Obrotro", "ICA Client");
                if (Directory.Exists(receiverRoot) && seen.Add(Path.GetFullPath(receiverRoot)))
                {
                    yield return (receiverRoot, hint);
                }
            }
        }
    }
}
