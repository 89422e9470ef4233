/*
 * Turns raw arguments into a CommandLine using the switch spellings in Commands. Each argument is
 * first matched whole against the action switches, then by prefix against the option switches;
 * arguments matching neither are ignored. When several actions appear the last one wins, and help
 * always forces console output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiagnosticTool.CLI
{
    public class CommandLineParser
    {
        public CommandLine ParseArgs(string[] args)
        {
            // Null or empty input gives null rather than a CommandLine, so callers must check for
            // it.
            if (args == null || args.Length == 0)
            {
                return null;
            }

            // Medium is the second member of EnumClass.TraceLevel, so LogLevel starts at 1; Action
            // stays Invalid unless an action switch is found.
            var commandLine = new CommandLine { LogLevel = (int)EnumClass.TraceLevel.Medium, ShowOutput = false };

            for (var index = 0; index < args.Length; index++)
            {
                var action = FindMatchingCommandLineAction(args[index]);

                if (action != null)
                {
                    commandLine.Action = action.Value;
                    continue;
                }

                var option = FindMatchingCommandOption(args[index]);

                if (option == null) continue;
                switch (option.Value)
                {
                    case CommandOption.LogDirectory:
                        // A bare "-dir" or one with an empty value leaves DestinationPath null, so
                        // CommandProcessor falls back to other paths.
                        var destPath = ParseCommandOptions(Commands.CommandLineOptionStrings[CommandOption.LogDirectory], args[index]);
                        commandLine.DestinationPath = string.IsNullOrEmpty(destPath) ? null : destPath;
                        break;
                    case CommandOption.LogLevel:
                        // Example: "-loglevel=2" sets 2, while "-loglevel=abc" or a bare
                        // "-loglevel" resets the level to Medium; a later -loglevel overrides an
                        // earlier one.
                        var logLevel = (int)EnumClass.TraceLevel.Medium;
                        var levelString = ParseCommandOptions(Commands.CommandLineOptionStrings[CommandOption.LogLevel], args[index]);
                        if (!string.IsNullOrEmpty(levelString) && int.TryParse(levelString, out int level))
                        {
                            logLevel = level;
                        }
                        commandLine.LogLevel = logLevel;
                        break;
                    case CommandOption.ShowOutput:
                        commandLine.ShowOutput = true;
                        break;
                }
            }

            if (commandLine.Action == CommandLineAction.ShowHelp)
            {
                commandLine.ShowOutput = true; // Always show output for help
            }

            return commandLine;
        }

        private static string ParseCommandOptions(List<string> commandOptions, string commandArg)
        {
            try
            {
                // Splits at the first '=' only, so "-dir=C:\a=b" yields the value "C:\a=b". The
                // name must equal an option spelling, so "-dirx=C:\a" passes the prefix match but
                // returns empty here.
                var parts = commandArg.Split(new[] { '=' }, 2);

                if (parts.Length > 1)
                {
                    var commandName = parts[0].Trim();

                    if (commandOptions.Any(x => x.Equals(commandName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return parts[1].Trim();
                    }
                }
            }
            catch (Exception)
            {
                // Do Nothing
            }

            return string.Empty;
        }

        private CommandLineAction? FindMatchingCommandLineAction(string arg)
        {
            foreach (var kv in Commands.CommandLineActionStrings)
            {
                if (kv.Value.Any(v => string.Equals(v, arg, StringComparison.OrdinalIgnoreCase)))
                {
                    return kv.Key;
                }
            }
            return null;
        }

        private CommandOption? FindMatchingCommandOption(string arg)
        {
            foreach (var kv in Commands.CommandLineOptionStrings)
            {
                // The prefix match lets "-loglevel=2" be recognised; ParseCommandOptions takes the
                // value out later.
                if (kv.Value.Any(v => arg.StartsWith(v, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return kv.Key;
                }
            }
            return null;
        }
    }
}
