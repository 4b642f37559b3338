/*
 * Holds flags to increase, keep or reduce a value, plus a validity flag; each starts as false.
 */
namespace Client.Model.Calibration
{
    public class RangeStatus
    {
        public bool IncreaseValue { get; set; }
        public bool IsValid { get; set; }
        public bool MaintainValue { get; set; }
        public bool ReduceValue { get; set; }
    }
}
