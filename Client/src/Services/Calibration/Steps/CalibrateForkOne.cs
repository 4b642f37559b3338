/*
 * Calibrates the weight reading on fork one, as one step in a chain that CalibrationEngine drives
 * through its current Step. The constructor builds the view data the engine later returns, and
 * angle status queries and Next input are judged against the same ±0.75 pitch and roll window.
 * Next sends the fork-one calibrate command only once both angles pass, blocks until the reply,
 * and on a valid reply moves to fork two. Previous returns to the zero step without sending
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
    public class CalibrateForkOne : CalibrationStepBase
    {
        /// <summary>
        /// Pitch and roll share one window of -0.75 to 0.75, so a pitch of 0.5 lies inside and 1.0
        /// lies outside.
        /// </summary>
        private const double PITCH_MAX_ANGLE = 0.75;
        private const double PITCH_MIN_ANGLE = -0.75;
        private const double ROLL_MAX_ANGLE = 0.75;
        private const double ROLL_MIN_ANGLE = -0.75;

        private const string USER_INSTRUCTION = "Attach the calibration weight to fork 1. Lift forks to freely suspend calibration weight.";

        public CalibrateForkOne(ICommandDispatcher commandDispatcher, ICalibrationStepFactory calibrationStepFactory, ICalibrationStep calibrationStep, IDialogServiceFactory dialogServiceFactory, IAngleRangerFactory angleRangerFactory) :
            base(commandDispatcher, calibrationStepFactory, calibrationStep, dialogServiceFactory, angleRangerFactory)
        {
            // The view data is built here, so it already exists when the engine asks for it.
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
            if (!IsInputDataValid(inputData))
            {
                return;
            }

            // Blocks the calling thread until the device replies or 6000 ms (six seconds) pass; an
            // invalid reply leaves the user on this step to try again.
            CommandResponse commandResult = CommandDispatcher.EnqueueRequestAsync(new CommandRequest
            {
                CommandType = CommandType.CalibrateForkOne,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(6000.0)
            }).GetAwaiter().GetResult();

            if (IsValidCommandResponse(commandResult.ProcessedResponse))
            {
                StepTransition(StepType.CalibrateForkTwo, this);
            }
        }

        public override void ProcessPrevious()
        {
            StepTransition(StepType.CalibrateZero, this);
        }

        private void Initialize()
        {
            CalibrationViewModelData = new CalibrationViewModelData
            {
                CalWeightValidate = false,

                PitchAngleValidate = true,
                PitchAngleMinimum = ConvertDouble(PITCH_MIN_ANGLE),
                PitchAngleMaximum = ConvertDouble(PITCH_MAX_ANGLE),

                RollAngleValidate = true,
                RollAngleMinimum = ConvertDouble(ROLL_MIN_ANGLE),
                RollAngleMaximum = ConvertDouble(ROLL_MAX_ANGLE),

                CalibrationWeightPosition = new CalibrationWeightPosition { IsValid = true, ForkOneMid = true },

                UserInstruction = USER_INSTRUCTION
            };
        }

        private bool IsInputDataValid(CalibrationData inputData)
        {
            // Roll is checked first and pitch only when roll passes, so a bad roll ends the check
            // before pitch is read.
            bool isValid = ValidateRollAngle(inputData.RollAngle, ROLL_MIN_ANGLE, ROLL_MAX_ANGLE);
            if (isValid)
            {
                isValid = ValidatePitchAngle(inputData.PitchAngle, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE);
            }

            return isValid;
        }
    }
}
