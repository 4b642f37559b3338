/*
 * Grades a scale's health from indicator and diagnostic readings taken before and after a known
 * weight is placed, returning CLSHealthResult objects with a pass flag, a headline and an
 * explanation. Each public check builds or extends a result and calls private helpers that parse
 * the indicator's display strings, scan them for marker runs (overload, underload, fork level) and
 * compare numbers against limits. Limits come from application settings through getters that fall
 * back to class constants when the read throws. The corner check keeps a counter and weight array
 * in static members of CLSHealthResult, so it is called once per corner, in order.
 */
using System;
using System.Linq;
using Core.Model;
using ScaleTest.Properties;
using ScaleTest.ViewModel.Diagnostic;

namespace ScaleTest.CLSTests
{
    public class TestCLSHealth
    {
        /// <summary>
        /// Fallback limits returned by the Get methods below when the matching setting cannot be
        /// read; load-cell limits are in mV and angles in degrees.
        /// </summary>
        private const double MINIMUM_LOAD_CELL_MV = 0.0;
        private const double MAXIMUM_LOAD_CELL_MV = 7.5;
        /// <summary>
        /// Fallback returned by GetLbsPerMv when the lbsPerMV setting cannot be read.
        /// </summary>
        private const double LBS_PER_MV = 667.0;
        /// <summary>
        /// Pitch and roll each have two bands: outside the minimum/maximum pair is a failure,
        /// inside it but outside the warning pair is a warning. With these fallbacks a pitch of 3
        /// warns and one of 8 fails.
        /// </summary>
        private const double MINIMUM_PITCH_ANGLE = -7.0;
        private const double MAXIMUM_PITCH_ANGLE = 7.0;
        private const double MINIMUM_ROLL_ANGLE = -3.0;
        private const double MAXIMUM_ROLL_ANGLE = 3.0;
        private const double WARNING_LOW_PITCH_ANGLE = -2.0;
        private const double WARNING_HIGH_PITCH_ANGLE = 2.0;
        private const double WARNING_LOW_ROLL_ANGLE = -2.0;
        private const double WARNING_HIGH_ROLL_ANGLE = 2.0;
        /// <summary>
        /// Multipliers applied to the target weight, not percentages: with a target of 100, .95 and
        /// 1.05 give an accepted range of 95 to 105.
        /// </summary>
        private const double MINIMUM_SINGLE_WEIGHT_CHECK_PERCENTAGE = .95;
        private const double MAXIMUM_SINGLE_WEIGHT_CHECK_PERCENTAGE = 1.05;
        private const double MINIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE = .95;
        private const double MAXIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE = 1.05;
        /// <summary>
        /// Largest pre-test reading allowed, compared in IsPreTestWeightTooHeavy against the parsed
        /// pre-test display weight.
        /// </summary>
        private const double MAXIMUM_FORK_EMPTY_WEIGHT = 5.0;
        /// <summary>
        /// Fallback for the largest allowed gap between paired corner weights.
        /// </summary>
        private const double MAXIMUM_CORNER_DIFFERENCE = 5.0;
        /// <summary>
        /// Current diagnostic readings: the source of the load-cell mV values, the error flag and
        /// the power-supply status.
        /// </summary>
        private readonly DiagnosticViewModelData m_diagnosticData;
        /// <summary>
        /// Current indicator readings; its display strings are parsed for weight, pitch and roll
        /// and scanned for marker runs.
        /// </summary>
        private readonly IndicatorViewModelData m_indicatorData;
        /// <summary>
        /// Baseline readings taken before the test: the indicator's weight string feeds the
        /// pre-test heavy check, and the diagnostic mV values are the lower bounds in
        /// AddLoadCellMvInfo.
        /// </summary>
        private readonly IndicatorViewModelData m_preTestIndicatorData;
        private readonly DiagnosticViewModelData m_preTestDiagnosticData;
        /// <summary>
        /// Only its IsValid flag is read, in IsDeviceHealthOk.
        /// </summary>
        private readonly ClsmSnapshot m_snapshotData;
        /// <summary>
        /// Known weight the scale should read; scaled by the min/max multipliers in both weight
        /// checks and divided by lbs per mV to get the upper mV bound.
        /// </summary>
        private readonly double m_targetWeight;
        /// <summary>
        /// Hold the most recent band computed by CheckPitch and CheckRoll, which also return it.
        /// </summary>
        private CLSHealthResult.PitchAndRollResult m_pitchResult;
        private CLSHealthResult.PitchAndRollResult m_rollResult;

        /// <summary>
        /// Stores the six inputs without validation; the checks dereference them later, so each
        /// must be non-null for any check that reads it.
        /// </summary>
        public TestCLSHealth(IndicatorViewModelData preTestIndicatorData, DiagnosticViewModelData preTestDiagnosticData, IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData, double targetWeight)
        {
            m_preTestIndicatorData = preTestIndicatorData;
            m_preTestDiagnosticData = preTestDiagnosticData;
            m_indicatorData = indicatorData;
            m_snapshotData = snapshotData;
            m_diagnosticData = diagnosticData;
            m_targetWeight = targetWeight;
        }

        /// <summary>
        /// Starts from a passed result. An exact Invalid pitch string ends the check at once;
        /// otherwise each angle's band sets the flag, the headline and one explanation line per
        /// angle. A Failed band on either axis clears IsDeviceHealthOk, while a Warning leaves it
        /// true and only changes the headline.
        /// </summary>
        public CLSHealthResult ArePitchAndRollAnglesOk()
        {
            CLSHealthResult result = new CLSHealthResult
            {
                IsDeviceHealthOk = true,
                StatusDescription = "Pitch and Roll Status: PASSED"
            };
            // Only the exact pitch text Invalid is caught here; past this point both the pitch and
            // roll strings must parse as numbers for CheckPitch and CheckRoll.
            if (m_indicatorData.PitchDisplayString == "Invalid")
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: The Pitch and Roll Check FAILED";
                result.StatusExplanation = "The pitch and roll are invalid.";
                return result;
            }

            CLSHealthResult.PitchAndRollResult pitchResult = CheckPitch();
            CLSHealthResult.PitchAndRollResult rollResult = CheckRoll();

            // Warnings count as healthy; only a Failed band on either axis clears the flag, and
            // the failure branches below clear it again for their own axis.
            result.IsDeviceHealthOk = pitchResult != CLSHealthResult.PitchAndRollResult.Failed && rollResult != CLSHealthResult.PitchAndRollResult.Failed;

            // TrimStart removes leading whitespace from the display string before it is quoted.
            string pitchToDisplay = m_indicatorData.PitchDisplayString.TrimStart();
            if (pitchResult == CLSHealthResult.PitchAndRollResult.Passed)
            {
                // The pitch line ends with a newline so the roll line appended below starts on its
                // own line.
                result.StatusExplanation = String.Format("The pitch angle of {0} is within the range of +/- {1} degrees.", pitchToDisplay, GetMaxPitchAngle()) + Environment.NewLine;
            }
            else
            {
                if (pitchResult == CLSHealthResult.PitchAndRollResult.Warning)
                {
                    result.StatusDescription = "Pitch and Roll Status: WARNING";
                    // A warning quotes the warning limit, whereas a failure quotes the outer
                    // maximum; with fallbacks a pitch of 3.5 reads outside +/- 2 and one of 9
                    // reads outside +/- 7.
                    result.StatusExplanation = String.Format("The pitch angle of {0} is outside the range of +/- {1} degrees.", pitchToDisplay, GetWarningHighPitchAngle()) + Environment.NewLine;
                }
                else
                {
                    result.IsDeviceHealthOk = false;
                    result.StatusDescription = "Pitch and Roll Status: FAILED";
                    result.StatusExplanation = String.Format("The pitch angle of {0} is outside the range of +/- {1} degrees.", pitchToDisplay, GetMaxPitchAngle()) + Environment.NewLine;
                }
            }

            string rollToDisplay = m_indicatorData.RollDisplayString.TrimStart();
            if (rollResult == CLSHealthResult.PitchAndRollResult.Passed)
            {
                result.StatusExplanation = result.StatusExplanation + String.Format("The roll angle of {0} is within the range of +/- {1} degrees.", rollToDisplay, GetMaxRollAngle());
            }
            else
            {
                if (rollResult == CLSHealthResult.PitchAndRollResult.Warning)
                {
                    // A roll warning must not downgrade a headline already set to FAILED by the
                    // pitch branch; e.g. pitch 9 and roll 2.5 keep the FAILED headline.
                    if (!string.Equals(result.StatusDescription, "Pitch and Roll Status: FAILED", StringComparison.Ordinal))
                    {
                        result.StatusDescription = "Pitch and Roll Status: WARNING";
                    }

                    result.StatusExplanation = result.StatusExplanation + String.Format("The roll angle of {0} is outside the range of +/- {1} degrees.", rollToDisplay, GetWarningHighRollAngle());
                }
                else
                {
                    // A roll failure always takes the headline, overriding a pitch warning.
                    result.IsDeviceHealthOk = false;
                    result.StatusDescription = "Pitch and Roll Status: FAILED";
                    result.StatusExplanation = result.StatusExplanation + String.Format("The roll angle of {0} is outside the range of +/- {1} degrees.", rollToDisplay, GetMaxRollAngle());
                }
            }


            return result;
        }

        /// <summary>
        /// Adds fork-level, power-supply and per-cell load-cell findings to an existing result:
        /// each fault is appended to both StatusExplanation and HealthDetails, and each pass only
        /// to HealthDetails. IsDeviceHealthOk and StatusDescription stay as the caller set them,
        /// and the same instance is returned.
        /// </summary>
        public CLSHealthResult CheckAdditionalHealthWhenWeightIsInvalid(CLSHealthResult result)
        {
            // The fork-level check only scans the weight display string for its marker, so it can
            // run even when the weight itself is unreadable.
            if (!CheckForkLevelStatus())
            {
                result.StatusExplanation += "Fork Level Status Error" + Environment.NewLine;
                result.HealthDetails += "Fork Level Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "No Fork Level Error" + Environment.NewLine;
            }

            if (!CheckPowerSupplyStatus())
            {
                result.StatusExplanation += "Power Supply Status Error" + Environment.NewLine;
                result.HealthDetails += "Power Supply Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Power Supply is Healthy" + Environment.NewLine;
            }

            if (!CheckLoadCell1Status())
            {
                result.StatusExplanation += "Load Cell 1 Does Not Look Healthy" + Environment.NewLine;
                result.HealthDetails += "Load Cell 1 Does Not Look Healthy" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Load Cell 1 is Healthy" + Environment.NewLine;
            }

            if (!CheckLoadCell2Status())
            {
                result.StatusExplanation += "Load Cell 2 Does Not Look Healthy" + Environment.NewLine;
                result.HealthDetails += "Load Cell 2 Does Not Look Healthy" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Load Cell 2 is Healthy" + Environment.NewLine;
            }
            return result;
        }

        /// <summary>
        /// Records one corner reading per call. Once the fourth is recorded, it judges all four
        /// against the target band, the load-cell mV window and the pre-test weight; before that it
        /// returns a prompt naming the next corner to load. The counter and weights are static on
        /// CLSHealthResult, so they persist between calls and across instances.
        /// </summary>
        public CLSHealthResult IsCornerWeightCheckOk()
        {
            CLSHealthResult result = new CLSHealthResult
            {
                IsDeviceHealthOk = true,
                StatusDescription = "Corner Weight Check Status: PASSED",
                StatusExplanation = ""
            };
            // An undisplayable weight (Invalid, or a run of three tildes, three carets or five
            // underscores) marks the result failed, but the method carries on so the corner is
            // still counted.
            if (m_indicatorData.WeightDisplayString == "Invalid" ||
                m_indicatorData.WeightDisplayString.Contains("~~~") ||
                m_indicatorData.WeightDisplayString.Contains("^^^") ||
                m_indicatorData.WeightDisplayString.Contains("_____"))
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: Corner Weight Check FAILED";
                result.StatusExplanation = "The weight is invalid.";
            }

            // Must run before the counter test below: it increments CornerWeightsTested and, for a
            // parseable weight, stores it in the slot for that count. An undisplayable reading
            // still advances the counter but leaves its slot unchanged.
            CheckCornerWeight();
            // Only the call that brings the count to exactly 4 evaluates the corners; other counts
            // fall to the prompt branches or return the result as built so far.
            if (CLSHealthResult.CornerWeightsTested == 4)
            {
                // Same band as CheckCornerWeight, but taken from the getters; with a target of 100
                // and fallbacks .95 and 1.05 the band is 95 to 105.
                double min = Convert.ToDouble(m_targetWeight * GetMinCornerWeightCheckPercentage());
                double max = Convert.ToDouble(m_targetWeight * GetMaxCornerWeightCheckPercentage());

                string failedCorner = "";
                // Pass text is set first; the loop replaces it with the failure sentence when any
                // corner is out of range.
                result.StatusExplanation = String.Format("The weight was within the range of +/- {0}% for all 4 corners.", GetMaxCornerWeightCheckPercentage());
                // Checks every stored corner weight, including those recorded on earlier calls,
                // and collects the 1-based indexes of failures; e.g. weights 96, 106, 100, 94
                // against 95 to 105 give " 2 4".
                for (int i = 0; i < CLSHealthResult.CornerTestWeights.Length; i++)
                {
                    if (CLSHealthResult.CornerTestWeights[i] < min || CLSHealthResult.CornerTestWeights[i] > max)
                    {
                        result.IsDeviceHealthOk = false;
                        result.StatusDescription = "Scale Status: Corner Weight Check FAILED";
                        result.StatusExplanation = String.Format("The live weight is not within the range of +/- {0}% for all 4 corners.", GetMaxCornerWeightCheckPercentage());
                        failedCorner += " " + (i+1);
                    }
                }

                if (!result.IsDeviceHealthOk)
                {
                    // Maps the collected indexes to corner letters, so " 2 4" becomes " B D";
                    // replacing digit by digit works because only 1 to 4 can appear.
                    failedCorner = failedCorner.Replace("1", "A");
                    failedCorner = failedCorner.Replace("2", "B");
                    failedCorner = failedCorner.Replace("3", "C");
                    failedCorner = failedCorner.Replace("4", "D");
                    result.StatusExplanation += Environment.NewLine + "The following corners failed: " + failedCorner + ".";
                    // When the current reading is undisplayable (Invalid in any case, or a
                    // five-character marker run), the explanation adds that a displayable weight
                    // is required.
                    if ((string.Equals(m_indicatorData.WeightDisplayString, "Invalid", StringComparison.OrdinalIgnoreCase)) ||
                          m_indicatorData.WeightDisplayString.Contains("~~~~~") ||
                          m_indicatorData.WeightDisplayString.Contains("^^^^^") ||
                          m_indicatorData.WeightDisplayString.Contains("_____"))
                    {
                        result.StatusExplanation += Environment.NewLine + "Displayable weight is required.";
                    }
                }

                // Appends per-cell mV findings; a cell outside its window changes the headline but
                // leaves IsDeviceHealthOk as it is.
                if (!AddLoadCellMvInfo(result))
                {
                    result.StatusDescription = "Scale Status: Corner Weight Check FAILED";
                }

                // The && chain evaluates IsPreTestWeightTooHeavy last, only when the current
                // weight string carries none of the listed markers; that helper parses the
                // pre-test string, which must then be numeric.
                if (m_indicatorData.WeightDisplayString != "Invalid" &&
                    !m_indicatorData.WeightDisplayString.Contains("~~~~~") &&
                    !m_indicatorData.WeightDisplayString.Contains("^^^^^") &&
                    !m_indicatorData.WeightDisplayString.Contains("_____") &&
                     IsPreTestWeightTooHeavy())
                {
                    result.IsDeviceHealthOk = false;
                    result.StatusDescription = "Scale Status: Corner Weight Check FAILED" + GetInvalidWeightDetail();
                    result.StatusExplanation += Environment.NewLine + String.Format("The pre-test weight was too heavy. ({0} {1} > {2} {3})", m_preTestIndicatorData.WeightDisplayString.Trim(),
                        m_preTestIndicatorData.Units, GetMaxForkEmptyWeight(), m_preTestIndicatorData.Units);
                }

                // Pair comparisons are reported only when everything passed.
                // CheckMaximumCornerDifference returns a sentence and does not touch the flag;
                // e.g. 100 and 103 against a limit of 5 read as good, while 100 and 106 do not.
                if (result.IsDeviceHealthOk)
                {
                    result.StatusExplanation += Environment.NewLine + String.Format("Corners A and B were {0} and {1}. ", CLSHealthResult.CornerTestWeights[0],
                             CLSHealthResult.CornerTestWeights[1])+ CheckMaximumCornerDifference(CLSHealthResult.CornerTestWeights[0], CLSHealthResult.CornerTestWeights[1]);
                    result.StatusExplanation += Environment.NewLine + String.Format("Corners C and D were {0} and {1}. ", CLSHealthResult.CornerTestWeights[2],
                        CLSHealthResult.CornerTestWeights[3])+ CheckMaximumCornerDifference(CLSHealthResult.CornerTestWeights[2], CLSHealthResult.CornerTestWeights[3]);
                }
            }
            else if (CLSHealthResult.CornerWeightsTested == 1)
            {
                // Counts 1 to 3 only prompt for the next corner; the headline is replaced, while
                // the flag and any invalid-weight text set above stay.
                result.StatusDescription = "Please add the known weight to the Front Right Fork.";
            }
            else if (CLSHealthResult.CornerWeightsTested == 2)
            {
                result.StatusDescription = "Please add the known weight to the Back Left Fork.";
            }
            else if (CLSHealthResult.CornerWeightsTested == 3)
            {
                result.StatusDescription = "Please add the known weight to the Front Left Fork.";
            }
            return result;
        }

        /// <summary>
        /// Runs a fixed sequence of pass/fail checks on the current readings. Each failure clears
        /// the flag, sets the FAILED headline and appends a line to both StatusExplanation and
        /// HealthDetails; each pass appends only to HealthDetails. An exact Invalid weight string
        /// switches to the reduced set in CheckAdditionalHealthWhenWeightIsInvalid, and otherwise
        /// the explanation ends with both cells' raw mV values.
        /// </summary>
        public CLSHealthResult IsDeviceHealthOk()
        {
            CLSHealthResult result = new CLSHealthResult
            {
                IsDeviceHealthOk = true,
                StatusDescription = "Scale Status: PASSED"
            };
            // Returning here keeps the later marker scans and the mV summary lines off this path.
            if (m_indicatorData.WeightDisplayString == "Invalid")
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation = "The Weight Data is invalid.";
                result = CheckAdditionalHealthWhenWeightIsInvalid(result);

                return result;
            }

            // This first check assigns rather than appends, starting HealthDetails and, on
            // failure, StatusExplanation; every later check appends with +=.
            if (!CheckIndicatorDataErrorDescription())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation = "Indicator Data Error" + Environment.NewLine;
                result.HealthDetails = "Indicator Data Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails = "No Scale Data Errors" + Environment.NewLine;
            }

            // The checks are independent, so several failures build up one line each while the
            // headline stays FAILED.
            if (!CheckSnapshotIsValid())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Snapshot is Not Valid" + Environment.NewLine;
                result.HealthDetails += "Snapshot is Not Valid" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Snapshot is Valid" + Environment.NewLine;
            }

            if (!CheckDiagnosticDataErrorStatus())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Diagnostic Data is Not Valid" + Environment.NewLine;
                result.HealthDetails += "Diagnostic Data is Not Valid" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "No Diagnostic Data Errors" + Environment.NewLine;
            }

            // Overload, underload and fork level are read only from marker runs in the weight
            // display string: five carets, five underscores and six tildes respectively.
            if (!CheckOverloadStatus())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Overload Status Error" + Environment.NewLine;
                result.HealthDetails += "Overload Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "No Overload Error" + Environment.NewLine;
            }

            if (!CheckUnderloadStatus())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Underload Status Error" + Environment.NewLine;
                result.HealthDetails += "Underload Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "No Underload Error" + Environment.NewLine;
            }

            if (!CheckForkLevelStatus())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Fork Level Status Error" + Environment.NewLine;
                result.HealthDetails += "Fork Level Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "No Fork Level Error" + Environment.NewLine;
            }

            if (!CheckPowerSupplyStatus())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Power Supply Status Error" + Environment.NewLine;
                result.HealthDetails += "Power Supply Status Error" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Power Supply is Healthy" + Environment.NewLine;
            }

            if (!CheckLoadCell1Status())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Load Cell 1 Does Not Look Healthy" + Environment.NewLine;
                result.HealthDetails += "Load Cell 1 Does Not Look Healthy" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Load Cell 1 is Healthy" + Environment.NewLine;
            }

            if (!CheckLoadCell2Status())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: FAILED";
                result.StatusExplanation += "Load Cell 2 Does Not Look Healthy" + Environment.NewLine;
                result.HealthDetails += "Load Cell 2 Does Not Look Healthy" + Environment.NewLine;
            }
            else
            {
                result.HealthDetails += "Load Cell 2 is Healthy" + Environment.NewLine;
            }

            // When no failure line was appended, the explanation becomes a single pass sentence
            // before the mV lines are added.
            if (result.StatusExplanation.Length == 0)
            {
                result.StatusExplanation = "All Health Checks Passed.";
            }

            // Uses the current diagnostic values formatted to two decimals, e.g. 1.2345 shows as
            // 1.23 mV.
            result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 1: {0:F2} mV", m_diagnosticData.CellOneRawMilliVoltValue);
            result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 2: {0:F2} mV", m_diagnosticData.CellTwoRawMilliVoltValue);

            return result;
        }

        /// <summary>
        /// Compares the current weight reading with the target band, then adds load-cell mV
        /// findings and the pre-test weight check. The result starts as passed, with a success
        /// sentence built from the display string, and is rewritten for each failure found.
        /// </summary>
        public CLSHealthResult IsSingleWeightCheckOk()
        {
            CLSHealthResult result = new CLSHealthResult
            {
                IsDeviceHealthOk = true,
                StatusDescription = "Single Weight Check Status: PASSED",
                StatusExplanation = String.Format("The weight of {0} {1} was within the range of +/- {2}%.", m_indicatorData.WeightDisplayString.Trim(), m_indicatorData.Units, GetMaxSingleWeightCheckPercentage())
            };

            if (!CheckSingleWeight())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: Single Weight Check FAILED";
                // Marker runs, or any string containing Invalid, take this branch;
                // GetInvalidWeightDetail adds an Overload or Underload suffix where one of its
                // markers is present.
                if (m_indicatorData.WeightDisplayString.Contains("~~~~~") ||
                    m_indicatorData.WeightDisplayString.Contains("^^^^^") ||
                    m_indicatorData.WeightDisplayString.Contains("_____") ||
                    m_indicatorData.WeightDisplayString.Contains("Invalid"))
                {
                    result.StatusExplanation = "The weight is invalid." + GetInvalidWeightDetail();
                }
                else if (m_indicatorData.WeightDisplayString == "Invalid")
                {
                    result.StatusExplanation = "The weight is invalid.";
                }
                else
                {
                    // The band is recomputed for the message with the same getters
                    // CheckSingleWeight uses, so the printed limits match the test; a target of 50
                    // with fallbacks prints 47.5 to 52.5.
                    double min = Convert.ToDouble(m_targetWeight * GetMinSingleWeightCheckPercentage());
                    double max = Convert.ToDouble(m_targetWeight * GetMaxSingleWeightCheckPercentage());
                    result.StatusExplanation = String.Format("The weight of {0} {1} is not within the range of +/- {2}%"
                        + " (Range is {3} {4} to {5} {6}.).", m_indicatorData.WeightDisplayString.Trim(), m_indicatorData.Units,
                        GetMaxSingleWeightCheckPercentage(), min, m_indicatorData.Units, max, m_indicatorData.Units);
                }
            }
            // As in the corner check, an mV fault appends its lines and changes the headline, but
            // IsDeviceHealthOk keeps its value.
            if (!AddLoadCellMvInfo(result))
            {
                result.StatusDescription = "Scale Status: Single Weight Check FAILED";
            }
            
            // Same guard as in the corner check: a too-heavy pre-test reading fails the check even
            // when the weight itself was in range.
            if (m_indicatorData.WeightDisplayString != "Invalid" &&
                    !m_indicatorData.WeightDisplayString.Contains("~~~~~") &&
                    !m_indicatorData.WeightDisplayString.Contains("^^^^^") &&
                    !m_indicatorData.WeightDisplayString.Contains("_____") &&
                     IsPreTestWeightTooHeavy())
            {
                result.IsDeviceHealthOk = false;
                result.StatusDescription = "Scale Status: Single Weight Check FAILED";
                result.StatusExplanation += Environment.NewLine + String.Format("The pre-test weight was too heavy. ({0} {1} > {2} {3})", m_preTestIndicatorData.WeightDisplayString.Trim(),
                    m_preTestIndicatorData.Units, GetMaxForkEmptyWeight(), m_preTestIndicatorData.Units);
            }
            return result;
        }

        /// <summary>
        /// Checks each cell's current raw mV against a window that runs from its pre-test value up
        /// to that value plus the mV the target weight should add, appending one line per cell to
        /// StatusExplanation. Returns false when either cell is outside its window; callers decide
        /// what that means for the result.
        /// </summary>
        private bool AddLoadCellMvInfo(CLSHealthResult result)
        {
            bool mVOk = true;
            // The pre-test reading is the lower bound: a loaded cell reading below its unloaded
            // value counts as too low.
            double minCellMv1 = m_preTestDiagnosticData.CellOneRawMilliVoltValue;
            double minCellMv2 = m_preTestDiagnosticData.CellTwoRawMilliVoltValue;

            // Upper bound from CalculateMaxMv; e.g. a pre-test value of 1.0 mV, a target of 667
            // and 667 lbs per mV give a maximum of 2.0 mV.
            double maxCellMv1 = CalculateMaxMv(minCellMv1, Convert.ToDouble(m_targetWeight), Convert.ToDouble(Settings.Default.lbsPerMV));
            double maxCellMv2 = CalculateMaxMv(minCellMv2, Convert.ToDouble(m_targetWeight), Convert.ToDouble(Settings.Default.lbsPerMV));

            // Too low is tested first, and the else-if chain reports at most one finding per cell.
            if (m_diagnosticData.CellOneRawMilliVoltValue < minCellMv1)
            {
                mVOk = false;
                result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 1 is Too Low. ({0:F2} mV, minimum is {1:F4} mV)", 
                    m_diagnosticData.CellOneRawMilliVoltValue, minCellMv1);
            }
            else if (m_diagnosticData.CellOneRawMilliVoltValue > maxCellMv1)
            {
                mVOk = false;
                result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 1 is Too High. ({0:F2} mV, maximum is {1:F4} mV)", 
                    m_diagnosticData.CellOneRawMilliVoltValue, maxCellMv1);
            }
            else
            {
                result.StatusExplanation += Environment.NewLine + "Load Cell 1 is Healthy.";
            }

            if (m_diagnosticData.CellTwoRawMilliVoltValue < minCellMv2)
            {
                mVOk = false;
                result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 2 is Too Low. ({0:F2} mV, minimum is {1:F4} mV)", 
                    m_diagnosticData.CellTwoRawMilliVoltValue, minCellMv2);
            }
            else if (m_diagnosticData.CellTwoRawMilliVoltValue > maxCellMv2)
            {
                mVOk = false;
                result.StatusExplanation += Environment.NewLine + String.Format("Load Cell 2 is Too High. ({0:F2} mV, maximum is {1:F4} mV)", 
                    m_diagnosticData.CellTwoRawMilliVoltValue, maxCellMv2);
            }
            else
            {
                result.StatusExplanation += Environment.NewLine + "Load Cell 2 is Healthy.";
            }
            return mVOk;
        }

        /// <summary>
        /// Adds the mV the weight should produce to the unloaded output: raw + weight / lbsPerMv,
        /// e.g. 0.5 + 1334 / 667 = 2.5. With a lbsPerMv of zero and a positive weight, the double
        /// division gives infinity, so no reading exceeds the bound.
        /// </summary>
        private static double CalculateMaxMv(double lcRawMvOutput, double weight, double lbsPerMv)
        {
            return lcRawMvOutput + (weight / lbsPerMv);
        }

        /// <summary>
        /// Advances the shared corner counter, then parses the current weight, stores it in slot
        /// counter minus one, and reports whether it lies in the target band. The counter moves
        /// even for an undisplayable reading, which returns before storing, so that slot keeps its
        /// earlier value.
        /// </summary>
        private bool CheckCornerWeight()
        {
            CLSHealthResult.CornerWeightsTested += 1;
            // Four carets also match any five-caret overload marker.
            if (m_indicatorData.WeightDisplayString == "Invalid" ||
                m_indicatorData.WeightDisplayString.Contains("^^^^") ||
                m_indicatorData.WeightDisplayString.Contains("~~~~~") ||
                m_indicatorData.WeightDisplayString.Contains("_____"))
            {
                return false;
            }
            double weight = Convert.ToDouble(m_indicatorData.WeightDisplayString);
            double min = Convert.ToDouble(m_targetWeight * MINIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE);
            double max = Convert.ToDouble(m_targetWeight * MAXIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE);
            // The first call fills index 0 and the fourth index 3, which IsCornerWeightCheckOk
            // reports as corners A and D.
            CLSHealthResult.CornerTestWeights[CLSHealthResult.CornerWeightsTested - 1] = weight;

            if (weight < min || weight > max)
            {
                return false;
            }
            return true;
        }

        private bool CheckDiagnosticDataErrorStatus()
        {
            return !m_diagnosticData.IsError;
        }

        /// <summary>
        /// Six tildes in the weight display string count as a fork-level fault; shorter tilde runs
        /// pass this test.
        /// </summary>
        private bool CheckForkLevelStatus()
        {
            return !m_indicatorData.WeightDisplayString.Contains("~~~~~~");
        }

        /// <summary>
        /// Only the exact text No Error passes; any other description fails.
        /// </summary>
        private bool CheckIndicatorDataErrorDescription()
        {
            return m_indicatorData.DiagnosticStatusDescription == "No Error";
        }

        /// <summary>
        /// The raw mV must lie inclusively between the minimum and maximum limits, 0 to 7.5 with
        /// the fallbacks; any exception inside the try yields false.
        /// </summary>
        private bool CheckLoadCell1Status()
        {
            try
            {
                double cell1 = Convert.ToDouble(m_diagnosticData.CellOneRawMilliVoltValue);

                return (((cell1 >= GetMinLoadCellMv()) && (cell1 <= GetMaxLoadCellMv())));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same inclusive window as CheckLoadCell1Status, applied to the second cell's
        /// CellTwoRawMilliVolt value.
        /// </summary>
        private bool CheckLoadCell2Status()
        {
            try
            {
                double cell2 = Convert.ToDouble(m_diagnosticData.CellTwoRawMilliVolt);

                return (((cell2 >= GetMinLoadCellMv()) && (cell2 <= GetMaxLoadCellMv())));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a sentence, not a flag: the absolute gap between the two weights is compared
        /// with the A-to-B limit, and a gap exactly equal to the limit still reads as good.
        /// </summary>
        private static string CheckMaximumCornerDifference(double cornerTestWeight, double p1)
        {
            if (Math.Abs(cornerTestWeight - p1) > GetMaxCornerDifferenceAtoB())
            {
                return String.Format("The values are not good. Not within {0} lbs.", GetMaxCornerDifferenceAtoB());
            }
            return String.Format("The values are good. Within {0} lbs.", GetMaxCornerDifferenceAtoB());
        }

        /// <summary>
        /// Five carets anywhere in the weight display string mark an overload.
        /// </summary>
        private bool CheckOverloadStatus()
        {
            return !m_indicatorData.WeightDisplayString.Contains("^^^^^");
        }

        /// <summary>
        /// Classifies the parsed pitch into three bands, testing the outer failure limits first so
        /// a value beyond them is never reported as a warning. With fallbacks, 1.5 passes, -3 warns
        /// and 7.5 fails, and a value exactly on a limit falls on the inner side.
        /// </summary>
        private CLSHealthResult.PitchAndRollResult CheckPitch()
        {
            double pitch = Convert.ToDouble(m_indicatorData.PitchDisplayString);
            double maxAngle = GetMaxPitchAngle();
            double minAngle = GetMinPitchAngle();
            double warningLowerLimit = GetWarningLowPitchAngle();
            double warningHigherLimit = GetWarningHighPitchAngle();

            if (pitch < minAngle || pitch > maxAngle)
            {
                m_pitchResult = CLSHealthResult.PitchAndRollResult.Failed;
            }
            else if (pitch < warningLowerLimit || pitch > warningHigherLimit)
            {
                m_pitchResult = CLSHealthResult.PitchAndRollResult.Warning;
            }
            else
            {
                m_pitchResult = CLSHealthResult.PitchAndRollResult.Passed;
            }
            return m_pitchResult;
        }

        /// <summary>
        /// Exact, case-sensitive match on OK; any other text is a fault.
        /// </summary>
        private bool CheckPowerSupplyStatus()
        {
            return m_diagnosticData.PowerSupplyStatus == "OK";
        }

        /// <summary>
        /// Same three-band logic as CheckPitch with the roll limits: the fallbacks give a pass
        /// within 2 degrees either way, a warning up to 3 and a failure beyond.
        /// </summary>
        private CLSHealthResult.PitchAndRollResult CheckRoll()
        {
            double roll = Convert.ToDouble(m_indicatorData.RollDisplayString);
            double maxAngle = GetMaxRollAngle();
            double minAngle = GetMinRollAngle();
            double warningLowerLimit = GetWarningLowRollAngle();
            double warningHigherLimit = GetWarningHighRollAngle();
            if (roll < minAngle || roll > maxAngle)
            {
                m_rollResult = CLSHealthResult.PitchAndRollResult.Failed;
            }
            else if (roll < warningLowerLimit || roll > warningHigherLimit)
            {
                m_rollResult = CLSHealthResult.PitchAndRollResult.Warning;
            }
            else
            {
                m_rollResult = CLSHealthResult.PitchAndRollResult.Passed;
            }
            return m_rollResult;
        }

        /// <summary>
        /// False for undisplayable readings; otherwise the parsed weight must lie inclusively in
        /// the band, so with a target of 100 and fallbacks both 95 and 105 pass.
        /// </summary>
        private bool CheckSingleWeight()
        {
            if (m_indicatorData.WeightDisplayString == "Invalid" ||
                m_indicatorData.WeightDisplayString.Contains("~~~~") ||
                m_indicatorData.WeightDisplayString.Contains("^^^^") ||
                m_indicatorData.WeightDisplayString.Contains("_____"))
            {
                return false;
            }

            double weight = Convert.ToDouble(m_indicatorData.WeightDisplayString);
            double min = Convert.ToDouble(m_targetWeight * GetMinSingleWeightCheckPercentage());
            double max = Convert.ToDouble(m_targetWeight * GetMaxSingleWeightCheckPercentage());

            return ((weight >= min) && (weight <= max));
        }

        private bool CheckSnapshotIsValid()
        {
            return m_snapshotData.IsValid;
        }

        /// <summary>
        /// Five underscores in the weight display string mark an underload.
        /// </summary>
        private bool CheckUnderloadStatus()
        {
            return !m_indicatorData.WeightDisplayString.Contains("_____");
        }

        /// <summary>
        /// Overload is tested first, so a string with both markers reports Overload; a string with
        /// neither adds nothing.
        /// </summary>
        private string GetInvalidWeightDetail()
        {
            if (m_indicatorData.WeightDisplayString.Contains("^^^^^"))
            {
                return " (Overload)";
            }

            if (m_indicatorData.WeightDisplayString.Contains("_____"))
            {
                return " (Underload)";
            }
            return "";
        }

        /// <summary>
        /// Each getter from here down follows one pattern: read the named application setting and,
        /// if that read throws, return the matching class constant.
        /// </summary>
        private double GetLbsPerMv()
        {
            try
            {
                return Settings.Default.lbsPerMV;
            }
            catch (Exception)
            {
                return LBS_PER_MV;
            }
        }

        /// <summary>
        /// Static so that the static CheckMaximumCornerDifference can call it.
        /// </summary>
        private static double GetMaxCornerDifferenceAtoB()
        {
            try
            {
                return Settings.Default.maximumCornerDifferenceAB;
            }
            catch (Exception)
            {
                return MAXIMUM_CORNER_DIFFERENCE;
            }
        }

        private double GetMaxCornerDifferenceCtoD()
        {
            try
            {
                return Settings.Default.maximumCornerDifferenceCD;
            }
            catch (Exception)
            {
                return MAXIMUM_CORNER_DIFFERENCE;
            }
        }

        private double GetMaxCornerWeightCheckPercentage()
        {
            try
            {
                return Settings.Default.maximumCornerWeightCheckPercent;
            }
            catch (Exception)
            {
                return MAXIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE;
            }
        }

        private static double GetMaxForkEmptyWeight()
        {
            try
            {
                return Settings.Default.maximumForkEmptyWeight;
            }
            catch (Exception)
            {
                return MAXIMUM_FORK_EMPTY_WEIGHT;
            }
        }

        /// <summary>
        /// Upper end of the inclusive window used by both load-cell status checks.
        /// </summary>
        private static double GetMaxLoadCellMv()
        {
            try
            {
                return Settings.Default.maximumLoadCellMV;
            }
            catch (Exception)
            {
                return MAXIMUM_LOAD_CELL_MV;
            }
        }

        /// <summary>
        /// Also quoted in the pitch messages as the +/- range for pass and fail.
        /// </summary>
        private static double GetMaxPitchAngle()
        {
            try
            {
                return Settings.Default.maximumPitchAngle;
            }
            catch (Exception)
            {
                return MAXIMUM_PITCH_ANGLE;
            }
        }

        private static double GetMaxRollAngle()
        {
            try
            {
                return Settings.Default.maximumRollAngle;
            }
            catch (Exception)
            {
                return MAXIMUM_ROLL_ANGLE;
            }
        }

        private static double GetMaxSingleWeightCheckPercentage()
        {
            try
            {
                return Settings.Default.maximumSingleWeightCheckPercent;
            }
            catch (Exception)
            {
                return MAXIMUM_SINGLE_WEIGHT_CHECK_PERCENTAGE;
            }
        }

        private static double GetMinCornerWeightCheckPercentage()
        {
            try
            {
                return Settings.Default.minimumCornerWeightCheckPercent;
            }
            catch (Exception)
            {
                return MINIMUM_CORNER_WEIGHT_CHECK_PERCENTAGE;
            }
        }

        private static double GetMinLoadCellMv()
        {
            try
            {
                return Settings.Default.minimumLoadCellMV;
            }
            catch (Exception)
            {
                return MINIMUM_LOAD_CELL_MV;
            }
        }

        private static double GetMinPitchAngle()
        {
            try
            {
                return Settings.Default.minimumPitchAngle;
            }
            catch (Exception)
            {
                return MINIMUM_PITCH_ANGLE;
            }
        }

        private static double GetMinRollAngle()
        {
            try
            {
                return Settings.Default.minimumRollAngle;
            }
            catch (Exception)
            {
                return MINIMUM_ROLL_ANGLE;
            }
        }

        private static double GetMinSingleWeightCheckPercentage()
        {
            try
            {
                return Settings.Default.minimumSingleWeightCheckPercent;
            }
            catch (Exception)
            {
                return MINIMUM_SINGLE_WEIGHT_CHECK_PERCENTAGE;
            }
        }

        /// <summary>
        /// Upper warning edge in CheckPitch, also quoted in the pitch warning message.
        /// </summary>
        private static double GetWarningHighPitchAngle()
        {
            try
            {
                return Settings.Default.warningHighPitchAngle;
            }
            catch (Exception)
            {
                return WARNING_HIGH_PITCH_ANGLE;
            }
        }

        private static double GetWarningHighRollAngle()
        {
            try
            {
                return Settings.Default.warningHighRollAngle;
            }
            catch (Exception)
            {
                return WARNING_HIGH_ROLL_ANGLE;
            }
        }

        private static double GetWarningLowPitchAngle()
        {
            try
            {
                return Settings.Default.warningLowPitchAngle;
            }
            catch (Exception)
            {
                return WARNING_LOW_PITCH_ANGLE;
            }
        }

        private static double GetWarningLowRollAngle()
        {
            try
            {
                return Settings.Default.warningLowRollAngle;
            }
            catch (Exception)
            {
                return WARNING_LOW_ROLL_ANGLE;
            }
        }

        /// <summary>
        /// Parses the pre-test display string and compares it with the empty-fork limit; a value
        /// exactly at the limit is not too heavy, so 5.0 passes and 5.1 fails against 5. This
        /// string gets no marker check, so it must be numeric.
        /// </summary>
        private bool IsPreTestWeightTooHeavy()
        {
            double preTestWeight = Convert.ToDouble(m_preTestIndicatorData.WeightDisplayString);
            if (preTestWeight > GetMaxForkEmptyWeight())
            {
                return true;
            }
            return false;
        }
    }
}
