/*
 * Reads and writes a device's primary units, zero range and final weight threshold through an
 * ICommandDispatcher, filling or reading a ConfigurationData that is passed along and returned. It
 * logs invalid replies through log4net. The constructor sizes an observer and starts an action
 * repeater whose callback, ProcessIndicatorViewModelData, takes the next indicator data and
 * records its DeviceType. GetConfigurationValueCommands and GetConfigurationSetCommands build
 * their step lists from that recorded type, so until the first callback runs they see DeviceType's
 * default value. Dispose releases the observer and the repeater.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.Common;
using Core.Enums;
using Core.IO;
using Core.Model;
using Core.Parsers;
using log4net;
using ScaleTest.Files;
using ScaleTest.Model;

namespace Client.Services.Configuration
{
    public class ConfigurationEngine : IConfigurationEngine, IDisposable
    {
        #region Constants

        /// <summary>
        /// Capacity handed to the indicator observer in InitializeObserver.
        /// </summary>
        private const int OBSERVER_CAPACITY = 1;
        /// <summary>
        /// Put in UserMessage when a reply passes IsValid but its text fails the int or double
        /// parse; it also prefixes the matching log line.
        /// </summary>
        public const string INVALID_DATA_USER_MESSAGE = "Received invalid data.";
        /// <summary>
        /// Put in UserMessage when the primary-units reply maps to PrimaryUnits.None; it also
        /// prefixes that log line.
        /// </summary>
        public const string INVALID_ENUM_DATA_USER_MESSAGE = "Received invalid enumerated data.";

        #endregion

        #region Constructors

        /// <summary>
        /// The observer field is assigned before the repeater is initialized and started, because
        /// the repeated action reads m_indicatorViewModelDataObserver.
        /// </summary>
        public ConfigurationEngine(ICommandDispatcher commandDispatcher,
            IEnumEvaluatorFactory enumEvaluatorFactory,
            ILog logger,
            IFileWriter fileWriter,
            IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver,
            IActionRepeater processIndicatorViewModelDataAction)
        {
            m_commandDispatcher = commandDispatcher;
            m_enumEvaluatorFactory = enumEvaluatorFactory;
            m_logger = logger;
            m_fileWriter = fileWriter;
            m_indicatorViewModelDataObserver = InitializeObserver(indicatorViewModelDataObserver);
            m_processIndicatorViewModelDataAction = InitializeActionRepeater(processIndicatorViewModelDataAction);
        }

        #endregion

        #region Fields

        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IEnumEvaluatorFactory m_enumEvaluatorFactory;
        private readonly ILog m_logger;
        private readonly IFileWriter m_fileWriter;
        private readonly IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        private readonly IActionRepeater m_processIndicatorViewModelDataAction;
        /// <summary>
        /// Only ProcessIndicatorViewModelData writes this field; until it first runs, the field
        /// holds DeviceType's default value.
        /// </summary>
        private DeviceType m_deviceType;

        #endregion

        #region IConfigurationEngine

        /// <summary>
        /// Builds a new list on each call, so the device type is checked at call time. Each step
        /// takes a ConfigurationData and returns it filled in.
        /// </summary>
        public IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationValueCommands()
        {
            // Any value other than Scale takes the second list.
            if (m_deviceType.Equals(DeviceType.Scale))
            {
                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
                {
                    GetPrimaryUnitsAsync,
                    GetZeroRangeAsync,
                    (configurationData) =>
                    {
                        // On a Scale this takes the place of the threshold read. It reads nothing
                        // from the device, only sets a flag, and is wrapped in a completed task to
                        // fit the list's signature.
                        configurationData.DisableGreyJBoxOnlyData = true;
                        return Task.FromResult(configurationData);
                    }
                };
            }

            return new List<Func<ConfigurationData, Task<ConfigurationData>>>
            {
                GetPrimaryUnitsAsync,
                GetZeroRangeAsync,
                GetFinalWeightThresholdAsync
            };
        }

        /// <summary>
        /// Sends the same value request as the Get*Async methods and logs an invalid reply, but
        /// returns the raw CommandResponse without parsing it.
        /// </summary>
        public Task<CommandResponse> RequestTerminatedCommandAsync(CommandType command) => GetTerminatedCommandResponseAsync(command);

        /// <summary>
        /// This and the next wrapper log an invalid response and then return it unchanged.
        /// </summary>
        public Task<CommandResponse> RequestNonTerminatedDataAsync(string data) => GetNonTerminatedDataResponseAsync(data);

        public Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command) => GetNonTerminatedCommandResponseAsync(command);

        /// <summary>
        /// Runs the synchronous write in a task started with Task.Factory.StartNew. The task yields
        /// false instead of faulting when the writer throws.
        /// </summary>
        public Task<bool> SaveDataToFileAsync(string filePath, string data) =>
            Task.Factory.StartNew(() => SaveDataToFile(filePath, data));

        /// <summary>
        /// Mirrors GetConfigurationValueCommands for writing: a Scale gets the flag-only step in
        /// place of SetFinalWeightThresholdAsync.
        /// </summary>
        public IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationSetCommands()
        {
            if (m_deviceType.Equals(DeviceType.Scale))
            {
                return new List<Func<ConfigurationData, Task<ConfigurationData>>>
                {
                    SetPrimaryUnitsAsync,
                    SetZeroRangeAsync,
                    (configurationData) =>
                    {
                        configurationData.DisableGreyJBoxOnlyData = true;
                        return Task.FromResult(configurationData);
                    }
                };
            }

            return new List<Func<ConfigurationData, Task<ConfigurationData>>>
            {
                SetPrimaryUnitsAsync,
                SetZeroRangeAsync,
                SetFinalWeightThresholdAsync
            };
        }

        public void Dispose()
        {
            m_indicatorViewModelDataObserver?.Dispose();
            m_processIndicatorViewModelDataAction?.Dispose();
        }

        #endregion

        #region Get Commands

        /// <summary>
        /// Reads the threshold as an invariant-culture integer. On an invalid reply or unparseable
        /// text, it clears FinalWeightThreshold, sets IsValid false, stores a user message and
        /// logs. For example, "250" gives 250, while "25.0" fails NumberStyles.Integer and yields
        /// INVALID_DATA_USER_MESSAGE.
        /// </summary>
        public async Task<ConfigurationData> GetFinalWeightThresholdAsync(ConfigurationData configurationData)
        {
            var response = await GetCommandValueResponseAsync(CommandType.FinalWeightThreshold).ConfigureAwait(false);

            if (!response.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.FinalWeightThreshold = null;
                configurationData.UserMessage = response.UserMessage;
                LogInvalidCommandResponse(response);
                return configurationData;
            }

            int value;
            if (!int.TryParse(response.ProcessedResponse, NumberStyles.Integer, CultureInfo.InvariantCulture,
                out value))
            {
                configurationData.IsValid = false;
                configurationData.FinalWeightThreshold = null;
                configurationData.UserMessage = INVALID_DATA_USER_MESSAGE;
                LogInvalidCommandDataResponse(response);
                return configurationData;
            }

            configurationData.FinalWeightThreshold = value;
            // response.IsValid is true at this point, so this marks the data valid and leaves
            // UserMessage as it was.
            configurationData.IsValid = response.IsValid;
            return configurationData;
        }

        /// <summary>
        /// Maps the reply text to PrimaryUnits through the enum evaluator, with None as the
        /// fallback, so an unrecognised reply becomes None and is treated as invalid. Unlike the
        /// other getters, an invalid response leaves PrimaryUnits unchanged instead of clearing it.
        /// </summary>
        public async Task<ConfigurationData> GetPrimaryUnitsAsync(ConfigurationData configurationData)
        {
            var response = await GetCommandValueResponseAsync(CommandType.PrimaryUnits).ConfigureAwait(false);

            if (!response.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.UserMessage = response.UserMessage;
                LogInvalidCommandResponse(response);
                return configurationData;
            }

            var enumEvaluator = m_enumEvaluatorFactory.Create<PrimaryUnits>();
            configurationData.PrimaryUnits = enumEvaluator.ParseEnum(response.ProcessedResponse, PrimaryUnits.None);
            if (configurationData.PrimaryUnits == PrimaryUnits.None)
            {
                configurationData.IsValid = false;
                configurationData.UserMessage = INVALID_ENUM_DATA_USER_MESSAGE;
                LogInvalidCommandEnumDataResponse(response);
                return configurationData;
            }

            // Always true here, because the invalid case returned earlier.
            configurationData.IsValid = response.IsValid;
            return configurationData;
        }

        /// <summary>
        /// Parses with AllowDecimalPoint only. So "0.5" reads as 0.5, but "-0.5", "1e3" or text
        /// with surrounding spaces fail, which clears ZeroRange and sets INVALID_DATA_USER_MESSAGE.
        /// </summary>
        public async Task<ConfigurationData> GetZeroRangeAsync(ConfigurationData configurationData)
        {
            var response = await GetCommandValueResponseAsync(CommandType.ZeroRange).ConfigureAwait(false);

            if (!response.IsValid)
            {
                configurationData.IsValid = false;
                configurationData.ZeroRange = null;
                configurationData.UserMessage = response.UserMessage;
                LogInvalidCommandResponse(response);
                return configurationData;
            }

            double value;
            if (!double.TryParse(response.ProcessedResponse, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture,
                out value))
            {
                configurationData.IsValid = false;
                configurationData.ZeroRange = null;
                configurationData.UserMessage = INVALID_DATA_USER_MESSAGE;
                LogInvalidCommandDataResponse(response);
                return configurationData;
            }

            configurationData.ZeroRange = value;
            // Always true here, because the invalid case returned earlier.
            configurationData.IsValid = response.IsValid;
            return configurationData;
        }

        #endregion

        #region Indicator Data

        /// <summary>
        /// Repeater callback: takes the next indicator data from the observer and keeps only its
        /// DeviceType, which decides the lists the two command builders return.
        /// </summary>
        public void ProcessIndicatorViewModelData()
        {
            var indicatorViewModelData = m_indicatorViewModelDataObserver.TakeNext();
            m_deviceType = indicatorViewModelData.DeviceType;
        }

        #endregion

        #region Set commands

        /// <summary>
        /// An unset threshold is sent as an empty string, because Nullable&lt;int&gt;.ToString
        /// returns an empty string when there is no value.
        /// </summary>
        public async Task<ConfigurationData> SetFinalWeightThresholdAsync(ConfigurationData configurationData)
        {
            string finalWeightThreshold = configurationData.FinalWeightThreshold.ToString();

            var response = await GetCommandSetResponseAsync(CommandType.FinalWeightThreshold, finalWeightThreshold)
                .ConfigureAwait(false);

            // IsValid and UserMessage are copied straight from the reply, overwriting whatever an
            // earlier step left.
            configurationData.IsValid = response.IsValid;
            configurationData.UserMessage = response.UserMessage;

            return configurationData;
        }

        /// <summary>
        /// Converts PrimaryUnits to text with EnumAbbreviationAttribute.FromMember before sending
        /// it.
        /// </summary>
        public async Task<ConfigurationData> SetPrimaryUnitsAsync(ConfigurationData configurationData)
        {
            var primaryUnits = EnumAbbreviationAttribute.FromMember(configurationData.PrimaryUnits);

            var response = await GetCommandSetResponseAsync(CommandType.PrimaryUnits, primaryUnits).ConfigureAwait(false);

            configurationData.IsValid = response.IsValid;
            configurationData.UserMessage = response.UserMessage;

            return configurationData;
        }

        public async Task<ConfigurationData> SetZeroRangeAsync(ConfigurationData configurationData)
        {
            // A null zero range becomes an empty string. The value is formatted with the invariant
            // culture so it matches the read side's invariant parse.
            var zeroRange = configurationData.ZeroRange?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

            var response = await GetCommandSetResponseAsync(CommandType.ZeroRange, zeroRange).ConfigureAwait(false);

            configurationData.IsValid = response.IsValid;
            configurationData.UserMessage = response.UserMessage;

            return configurationData;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Prefixes with the response's own UserMessage. For a ZeroRange reply "abc", the rest
        /// reads "- Command Type &lt;ZeroRange&gt; - Scale Response "abc"".
        /// </summary>
        private static string CreateInvalidCommandResponseErrorLogString(CommandResponse commandResponse)
        {
            return $"{commandResponse.UserMessage} - " +
                   $"Command Type <{commandResponse.CommandType}> - " +
                   $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        /// <summary>
        /// Prefixes with the fixed INVALID_DATA_USER_MESSAGE, because the response passed IsValid
        /// and only the later numeric parse failed.
        /// </summary>
        private static string CreateInvalidDataErrorLogString(CommandResponse commandResponse)
        {
            return $"{INVALID_DATA_USER_MESSAGE} - " +
                   $"Command Type <{commandResponse.CommandType}> - " +
                   $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        /// <summary>
        /// Used for raw data requests, so it logs the data sent (SendDataToDevice) instead of a
        /// command type.
        /// </summary>
        private static string CreateInvalidDataResponseErrorLogString(CommandResponse commandResponse)
        {
            return $"{commandResponse.UserMessage} - " +
                   $"Data Request \"{commandResponse.SendDataToDevice}\" - " +
                   $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        /// <summary>
        /// Prefixes with the fixed enum message, because only the PrimaryUnits mapping failed.
        /// </summary>
        private static string CreateInvalidEnumErrorLogString(CommandResponse commandResponse)
        {
            return $"{INVALID_ENUM_DATA_USER_MESSAGE} - " +
                   $"Command Type <{commandResponse.CommandType}> - " +
                   $"Scale Response \"{commandResponse.ProcessedResponse}\"";
        }

        /// <summary>
        /// Set requests are not logged here or in the Set*Async callers, so an invalid set reply
        /// shows only through UserMessage.
        /// </summary>
        private Task<CommandResponse> GetCommandSetResponseAsync(CommandType command, string setValue) =>
            m_commandDispatcher.RequestSetAsync(command, setValue);

        private Task<CommandResponse> GetCommandValueResponseAsync(CommandType command) =>
            m_commandDispatcher.RequestValueAsync(command);

        /// <summary>
        /// Logs an invalid response with its command type, then returns the response either way.
        /// </summary>
        private async Task<CommandResponse> GetNonTerminatedCommandResponseAsync(CommandType command)
        {
            var response = await m_commandDispatcher.RequestNonTerminatedCommandAsync(command).ConfigureAwait(false);
            if (!response.IsValid)
            {
                LogInvalidCommandResponse(response);
            }

            return response;
        }

        /// <summary>
        /// Logs with the sent data rather than a command type, since this request carries raw text.
        /// </summary>
        private async Task<CommandResponse> GetNonTerminatedDataResponseAsync(string data)
        {
            var response = await m_commandDispatcher.RequestNonTerminatedDataAsync(data).ConfigureAwait(false);
            if (!response.IsValid)
            {
                LogInvalidDataResponse(response);
            }

            return response;
        }

        private async Task<CommandResponse> GetTerminatedCommandResponseAsync(CommandType command)
        {
            var response = await m_commandDispatcher.RequestValueAsync(command).ConfigureAwait(false);
            if (!response.IsValid)
            {
                LogInvalidCommandResponse(response);
            }

            return response;
        }

        /// <summary>
        /// Registers ProcessIndicatorViewModelData with an argument of 60 and starts the repeater
        /// at once, so device-type updates begin during construction.
        /// </summary>
        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessIndicatorViewModelData, 60);
            actionRepeater.Start();
            return actionRepeater;
        }

        /// <summary>
        /// Sizes the observer with OBSERVER_CAPACITY before the constructor stores it.
        /// </summary>
        private static IObserver<T> InitializeObserver<T>(IObserver<T> observer)
        {
            observer.Initialize(OBSERVER_CAPACITY);
            return observer;
        }

        private void LogInvalidCommandDataResponse(CommandResponse commandResponse)
        {
            var errorLogString = CreateInvalidDataErrorLogString(commandResponse);
            m_logger.Error(errorLogString);
        }

        private void LogInvalidCommandEnumDataResponse(CommandResponse commandResponse)
        {
            var errorLogString = CreateInvalidEnumErrorLogString(commandResponse);
            m_logger.Error(errorLogString);
        }

        private void LogInvalidCommandResponse(CommandResponse commandResponse)
        {
            var errorLogString = CreateInvalidCommandResponseErrorLogString(commandResponse);
            m_logger.Error(errorLogString);
        }

        private void LogInvalidDataResponse(CommandResponse commandResponse)
        {
            var errorLogString = CreateInvalidDataResponseErrorLogString(commandResponse);
            m_logger.Error(errorLogString);
        }

        /// <summary>
        /// Any exception from the writer is logged with the path and the full data and turned into
        /// false, so SaveDataToFileAsync returns a result rather than a faulted task.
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

        #endregion
    }
}
