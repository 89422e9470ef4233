using System;
using System.IO;
using Microsoft.Win32;
using Shared;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// A client install for the duration of a test: its install folder in the current user's
    /// registry, holding a Receiver.exe of version 1.0 (a copy of the program itself).
    /// </summary>
    internal sealed class InstalledClient : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();

        internal InstalledClient()
        {
            File.Copy(typeof(Tracing).Assembly.Location, Path.Combine(folder.Path, "Receiver.exe"));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryConstants.ClientInstallPath))
            {
                key.SetValue(RegistryConstants.InstallFolder, folder.Path);
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegistryConstants.ClientInstallPath, false);
            folder.Dispose();
        }
    }
}
