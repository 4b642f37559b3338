/*
 * Runs the fourth linear-point calibration step. It sets up a screen with pitch and roll windows
 * and a weight input, checks what the operator enters, and then sends the weight and a calibrate
 * command to the scale. The constructor builds the view data once through Initialize. ProcessNext
 * makes two dispatcher calls in a fixed order and advances to point five only when both replies
 * pass IsValidCommandResponse. Finish, Previous and Skip move to other steps without sending any
 * command.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateLinearPointFour : CalibrationStepBase
    {
        private const string LINEAR_WEIGHT_LABEL = "Linear Weight 4:";
        /// <summary>
        /// Pitch may range over ±1.5°, which is wider than the ±0.4° roll window. These same
        /// constants feed the status methods, the limits shown in the view and the input check, so
        /// changing them here keeps all three in step.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 1.5;
        private const double PITCH_MIN_ANGLE = -1.5;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Enter the test weight value for linear point 4. Place test weight on pallet.";

        public CalibrateLinearPointFour(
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
        /// Rates the live pitch reading against the same window that IsInputDataValid enforces. A
        /// null reading is handed to GetRangeStatus as it is.
        /// </summary>
        public override AngleStatus GetPitchAngleStatus(double? pitch)
        {
            return GetRangeStatus(pitch, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
        }

        public override AngleStatus GetRollAngleStatus(double? roll)
        {
            return GetRangeStatus(roll, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
        }

        /// <summary>
        /// Jumps straight to the final re-zero, bypassing the point-five step. The button is
        /// offered because Initialize sets CanProcessFinish.
        /// </summary>
        public override void ProcessFinish()
        {
            this.StepTransition(StepType.LinearPointFinalReZero, this);
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            // If the angles or the weight are rejected, the step stays where it is and nothing is
            // sent to the scale.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // The weight is sent first, as the text from ToString. LinearFourCalibrate is
            // requested only if that set was accepted. GetAwaiter().GetResult() blocks until each
            // reply arrives, which fixes the order, and any rejected reply ends the method on this
            // step.
            var commandResponse = this.CommandDispatcher.RequestCommandSetAsync(CommandType.LinearFourWeight, inputData.LinearWeight.ToString()).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.LinearFourCalibrate).GetAwaiter().GetResult();
                if (IsValidCommandResponse(commandResponse))
                {
                    this.StepTransition(StepType.CalibrateLinearPointFive, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.CalibrateLinearPointThree, this);  
        }

        /// <summary>
        /// Moves on to point five without sending anything. Initialize enables this only when the
        /// count read for point four is not zero.
        /// </summary>
        public override void ProcessSkip()
        {
            this.StepTransition(StepType.CalibrateLinearPointFive, this);
        }

        private void Initialize()
        {
            this.CalibrationViewModelData = new CalibrationViewModelData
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

            // This runs after the new view model has been assigned, so the values set below land
            // on that instance instead of being replaced by it. When GetLinearWeights returns
            // false, LinearWeight is left unset, IsLinearWeightFourActive stays false, and Skip
            // stays disabled.
            if (this.GetLinearWeights())
            {
                this.CalibrationViewModelData.LinearWeight = this.CalibrationViewModelData.LinearWeightFour;
                this.CalibrationViewModelData.IsLinearWeightFourActive = true;

                // The comparison with zero is exact. A count of 0.0 keeps Skip off, while any
                // other value, negative included, turns it on.
                if (!this.GetLinearCounts(CommandType.LinearFourCounts).Equals(0d))
                {
                    this.CalibrationViewModelData.CanProcessSkip = true;
                }
            }
        }

        /// <summary>
        /// Checks roll, then pitch, then weight, and stops at the first failure. The weight check
        /// passes LinearWeightThree along with the entered weight. Despite its name, the variable
        /// holds the combined result, not just the roll result.
        /// </summary>
        private bool IsInputDataValid(CalibrationData inputData)
        {
            var rollAngleStatus = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (rollAngleStatus)
            {
                rollAngleStatus = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            if (rollAngleStatus)
            {
                rollAngleStatus = ValidateLinearWeight(CalibrationViewModelData.LinearWeightThree, inputData.LinearWeight);
            }

            return rollAngleStatus;
        }
    }
}
