/*
 * Final screen of linear-point calibration. It only shows a closing instruction under the
 * linear-point title, disables Next, and lets Previous return to the final rezero step. No command
 * is sent to the scale.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Client.Model.Calibration;

namespace Client.Services.Calibration.Steps
{
    public class EndOfLinearPointCalibration : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "The linear point calibration process is complete. Return the scale back to the weigh mode to confirm and store the calibration data.";

        public EndOfLinearPointCalibration(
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
            // Going back returns to the final rezero, so the rezero can be repeated; this step has
            // no other way out.
            this.StepTransition(StepType.LinearPointFinalReZero, this);
        }

        private void Initialize()
        {
            // CanProcessNext is false because there is no further step. The operator finishes by
            // returning the scale to weigh mode, as the instruction says.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalibrationViewTitle = CalibrationViewTitle.LinearPoint,
                UserInstruction = USER_INSTRUCTION,
                CanProcessNext = false
            };
        }
    }
}
