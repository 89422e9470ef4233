using System.Diagnostics;

namespace Obrotro.Utils
{
    public static class Globals
    {
        /// <summary>
        /// True while a debugger is attached: debug-only views are shown then.
        /// </summary>
        public static bool IsDebugMode => Debugger.IsAttached;
    }
}
