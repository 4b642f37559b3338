/*
 * Runs the final rezero of linear-point calibration with the forks empty. Input is accepted only
 * when pitch and roll are both within ±0.4°. A single ReZero request follows, and a valid reply
 * leads to the linear-point end screen. Initialize, called from the constructor, shows the same
 * limits, the linear-point title and an empty-fork position. Previous goes back to the point-five
 * step.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class LinearPointFinalReZero : CalibrationStepBase
    {
        /// <summary>
        /// Both axes must be level to within ±0.4°. For example, a roll of -0.45° keeps Next from
        /// sending the rezero.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 0.4;
        private const double PITCH_MIN_ANGLE = -0.4;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Remove all weight including pallet.";

        public LinearPointFinalReZero(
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
        /// Uses the same pitch window that IsInputDataValid enforces, so the displayed status
        /// matches what Next accepts.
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
            // Out-of-range angles return immediately, leaving the step unchanged and sending no
            // command.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // The ReZero request blocks until its reply arrives. Only a reply accepted by
            // IsValidCommandResponse moves on, and anything else leaves the operator here to
            // retry.
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(CommandType.ReZero).GetAwaiter().GetResult();
            if (IsValidCommandResponse(commandResponse))
            {
                this.StepTransition(StepType.EndOfLinearPointCalibration, this);
            }
        }

        public override void ProcessPrevious()
        {
            // Previous returns to point five even when this step was reached through Finish from
            // point four.
            this.StepTransition(StepType.CalibrateLinearPointFive, this);
        }

        private void Initialize()
        {
            // The fork position is preset as empty and valid, and no weight input is configured,
            // since this step only rezeroes.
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
                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkEmpty = true }
            };
        }

        /// <summary>
        /// Pitch is validated only after roll passes. The returned flag is the combined result of
        /// both checks.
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
