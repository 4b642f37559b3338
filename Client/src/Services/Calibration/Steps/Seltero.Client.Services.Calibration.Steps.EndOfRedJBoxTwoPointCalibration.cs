/*
 * Closing screen of the RedJBox two-point calibration. It shows a completion instruction under the
 * two-point title, disables Next, and sends Previous back to the rezero step. Unlike
 * EndOfTwoPointCalibration, it offers no way forward into linear-point calibration.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Client.Model.Calibration;

namespace Client.Services.Calibration.Steps
{
    public class EndOfRedJBoxTwoPointCalibration : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "The 2-point calibration process is complete. Return the scale back to the weigh mode to confirm and store the calibration data.";

        public EndOfRedJBoxTwoPointCalibration(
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
            // Previous returns to the rezero step, not to any pitch step. That is the only
            // transition this class defines.
            this.StepTransition(StepType.ReZeroScale, this);
        }

        private void Initialize()
        {
            // Next is switched off, so the flow ends here. The title marks the screen as
            // two-point.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.TwoPoint,
                UserInstruction = USER_INSTRUCTION,
                CanProcessNext = false
            };
        }
    }
}
