using System.ComponentModel;

namespace Obrotro.Utils
{
    /// <summary>
    /// A failed Win32 or winmm call: the error code and what was being done.
    /// </summary>
    public class Win32ErrorException : Win32Exception
    {
        public Win32ErrorException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }
}
