/*
 * Calibration step that shows the spirit level and asks the user to level the carriage. Next sends
 * AngleZero and, when the reply is valid, moves to CalibrateZero; Previous returns to serial
 * number entry. Unlike the steps with angle limits, it sets no limits and does not check its
 * input.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.Model;
using Core.IO;

namespace Client.Services.Calibration.Steps
{
    public class ZeroPitchAndRoll : CalibrationStepBase
    {
        const string USER_INSTRUCTION = "Level the pitch and roll angles of the scale carriage using a level.";

        public ZeroPitchAndRoll(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            // inputData is not used, so AngleZero is sent whatever angles were entered.
            var commandResponse = CommandDispatcher.RequestCommandValueAsync(CommandType.AngleZero).GetAwaiter().GetResult();

            if (!IsValidCommandResponse(commandResponse))
            {
                // A rejected AngleZero keeps the user on this step.
                return;
            }

            StepTransition(StepType.CalibrateZero, this);
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.SerialNumber, this);
        }

        void Initialize()
        {
            // Only the instruction and the spirit level are set; no validation flags are turned
            // on.
            CalibrationViewModelData = new CalibrationViewModelData
            {
                UserInstruction = USER_INSTRUCTION,
                IsSpiritLevelVisible = true
            };
        }
    }
}
