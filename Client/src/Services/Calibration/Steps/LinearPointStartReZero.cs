/*
 * Starts linear calibration. When a pallet is on the fork and pitch and roll are both within -0.4
 * to 0.4, it tells the device pitch-error work is done, re-zeros the scale, and moves to the first
 * linear weight point. The same four constants drive the angle status, the minimum and maximum
 * shown in the view, and the input check, so changing one constant changes all three. Any failed
 * check or command leaves the user on this step.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class LinearPointStartReZero : CalibrationStepBase
    {
        const double PITCH_MAX_ANGLE = 0.4;

        const double PITCH_MIN_ANGLE = -0.4;

        const double ROLL_MAX_ANGLE = 0.4;

        const double ROLL_MIN_ANGLE = -0.4;

        const string USER_INSTRUCTION = "Linear calibration can be performed with up to 5 weigh points, where each weight value must be larger than the previous unit. Place pallet on fork.";

        public LinearPointStartReZero(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public LinearPointStartReZero(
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
            // GetRangeStatus compares the nullable pitch against -0.4 and 0.4.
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

            // PitchErrorDone must be accepted before ReZero is sent; if it is rejected, the
            // re-zero is not attempted.
            var commandResponse = CommandDispatcher.RequestCommandValueAsync(CommandType.PitchErrorDone).GetAwaiter().GetResult();

            if (!IsValidCommandResponse(commandResponse))
            {
                return;
            }

            commandResponse = CommandDispatcher.RequestCommandValueAsync(CommandType.ReZero).GetAwaiter().GetResult();

            // If ReZero is rejected, PitchErrorDone has already been sent and the step does not
            // advance.
            if (IsValidCommandResponse(commandResponse))
            {
                StepTransition(StepType.CalibrateLinearPointOne, this);
            }
        }

        /// <summary>
        /// Previous sends no command to the device.
        /// </summary>
        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrationProcessSelection, this);
        }

        void Initialize()
        {
            // Sets the LinearPoint title, turns on pitch and roll validation, and marks the weight
            // position as a pallet on the fork.
            CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.LinearPoint,
                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),
                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),
                UserInstruction = USER_INSTRUCTION,
                CalibrationWeightPosition = new CalibrationWeightPosition
                {
                    Pallet = true
                }
            };
        }

        bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll is checked first, and pitch is checked only when roll passes: a roll of 0.5
            // fails at once whatever the pitch is.
            var isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);

            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
