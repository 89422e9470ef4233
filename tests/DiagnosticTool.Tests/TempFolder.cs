using System;
using System.IO;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// A fresh folder for one test, deleted afterwards. Its path is short, since the program's
    /// pipe is a Unix socket in it and a socket path holds at most 108 characters.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        internal string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dt" + Guid.NewGuid().ToString("N").Substring(0, 8));

        internal TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
