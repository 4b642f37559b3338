/*
 * Holds the bindable state of one calibration screen as plain auto-properties, with no logic and
 * no change notification; nothing here checks one property or links it to another. The constructor
 * gives every string property an empty value, sets the title to TwoPoint, creates a fresh
 * CalibrationWeightPosition and enables Next and Previous. Every other flag starts false and every
 * nullable weight starts null.
 */
namespace Client.ViewModel.Calibration
{
    using Client.Model.Calibration;

    public class CalibrationViewModelData
    {
        public CalibrationViewModelData()
        {
            this.CalibrationViewTitle = CalibrationViewTitle.TwoPoint;
            this.CalWeightMaximum = string.Empty;
            // Empty rather than null, so anything that reads these strings gets "" until a caller
            // sets them.
            this.CalWeightMinimum = string.Empty;
            this.Lc1Trim = string.Empty;
            this.Lc2Trim = string.Empty;
            this.PitchAngle = string.Empty;
            this.PitchAngleMaximum = string.Empty;
            this.PitchAngleMinimum = string.Empty;
            this.RollAngle = string.Empty;
            this.RollAngleMaximum = string.Empty;
            this.RollAngleMinimum = string.Empty;
            this.SerialNumber = string.Empty;
            this.UserInstruction = string.Empty;

            // A new position object for each instance, so this property is not null after
            // construction unless it is reassigned.
            this.CalibrationWeightPosition = new CalibrationWeightPosition();

            // Next and Previous start enabled and Skip and Finish disabled. The visibility, active
            // and validity flags are left at their default of false.
            this.CanProcessNext = true;
            this.CanProcessPrevious = true;
            this.CanProcessSkip = false;
            this.CanProcessFinish = false;

            this.LinearWeightLabel = string.Empty;
            this.LinearWeightOneDisplay = string.Empty;
            this.LinearWeightTwoDisplay = string.Empty;
            this.LinearWeightThreeDisplay = string.Empty;
            this.LinearWeightFourDisplay = string.Empty;
            this.LinearWeightFiveDisplay = string.Empty;
        }

        public CalibrationViewTitle CalibrationViewTitle { get; set; }

        public CalibrationWeightPosition CalibrationWeightPosition { get; set; }

        public string CalWeightMaximum { get; set; }

        public string CalWeightMinimum { get; set; }

        /// <summary>
        /// This flag, like the other *Validate flags, is never set in this class, so each one stays
        /// false until a caller sets it.
        /// </summary>
        public bool CalWeightValidate { get; set; }

        public bool CanProcessFinish { get; set; }

        public bool CanProcessNext { get; set; }

        public bool CanProcessPrevious { get; set; }

        public bool CanProcessSkip { get; set; }

        public bool IsLinearPointSelectionEnabled { get; set; }

        public bool IsLinearPointSelectionVisible { get; set; }

        public bool IsLinearPointWeightDataValid { get; set; }

        public bool IsLinearWeightFiveActive { get; set; }

        public bool IsLinearWeightFourActive { get; set; }

        public bool IsLinearWeightInputVisible { get; set; }

        public bool IsLinearWeightOneActive { get; set; }

        public bool IsLinearWeightThreeActive { get; set; }

        public bool IsLinearWeightTwoActive { get; set; }

        public bool IsReZeroSelectionVisible { get; set; }

        public bool IsReZeroVisible { get; set; }

        public bool IsSpiritLevelVisible { get; set; }

        public bool IsTwoPointSelectionVisible { get; set; }

        /// <summary>
        /// Trim values are held as text; Lc1TrimValidate and Lc2TrimValidate sit beside them as
        /// separate flags.
        /// </summary>
        public string Lc1Trim { get; set; }

        public bool Lc1TrimValidate { get; set; }

        public string Lc2Trim { get; set; }

        public bool Lc2TrimValidate { get; set; }

        /// <summary>
        /// The numeric weights are nullable and start null. Each of the five points also has a
        /// Display string and an Is...Active flag, and both are set independently of the number.
        /// </summary>
        public double? LinearWeight { get; set; }

        public double? LinearWeightFive { get; set; }

        public string LinearWeightFiveDisplay { get; set; }

        public double? LinearWeightFour { get; set; }

        public string LinearWeightFourDisplay { get; set; }

        public string LinearWeightLabel { get; set; }

        public double? LinearWeightOne { get; set; }

        public string LinearWeightOneDisplay { get; set; }

        public double? LinearWeightThree { get; set; }

        public string LinearWeightThreeDisplay { get; set; }

        public double? LinearWeightTwo { get; set; }

        public string LinearWeightTwoDisplay { get; set; }

        public string PitchAngle { get; set; }

        public string PitchAngleMaximum { get; set; }

        public string PitchAngleMinimum { get; set; }

        public bool PitchAngleValidate { get; set; }

        public string RollAngle { get; set; }

        public string RollAngleMaximum { get; set; }

        public string RollAngleMinimum { get; set; }

        public bool RollAngleValidate { get; set; }

        public string SerialNumber { get; set; }

        public bool SerialNumberValidate { get; set; }

        public string UserInstruction { get; set; }
    }
}
