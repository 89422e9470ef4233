/*
 * Pins down the command-line parser's rules through Parse, which builds a fresh parser for each
 * call. Empty input gives null. Action flags match case-insensitively, and the last one given
 * wins. Options take the text after the first equals sign. -help turns output on.
 */
using DiagnosticTool.CLI;
using Xunit;

namespace DiagnosticTool.Tests
{
    public class CommandLineParserTests
    {
        private static CommandLine Parse(params string[] args) => new CommandLineParser().ParseArgs(args);

        [Fact]
        public void NoArgumentsGiveNoCommandLineAndUnknownArgumentsNoAction()
        {
            Assert.Null(Parse());
            // Neither word is taken as an action, so the action stays Invalid and the other fields
            // keep their defaults: log level 1 and no destination folder.
            CommandLine commandLine = Parse("-verbose", "collectexisting");
            Assert.Equal(CommandLineAction.Invalid, commandLine.Action);
            Assert.Equal(1, commandLine.LogLevel);
            Assert.Null(commandLine.DestinationPath);
        }

        [Fact]
        public void ActionsMatchIgnoringCaseAndTheLastOneWins()
        {
            Assert.Equal(CommandLineAction.Exit, Parse("-H", "-EXIT").Action);
        }

        [Fact]
        public void OptionsTakeTheTextAfterTheFirstEqualsSign()
        {
            CommandLine commandLine = Parse("-starttracing", "-DIR=/tmp/a=b", "-loglevel=2", "-showoutput");
            Assert.Equal("/tmp/a=b", commandLine.DestinationPath);
            Assert.Equal(2, commandLine.LogLevel);
            Assert.True(commandLine.ShowOutput);

            // An empty value, or an option name that merely starts with dir, leaves the path
            // unset.
            Assert.Null(Parse("-collectexisting", "-dir=").DestinationPath);
            Assert.Null(Parse("-collectexisting", "-dirx=/tmp").DestinationPath);
            // A later unparsable level ends at 1; the earlier valid 2 is not kept.
            Assert.Equal(1, Parse("-starttracing", "-loglevel=2", "-loglevel=high").LogLevel);
        }

        [Fact]
        public void HelpAlwaysShowsOutput()
        {
            Assert.True(Parse("-help").ShowOutput);
            Assert.False(Parse("-collectexisting").ShowOutput);
        }
    }
}
