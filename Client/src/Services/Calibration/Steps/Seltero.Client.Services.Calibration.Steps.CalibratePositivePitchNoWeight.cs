/*
 * Runs the two-point step that records the empty forks tilted forward. Input is accepted only when
 * pitch lies between 0.9° and 3.5° and roll lies within ±0.4°. A CalibratePitchForwardNoWeight
 * request is then made, and a valid reply moves on to the backward-tilt no-weight step. The
 * constructor builds the view data through Initialize using the same constants. Previous goes back
 * to the rezero step without sending a command.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibratePositivePitchNoWeight : CalibrationStepBase
    {
        /// <summary>
        /// The window lies entirely above zero. The instructed +3° sits inside it, whereas a level
        /// fork at 0° or a reading of 0.5° fails the check.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 3.5;
        private const double PITCH_MIN_ANGLE = 0.9;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Remove all calibration weights and devices from both forks. Pitch forks forward to roughly +3°.";

        public CalibratePositivePitchNoWeight(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        /// <summary>
        /// Uses the same limits as IsInputDataValid, so a reading rated in range here will also
        /// pass validation, provided roll is in range too.
        /// </summary>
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
            // Invalid angles leave the step unchanged and no command is sent.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Blocks until the scale replies. A reply rejected by IsValidCommandResponse keeps the
            // operator on this step.
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.CalibratePitchForwardNoWeight).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                this.StepTransition(StepType.CalibrateNegativePitchNoWeight, this);
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.ReZeroScale, this);
        }

        private void Initialize()
        {
            // The weight position is ForkEmpty, matching the instruction to clear the forks.
            // CalWeightValidate is off because only the angles are checked.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = false,
                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),
                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),
                UserInstruction = USER_INSTRUCTION,
                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkEmpty = true },
            };
        }

        /// <summary>
        /// Pitch is validated only when roll has already passed. The method returns the combined
        /// result.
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
