/*
 * Closing screen of the standard two-point calibration. It shows an instruction and keeps Next
 * enabled so the operator can continue into linear-point calibration through its starting rezero.
 * Previous returns to the backward-tilt step with weight. No command is sent from this step.
 */
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Client.Model.Calibration;

namespace Client.Services.Calibration.Steps
{
    public class EndOfTwoPointCalibration : CalibrationStepBase
    {
        private const string USER_INSTRUCTION = "The 2-point calibration process is complete. Return the scale back to the weigh mode to confirm and store the calibration data. " +
                                                 "Or press next to continue with the linear point calibration process.";

        public EndOfTwoPointCalibration(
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
        /// The supplied data is ignored. Next jumps to the rezero that starts the linear-point
        /// sequence, with nothing sent to the scale.
        /// </summary>
        public override void ProcessNext(CalibrationData unused)
        {
            this.StepTransition(StepType.LinearPointStartReZero, this);
        }

        public override void ProcessPrevious()
        {
            // Previous returns to the backward-tilt step with weight, which is the last measuring
            // step of the two-point sequence.
            this.StepTransition(StepType.CalibrateNegativePitchWithWeight, this);
        }

        private void Initialize()
        {
            // Next is enabled here, unlike the other end screens, because continuing on to
            // linear-point calibration is offered.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                UserInstruction = USER_INSTRUCTION,
                CanProcessNext = true
            };
        }
    }
}
