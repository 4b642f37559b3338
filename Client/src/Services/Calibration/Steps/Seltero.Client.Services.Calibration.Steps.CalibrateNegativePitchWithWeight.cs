/*
 * Runs the two-point step that records the loaded forks tilted backward. Input is accepted only
 * when pitch lies between -5.5° and -0.9° and roll lies within ±0.4°. A single
 * CalibratePitchBackwardWithWeight request is then made, and a valid reply moves to the
 * end-of-two-point screen. Initialize, called from the constructor, fills the view data with the
 * same limits and a pallet-with-weight position. Previous returns to the forward-tilt step without
 * sending anything.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateNegativePitchWithWeight : CalibrationStepBase
    {
        /// <summary>
        /// The pitch window is entirely negative. The instructed -5° falls inside it, while a level
        /// fork at 0°, or any reading above -0.9°, is rejected.
        /// </summary>
        private const double PITCH_MAX_ANGLE = -0.9;
        private const double PITCH_MIN_ANGLE = -5.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Place weight on a pallet and lift with forks. Pitch forks backward to roughly -5°.";

        public CalibrateNegativePitchWithWeight(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public override AngleStatus GetPitchAngleStatus(double? pitch)
        {
            return GetRangeStatus(pitch, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
        }

        public override AngleStatus GetRollAngleStatus(double? roll)
        {
            return GetRangeStatus(roll, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            // Out-of-range angles simply return, leaving the step in place with no command sent.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // GetAwaiter().GetResult() blocks the caller until the reply arrives. If the reply is
            // invalid, the step stays put so the operator can adjust the forks and press Next
            // again.
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.CalibratePitchBackwardWithWeight).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                this.StepTransition(StepType.EndOfTwoPointCalibration, this);
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.CalibratePositivePitchWithWeight, this);
        }

        private void Initialize()
        {
            // CalWeightValidate is off, and IsInputDataValid checks only the angles, so no weight
            // value is required here. The pallet position is preset to IsValid.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = false,
                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),
                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),
                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, Pallet = true, DisplayWeight = true },
                UserInstruction = USER_INSTRUCTION
            };
        }

        /// <summary>
        /// Roll is checked first, and pitch is validated only if roll passed, so a roll failure
        /// skips the pitch check entirely.
        /// </summary>
        private bool IsInputDataValid(CalibrationData inputData)
        {
            var rollAngleStatus = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (rollAngleStatus)
            {
                rollAngleStatus = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return rollAngleStatus;
        }
    }
}
