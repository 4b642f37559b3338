/*
 * Runs the scale test's health checks against an ApiServiceHost on a loopback port the system
 * picks. ScaleTestService is a collection fixture, so one host, container and API client serve
 * every test in the "ScaleTest" collection, and each test sets the host readings it needs before
 * reading. ReadAsync collects indicator data, the snapshot and diagnostics. Judge passes a
 * pre-test and a live reading to TestCLSHealth, whose check methods return the CLSHealthResult
 * that is compared.
 */
using System;
using System.Threading.Tasks;
using ApiService;
using CommonServiceLocator;
using Core.Common;
using Core.Model;
using Core.Services.Indicator;
using ScaleTest;
using ScaleTest.CLSTests;
using ScaleTest.Properties;
using ScaleTest.Services.Api;
using ScaleTest.ViewModel.Diagnostic;
using Xunit;

namespace Tests.ScaleTest
{
    /// <summary>
    /// The stand-in service on a free loopback port, and the scale test's container and shared API client
    /// pointed at it, as the start and MainWindow's constructor point them at apiAddress.
    /// </summary>
    public sealed class ScaleTestService : IDisposable
    {
        public ScaleTestService()
        {
            // Port 0 lets the system choose; the address is stored in settings before the
            // container is built, and the API client is set up from that stored value.
            Host = new ApiServiceHost(0).Start();
            Settings.Default["apiAddress"] = Host.Address;
            Locator = Bootstrapper.Initialize();
            ApiHelper.InitializeClient(Settings.Default.apiAddress);
        }

        public ApiServiceHost Host { get; }

        public IServiceLocator Locator { get; }

        public void Dispose()
        {
            Bootstrapper.CleanUp();
            Host.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one ScaleTestService for all classes in this collection and disposes it after
    /// the last of them.
    /// </summary>
    [CollectionDefinition("ScaleTest")]
    public class ScaleTestCollection : ICollectionFixture<ScaleTestService>
    {
    }

    /// <summary>
    /// Each test takes the readings as MainWindow's Confirm (empty forks) and Run Test (weight on) handlers do:
    /// indicator data and snapshot through the processors, diagnostics through the container's DiagnosticEngine,
    /// and judges them as the handler for that tab does.
    /// </summary>
    [Collection("ScaleTest")]
    public class ScaleTestJobTests
    {
        private readonly ScaleTestService m_service;

        /// <summary>
        /// xUnit builds a new instance for each test, so this resets the shared host to no load and
        /// 1.000 on both load cells before every test.
        /// </summary>
        public ScaleTestJobTests(ScaleTestService service)
        {
            m_service = service;
            Place(0, "1.000", "1.000");
        }

        private void Place(double load, string cellOneMv, string cellTwoMv)
        {
            m_service.Host.Indicator.Load = load;
            m_service.Host.Indicator.Values["LC1.RMV"] = cellOneMv;
            m_service.Host.Indicator.Values["LC2.RMV"] = cellTwoMv;
        }

        /// <summary>
        /// The two processors are created anew for each reading, while the diagnostic engine comes
        /// from the shared container.
        /// </summary>
        private async Task<(IndicatorViewModelData Indicator, ClsmSnapshot Snapshot, DiagnosticViewModelData Diagnostic)> ReadAsync() =>
            (await new IndicatorViewModelDataProcessor().GetIndicatorViewModelData(), await new SnapshotViewModelDataProcessor().GetSnapshot(),
                m_service.Locator.GetInstance<IDiagnosticEngine>().GetDiagnosticViewModelData());

        private static TestCLSHealth Judge((IndicatorViewModelData Indicator, ClsmSnapshot Snapshot, DiagnosticViewModelData Diagnostic) preTest,
            (IndicatorViewModelData Indicator, ClsmSnapshot Snapshot, DiagnosticViewModelData Diagnostic) live, double target) =>
            new TestCLSHealth(preTest.Indicator, preTest.Diagnostic, live.Indicator, live.Snapshot, live.Diagnostic, target);

        [Fact]
        public async Task TheContainerBuildsWhatMainWindowTakes_AndReadsTheUserMode()
        {
            var modeRequester = m_service.Locator.GetInstance<IModeRequester>();

            Assert.IsType<DiagnosticEngine>(m_service.Locator.GetInstance<IDiagnosticEngine>());
            // The last registration: none before it threw.
            Assert.NotNull(m_service.Locator.GetInstance<IThresholdTransitionDetector<IClsmSnapshot>>());
            // Item2 of the pair is the mode read from the host, here "Default".
            Assert.Equal("Default", (await modeRequester.GetModeAsync()).Item2);
        }

        [Fact]
        public async Task SingleWeightTest_PassesAKnownWeightWithinFivePercent()
        {
            var preTest = await ReadAsync();
            // 1010 against the target of 1000 is 10 lb, or 1%, over, and the readings of 1.700 and
            // 1.650 still give two healthy cells.
            Place(1010, "1.700", "1.650");

            CLSHealthResult result = Judge(preTest, await ReadAsync(), 1000).IsSingleWeightCheckOk();

            Assert.Equal(CLSHealthResult.SINGLE_WEIGHT_CHECK_STATUS_PASSED, result.StatusDescription);
            Assert.Equal("The weight of 1010 lb was within the range of +/- 1.05%.\nLoad Cell 1 is Healthy.\nLoad Cell 2 is Healthy.",
                result.StatusExplanation.Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public async Task CornerWeightTest_JudgesCornersAToDTogether()
        {
            var preTest = await ReadAsync();
            // The static count of corners tested is zeroed, so the four readings below count as
            // corners A to D in order; it is zeroed again at the end for other tests.
            CLSHealthResult.CornerWeightsTested = 0;
            CLSHealthResult result = null;
            foreach (double corner in new double[] { 1000, 1002, 996, 1003 })
            {
                Place(corner, "1.700", "1.700");
                result = Judge(preTest, await ReadAsync(), 1000).IsCornerWeightCheckOk();
            }

            Assert.Equal(CLSHealthResult.CORNER_WEIGHT_CHECK_STATUS_PASSED, result.StatusDescription);
            // A and B differ by 2, within 5; C and D differ by 7, not within 5; the overall status
            // is still passed.
            Assert.Contains("Corners A and B were 1000 and 1002. The values are good. Within 5 lbs.", result.StatusExplanation);
            Assert.Contains("Corners C and D were 996 and 1003. The values are not good. Not within 5 lbs.", result.StatusExplanation);
            CLSHealthResult.CornerWeightsTested = 0;
        }

        [Fact]
        public async Task AngleTest_WarnsOnARollPastTheWarningLimit()
        {
            var preTest = await ReadAsync();
            m_service.Host.Indicator.Pitch = 1;
            m_service.Host.Indicator.Roll = 2.5;

            // Pitch 1 is inside 7 degrees and roll 2.5 is outside 2, which gives a warning; roll
            // is put back before the asserts so a failure does not leave it set on the shared
            // host.
            CLSHealthResult result = Judge(preTest, await ReadAsync(), 0).ArePitchAndRollAnglesOk();
            m_service.Host.Indicator.Roll = 0;

            Assert.Equal(CLSHealthResult.ANGLE_STATUS_WARNING, result.StatusDescription);
            Assert.Equal("The pitch angle of 1 is within the range of +/- 7 degrees.\nThe roll angle of 2.5 is outside the range of +/- 2 degrees.",
                result.StatusExplanation.Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public async Task HealthTest_PassesAHealthyScale_AndFailsOnARaisedDiagnosticFlag()
        {
            var preTest = await ReadAsync();

            CLSHealthResult healthy = Judge(preTest, await ReadAsync(), 0).IsDeviceHealthOk();
            // Raising DIA.OVERLOAD alone turns the result to failed with an indicator data error;
            // it is cleared before the asserts for the same reason.
            m_service.Host.Indicator.Values["DIA.OVERLOAD"] = "1";
            CLSHealthResult flagged = Judge(preTest, await ReadAsync(), 0).IsDeviceHealthOk();
            m_service.Host.Indicator.Values["DIA.OVERLOAD"] = "0";

            Assert.Equal(CLSHealthResult.DEVICE_STATUS_PASSED, healthy.StatusDescription);
            Assert.StartsWith("All Health Checks Passed.", healthy.StatusExplanation);
            Assert.Equal("Scale Status: FAILED", flagged.StatusDescription);
            Assert.StartsWith("Indicator Data Error", flagged.StatusExplanation);
        }
    }
}
