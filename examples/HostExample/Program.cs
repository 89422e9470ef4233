using System;
using DiagnosticTool;

namespace HostExample
{
    /// <summary>
    /// Shows the DiagnosticTool window modally and prints the folder the bundle was saved in.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            DiagnosticToolBootstrapper.RunDiagnosticTool(null, folder => Console.WriteLine("Bundle saved in: " + folder));
        }
    }
}
