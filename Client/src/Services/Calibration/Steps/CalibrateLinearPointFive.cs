/*
 * Handles the fifth and last linear point, where the user enters a test weight and the device
 * records it. Construction builds the view data, then presets this point's stored weight and a
 * skip option from the device. Next checks roll against ±0.4, pitch against ±1.5 and the entered
 * weight against point four's. It then sends the weight and a calibrate command in that order,
 * each blocking until it returns. Next, Skip and Finish all lead to the final re-zero step;
 * Previous returns to point four.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateLinearPointFive : CalibrationStepBase
    {
        private const string LINEAR_WEIGHT_LABEL = "Linear Weight 5:";
        /// <summary>
        /// Pitch may range over ±1.5 but roll only over ±0.4: pitch 1.0 with roll 0.3 passes both,
        /// while a roll of 0.5 fails.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 1.5;
        private const double PITCH_MIN_ANGLE = -1.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;

        private const string USER_INSTRUCTION = "Enter the test weight value for linear point 5. Place test weight on pallet.";

        public CalibrateLinearPointFive(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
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

        /// <summary>
        /// Finish jumps straight to the final re-zero without sending any command; the view data
        /// turns CanProcessFinish on so the user can reach it.
        /// </summary>
        public override void ProcessFinish()
        {
            StepTransition(StepType.LinearPointFinalReZero, this);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Request count and enter weight for last linear point
            string commandResult = CommandDispatcher.RequestCommandSetAsync(CommandType.LinearFiveWeight, inputData.LinearWeight.ToString()).GetAwaiter().GetResult();

            // The calibrate command only follows an accepted weight; if either reply is invalid
            // the step stays put, and the next Next sends the weight again first.
            if (IsValidCommandResponse(commandResult))
            {
                commandResult = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearFiveCalibrate).GetAwaiter().GetResult();

                if (IsValidCommandResponse(commandResult))
                {
                    StepTransition(StepType.LinearPointFinalReZero, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrateLinearPointFour, this);
        }

        public override void ProcessSkip()
        {
            StepTransition(StepType.LinearPointFinalReZero, this);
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

            // When the stored weights can't be read, the input starts without a preset weight and
            // this method never enables skip.
            bool isLinearWeightRetrieved = GetLinearWeights();
            if (isLinearWeightRetrieved)
            {
                CalibrationViewModelData.LinearWeight = CalibrationViewModelData.LinearWeightFive;
                CalibrationViewModelData.IsLinearWeightFiveActive = true;

                double? cycles = GetLinearCounts(CommandType.LinearFiveCounts);
                // Skip is offered whenever this point's count is anything but exactly 0.0, and
                // that includes null, because a null nullable never equals 0.0.
                if (!cycles.Equals(0.0))
                {
                    CalibrationViewModelData.CanProcessSkip = true;
                }
            }
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            if (isValid)
            {
                // The entered weight is compared with point four's stored weight, the point just
                // before it; point three's weight is not consulted.
                isValid = ValidateLinearWeight(CalibrationViewModelData.LinearWeightFour, inputData.LinearWeight);
            }

            return isValid;
        }
    }
}
