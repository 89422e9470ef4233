using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Galmezo.Common;
using Xunit.Sdk;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// Starts a program in a separate application domain as it is launched: the domain executes
    /// its exe with no arguments, so that exe is the entry assembly. The tool's temp folder is the
    /// given one's DiagnosticTool folder, as for a run with TMPDIR set to it, and the given folder
    /// is readable in the domain as GetData("temp"). Once the program's window is up, the step
    /// runs on the window's thread, and the window is then closed.
    /// </summary>
    internal static class ProgramDomain
    {
        /// <summary>
        /// Returns the folder that the program handed a host (HostProgram), if any.
        /// </summary>
        internal static string Run(string tempFolder, string exe, Action<Form> step)
        {
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain(exe, null, new AppDomainSetup { ApplicationBase = programFolder });
            try
            {
                domain.SetData("temp", tempFolder);
                domain.SetData("step", step);
                domain.DoCallBack(RunStepInTheWindow);
                domain.ExecuteAssembly(Path.Combine(programFolder, exe), new string[0]);
                if (domain.GetData("failure") is string failure)
                {
                    throw new XunitException(failure);
                }
                return (string)domain.GetData("folder");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void RunStepInTheWindow()
        {
            SetAppTempDirectory(Directory.CreateDirectory(Path.Combine((string)AppDomain.CurrentDomain.GetData("temp"), "DiagnosticTool")).FullName);
            var step = (Action<Form>)AppDomain.CurrentDomain.GetData("step");
            EventHandler onIdle = null;
            onIdle = (sender, e) =>
            {
                if (Application.OpenForms.Count == 0)
                {
                    return;
                }
                Application.Idle -= onIdle;
                Form window = Application.OpenForms[0];
                try
                {
                    step(window);
                }
                catch (Exception ex)
                {
                    AppDomain.CurrentDomain.SetData("failure", ex.ToString());
                }
                finally
                {
                    window.Close();
                }
            };
            Application.Idle += onIdle;
        }

        /// <summary>
        /// Points the tool's temp folder (StaticMethods.AppTempDirectory) in this domain at the
        /// given folder, which the test host cannot name after an entry assembly; returns the
        /// folder it had.
        /// </summary>
        internal static string SetAppTempDirectory(string folder)
        {
            FieldInfo field = typeof(StaticMethods).GetField("mAppTempDirectory", BindingFlags.NonPublic | BindingFlags.Static);
            string previous = (string)field.GetValue(null);
            field.SetValue(null, folder);
            return previous;
        }
    }
}
