/*
 * Parsed command line with one action, a log level, an optional output directory and a console
 * flag, plus the switch enums; Action defaults to Invalid.
 */
namespace DiagnosticTool.CLI
{
    public class CommandLine
    {
        public CommandLineAction Action { get; set; }

        public int LogLevel { get; set; }

        public string DestinationPath { get; set; } = null;

        public bool ShowOutput { get; set; } = false;
    }

    public enum CommandLineAction
    {
        Invalid,
        ShowHelp,
        StartTracing,
        StopTracing,
        CollectExisting,
        Exit
    }

    public enum CommandOption
    {
        LogLevel,
        LogDirectory,
        ShowOutput
    }
}
