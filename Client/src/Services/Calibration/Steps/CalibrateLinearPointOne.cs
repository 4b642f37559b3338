/*
 * Handles the first linear point, where the user enters a test weight that the device stores and
 * calibrates against. The constructor builds the view data, then reads the stored weights and this
 * point's count to preset the entry and decide whether skipping is allowed. Next validates roll
 * (±0.4), pitch (±1.5) and the weight, then sends the weight followed by the calibrate command,
 * blocking on each. Success, or Skip with no command sent, moves on to point two. Previous returns
 * to the starting re-zero and Finish goes to the final re-zero.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateLinearPointOne : CalibrationStepBase
    {
        private const string LINEAR_WEIGHT_LABEL = "Linear Weight 1:";
        private const double PITCH_MAX_ANGLE = 1.5;
        private const double PITCH_MIN_ANGLE = -1.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;

        private const string USER_INSTRUCTION = "Enter the test weight value for linear point 1. Place test weight on pallet.";

        public CalibrateLinearPointOne(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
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
        /// Finish is already open at the first point and goes to the final re-zero with no command
        /// sent.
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

            // Request count and enter weight for first linear point
            string commandResult = CommandDispatcher.RequestCommandSetAsync(CommandType.LinearOneWeight, inputData.LinearWeight.ToString()).GetAwaiter().GetResult();

            // Calibrate is sent only once the weight is accepted; a rejected reply at either stage
            // leaves the user on point one.
            if (IsValidCommandResponse(commandResult))
            {
                commandResult = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearOneCalibrate).GetAwaiter().GetResult();

                if (IsValidCommandResponse(commandResult))
                {
                    StepTransition(StepType.CalibrateLinearPointTwo, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            // Going back leaves the linear points for the starting re-zero step, not another
            // point.
            StepTransition(StepType.LinearPointStartReZero, this);
        }

        public override void ProcessSkip()
        {
            StepTransition(StepType.CalibrateLinearPointTwo, this);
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
                // Preset the input with point one's stored weight and mark point one as the active
                // one.
                CalibrationViewModelData.LinearWeight = CalibrationViewModelData.LinearWeightOne;
                CalibrationViewModelData.IsLinearWeightOneActive = true;

                double? cycles = GetLinearCounts(CommandType.LinearOneCounts);
                // A count of 0.0 keeps skip off, while 12.0 or null turns it on, because a null
                // nullable never equals 0.0.
                if (!cycles.Equals(0.0))
                {
                    CalibrationViewModelData.CanProcessSkip = true;
                }
            }
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll is checked first; pitch and weight are only looked at while every check before
            // them has passed.
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);

            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            if (isValid)
            {
                // Point one has no earlier point, so its weight is compared with 0.0 where later
                // points use the previous point's stored weight.
                isValid = ValidateLinearWeight(0.0, inputData.LinearWeight);
            }

            return isValid;
        }
    }
}
