/*
 * Handles linear point two, where the user enters a test weight. The weight is checked against
 * point one's stored weight, then sent to the device followed by a calibrate command. Construction
 * builds the view data and, when the stored weights are readable, presets the input with point
 * two's weight and allows skipping if the device reports a nonzero count. Success or Skip leads to
 * point three, Previous to point one and Finish to the final re-zero; the last two send no
 * command.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateLinearPointTwo : CalibrationStepBase
    {
        private const string LINEAR_WEIGHT_LABEL = "Linear Weight 2:";
        /// <summary>
        /// Pitch passes from -1.5 to 1.5 and roll from -0.4 to 0.4, so roll -0.2 with pitch 1.2
        /// passes, while roll -0.6 does not.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 1.5;
        private const double PITCH_MIN_ANGLE = -1.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;

        private const string USER_INSTRUCTION = "Enter the test weight value for linear point 2. Place test weight on pallet.";

        public CalibrateLinearPointTwo(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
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

        public override void ProcessFinish()
        {
            StepTransition(StepType.LinearPointFinalReZero, this);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            // Invalid angles or weight return at once, leaving the step and the device untouched.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Request count and enter weight for second linear point
            string commandResult = CommandDispatcher.RequestCommandSetAsync(CommandType.LinearTwoWeight, inputData.LinearWeight.ToString()).GetAwaiter().GetResult();

            // Order matters: the calibrate command is only sent after a valid weight reply, and
            // only a valid calibrate reply advances the step.
            if (IsValidCommandResponse(commandResult))
            {
                commandResult = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearTwoCalibrate).GetAwaiter().GetResult();

                if (IsValidCommandResponse(commandResult))
                {
                    StepTransition(StepType.CalibrateLinearPointThree, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrateLinearPointOne, this);
        }

        public override void ProcessSkip()
        {
            StepTransition(StepType.CalibrateLinearPointThree, this);
        }

        private void Initialize()
        {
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

                CalibrationWeightPosition = new CalibrationWeightPosition { Pallet = true, DisplayWeight = true },

                IsLinearWeightInputVisible = true,
                LinearWeightLabel = LINEAR_WEIGHT_LABEL,
                CanProcessFinish = true
            };

            bool isLinearWeightRetrieved = GetLinearWeights();
            if (isLinearWeightRetrieved)
            {
                // Preset the entry with point two's stored weight and flag point two as active.
                CalibrationViewModelData.LinearWeight = CalibrationViewModelData.LinearWeightTwo;
                CalibrationViewModelData.IsLinearWeightTwoActive = true;

                double? cycles = GetLinearCounts(CommandType.LinearTwoCounts);
                // A count of 0.0 keeps skip off; any other value, null among them, turns it on,
                // because a null nullable never equals 0.0.
                if (!cycles.Equals(0.0))
                {
                    CalibrationViewModelData.CanProcessSkip = true;
                }
            }
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll first, then pitch, then weight, each only if every check before it passed.
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            if (isValid)
            {
                // The entered weight is compared with point one's stored weight held in the view
                // data.
                isValid = ValidateLinearWeight(CalibrationViewModelData.LinearWeightOne, inputData.LinearWeight);
            }

            return isValid;
        }
    }
}
