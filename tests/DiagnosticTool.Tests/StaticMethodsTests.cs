/*
 * Tests static helpers with the tool's temp folder swapped per test. The constructor points it at
 * a fresh folder through ProgramDomain.SetAppTempDirectory, and Dispose restores the previous one,
 * so files written here stay out of other tests. The tests cover CSV quoting, replacing a
 * malformed settings file, and how trace level names map to numbers depending on the installed
 * client.
 */
using System;
using System.IO;
using Galmezo.BusinessLogic;
using Galmezo.Common;
using Xunit;

namespace DiagnosticTool.Tests
{
    public class StaticMethodsTests : IDisposable
    {
        private readonly TempFolder appTemp = new TempFolder();
        private readonly string previousAppTemp;

        public StaticMethodsTests()
        {
            previousAppTemp = ProgramDomain.SetAppTempDirectory(appTemp.Path);
        }

        public void Dispose()
        {
            ProgramDomain.SetAppTempDirectory(previousAppTemp);
            appTemp.Dispose();
        }

        [Fact]
        public void ConvertToCsvQuotesEveryValueDoublesQuotesAndDropsInnerCarriageReturns()
        {
            // The input a,"b"\r\nc\r becomes one quoted field. Inner quotes are doubled, the \r
            // before \n is dropped, and the trailing \r is kept.
            Assert.Equal("\"a,\"\"b\"\"\nc\r\"", StaticMethods.ConvertToCsv("a,\"b\"\r\nc\r"));
            Assert.Equal(string.Empty, StaticMethods.ConvertToCsv(null));
        }

        [Fact]
        public void AMalformedSettingsFileIsReplacedAtTheClientsMediumLevel()
        {
            // An unclosed root element makes the settings file unreadable. Init runs with a client
            // installed and is expected to write a level of 5.
            File.WriteAllText(StaticMethods.ConfigXmlFilePath, "<GalmezoConfig");
            using (new InstalledClient())
            {
                StaticMethods.Init();
            }

            Assert.Equal(5, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
        }

        [Fact]
        public void TraceLevelsMapToCollectorLevelsOnlyWithAnInstalledClient()
        {
            // With no client installed, Level2 maps to 0.
            Assert.Equal(0, StaticMethods.ConvertStringToTraceLevel(CdfTraceLevel.Level2.ToString()));

            using (new InstalledClient())
            {
                Assert.Equal(1, StaticMethods.ConvertStringToTraceLevel("Level0"));
                Assert.Equal(5, StaticMethods.ConvertStringToTraceLevel("Level1"));
                Assert.Equal(0, StaticMethods.ConvertStringToTraceLevel("Verbose"));
            }

            // A client of version 4.3 or later (mscorlib's file version is 4.6 or 4.8).
            using (new InstalledClient(typeof(object).Assembly.Location))
            {
                Assert.Equal(8, StaticMethods.ConvertStringToTraceLevel("Level0"));
                Assert.Equal(9, StaticMethods.ConvertStringToTraceLevel("Level1"));
            }
        }
    }
}
