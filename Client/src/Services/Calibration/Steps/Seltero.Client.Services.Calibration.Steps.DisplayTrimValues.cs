/*
 * Shows the two load-cell trim values to the operator. Both values are read from the scale
 * synchronously in Initialize, during construction. Next moves on to the rezero step, and Previous
 * returns to the second fork step. Neither sends a command.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class DisplayTrimValues : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "Review the load cell trim values.";

        public DisplayTrimValues(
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
        /// Advances without checking the supplied data or sending anything.
        /// </summary>
        public override void ProcessNext(Client.Model.Calibration.CalibrationData data)
        {
            this.StepTransition(StepType.ReZeroScale, this);
        }

        public override void ProcessPrevious()
        {
            // Previous is wired to the second fork step, although Initialize sets
            // CanProcessPrevious to false, which disables the button.
            this.StepTransition(StepType.CalibrateForkTwo, this);
        }

        /// <summary>
        /// Returns the raw reply text when IsValidCommandResponse accepts it, and an empty string
        /// otherwise. A failed read therefore shows as a blank trim rather than raising an error.
        /// </summary>
        private string GetTrimValue(CommandType command)
        {
            var commandResponse = this.CommandDispatcher.RequestCommandValueAsync(command).GetAwaiter().GetResult();
            if (!IsValidCommandResponse(commandResponse))
            {
                return string.Empty;
            }
            return commandResponse;
        }

        private void Initialize()
        {
            // The two trims are requested in order, Lc1 and then Lc2, each blocking until its
            // reply arrives, before the view model is assigned.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                Lc1Trim = GetTrimValue(CommandType.Lc1Trim),
                Lc2Trim = GetTrimValue(CommandType.Lc2Trim),
                Lc1TrimValidate = true,
                Lc2TrimValidate = true,
                CanProcessPrevious = false,
                UserInstruction = USER_INSTRUCTION
            };
        }
    }
}
