using System;
using System.IO;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// A fresh folder for one test, deleted afterwards.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        internal string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DiagnosticToolTests", Guid.NewGuid().ToString("N"));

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
