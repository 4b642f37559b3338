/*
 * Calibrates fork two with the same ±0.75 pitch and roll window as fork one, but sets ForkTwoMid
 * in the weight position. Next sends two commands in strict order, first the fork-two calibrate
 * and then a normalize, each blocking for up to six seconds. It advances to the trim value display
 * only when both replies are valid. Previous goes back to the fork-one step without sending
 * anything.
 */
using Core.Enums;
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core.IO;
using Core.Model;
using System;

namespace Client.Services.Calibration.Steps
{
    public class CalibrateForkTwo : CalibrationStepBase
    {
        /// <summary>
        /// These limits are constants of their own, separate from fork one's but equal to them in
        /// value.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 0.75;
        private const double PITCH_MIN_ANGLE = -0.75;
        private const double ROLL_MAX_ANGLE = 0.75;
        private const double ROLL_MIN_ANGLE = -0.75;

        private const string USER_INSTRUCTION = "Attach the calibration weight to fork 2. Lift forks to freely suspend calibration weight.";

        public CalibrateForkTwo(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
            base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            Initialize();
        }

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
            // Out-of-range angles return before any command is sent, so nothing reaches the
            // device.
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Calibrate weight reading on fork 2
            CommandResponse commandResult = CommandDispatcher.EnqueueRequestAsync(new CommandRequest
            {
                CommandType = CommandType.CalibrateForkTwo,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(6000.0)
            }).GetAwaiter().GetResult();

            // Normalize is sent only after fork two is accepted; if normalize then fails, the step
            // stays where it is, and a second Next resends both commands, fork two included.
            if (IsValidCommandResponse(commandResult.ProcessedResponse))
            {
                commandResult = CommandDispatcher.EnqueueRequestAsync(new CommandRequest
                {
                    CommandType = CommandType.Normalize,
                    CommandRequestType = CommandRequestType.GetTerminatedCommand,
                    ResponseTimeout = TimeSpan.FromMilliseconds(6000.0)
                }).GetAwaiter().GetResult();

                if (IsValidCommandResponse(commandResult.ProcessedResponse))
                {
                    // DisplayTrimValues is reached only when both commands succeed.
                    StepTransition(StepType.DisplayTrimValues, this);
                }
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrateForkOne, this);
        }

        private void Initialize()
        {
            // Fresh view data is built on each construction; CalWeightValidate is off, so only the
            // two angle ranges are flagged for validation.
            CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = false,

                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),

                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),

                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkTwoMid = true },

                UserInstruction = USER_INSTRUCTION
            };
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll first, then pitch only if roll passed: roll 0.2 with pitch 0.9 fails on pitch,
            // and roll 0.9 fails before pitch is read.
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
