/*
 * Standalone re-zero calibration. It uses the same -0.4 to 0.4 limits and empty-fork instruction
 * as ReZeroScale, but sets the ReZero title and accepts either the previous step or the
 * calibration engine in its constructor. After ReZero is accepted it always ends at
 * EndOfReZeroCalibration, with no check of the device type. Previous returns to process selection.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;

namespace Client.Services.Calibration.Steps
{
    public class ReZeroScaleCalibration : CalibrationStepBase
    {
        const double PITCH_MAX_ANGLE = 0.4;

        const double PITCH_MIN_ANGLE = -0.4;

        const double ROLL_MAX_ANGLE = 0.4;

        const double ROLL_MIN_ANGLE = -0.4;

        const string USER_INSTRUCTION = "Remove all calibration weights and devices from both forks. Adjust pitch and roll angles so both are as close as possible to 0°.";

        public ReZeroScaleCalibration(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public ReZeroScaleCalibration(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationEngine calibrationEngine,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationEngine, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public override AngleStatus GetPitchAngleStatus(double? pitch)
        {
            // GetRangeStatus uses the same pitch limits that the view shows and that
            // IsInputDataValid checks.
            return GetRangeStatus(pitch, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
        }

        public override AngleStatus GetRollAngleStatus(double? roll)
        {
            // The roll limits are used the same way.
            return GetRangeStatus(roll, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            // When either angle is outside its range, no command is sent and the step stays.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Blocks until the device answers ReZero.
            var commandResponse = CommandDispatcher.RequestCommandValueAsync(Core.Model.CommandType.ReZero).GetAwaiter().GetResult();

            if (!IsValidCommandResponse(commandResponse))
            {
                return;
            }

            // Only an accepted ReZero reaches this transition.
            StepTransition(StepType.EndOfReZeroCalibration, this);
        }

        public override void ProcessPrevious()
        {
            // Previous sends no command to the device.
            StepTransition(StepType.CalibrationProcessSelection, this);
        }

        void Initialize()
        {
            // Sets the ReZero title, turns on pitch and roll validation, and marks the weight
            // position as valid with both forks empty.
            CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.ReZero,
                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),
                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),
                UserInstruction = USER_INSTRUCTION,
                CalibrationWeightPosition = new CalibrationWeightPosition
                {
                    IsValid = true,
                    ForkEmpty = true
                }
            };
        }

        bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll is checked before pitch; a failing roll skips the pitch check.
            var isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);

            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
