/*
 * Builds the calibration main menu, where the operator picks two-point, linear-point or rezero
 * calibration. Each of the two constructors runs Initialize, which shows all three choices but
 * decides whether the linear-point choice is enabled. That decision, made by CanEnableLinearPoint,
 * depends on the device type reported by CalibrationEngine and on two trim reads from the scale.
 * Both reads happen synchronously while the step is being constructed.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;
using Core.Enums;
using Client.Model.Calibration;

namespace Client.Services.Calibration.Steps
{
    public class CalibrationProcessSelection : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "Select a calibration process.";

        public CalibrationProcessSelection(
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
        /// Same setup as the first constructor, but it passes a calibration engine to the base
        /// instead of a previous step. Initialize runs in either case.
        /// </summary>
        public CalibrationProcessSelection(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationEngine calibrationEngine,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationEngine, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        /// <summary>
        /// Linear point is enabled only for a RedJBox device whose Lc1Trim and Lc2Trim reads both
        /// come back Ok. Any other device returns false without contacting the scale. If the
        /// Lc1Trim read is not Ok, Lc2Trim is never requested.
        /// </summary>
        private bool CanEnableLinearPoint()
        {
            if (CalibrationEngine.GetDeviceType() == DeviceType.RedJBox)
            {
                var trimCommand = this.CommandDispatcher.RequestValueAsync(CommandType.Lc1Trim).GetAwaiter().GetResult();
                if (!IsOkCommandResponse(trimCommand.CommandResponseType))
                {
                    return false;
                }

                trimCommand = this.CommandDispatcher.RequestValueAsync(CommandType.Lc2Trim).GetAwaiter().GetResult();
                return IsOkCommandResponse(trimCommand.CommandResponseType);
            }
            return false;
        }

        private void Initialize()
        {
            // Next and Previous are both disabled, so leaving this menu depends on the selection
            // controls rather than the navigation buttons.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.MainMenu,
                SerialNumberValidate = false,
                UserInstruction = USER_INSTRUCTION,
                CanProcessPrevious = false,
                CanProcessNext = false,
                IsTwoPointSelectionVisible = true,
                IsLinearPointSelectionVisible = true,
                IsLinearPointSelectionEnabled = CanEnableLinearPoint(),
                IsReZeroSelectionVisible = true
            };
        }

        /// <summary>
        /// Only CommandResponseType.Ok counts as success; every other response type is treated as a
        /// failure.
        /// </summary>
        private static bool IsOkCommandResponse(CommandResponseType commandResponseType)
        {
            return CommandResponseType.Ok.Equals(commandResponseType);
        }
    }
}
