/*
 * Holds boolean flags for calibration weight positions: empty, pallet, fork one or two, and heel,
 * mid and toe placements, plus display and validity flags. Each flag starts as false.
 */
namespace Client.Model.Calibration
{
    public class CalibrationWeightPosition
    {
        public bool DisplayWeight { get; set; }
        public bool ForkEmpty { get; set; }
        public bool ForkOne { get; set; }
        public bool ForkOneHeel { get; set; }
        public bool ForkOneMid { get; set; }
        public bool ForkOneToe { get; set; }
        public bool ForkTwo { get; set; }
        public bool ForkTwoHeel { get; set; }
        public bool ForkTwoMid { get; set; }
        public bool ForkTwoToe { get; set; }
        public bool Heel { get; set; }
        public bool IsValid { get; set; }
        public bool Mid { get; set; }
        public bool Pallet { get; set; }
        public bool Toe { get; set; }
    }
}
