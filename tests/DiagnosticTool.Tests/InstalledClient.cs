using System;
using System.IO;
using Microsoft.Win32;
using Shared;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// A client install for the duration of a test: its install folder in the current user's
    /// registry, holding a Receiver.exe: a copy of the program itself (version 1.0), or of the given
    /// file.
    /// </summary>
    internal sealed class InstalledClient : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();

        internal InstalledClient(string receiverExe = null)
        {
            File.Copy(receiverExe ?? typeof(Tracing).Assembly.Location, Path.Combine(folder.Path, "Receiver.exe"));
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
