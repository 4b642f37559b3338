/*
 * Handles linear point three, the middle of the five-point chain. Previous goes to point two, Next
 * on success and Skip go to point four, and Finish goes to the final re-zero. The constructor
 * builds the view data, then presets this point's stored weight and decides from its count whether
 * skip is available. Next validates roll (±0.4), pitch (±1.5) and the weight against point two's,
 * then sends the weight and calibrate commands in order, each blocking the caller until it
 * completes.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateLinearPointThree : CalibrationStepBase
    {
        private const string LINEAR_WEIGHT_LABEL = "Linear Weight 3:";
        /// <summary>
        /// Pitch window -1.5 to 1.5, roll -0.4 to 0.4; both feed the status queries, the view
        /// limits and the validation in Next.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 1.5;
        private const double PITCH_MIN_ANGLE = -1.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;

        private const string USER_INSTRUCTION = "Enter the test weight value for linear point 3. Place test weight on pallet.";

        public CalibrateLinearPointThree(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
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
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Request count and enter weight for third linear point
            string commandResult = CommandDispatcher.RequestCommandSetAsync(CommandType.LinearThreeWeight, inputData.LinearWeight.ToString()).GetAwaiter().GetResult();

            // A failed weight reply skips the calibrate command; a failed calibrate reply keeps
            // the user here after the weight was already sent, so another Next resends both.
            if (IsValidCommandResponse(commandResult))
            {
                commandResult = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearThreeCalibrate).GetAwaiter().GetResult();

                if (IsValidCommandResponse(commandResult))
                {
                    StepTransition(StepType.CalibrateLinearPointFour, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrateLinearPointTwo, this);
        }

        public override void ProcessSkip()
        {
            // Skip moves to point four without sending either command.
            StepTransition(StepType.CalibrateLinearPointFour, this);
        }

        private void Initialize()
        {
            // The view is titled as a linear point, shows the weight input labelled for point
            // three, and allows Finish.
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

            // If the stored weights can't be fetched, LinearWeight is left unset and this method
            // never enables skip.
            bool isLinearWeightRetrieved = GetLinearWeights();
            if (isLinearWeightRetrieved)
            {
                CalibrationViewModelData.LinearWeight = CalibrationViewModelData.LinearWeightThree;
                CalibrationViewModelData.IsLinearWeightThreeActive = true;

                double? cycles = GetLinearCounts(CommandType.LinearThreeCounts);
                // Skip is enabled for any count other than exactly 0.0, null included: 0.0 keeps
                // it off and 3.0 turns it on.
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
                // The entered weight is compared with point two's stored weight from the view
                // data.
                isValid = ValidateLinearWeight(CalibrationViewModelData.LinearWeightTwo, inputData.LinearWeight);
            }

            return isValid;
        }
    }
}
