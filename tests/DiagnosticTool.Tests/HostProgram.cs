using System;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// A host program, as examples/HostExample: shows the tool's window as a dialog and keeps the
    /// folder that the callback hands it, readable in its domain as GetData("folder").
    /// </summary>
    internal static class HostProgram
    {
        [STAThread]
        private static void Main()
        {
            DiagnosticToolBootstrapper.RunDiagnosticTool(null, folder => AppDomain.CurrentDomain.SetData("folder", folder));
        }
    }
}
