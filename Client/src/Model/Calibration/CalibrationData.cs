/*
 * Holds calibration values, each nullable so that "not set" can be told apart from zero, and
 * compares two sets field by field.
 */
namespace Client.Model.Calibration
{
    public class CalibrationData
    {
        public double? PitchAngle { get; set; }
        public double? RollAngle { get; set; }
        public int? SerialNumber { get; set; }
        public double? SpanWeight { get; set; }
        public double? LinearWeight { get; set; }

        /// <summary>
        /// Nullable&lt;T&gt;.Equals treats two nulls as equal and null against a value as unequal,
        /// and it compares doubles exactly. A null argument throws on data.LinearWeight.
        /// </summary>
        public bool IsEqual(CalibrationData data)
        {
            return LinearWeight.Equals(data.LinearWeight)
                   && PitchAngle.Equals(data.PitchAngle)
                   && RollAngle.Equals(data.RollAngle)
                   && SerialNumber.Equals(data.SerialNumber)
                   && SpanWeight.Equals(data.SpanWeight);
        }
    }
}
