/*
 * Calibration step that re-zeros the scale with empty forks once pitch and roll are both within
 * -0.4 to 0.4. After the device accepts ReZero, the next step depends on the device type that the
 * calibration engine reports. Previous leads back to the trim values display. The only constructor
 * takes the previous step.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.Enums;
using Core.IO;

namespace Client.Services.Calibration.Steps
{
    public class ReZeroScale : CalibrationStepBase
    {
        const double PITCH_MAX_ANGLE = 0.4;

        const double PITCH_MIN_ANGLE = -0.4;

        const double ROLL_MAX_ANGLE = 0.4;

        const double ROLL_MIN_ANGLE = -0.4;

        const string USER_INSTRUCTION = "Remove all calibration weights and devices from both forks. Adjust pitch and roll angles so both are as close as possible to 0°.";

        public ReZeroScale(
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
            // The same limits are used for the status, for the view's minimum and maximum, and for
            // IsInputDataValid.
            return GetRangeStatus(pitch, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
        }

        public override AngleStatus GetRollAngleStatus(double? roll)
        {
            return GetRangeStatus(roll, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // ReZero is sent only after both angles pass IsInputDataValid.
            var commandResponse = CommandDispatcher.RequestCommandValueAsync(Core.Model.CommandType.ReZero).GetAwaiter().GetResult();

            if (!IsValidCommandResponse(commandResponse))
            {
                return;
            }

            // A Gray JBox goes on to calibrate positive pitch with no weight; every other type goes
            // to the end of the Red JBox two-point calibration.
            var nextStepType = CalibrationEngine.GetDeviceType().Equals(DeviceType.GrayJBox)
                ? StepType.CalibratePositivePitchNoWeight
                : StepType.EndOfRedJBoxTwoPointCalibration;

            // Nothing moves on if ReZero was rejected, because the method has already returned.
            StepTransition(nextStepType, this);
        }

        public override void ProcessPrevious()
        {
            // Previous leads back to DisplayTrimValues, not to process selection, and sends no
            // command.
            StepTransition(StepType.DisplayTrimValues, this);
        }

        void Initialize()
        {
            // No title is set here. IsValid and ForkEmpty set the weight position to empty forks,
            // which matches the instruction.
            CalibrationViewModelData = new CalibrationViewModelData
            {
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
            // Pitch is validated only when roll passes.
            var isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);

            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
