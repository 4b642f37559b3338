/*
 * Closing screen of the rezero-only calibration. It shows an instruction under the rezero title,
 * disables Next, and maps Previous back to the ReZeroScaleCalibration step. It sends nothing to
 * the scale.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Client.Model.Calibration;

namespace Client.Services.Calibration.Steps
{
    public class EndOfReZeroCalibration : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "Rezero of scale is complete. Return the scale back to the weigh mode to confirm and store the calibration data.";

        public EndOfReZeroCalibration(
            ICommandDispatcher commandDispatcher,
            ICalibrationStepFactory calibrationStepFactory,
            ICalibrationStep calibrationStep,
            IDialogServiceFactory dialogServiceFactory,
            IAngleRangerFactory angleRangerFactory)
            : base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

        public override void ProcessPrevious()
        {
            // Previous leads to the ReZeroScaleCalibration step, the only navigation this screen
            // offers, since Next is disabled below.
            this.StepTransition(StepType.ReZeroScaleCalibration, this);
        }

        private void Initialize()
        {
            // CanProcessNext is false so the operator cannot move past the end of the rezero flow.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.ReZero,
                UserInstruction = USER_INSTRUCTION,
                CanProcessNext = false
            };
        }
    }
}
