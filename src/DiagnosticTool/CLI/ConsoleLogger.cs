/*
 * Writes every message to the incident log, and to the console as well when the process has one;
 * any exception is swallowed so logging never interrupts the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace DiagnosticTool.CLI
{
    public class ConsoleLogger
    {
        private const int STD_OUTPUT_HANDLE = -11;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        public static void Log(string message)
        {
            try
            {
                Logging.IncidentLog.AddInfo(typeof(ConsoleLogger), message);
                IntPtr handle = GetStdHandle(STD_OUTPUT_HANDLE);
                // GetStdHandle returns null or -1 when there is no usable standard output.
                if (handle != IntPtr.Zero && handle != new IntPtr(-1))
                {
                    Console.WriteLine(message);
                }
            }
            catch
            {
                // Ignore
            }
        }
    }
}
