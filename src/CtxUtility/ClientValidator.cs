using System;
using System.Diagnostics;
using System.IO;

namespace CtxUtility
{
    /// <summary>
    /// Accepts a pipe client only when its process runs the same executable file as this process.
    /// </summary>
    public class ClientValidator
    {
        public bool IsClientValidSameExecutable(int clientProcessId, ref string clientPath)
        {
            try
            {
                using (Process client = Process.GetProcessById(clientProcessId))
                using (Process self = Process.GetCurrentProcess())
                {
                    clientPath = client.MainModule.FileName;
                    return string.Equals(Path.GetFullPath(clientPath), Path.GetFullPath(self.MainModule.FileName), StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
