/*
 * Calibration step that sends the entered serial number to the device, shows the reply, and moves
 * on to levelling pitch and roll. Going back returns to process selection. Both constructors, one
 * taking the previous step and one taking the calibration engine, set the same initial view data,
 * which turns on serial number validation and enables both Next and Previous.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class EnterSerialNumber : CalibrationStepBase
    {
        const string USER_INSTRUCTION = "Enter the unit serial number in range of 1 to 999999.";

        public EnterSerialNumber(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public EnterSerialNumber(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationEngine calibrationEngine,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationEngine, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public override void ProcessNext(CalibrationData inputData)
        {
            var serialNumber = inputData.SerialNumber;
            // Blocks the calling thread until the set command completes; the number is sent in its
            // ToString form.
            var commandResponse = CommandDispatcher.RequestCommandSetAsync(CommandType.SerialNumber, serialNumber.ToString()).GetAwaiter().GetResult();

            if (!IsValidCommandResponse(commandResponse))
            {
                // When the base's IsValidCommandResponse rejects the reply, the user stays on this
                // step.
                return;
            }

            // Builds a new view data object holding only the device's reply as SerialNumber; the
            // instruction and flags set in Initialize are not carried over.
            UpdateViewModelData(commandResponse);
            StepTransition(StepType.ZeroPitchAndRoll, this);
        }

        public override void ProcessPrevious()
        {
            // Previous sends no command to the device.
            StepTransition(StepType.CalibrationProcessSelection, this);
        }

        void Initialize()
        {
            CalibrationViewModelData = new CalibrationViewModelData
            {
                SerialNumberValidate = true,
                UserInstruction = USER_INSTRUCTION,
                CanProcessPrevious = true,
                CanProcessNext = true
            };
        }

        void UpdateViewModelData(string response)
        {
            CalibrationViewModelData = new CalibrationViewModelData
            {
                SerialNumber = response,
            };
        }
    }
}
