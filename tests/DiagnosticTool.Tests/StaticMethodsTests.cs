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

        public StaticMethodsTests()
        {
            ProgramDomain.SetAppTempDirectory(appTemp.Path);
        }

        public void Dispose()
        {
            appTemp.Dispose();
        }

        [Fact]
        public void ConvertToCsvQuotesEveryValueDoublesQuotesAndDropsInnerCarriageReturns()
        {
            Assert.Equal("\"a,\"\"b\"\"\nc\r\"", StaticMethods.ConvertToCsv("a,\"b\"\r\nc\r"));
            Assert.Equal(string.Empty, StaticMethods.ConvertToCsv(null));
        }

        [Fact]
        public void SettingsAreReadBackAfterSaveAndAMalformedFileIsReplaced()
        {
            File.WriteAllText(StaticMethods.ConfigXmlFilePath, "<GalmezoConfig");
            StaticMethods.Init();
            Assert.Equal(0, StaticMethods.GalmezoConfig.CdfTraceLogLevel);

            StaticMethods.GalmezoConfig.CdfTraceLogLevel = 9;
            StaticMethods.GalmezoConfig.SaveSettings();
            StaticMethods.Init();

            Assert.Equal(9, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
            Assert.Equal(StaticMethods.AppTempDirectory, StaticMethods.GalmezoConfig.GalmezoReportRoot);
        }

        [Fact]
        public void TraceLevelsMapToCollectorLevelsOnlyWithAnInstalledClient()
        {
            Assert.Equal(0, StaticMethods.ConvertStringToTraceLevel(CdfTraceLevel.Level2.ToString()));

            using (new InstalledClient())
            {
                Assert.Equal(1, StaticMethods.ConvertStringToTraceLevel("Level0"));
                Assert.Equal(5, StaticMethods.ConvertStringToTraceLevel("Level1"));
                Assert.Equal(16, StaticMethods.ConvertStringToTraceLevel("Level2"));
                Assert.Equal(0, StaticMethods.ConvertStringToTraceLevel("Verbose"));

                StaticMethods.Init();
                Tracing.Instance.SettingsChanged(CdfTraceLevel.Verbose.ToString());
                Assert.Equal(16, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
                Tracing.Instance.SettingsChanged(CdfTraceLevel.Low.ToString());
                Assert.Equal(1, StaticMethods.GalmezoConfig.CdfTraceLogLevel);
            }
        }
    }
}
