/*
 * Starts the tool with its arguments and no saved-bundle callback.
 */
using System;

namespace DiagnosticTool
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            DiagnosticToolBootstrapper.RunDiagnosticTool(args, null);
        }
    }
}
