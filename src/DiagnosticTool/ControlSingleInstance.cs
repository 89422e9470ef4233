using System;
using System.IO;
using Galmezo.Common;

namespace DiagnosticTool
{
    /// <summary>
    /// One running copy of the tool: the first copy holds a byte-range lock on a file in the temp
    /// folder until it is disposed. Byte 0 of that file keeps whether the first copy is windowed,
    /// so a later copy can read it.
    /// </summary>
    internal sealed class ControlSingleInstance : IDisposable
    {
        private readonly FileStream instanceFile;

        internal ControlSingleInstance()
        {
            instanceFile = new FileStream(Path.Combine(StaticMethods.AppTempDirectory, "DiagnosticTool.instance"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                instanceFile.Lock(1, 1);
                IsFirstInstance = true;
            }
            catch (IOException)
            {
                IsFirstInstance = false;
            }
        }

        internal bool IsFirstInstance { get; }

        internal bool IsFirstInstanceUIBased
        {
            get
            {
                instanceFile.Position = 0;
                return instanceFile.ReadByte() == 1;
            }
            set
            {
                instanceFile.Position = 0;
                instanceFile.WriteByte(value ? (byte)1 : (byte)0);
                instanceFile.Flush(true);
            }
        }

        public void Dispose()
        {
            if (IsFirstInstance)
            {
                instanceFile.Unlock(1, 1);
            }
            instanceFile.Dispose();
        }
    }
}
