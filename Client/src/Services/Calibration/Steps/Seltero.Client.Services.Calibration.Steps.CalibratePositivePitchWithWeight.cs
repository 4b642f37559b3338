/*
 * Runs the two-point step that records the loaded forks tilted forward. Input is accepted only
 * when pitch lies between 0.9° and 3.5° and roll lies within ±0.4°. One
 * CalibratePitchForwardWithWeight request follows, and a valid reply leads to the backward-tilt
 * step with weight. The view data built by Initialize in the constructor shows the same limits and
 * a pallet-with-weight position. Previous returns to the level step with weight without sending a
 * command.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibratePositivePitchWithWeight : CalibrationStepBase
    {
        /// <summary>
        /// These are the same pitch and roll windows as the no-weight forward step. The instructed
        /// +3° lies inside, and a level reading of 0° is rejected.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 3.5;
        private const double PITCH_MIN_ANGLE = 0.9;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Place weight on a pallet and lift with forks. Pitch forks forward to roughly +3°.";

        public CalibratePositivePitchWithWeight(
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
        /// Rates the pitch reading against the same window that IsInputDataValid applies, so the
        /// display and the check agree.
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
            // When either angle is out of range, the step stays put and nothing reaches the scale.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // The call blocks until the reply arrives. The transition happens only for a reply
            // that IsValidCommandResponse accepts.
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.CalibratePitchForwardWithWeight).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                this.StepTransition(StepType.CalibrateNegativePitchWithWeight, this);
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.CalibrateZeroPitchWithWeight, this);
        }

        private void Initialize()
        {
            // CalWeightValidate is false, and only the angles are checked on Next, so no weight
            // value has to be entered here.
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
                UserInstruction = USER_INSTRUCTION,
            };
        }

        /// <summary>
        /// Roll is checked first, and pitch only if roll passed. The single flag carries the
        /// combined result.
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
