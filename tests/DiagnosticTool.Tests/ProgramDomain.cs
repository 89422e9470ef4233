using System;
using System.IO;
using System.Reflection;
using Galmezo.Common;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// Runs a test inside a separate application domain in which DiagnosticTool.exe has first been
    /// started (with an argument list that holds no action), so the test runs in the program as it
    /// starts itself: its entry assembly, folder and settings. The tool's temp folder is the given
    /// one, readable in the domain as GetData("temp").
    /// </summary>
    internal static class ProgramDomain
    {
        internal static void Run(string tempFolder, CrossAppDomainDelegate test)
        {
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("DiagnosticTool", null, new AppDomainSetup { ApplicationBase = programFolder });
            try
            {
                domain.SetData("temp", tempFolder);
                domain.DoCallBack(UseTempFolder);
                domain.ExecuteAssembly(Path.Combine(programFolder, "DiagnosticTool.exe"), new[] { "-dir=" + tempFolder });
                domain.DoCallBack(test);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void UseTempFolder()
        {
            SetAppTempDirectory((string)AppDomain.CurrentDomain.GetData("temp"));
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
