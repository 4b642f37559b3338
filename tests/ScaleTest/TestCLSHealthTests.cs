/*
 * Tests that each build a TestCLSHealth from pre-test indicator and diagnostic readings, post-test
 * readings, a snapshot and a target weight. Each test then runs one check and asserts on the
 * returned CLSHealthResult's description, explanation and health flag. Indicator, Diagnostic and
 * Judge turn plain strings into those inputs. The corner test depends on static counters in
 * CLSHealthResult, so it resets them itself. The shared xUnit collection stops these tests from
 * running in parallel with others in that collection.
 */
using Core.Model;
using ScaleTest.CLSTests;
using ScaleTest.ViewModel.Diagnostic;
using Xunit;

namespace Tests.ScaleTest
{
    /// <summary>
    /// The rules that the four tests rest on: TestCLSHealth judging readings against the default settings
    /// (load cells 0-7.5 mV, 667 lbs/mV, pitch +/-7 with a warning past +/-2, roll +/-3 with a warning past +/-2,
    /// weight checks 95-105 %, at most 5 on the empty forks).
    /// </summary>
    [Collection("ScaleTest")]
    public class TestCLSHealthTests
    {
        /// <summary>
        /// Units are fixed at "lb" and the status at "No Error". Pitch and roll default to level,
        /// so callers usually vary only the weight.
        /// </summary>
        internal static IndicatorViewModelData Indicator(string weight, string pitch = "0.0", string roll = "0.0") => new IndicatorViewModelData
        {
            WeightDisplayString = weight, Units = "lb", PitchDisplayString = pitch, RollDisplayString = roll, DiagnosticStatusDescription = "No Error"
        };

        /// <summary>
        /// Power supply defaults to "OK", so a fault appears only when a test passes another
        /// status.
        /// </summary>
        internal static DiagnosticViewModelData Diagnostic(string cellOne, string cellTwo, string powerSupply = "OK") => new DiagnosticViewModelData
        {
            CellOneRawMilliVolt = cellOne, CellTwoRawMilliVolt = cellTwo, PowerSupplyStatus = powerSupply
        };

        /// <summary>
        /// The pre-test side is fixed: preTestWeight with level angles, both cells at 1.0 mV, and a
        /// valid snapshot. Every cell-rise expectation below is therefore measured from 1.0 mV.
        /// </summary>
        private static TestCLSHealth Judge(string weight, DiagnosticViewModelData diagnostic, double target, string preTestWeight = "0", string pitch = "0.0", string roll = "0.0") =>
            new TestCLSHealth(Indicator(preTestWeight), Diagnostic("1.0", "1.0"), Indicator(weight, pitch, roll),
                new ClsmSnapshot { IsValid = true }, diagnostic, target);

        /// <summary>
        /// The rows move outward: inside both warning limits, pitch -3 past 2, roll 2.5 past 2,
        /// pitch -8 past 7, roll 3.5 past 3. The last row uses non-numeric angles, which yield a
        /// different message.
        /// </summary>
        [Theory]
        [InlineData("1.5", "0.5", "Pitch and Roll Status: PASSED", true)]
        [InlineData("-3.0", "0.5", "Pitch and Roll Status: WARNING", true)]
        [InlineData("6.0", "2.5", "Pitch and Roll Status: WARNING", true)]
        [InlineData("-8.0", "0.5", "Pitch and Roll Status: FAILED", false)]
        [InlineData("6.0", "3.5", "Pitch and Roll Status: FAILED", false)]
        [InlineData("Invalid", "Invalid", "Scale Status: The Pitch and Roll Check FAILED", false)]
        public void Angles_PassWithinTheWarningLimits_WarnUpToTheFailLimits_FailBeyond(string pitch, string roll, string status, bool healthy)
        {
            // Weight "0" and target 0 do not matter here because only the angles are judged.
            CLSHealthResult result = Judge("0", Diagnostic("1.0", "1.0"), 0, pitch: pitch, roll: roll).ArePitchAndRollAnglesOk();

            Assert.Equal(status, result.StatusDescription);
            Assert.Equal(healthy, result.IsDeviceHealthOk);
        }

        [Fact]
        public void SingleWeight_FailsOutOfRange_OnACellAboveItsLimit_AndOnAHeavyPreTestWeight()
        {
            // 940 lb is below the 950 lb lower bound named in the expected message.
            CLSHealthResult outOfRange = Judge("940", Diagnostic("2.0", "2.0"), 1000).IsSingleWeightCheckOk();
            // Cell 2 may rise at most 1000 / 667 mV above its pre-test 1.0 mV.
            CLSHealthResult cellTwoHigh = Judge("1000", Diagnostic("2.0", "2.6"), 1000).IsSingleWeightCheckOk();
            // A pre-test weight of 6 lb is above the 5 lb allowed on the empty forks.
            CLSHealthResult heavyPreTest = Judge("1000", Diagnostic("2.0", "2.0"), 1000, preTestWeight: "6").IsSingleWeightCheckOk();
            // The expected explanation reports this weight string as Overload.
            CLSHealthResult overload = Judge("^^^^^^^", Diagnostic("2.0", "2.0"), 1000).IsSingleWeightCheckOk();

            Assert.False(outOfRange.IsDeviceHealthOk);
            Assert.Contains("is not within the range of +/- 1.05% (Range is 950 lb to 1050 lb.)", outOfRange.StatusExplanation);
            Assert.Equal("Scale Status: Single Weight Check FAILED", cellTwoHigh.StatusDescription);
            // Cell 1 rises from 1.0 to 2.0 mV, which is 1.0 mV and under about 1.5 mV (1000 /
            // 667), so it stays Healthy.
            Assert.Contains("Load Cell 1 is Healthy.", cellTwoHigh.StatusExplanation);
            Assert.Contains("Load Cell 2 is Too High.", cellTwoHigh.StatusExplanation);
            Assert.False(heavyPreTest.IsDeviceHealthOk);
            Assert.Contains("The pre-test weight was too heavy. (6 lb > 5 lb)", heavyPreTest.StatusExplanation);
            Assert.StartsWith("The weight is invalid. (Overload)", overload.StatusExplanation);
        }

        [Fact]
        public void CornerWeight_PromptsForEachCorner_AndNamesTheCornersOutOfRange()
        {
            // CornerWeightsTested is static, so it starts at zero to avoid counts carried over
            // from earlier runs.
            CLSHealthResult.CornerWeightsTested = 0;
            CLSHealthResult result = null;
            foreach (string weight in new[] { "1000", "1003", "900", "1001" })
            {
                result = Judge(weight, Diagnostic("2.0", "2.0"), 1000).IsCornerWeightCheckOk();
                // After the first reading the counter is 1, and the prompt names the next corner
                // to load.
                if (CLSHealthResult.CornerWeightsTested == 1)
                {
                    Assert.Equal("Please add the known weight to the Front Right Fork.", result.StatusDescription);
                }
            }

            // Only the third reading, 900, falls outside 950-1050 lb, so only corner C is named.
            Assert.Equal("Scale Status: Corner Weight Check FAILED", result.StatusDescription);
            Assert.Contains("The following corners failed:  C.", result.StatusExplanation);
            Assert.Equal(new double[] { 1000, 1003, 900, 1001 }, CLSHealthResult.CornerTestWeights);
            // The counter is reset so later tests start from zero.
            CLSHealthResult.CornerWeightsTested = 0;
        }

        [Fact]
        public void Health_CollectsEveryFault_AndAnInvalidWeightSkipsToTheExtraFindings()
        {
            // Four faults are combined: an invalid snapshot, an overload weight, a power supply
            // error and cell 2 at 8.0 mV, above 7.5 mV. The explanation is expected to list them
            // in that order.
            var health = new TestCLSHealth(Indicator("0"), Diagnostic("1.0", "1.0"), Indicator("^^^^^^^"),
                new ClsmSnapshot { IsValid = false }, Diagnostic("1.0", "8.0", "Error"), 0).IsDeviceHealthOk();
            var invalid = new TestCLSHealth(Indicator("0"), Diagnostic("1.0", "1.0"), Indicator("Invalid"),
                new ClsmSnapshot { IsValid = true }, Diagnostic("1.0", "1.0", "Error"), 0).IsDeviceHealthOk();

            Assert.Equal("Scale Status: FAILED", health.StatusDescription);
            // NewLine is normalized so the expected "\r\n" text matches on any platform.
            Assert.StartsWith("Snapshot is Not Valid\r\nOverload Status Error\r\nPower Supply Status Error\r\nLoad Cell 2 Does Not Look Healthy",
                health.StatusExplanation.Replace(System.Environment.NewLine, "\r\n"));
            Assert.False(invalid.IsDeviceHealthOk);
            // With an "Invalid" weight, the explanation is expected to go straight from the weight
            // sentence to the power supply finding, with no separator.
            Assert.StartsWith("The Weight Data is invalid.Power Supply Status Error", invalid.StatusExplanation);
        }
    }
}
