using System.IO;
using Galmezo.Common;

namespace Galmezo.BusinessLogic
{
    internal static class LogCollectorUtils
    {
        /// <summary>
        /// The folder the CDF collector writes its trace into; created on demand.
        /// </summary>
        internal static string GetCdfCollectorOutputDir()
        {
            string path = Path.Combine(StaticMethods.AppTempDirectory, "CdfCollectorOutput");
            GalmezoUtility.CreateDirectory(path);
            return path;
        }

        internal static string GetCdfCollectorCtlOutputPath()
        {
            return Path.Combine(GetCdfCollectorOutputDir(), "TraceProviders.ctl");
        }
    }
}
