/*
 * Provides the shared base for calibration steps. It sends commands through the dispatcher,
 * classifies the scale's text replies, checks user-entered weights and measured angles against
 * ranges, and reports failures in a titled error dialog. Each step gets its own
 * CalibrationViewModelData and shares a CalibrationEngine, whose current step StepTransition
 * replaces with one built by the step factory. Replies pass through IsValidCommandResponse, which
 * maps known reply strings to a CommandResponseType and any other text to Data, accepts only Ok
 * and Data, and shows the matching user message otherwise. The navigation and angle-status methods
 * are virtual defaults that throw or return Invalid unless a derived step overrides them.
 */
using Client.Model.Calibration;
using Client.Services.Application;
using Client.ViewModel.Calibration;
using Core;
using Core.IO;
using Core.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;


namespace Client.Services.Calibration
{
    public class CalibrationStepBase : ICalibrationStep
    {
        #region Constructors

        /// <summary>
        /// Protected so derived steps can send their own commands through the same dispatcher that
        /// the helpers here use.
        /// </summary>
        protected readonly ICommandDispatcher CommandDispatcher;
        private readonly ICalibrationStepFactory m_calibrationStepFactory;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        /// <summary>
        /// Created once per step by the constructor, from the fixed negative and positive
        /// thresholds; GetRangeStatus depends on it being set.
        /// </summary>
        private IAngleRanger m_angleRanger;
        /// <summary>
        /// Keys are whole reply strings matched exactly and case-sensitively by the default string
        /// comparer, so a reply with extra text around an error marker does not match and is
        /// treated as Data.
        /// </summary>
        private IDictionary<string, CommandResponseType> m_commandResponseToResponseType;
        /// <summary>
        /// Has no entry for Ok or Data, so accepted replies never reach a dialog.
        /// </summary>
        private IDictionary<CommandResponseType, string> m_responseTypeToUserMessage;

        /// <summary>
        /// Overload for a step that follows another one: it takes the engine from the previous
        /// step, so every step of a run shares one engine. It assigns a new
        /// CalibrationViewModelData, so this constructor carries no view data over from the
        /// previous step.
        /// </summary>
        public CalibrationStepBase(ICommandDispatcher commandDispatcher,
                                   ICalibrationStepFactory calibrationStepFactory,
                                   ICalibrationStep calibrationStep,
                                   IDialogServiceFactory dialogServiceFactory,
                                   IAngleRangerFactory angleRangerFactory)
        {
            CalibrationEngine = calibrationStep.CalibrationEngine;

            CommandDispatcher = commandDispatcher;
            m_calibrationStepFactory = calibrationStepFactory;
            CalibrationViewModelData = new CalibrationViewModelData();
            m_dialogServiceFactory = dialogServiceFactory;
            
            // Both lookups and the ranger must exist before any validation or range call; the
            // helpers below read these fields without null checks.
            CreateCommandResponseDictionary();
            CreateUserResponseDictionary();
            CreatePitchAndRollRangers(angleRangerFactory);
        }

        /// <summary>
        /// Overload for the first step of a process, when there is no previous step to take the
        /// engine from.
        /// </summary>
        public CalibrationStepBase(ICommandDispatcher commandDispatcher,
                                   ICalibrationStepFactory calibrationStepFactory,
                                   ICalibrationEngine calibrationEngine,
                                   IDialogServiceFactory dialogServiceFactory,
                                   IAngleRangerFactory angleRangerFactory)
        {
            CalibrationEngine = calibrationEngine;

            CommandDispatcher = commandDispatcher;
            m_calibrationStepFactory = calibrationStepFactory;
            CalibrationViewModelData = new CalibrationViewModelData();
            m_dialogServiceFactory = dialogServiceFactory;
            
            CreateCommandResponseDictionary();
            CreateUserResponseDictionary();
            CreatePitchAndRollRangers(angleRangerFactory);
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// These reply strings are compared with the scale's replies exactly; changing one changes
        /// how a reply is classified, and text that no longer matches becomes Data and is accepted.
        /// </summary>
        private const string COMMAND_MODE_ERROR_RESPONSE = "?? Mode Error!";
        private const string COMMAND_MODE_ERROR_USER_MESSAGE = "Mode error response received from scale. Requested mode is not currently accessible for command.";
        private const string COMMAND_COMMS_ERROR_RESPONSE = "Comms Error";
        private const string COMMAND_COMMS_ERROR_USER_MESSAGE = "Unable to communicate with the scale. Please verify serial port settings and try again.";
        private const string COMMAND_ERROR_RESPONSE = "?? Error!";
        private const string COMMAND_NO_RESPONSE_ERROR_RESPONSE = "";
        private const string COMMAND_NO_RESPONSE_ERROR_USER_MESSAGE = "No command response received from the scale. Please enable scale response if turned off else verify serial port settings and try again.";
        private const string COMMAND_OK_RESPONSE = "OK";
        private const string COMMAND_PRIVILEGE_ERROR_RESPONSE = "?? Privs Error!";
        private const string COMMAND_PRIVILEGE_ERROR_USER_MESSAGE = "Please set the scale into setup mode.";
        private const string COMMAND_RANGE_ERROR_RESPONSE = "?? Range Error!";
        private const string COMMAND_RANGE_ERROR_USER_MESSAGE = "Please enter requested data within specified range.";
        private const string COMMAND_UNKNOWN_ERROR_RESPONSE = "??";
        private const string COMMAND_UNKNOWN_ERROR_USER_MESSAGE = "A command error has occurred while communicating with the scale. Please restart calibration process and try again.";
        private const string DIALOG_SERVICE_TITLE = "Calibration Error";
        private const string LINEAR_WEIGHT_INVALID_VALUE_ERROR_USER_MESSAGE = "Please enter a valid linear point weight value.";
        private const string LINEAR_WEIGHT_NOT_GREATER_THAN_PREVIOUS_WEIGHT_ERROR_USER_MESSAGE = "Please enter a weight value greater than the previous linear point.";
        private const string LINEAR_WEIGHT_RANGE_ERROR_USER_MESSAGE = "Please enter a positive value for the linear point weight.";
        /// <summary>
        /// Passed with POSITIVE_ANGLE_THRESHOLD to the angle ranger factory when the step is built.
        /// </summary>
        private const double NEGATIVE_ANGLE_THRESHOLD = -0.4;
        private const string PITCH_INVALID_VALUE_ERROR_USER_MESSAGE = "Received invalid pitch angle. Please verify serial port settings and try again.";
        private const string PITCH_RANGE_ERROR_USER_MESSAGE = "Please adjust pitch angle to within specified range.";
        private const double POSITIVE_ANGLE_THRESHOLD = 0.4;
        private const string ROLL_INVALID_VALUE_ERROR_USER_MESSAGE = "Received invalid roll angle. Please verify serial port settings and try again.";
        private const string ROLL_RANGE_ERROR_USER_MESSAGE = "Please adjust roll angle to within specified range.";
        private const string SPAN_WEIGHT_INVALID_VALUE_ERROR_USER_MESSAGE = "Please enter a valid calibration weight value.";
        private const string SPAN_WEIGHT_RANGE_ERROR_USER_MESSAGE = "Please enter a calibration weight to within specified range.";

        #endregion Fields

        #region Properties

        public ICalibrationEngine CalibrationEngine { get; }
        /// <summary>
        /// Settable, so code holding the step can swap in another data instance after construction.
        /// </summary>
        public CalibrationViewModelData CalibrationViewModelData { get; set; }

        #endregion Properties

        #region Methods
    
        /// <summary>
        /// Default for steps that do not check angles: any input, including a valid number, gives
        /// Invalid.
        /// </summary>
        public virtual AngleStatus GetPitchAngleStatus(double? pitch)
        {
            return AngleStatus.Invalid;
        }

        public virtual AngleStatus GetRollAngleStatus(double? roll)
        {
            return AngleStatus.Invalid;
        }

        /// <summary>
        /// The reply is not passed through IsValidCommandResponse, so an error reply shows no
        /// dialog; it fails the integer parse and gives null. Parsing uses the current culture, so
        /// "1234" gives 1234, while "12.5" gives null.
        /// </summary>
        public async Task<int?> GetSerialNumberAsync()
        {
            if (int.TryParse(await CommandDispatcher.RequestCommandValueAsync(CommandType.SerialNumber).ConfigureAwait(false), NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out int serialNumber))
            {
                return serialNumber;
            }

            return null;
        }

        public async Task<double?> GetSpanWeightAsync()
        {
            // Invariant parsing means "12.5" gives 12.5 whatever the machine's decimal separator;
            // a non-numeric reply gives null without a dialog.
            if (double.TryParse(await CommandDispatcher.RequestCommandValueAsync(CommandType.SpanWeight).ConfigureAwait(false), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double spanWeight))
            {
                return spanWeight;
            }

            return null;
        }

        /// <summary>
        /// Each navigation method throws NotSupportedException unless a derived step overrides it.
        /// </summary>
        public virtual void ProcessFinish()
        {
            throw new NotSupportedException();
        }

        public virtual void ProcessNext(CalibrationData inputData)
        {
            throw new NotSupportedException();
        }

        public virtual void ProcessPrevious()
        {
            throw new NotSupportedException();
        }

        public virtual void ProcessSkip()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Formats with the invariant culture, so 12.5 becomes "12.5" even where the locale uses a
        /// comma; this matches the invariant parsing in ConvertToNullableDouble.
        /// </summary>
        public static string ConvertDouble(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null input and unparsable text both give null. NumberStyles.Float allows a sign, decimal
        /// point and exponent, so "1e3" gives 1000.
        /// </summary>
        public static double? ConvertToNullableDouble(string value)
        {
            if (value == null)
            {
                return null;
            }

            if (double.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double number))
            {
                return number;
            }

            return null;
        }

        /// <summary>
        /// The dialog call is not awaited, so this returns at once and callers go on with their
        /// return value while the message is still shown.
        /// </summary>
        public void DisplayErrorMessage(string message)
        {
            m_dialogServiceFactory.Get().ShowMessageAsync(DIALOG_SERVICE_TITLE, message);
        }

        /// <summary>
        /// Blocks the calling thread until the reply arrives. The reply is not checked by
        /// IsValidCommandResponse, so an error reply gives null with no dialog.
        /// </summary>
        public double? GetLinearCounts(CommandType command)
        {
            return ConvertToNullableDouble(CommandDispatcher.RequestCommandValueAsync(command).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Requests the five linear weights in order, sending each request only after the previous
        /// reply was accepted. The first rejected reply clears the display strings and returns
        /// false. An accepted reply that is not a number, such as "OK", stores null and leaves the
        /// label with nothing after the colon.
        /// </summary>
        public bool GetLinearWeights()
        {
            var response = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearOneWeight).GetAwaiter().GetResult();
            double? linearWeight;

            if (IsValidCommandResponse(response))
            {
                linearWeight = ConvertToNullableDouble(response);
                CalibrationViewModelData.LinearWeightOneDisplay = $"Linear Weight 1:  {linearWeight}";
                CalibrationViewModelData.LinearWeightOne = linearWeight;

                response = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearTwoWeight).GetAwaiter().GetResult();
            }
            else
            {
                // ResetLinearWeightData clears only the display strings; numeric LinearWeight
                // values stored earlier in this call keep their new values.
                ResetLinearWeightData();
                return false;
            }

            if (IsValidCommandResponse(response))
            {
                linearWeight = ConvertToNullableDouble(response);
                CalibrationViewModelData.LinearWeightTwoDisplay = $"Linear Weight 2:  {linearWeight}";
                CalibrationViewModelData.LinearWeightTwo = linearWeight;

                response = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearThreeWeight).GetAwaiter().GetResult();
            }
            else
            {
                ResetLinearWeightData();
                return false;
            }

            if (IsValidCommandResponse(response))
            {
                linearWeight = ConvertToNullableDouble(response);
                CalibrationViewModelData.LinearWeightThreeDisplay = $"Linear Weight 3:  {linearWeight}";
                CalibrationViewModelData.LinearWeightThree = linearWeight;

                response = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearFourWeight).GetAwaiter().GetResult();
            }
            else
            {
                ResetLinearWeightData();
                return false;
            }

            if (IsValidCommandResponse(response))
            {
                linearWeight = ConvertToNullableDouble(response);
                CalibrationViewModelData.LinearWeightFourDisplay = $"Linear Weight 4:  {linearWeight}";
                CalibrationViewModelData.LinearWeightFour = linearWeight;
                response = CommandDispatcher.RequestCommandValueAsync(CommandType.LinearFiveWeight).GetAwaiter().GetResult();
            }
            else
            {
                ResetLinearWeightData();
                return false;
            }

            if (!IsValidCommandResponse(response))
            {
                ResetLinearWeightData();
                return false;
            }

            linearWeight = ConvertToNullableDouble(response);
            CalibrationViewModelData.LinearWeightFiveDisplay = $"Linear Weight 5:  {linearWeight}";
            CalibrationViewModelData.LinearWeightFive = linearWeight;
            // The flag is set to true only after all five replies were accepted; the failure paths
            // leave it as it was.
            CalibrationViewModelData.IsLinearPointWeightDataValid = true;

            return true;
        }

        /// <summary>
        /// Delegates to the ranger built in the constructor with the -0.4 and 0.4 thresholds,
        /// passing min and max through.
        /// </summary>
        public AngleStatus GetRangeStatus(double? value, double min, double max)
        {
            return m_angleRanger.GetAngleStatus(value, min, max);
        }

        /// <summary>
        /// Both bounds are inclusive: with min 0 and max 10, 10 passes and 10.01 fails. NaN fails
        /// both comparisons and gives false.
        /// </summary>
        public static bool IsInRange(double value, double min, double max)
        {
            return ((value >= min) && (value <= max));
        }

        /// <summary>
        /// A null reply gives false with no dialog; any other rejected reply shows the message for
        /// its type.
        /// </summary>
        public bool IsValidCommandResponse(string response)
        {
            if (response == null)
            {
                return false;
            }

            var responseType = GetCommandResponseType(response);
            if (IsResponseTypeAcceptable(responseType))
            {
                return true;
            }

            DisplayResponseErrorMessage(responseType);
            return false;
        }

        /// <summary>
        /// Builds the next step from the factory with this step as its predecessor and makes it the
        /// engine's current step; this step is no longer the engine's step afterwards.
        /// </summary>
        public void StepTransition(StepType stepType, ICalibrationStep step)
        {
            CalibrationEngine.Step = m_calibrationStepFactory.Create(stepType, step);
        }

        /// <summary>
        /// Null shows the invalid-value message; zero or a negative value shows the range message;
        /// any positive value passes.
        /// </summary>
        public bool ValidateLinearWeight(double? weight)
        {
            if (weight.HasValue)
            {
                if (weight.Value <= 0.0)
                {
                    DisplayErrorMessage(LINEAR_WEIGHT_RANGE_ERROR_USER_MESSAGE);
                    return false;
                }

                return true;
            }

            DisplayErrorMessage(LINEAR_WEIGHT_INVALID_VALUE_ERROR_USER_MESSAGE);
            return false;
        }
        
        /// <summary>
        /// Requires the current weight to be positive and strictly greater than the previous one:
        /// previous 50 with current 50 fails. When previous is null, only the positive check
        /// applies.
        /// </summary>
        public bool ValidateLinearWeight(double? previousWeight, double? currentWeight)
        {
            if (currentWeight.HasValue)
            {
                if (currentWeight.Value <= 0.0)
                {
                    DisplayErrorMessage(LINEAR_WEIGHT_RANGE_ERROR_USER_MESSAGE);
                    return false;
                }

                // With lifted comparison, the <= part is already false when either side is null,
                // so the HasValue checks do not change the outcome.
                if (currentWeight <= previousWeight && (currentWeight.HasValue && previousWeight.HasValue))
                {
                    DisplayErrorMessage(LINEAR_WEIGHT_NOT_GREATER_THAN_PREVIOUS_WEIGHT_ERROR_USER_MESSAGE);
                    return false;
                }

                return true;
            }

            DisplayErrorMessage(LINEAR_WEIGHT_INVALID_VALUE_ERROR_USER_MESSAGE);
            return false;
        }

        /// <summary>
        /// A null pitch is treated as a failed reading and gets its own message; otherwise the
        /// inclusive range check decides.
        /// </summary>
        public bool ValidatePitchAngle(double? pitch, double min, double max)
        {
            if (pitch.HasValue)
            {
                return ValidateRange(pitch.Value, min, max, PITCH_RANGE_ERROR_USER_MESSAGE);
            }

            DisplayErrorMessage(PITCH_INVALID_VALUE_ERROR_USER_MESSAGE);
            return false;
        }

        public bool ValidateRollAngle(double? roll, double min, double max)
        {
            if(roll.HasValue)
            {
                return ValidateRange(roll.Value, min, max, ROLL_RANGE_ERROR_USER_MESSAGE);
            }

            DisplayErrorMessage(ROLL_INVALID_VALUE_ERROR_USER_MESSAGE);
            return false;
        }

        /// <summary>
        /// Same pattern as the angle checks, with span-weight messages.
        /// </summary>
        public bool ValidateSpanWeight(double? weight, double min, double max)
        {
            if (weight.HasValue)
            {
                return ValidateRange(weight.Value, min, max, SPAN_WEIGHT_RANGE_ERROR_USER_MESSAGE);
            }

            DisplayErrorMessage(SPAN_WEIGHT_INVALID_VALUE_ERROR_USER_MESSAGE);
            return false;
        }
        
        private void CreateCommandResponseDictionary()
        {
            // Ok is mapped here so it is accepted, but it has no user message; any reply not
            // listed here is classified as Data.
            m_commandResponseToResponseType = new Dictionary<string, CommandResponseType>()
            {
                {COMMAND_OK_RESPONSE,CommandResponseType.Ok},
                {COMMAND_RANGE_ERROR_RESPONSE,CommandResponseType.RangeError},
                {COMMAND_PRIVILEGE_ERROR_RESPONSE,CommandResponseType.PrivilegeError},
                {COMMAND_UNKNOWN_ERROR_RESPONSE,CommandResponseType.UnknownCommandError},
                {COMMAND_COMMS_ERROR_RESPONSE, CommandResponseType.CommunicationsError},
                {COMMAND_ERROR_RESPONSE,CommandResponseType.Error},
                {COMMAND_NO_RESPONSE_ERROR_RESPONSE,CommandResponseType.NoResponseError},
                {COMMAND_MODE_ERROR_RESPONSE,CommandResponseType.ModeError},
            };
        }
        
        private void CreatePitchAndRollRangers(IAngleRangerFactory angleRangerFactory)
        {
            m_angleRanger = angleRangerFactory.Create(NEGATIVE_ANGLE_THRESHOLD, POSITIVE_ANGLE_THRESHOLD);
        }

        private void CreateUserResponseDictionary()
        {
            // Error shares the unknown-command message. Ok and Data have no entry, so they can
            // never trigger a dialog.
            m_responseTypeToUserMessage = new Dictionary<CommandResponseType, string>()
            {
                {CommandResponseType.PrivilegeError, COMMAND_PRIVILEGE_ERROR_USER_MESSAGE},
                {CommandResponseType.RangeError, COMMAND_RANGE_ERROR_USER_MESSAGE},
                {CommandResponseType.CommunicationsError, COMMAND_COMMS_ERROR_USER_MESSAGE},
                {CommandResponseType.UnknownCommandError, COMMAND_UNKNOWN_ERROR_USER_MESSAGE},
                {CommandResponseType.NoResponseError, COMMAND_NO_RESPONSE_ERROR_USER_MESSAGE },
                {CommandResponseType.Error,COMMAND_UNKNOWN_ERROR_USER_MESSAGE},
                {CommandResponseType.ModeError,COMMAND_MODE_ERROR_USER_MESSAGE},
            };
        }

        private void DisplayResponseErrorMessage(CommandResponseType responseType)
        {
            // Types without a message end silently, so no dialog is shown for them.
            if (!m_responseTypeToUserMessage.ContainsKey(responseType))
            {
                return;
            }

            var userMessage = m_responseTypeToUserMessage[responseType];
            DisplayErrorMessage(userMessage);
        }

        private CommandResponseType GetCommandResponseType(string response)
        {
            if (!m_commandResponseToResponseType.ContainsKey(response))
            {
                // Unlisted text is taken as a data value, such as a number, and is accepted by
                // IsResponseTypeAcceptable.
                return CommandResponseType.Data;
            }

            return m_commandResponseToResponseType[response];
        }

        private static bool IsResponseTypeAcceptable(CommandResponseType responseType)
        {
            // Ok and Data are the only accepted types; every other mapped type is rejected.
            return ((CommandResponseType.Ok == responseType) || (CommandResponseType.Data == responseType));
        }

        private void ResetLinearWeightData()
        {
            CalibrationViewModelData.LinearWeightOneDisplay = string.Empty;
            CalibrationViewModelData.LinearWeightTwoDisplay = string.Empty;
            CalibrationViewModelData.LinearWeightThreeDisplay = string.Empty;
            CalibrationViewModelData.LinearWeightFourDisplay = string.Empty;
            CalibrationViewModelData.LinearWeightFiveDisplay = string.Empty;
        }

        /// <summary>
        /// Shared by the pitch, roll and span checks; only the message shown on failure differs.
        /// </summary>
        private bool ValidateRange(double value, double min, double max, string errorMessage)
        {
            if (IsInRange(value, min, max))
            {
                return true;
            }

            DisplayErrorMessage(errorMessage);
            return false;
        }

        #endregion Methods
    }
}
