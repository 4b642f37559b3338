/*
 * Runs the zero step of two-point calibration. With both pitch and roll within ±0.4°, it sends the
 * entered span weight to the scale, then issues a CalibrateZero request. Only when both replies
 * are valid does it move to the first fork step. This is the only step in this group that turns on
 * CalWeightValidate, and it is the only one whose Next depends on a span weight being present.
 * Previous returns to the pitch-and-roll zeroing step without sending anything.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateZero : CalibrationStepBase
    {
        /// <summary>
        /// Both axes must be level to within ±0.4°. For example, a pitch of 0.5° blocks Next.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 0.4;
        private const double PITCH_MIN_ANGLE = -0.4;
        private const double ROLL_MAX_ANGLE = 0.4;
        private const double ROLL_MIN_ANGLE = -0.4;
        private const string USER_INSTRUCTION = "Place a calibration strap, chain or channel on each fork to ensure proper digital trimming during the calibration process. " +
                                                 "If single strap, chain or channel cannot be evenly distributed, do not place device on either fork. Instead add weight of device into the span weight value in span text box.";

        public CalibrateZero(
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
        /// Uses the same window as IsInputDataValid, so the displayed status matches what Next will
        /// accept.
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
            // Bad angles return immediately, before the span weight is looked at.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // If no span weight was entered, the method ends without sending anything or moving
            // on. The operator sees no transition until a value is supplied.
            if (inputData.SpanWeight.HasValue)
            {
                // The span weight is converted with ConvertDouble and sent first. The zero command
                // is issued only if this set was accepted, so a rejected span leaves the scale
                // without a zero run from this step.
                var commandResponse = this.CommandDispatcher.RequestCommandSetAsync(CommandType.SpanWeight, ConvertDouble(inputData.SpanWeight.Value)).GetAwaiter().GetResult();
                if (IsValidCommandResponse(commandResponse))
                {
                    // The zero command goes as a GetTerminatedCommand request, which waits for a
                    // terminated reply with a 6000 ms timeout, so the scale has up to 6 seconds to
                    // finish before the response is treated as failed.
                    var request = new CommandRequest
                    {
                        CommandType = CommandType.CalibrateZero,
                        CommandRequestType = CommandRequestType.GetTerminatedCommand,
                        ResponseTimeout = new System.TimeSpan(0, 0, 0, 0, 6000),
                    };

                    // The request is enqueued and awaited synchronously. Validity is judged on
                    // ProcessedResponse, not on the response object itself.
                    var response = this.CommandDispatcher.EnqueueRequestAsync(request).GetAwaiter().GetResult();
                    if (IsValidCommandResponse(response.ProcessedResponse))
                    {
                        this.StepTransition(StepType.CalibrateForkOne, this);
                    }
                }
            }
        }

        public override void ProcessPrevious()
        {
            this.StepTransition(StepType.ZeroPitchAndRoll, this);
        }

        private void Initialize()
        {
            // CalWeightValidate is true here, unlike the other angle steps, because this step
            // reads SpanWeight from the input. The fork position starts as empty and valid.
            this.CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = true,
                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),
                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),
                UserInstruction = USER_INSTRUCTION,
                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkEmpty = true },
            };
        }

        /// <summary>
        /// Pitch is checked only after roll passes, and the weight is not checked here; it is
        /// handled by the HasValue test in ProcessNext.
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
