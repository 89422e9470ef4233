/*
 * Maps each action and option to the switch spellings it accepts. CommandLineParser matches action
 * spellings against a whole argument and option spellings as a prefix, both case-insensitively.
 */
using System.Collections.Generic;

namespace DiagnosticTool.CLI
{
    public class Commands
    {
        public static Dictionary<CommandLineAction, List<string>> CommandLineActionStrings { get; } = new Dictionary<CommandLineAction, List<string>>
        {
            { CommandLineAction.ShowHelp, new List<string> { "-h", "-help" } },
            { CommandLineAction.StartTracing, new List<string> { "-starttracing" } },
            { CommandLineAction.CollectExisting, new List<string> { "-collectexisting" } },
            { CommandLineAction.StopTracing, new List<string> { "-stoptracing" } },
            { CommandLineAction.Exit, new List<string> { "-exit" } }
        };

        /// <summary>
        /// Option values follow '=', e.g. -dir=C:\Logs; -showoutput takes no value.
        /// </summary>
        public static Dictionary<CommandOption, List<string>> CommandLineOptionStrings { get; } = new Dictionary<CommandOption, List<string>>
        {
            { CommandOption.LogLevel, new List<string> { "-loglevel" } },
            { CommandOption.LogDirectory, new List<string> { "-dir" } },
            { CommandOption.ShowOutput, new List<string> { "-showoutput" } }
        };
    }
}
