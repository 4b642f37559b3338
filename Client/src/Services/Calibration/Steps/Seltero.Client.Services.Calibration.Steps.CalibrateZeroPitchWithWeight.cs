/*
 * Runs the two-point step that records the loaded forks held level. Input is accepted only when
 * pitch and roll are both within ±0.4°. A CalibrateWeightZeroAngle request follows, and a valid
 * reply moves on to the forward-tilt step with weight. The constructor fills the view data through
 * Initialize with the same limits and a pallet-with-weight position. Previous goes back to the
 * backward-tilt no-weight step without sending a command.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateZeroPitchWithWeight : CalibrationStepBase
    {
        /// <summary>
        /// The level window is narrow. A pitch of 0.3° is accepted, while -0.5° is rejected even
        /// though the instruction only asks for "as close as possible" to zero.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 0.4;
        private const double PITCH_MIN_ANGLE = -0.4;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Place weight on a pallet and lift with forks. Adjust pitch and roll angles so both are as close as possible to 0°.";

        public CalibrateZeroPitchWithWeight(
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
        /// Applies the same limits that IsInputDataValid uses on Next, keeping the displayed status
        /// and the check consistent.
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
            // Out-of-range angles keep the step in place and send no command.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Blocks until the reply arrives. A rejected reply leaves the operator here so they
            // can press Next again.
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.CalibrateWeightZeroAngle).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                this.StepTransition(StepType.CalibratePositivePitchWithWeight, this);
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.CalibrateNegativePitchNoWeight, this);
        }

        private void Initialize()
        {
            // Only the angles are validated on Next, so CalWeightValidate is off. The pallet
            // position is preset as valid and shows the weight.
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
        /// Roll is validated first, and pitch only if roll passed. One flag returns the combined
        /// outcome.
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
