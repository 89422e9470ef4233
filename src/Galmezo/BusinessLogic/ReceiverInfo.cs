using System;
using System.Diagnostics;
using System.IO;
using CtxUtility;
using Microsoft.Win32;
using Shared;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// The installed client, found through its install folder in the registry (machine, then
    /// user).
    /// </summary>
    internal static class ReceiverInfo
    {
        private const string ReceiverExeName = "Receiver.exe";

        private static string GetInstallFolder()
        {
            return Convert.ToString(CtxRegistry.GetValue(Registry.LocalMachine, RegistryConstants.ClientInstallPath, RegistryConstants.InstallFolder)
                ?? CtxRegistry.GetValue(Registry.CurrentUser, RegistryConstants.ClientInstallPath, RegistryConstants.InstallFolder));
        }

        /// <summary>
        /// Version information of the client's executable; null when no client is installed.
        /// </summary>
        internal static FileVersionInfo GetReceiverVersionInfo()
        {
            string installFolder = GetInstallFolder();
            if (string.IsNullOrEmpty(installFolder))
            {
                return null;
            }
            string exePath = Path.Combine(installFolder, ReceiverExeName);
            return File.Exists(exePath) ? FileVersionInfo.GetVersionInfo(exePath) : null;
        }

        internal static string GetReceiverVersion()
        {
            return GetReceiverVersionInfo()?.FileVersion;
        }
    }
}
