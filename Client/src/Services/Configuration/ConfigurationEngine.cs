/*
 * Reads and writes scale configuration values through a command dispatcher and hands them out as
 * ordered lists of async steps. Each step takes and returns the same ConfigurationData object.
 * Which steps the lists hold depends on m_deviceType, which a repeating action started in the
 * constructor refreshes from the latest indicator data taken from an observer. Getters parse the
 * scale's reply into the data object and log failures; setters format a value, send it and copy
 * back the response's validity and message. Raw command wrappers and a file save on a worker task
 * complete the public methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Client.Model.Configuration;
using Client.Files;
using Core.Common;
using Core.IO;
using Core.Enums;
using Core.Model;
using Core.Parsers;
using log4net;

// ReSharper disable UseNameofExpression

namespace Client.Services.Configuration
{
    public class ConfigurationEngine : IConfigurationEngine, IDisposable
    {
        #region Fields

        private const int OBSERVER_CAPACITY = 1;
        /// <summary>
        /// Used as UserMessage when a reply fails to parse. CreateInvalidDataErrorLogString writes
        /// the same text as its own literal, so changing this constant does not change the log
        /// text.
        /// </summary>
        public const string INVALID_DATA_USER_MESSAGE = "Received invalid data.";
        /// <summary>
        /// Likewise, CreateInvalidEnumErrorLogString repeats this text as a separate literal.
        /// </summary>
        public const string INVALID_ENUM_DATA_USER_MESSAGE = "Received invalid enumerated data.";

        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IEnumEvaluatorFactory m_enumEvaluatorFactory;
        private readonly ILog m_logger;
        private readonly IFileWriter m_fileWriter;
        private readonly Core.Common.IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        private readonly IActionRepeater m_processIndicatorViewModelDataAction;
        /// <summary>
        /// Written only by ProcessIndicatorViewModelData and read by the two list builders. Until
        /// the first update it holds the enum's default value.
        /// </summary>
        private DeviceType m_deviceType;

        #endregion Fields

        #region Constructors

        public ConfigurationEngine(ICommandDispatcher commandDispatcher, IEnumEvaluatorFactory enumEvaluatorFactory,
            ILog logger, IFileWriter fileWriter,
            Core.Common.IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver,
            IActionRepeater processIndicatorViewModelDataAction)
        {
            m_commandDispatcher = commandDispatcher;
            m_enumEvaluatorFactory = enumEvaluatorFactory;
            m_logger = logger;
            m_fileWriter = fileWriter;
            // The observer field is assigned before the repeater starts, so a
            // ProcessIndicatorViewModelData run cannot find it unset.
            m_indicatorViewModelDataObserver = InitializeObserver(indicatorViewModelDataObserver);
            m_processIndicatorViewModelDataAction = InitializeActionRepeater(processIndicatorViewModelDataAction);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The device type is checked when the list is built, not when its steps run, and each call
        /// returns a new list. For RedJBox the third step skips the threshold read and only sets
        /// DisableGreyJBoxOnlyData.
        /// </summary>
        public IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationValueCommands()
        {
            if (m_deviceType != DeviceType.RedJBox)
                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
                {
                    GetPrimaryUnitsAsync,
                    GetZeroRangeAsync,
                    GetFinalWeightThresholdAsync
                };
            else
            {
                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
            {
                GetPrimaryUnitsAsync,
                GetZeroRangeAsync,
                configurationData =>
                {
                    // Completes at once without contacting the scale; it only flags the data
                    // object.
                    configurationData.DisableGreyJBoxOnlyData = true;
                    return Task.FromResult(configurationData);
                }
            };

            }
        }

        /// <summary>
        /// Goes through RequestValueAsync, the same dispatcher call the getters use. An invalid
        /// response is logged and still returned to the caller.
        /// </summary>
        public Task<CommandResponse> RequestTerminatedCommandAsync(CommandType command)
        {
            return GetTerminatedCommandResponseAsync(command);
        }

        /// <summary>
        /// Logs with the data-request format, which shows what was sent instead of the command
        /// type.
        /// </summary>
        public Task<CommandResponse> RequestNonTerminatedDataAsync(string data)
        {
            return GetNonTerminatedDataResponseAsync(data);
        }

        public Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command)
        {
            return GetNonTerminatedCommandResponseAsync(command);
        }

        /// <summary>
        /// SaveDataToFile catches every exception from the writer, so this task completes with
        /// false instead of faulting.
        /// </summary>
        public Task<bool> SaveDataToFileAsync(string filePath, string data)
        {
            return Task.Factory.StartNew(() => SaveDataToFile(filePath, data));
        }

        /// <summary>
        /// Mirrors the value list, so a read list and a write list built under the same device type
        /// cover the same fields.
        /// </summary>
        public IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationSetCommands()
        {
            if (m_deviceType != DeviceType.RedJBox)

                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
                {
                SetPrimaryUnitsAsync,
                SetZeroRangeAsync,
                SetFinalWeightThresholdAsync
                };
            else
            {
                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
                {
                    SetPrimaryUnitsAsync,
                    SetZeroRangeAsync,
                    configurationData =>
                    {
                        configurationData.DisableGreyJBoxOnlyData = true;
                        return Task.FromResult(configurationData);
                    }
                };

            }
        }

        /// <summary>
        /// Releases the observer and the repeater that the constructor initialised and started.
        /// </summary>
        public void Dispose()
        {
            m_indicatorViewModelDataObserver?.Dispose();
            m_processIndicatorViewModelDataAction?.Dispose();
        }

        /// <summary>
        /// The data object is updated in place and returned. On either failure path
        /// FinalWeightThreshold is reset to null and IsValid to false. NumberStyles.Integer allows
        /// surrounding whitespace and a leading sign, so " -5" parses as -5, while "12.5" fails.
        /// </summary>
        public async Task<ConfigurationData> GetFinalWeightThresholdAsync(ConfigurationData configurationData)
        {
            var commandResponse = await GetCommandValueResponseAsync(CommandType.FinalWeightThreshold).ConfigureAwait(false);

            if (!commandResponse.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.FinalWeightThreshold = default(int?);
                configurationData.UserMessage = commandResponse.UserMessage;
                LogInvalidCommandResponse(commandResponse);
                return configurationData;
            }

            int finalWeightThreshold;

            if (!int.TryParse(commandResponse.ProcessedResponse, NumberStyles.Integer, CultureInfo.InvariantCulture,
                out finalWeightThreshold))
            {
                configurationData.IsValid = false;
                configurationData.FinalWeightThreshold = default(int?);
                configurationData.UserMessage = INVALID_DATA_USER_MESSAGE;
                LogInvalidCommandDataResponse(commandResponse);
                return configurationData;
            }

            configurationData.FinalWeightThreshold = finalWeightThreshold;
            // IsValid is true at this point, because invalid responses have already returned.
            configurationData.IsValid = commandResponse.IsValid;
            return configurationData;
        }

        public async Task<ConfigurationData> GetPrimaryUnitsAsync(ConfigurationData configurationData)
        {
            var commandResponse = await GetCommandValueResponseAsync(CommandType.PrimaryUnits).ConfigureAwait(false);

            // Unlike the other two getters, this path leaves PrimaryUnits at whatever value it
            // held before.
            if (!commandResponse.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.UserMessage = commandResponse.UserMessage;
                LogInvalidCommandResponse(commandResponse);
                return configurationData;
            }

            var enumEvaluator = m_enumEvaluatorFactory.Create<PrimaryUnits>();
            configurationData.PrimaryUnits = enumEvaluator.ParseEnum(commandResponse.ProcessedResponse, PrimaryUnits.Unparsable);

            // Unparsable doubles as the parse-failure fallback, so a scale reply that names it is
            // also rejected.
            if (configurationData.PrimaryUnits == PrimaryUnits.Unparsable)
            {
                configurationData.IsValid = false;
                configurationData.UserMessage = INVALID_ENUM_DATA_USER_MESSAGE;
                LogInvalidCommandEnumDataResponse(commandResponse);
                return configurationData;
            }

            configurationData.IsValid = commandResponse.IsValid;
            return configurationData;
        }

        /// <summary>
        /// NumberStyles.AllowDecimalPoint on its own accepts no sign, whitespace or group
        /// separators. "2.5" parses to 2.5, while "-1" and " 2" fail and clear ZeroRange to null.
        /// </summary>
        public async Task<ConfigurationData> GetZeroRangeAsync(ConfigurationData configurationData)
        {
            var commandResponse = await GetCommandValueResponseAsync(CommandType.ZeroRange).ConfigureAwait(false);

            if (!commandResponse.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.ZeroRange = default(double?);
                configurationData.UserMessage = commandResponse.UserMessage;
                LogInvalidCommandResponse(commandResponse);
                return configurationData;
            }

            double zeroRange;

            if (!double.TryParse(commandResponse.ProcessedResponse, NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out zeroRange))
            {
                configurationData.IsValid = false;
                configurationData.ZeroRange = default(double?);
                configurationData.UserMessage = INVALID_DATA_USER_MESSAGE;
                LogInvalidCommandDataResponse(commandResponse);
                return configurationData;
            }

            configurationData.ZeroRange = zeroRange;
            configurationData.IsValid = commandResponse.IsValid;
            return configurationData;
        }

        /// <summary>
        /// Run by the action repeater. Each run replaces m_deviceType with the device type from the
        /// indicator data the observer yields, which affects later list requests.
        /// </summary>
        public void ProcessIndicatorViewModelData()
        {
            var indicatorViewModelData = m_indicatorViewModelDataObserver.TakeNext();
            m_deviceType = indicatorViewModelData.DeviceType;
        }

        public async Task<ConfigurationData> SetFinalWeightThresholdAsync(ConfigurationData configurationData)
        {
            // For a null FinalWeightThreshold, the nullable's ToString yields an empty string,
            // which is sent as-is.
            var setValue = configurationData.FinalWeightThreshold.ToString();
            var commandResponse =
                await GetCommandSetResponseAsync(CommandType.FinalWeightThreshold, setValue).ConfigureAwait(false);
            // Set steps do not log. The response's validity and message are copied straight onto
            // the data object.
            configurationData.IsValid = commandResponse.IsValid;
            configurationData.UserMessage = commandResponse.UserMessage;
            return configurationData;
        }

        public async Task<ConfigurationData> SetPrimaryUnitsAsync(ConfigurationData configurationData)
        {
            // The scale receives the member's abbreviation from EnumAbbreviationAttribute, not the
            // enum name.
            var setValue = EnumAbbreviationAttribute.FromMember(configurationData.PrimaryUnits);
            var commandResponse =
                await GetCommandSetResponseAsync(CommandType.PrimaryUnits, setValue).ConfigureAwait(false);
            configurationData.IsValid = commandResponse.IsValid;
            configurationData.UserMessage = commandResponse.UserMessage;
            return configurationData;
        }

        public async Task<ConfigurationData> SetZeroRangeAsync(ConfigurationData configurationData)
        {
            // Invariant-culture ToString; 2.5 is sent as "2.5" whatever the current culture.
            var setValue = configurationData.ZeroRange?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            // A null ZeroRange is sent as an empty string.
            var commandResponse =
                await GetCommandSetResponseAsync(CommandType.ZeroRange, setValue).ConfigureAwait(false);
            configurationData.IsValid = commandResponse.IsValid;
            configurationData.UserMessage = commandResponse.UserMessage;
            return configurationData;
        }

        /// <summary>
        /// Two builders prefix the response's own UserMessage and two prefix fixed text. Only the
        /// data-response builder shows SendDataToDevice instead of the command type.
        /// </summary>
        private static string CreateInvalidCommandResponseErrorLogString(CommandResponse commandResponse)
        {
            return commandResponse.UserMessage
                   + " - "
                   + $"Command Type <{commandResponse.CommandType}> - "
                   + $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        private static string CreateInvalidDataErrorLogString(CommandResponse commandResponse)
        {
            return "Received invalid data. - "
                   + $"Command Type <{commandResponse.CommandType}> - "
                   + $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        private static string CreateInvalidDataResponseErrorLogString(CommandResponse commandResponse)
        {
            return commandResponse.UserMessage
                   + " - "
                   + $"Data Request \"{commandResponse.SendDataToDevice}\""
                   + " - "
                   + $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        private static string CreateInvalidEnumErrorLogString(CommandResponse commandResponse)
        {
            return "Received invalid enumerated data. - "
                   + $"Command Type <{commandResponse.CommandType}> - "
                   + $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        /// <summary>
        /// The reply to a set is returned without inspection; callers decide what to do with it.
        /// </summary>
        private Task<CommandResponse> GetCommandSetResponseAsync(CommandType command, string setValue)
        {
            return m_commandDispatcher.RequestSetAsync(command, setValue);
        }

        private Task<CommandResponse> GetCommandValueResponseAsync(CommandType command)
        {
            return m_commandDispatcher.RequestValueAsync(command);
        }

        /// <summary>
        /// Like the other raw wrappers, this only logs an invalid response and never changes it.
        /// </summary>
        private async Task<CommandResponse> GetNonTerminatedCommandResponseAsync(CommandType command)
        {
            var commandResponse = await m_commandDispatcher.RequestNonTerminatedCommandAsync(command).ConfigureAwait(false);
            if (!commandResponse.IsValid)
            {
                LogInvalidCommandResponse(commandResponse);
            }

            return commandResponse;
        }

        private async Task<CommandResponse> GetNonTerminatedDataResponseAsync(string data)
        {
            var commandResponse = await m_commandDispatcher.RequestNonTerminatedDataAsync(data).ConfigureAwait(false);
            if (!commandResponse.IsValid)
            {
                LogInvalidDataResponse(commandResponse);
            }

            return commandResponse;
        }

        private async Task<CommandResponse> GetTerminatedCommandResponseAsync(CommandType command)
        {
            var commandResponse = await m_commandDispatcher.RequestValueAsync(command).ConfigureAwait(false);
            if (!commandResponse.IsValid)
            {
                LogInvalidCommandResponse(commandResponse);
            }

            return commandResponse;
        }

        /// <summary>
        /// Called from the constructor, so device-type updates are scheduled as soon as the engine
        /// exists. 60d is passed to Initialize as it stands.
        /// </summary>
        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessIndicatorViewModelData, 60d);
            actionRepeater.Start();
            return actionRepeater;
        }

        /// <summary>
        /// Static and generic so the constructor can prepare the observer before any instance state
        /// is used.
        /// </summary>
        private static Core.Common.IObserver<T> InitializeObserver<T>(Core.Common.IObserver<T> observer)
        {
            observer.Initialize(OBSERVER_CAPACITY);
            return observer;
        }

        private void LogInvalidCommandDataResponse(CommandResponse commandResponse)
        {
            var errorString = CreateInvalidDataErrorLogString(commandResponse);
            m_logger.Error(errorString);
        }

        private void LogInvalidCommandEnumDataResponse(CommandResponse commandResponse)
        {
            var errorString = CreateInvalidEnumErrorLogString(commandResponse);
            m_logger.Error(errorString);
        }

        private void LogInvalidCommandResponse(CommandResponse commandResponse)
        {
            var errorString = CreateInvalidCommandResponseErrorLogString(commandResponse);
            m_logger.Error(errorString);
        }

        private void LogInvalidDataResponse(CommandResponse commandResponse)
        {
            var errorString = CreateInvalidDataResponseErrorLogString(commandResponse);
            m_logger.Error(errorString);
        }

        /// <summary>
        /// Runs on the StartNew task. The log entry holds both the path and the full data text.
        /// </summary>
        private bool SaveDataToFile(string filePath, string data)
        {
            try
            {
                m_fileWriter.Write(filePath, data);
                return true;
            }
            catch (Exception ex)
            {
                m_logger.Error($"Failed to write to file path=\"{filePath}\", data=\"{data}\"", ex);
                return false;
            }
        }

        #endregion Methods
    }
}
