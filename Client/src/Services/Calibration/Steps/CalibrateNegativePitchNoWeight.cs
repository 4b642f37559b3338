/*
 * Runs the backward pitch step with no weight: with the forks empty, the user tilts them back
 * until pitch sits between -5.5 and -0.9 with roll within ±0.4. Next checks both angles, sends the
 * backward pitch calibrate command and blocks until it replies. On a valid reply it moves to the
 * zero-pitch-with-weight step. Previous returns to the forward pitch no-weight step without
 * sending anything.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateNegativePitchNoWeight : CalibrationStepBase
    {
        /// <summary>
        /// The window lies wholly below level: the instruction's -5° sits inside it, while a level
        /// pitch of 0.0 is above the -0.9 maximum and counts as out of range.
        /// </summary>
        private const double PITCH_MAX_ANGLE = -0.9;
        private const double PITCH_MIN_ANGLE = -5.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;

        private const string USER_INSTRUCTION = "Remove all calibration weights and devices from both forks. Pitch forks backward to roughly -5°.";

        public CalibrateNegativePitchNoWeight(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
            base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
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
            // Angles outside the window stop here, before any command is sent.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Calibrate pitch negative
            string commandResult = CommandDispatcher.RequestCommandValueAsync(CommandType.CalibratePitchBackwardNoWeight).GetAwaiter().GetResult();

            // An invalid reply leaves the user on this step; pressing Next again resends the
            // command.
            if (IsValidCommandResponse(commandResult))
            {
                StepTransition(StepType.CalibrateZeroPitchWithWeight, this);
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibratePositivePitchNoWeight, this);
        }

        private void Initialize()
        {
            // CalWeightValidate is off and ForkEmpty is set, since this step measures with no
            // weight on the forks.
            CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = false,

                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),

                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),

                UserInstruction = USER_INSTRUCTION,

                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkEmpty = true }
            };
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll is tested first and pitch only if roll passed, so a roll of -0.6 fails even
            // with a pitch of -5.0.
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
