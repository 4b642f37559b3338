/*
 * Holds the outcome of a scale health check: a pass flag plus detail, status and explanation text,
 * which all start as empty strings. Fixed status strings and a three-level pitch-and-roll outcome
 * are there for callers to fill these fields. The corner weights and the count tested are static,
 * so every instance shares one copy.
 */
namespace ScaleTest.CLSTests
{
    public class CLSHealthResult
    {
        public enum PitchAndRollResult
        {
            Passed,
            Warning,
            Failed
        };

        /// <summary>
        /// Fixed at four entries, all zero until set; being static, the values outlive any single
        /// result.
        /// </summary>
        public static double[] CornerTestWeights = new double[4];

        public const string STATUS_INVALID = "Invalid";
        public const string ANGLE_STATUS_PASSED = "Pitch and Roll Status: PASSED";
        public const string ANGLE_STATUS_FAILED = "Pitch and Roll Status: FAILED";
        public const string ANGLE_STATUS_WARNING = "Pitch and Roll Status: WARNING";
        public const string DEVICE_STATUS_PASSED = "Scale Status: PASSED";
        public const string SINGLE_WEIGHT_CHECK_STATUS_PASSED = "Single Weight Check Status: PASSED";
        public const string CORNER_WEIGHT_CHECK_STATUS_PASSED = "Corner Weight Check Status: PASSED";

        public bool IsDeviceHealthOk
        {
            get;
            set;
        }

        public string HealthDetails
        {
            get;
            set;
        } = "";

        public string StatusDescription
        {
            get;
            set;
        } = "";

        public string StatusExplanation
        {
            get;
            set;
        } = "";

        public static int CornerWeightsTested;
    }
}
