/*
 * Reads a fixed series of device diagnostic values through an injected command dispatcher and
 * gathers them into one DiagnosticViewModelData; it can also clear the device's diagnostic flags.
 * The constructor builds an ordered list of reader methods. GetDiagnosticViewModelData walks that
 * list: each reader sends one command through GetCommandValueResponse, stores the processed text
 * in its own property and hands the response back. The walk stops at the first invalid response
 * and returns an error object instead of partial data. Every dispatcher call is a blocking wait on
 * an async request, so both public methods hold the calling thread until their requests return.
 */
namespace Client.Services.Diagnostic
{
    using System;
    using System.Collections.Generic;
    using Client.ViewModel.Diagnostic;
    using Core.IO;
    using Core.Model;
    using Microsoft.Practices.ObjectBuilder2;

    /// <summary>
    /// DiagnosticEngine Class
    /// </summary>
    public class DiagnosticEngine : IDiagnosticEngine
    {
        /// <summary>
        /// Sends every command, for all the readers and for ClearDiagnosticFlags alike; it is not
        /// null-checked here.
        /// </summary>
        private readonly ICommandDispatcher m_commandDispatcher;
        /// <summary>
        /// Filled once by CreateCommandList. Its order is the order in which commands are sent, and
        /// so the order in which a failure is found.
        /// </summary>
        private IList<Func<DiagnosticViewModelData, CommandResponse>> m_diagnosticCommands;

        public DiagnosticEngine(ICommandDispatcher commandDispatcher)
        {
            m_commandDispatcher = commandDispatcher;

            // The list is built here so GetDiagnosticViewModelData can run right after
            // construction; its entries are bound to this instance and its dispatcher.
            CreateCommandList();
        }

        /// <summary>
        /// Clears the diagnostic flags.
        /// </summary>
        public bool ClearDiagnosticFlags()
        {
            // Clearing the flags works by asking for DiagnosticStatusClear. Success means either a value or
            // no data came back.
            var response = GetCommandValueResponse(commandType: CommandType.DiagnosticStatusClear);
            // Success is judged by CommandResponseType here, not by IsValid as the diagnostic
            // readers judge it, so a response can pass on its type alone.
            return IsResponseTypeAcceptable(response.CommandResponseType);
        }

        public DiagnosticViewModelData GetDiagnosticViewModelData()
        {
            // Each reader fills this object in place; it is returned only if every reader
            // succeeded.
            var viewModelData = new DiagnosticViewModelData();

            // Once this is false, each later lambda call returns at once and sends no command. For
            // example, if the fourth reader, GetOverloadStatus, comes back with IsValid false, the
            // remaining ten readers are skipped.
            var isValid = true;
            // Starts as a fresh response, so an empty list fails nothing and returns the empty
            // viewModelData. Afterwards it holds the latest response, which after a failure is the
            // failing one.
            CommandResponse response = new CommandResponse();

            m_diagnosticCommands.ForEach(action: commandFunc =>
            {
                if (!isValid)
                {
                    return;
                }

                response = commandFunc(viewModelData);

                isValid = response.IsValid;
            });

            if (!isValid)
            {
                // Values read before the failure are discarded. The caller gets a new object that
                // carries only the error flag and the failing command's UserMessage.
                return new DiagnosticViewModelData { IsError = true, ErrorMessage = response.UserMessage };
            }

            return viewModelData;
        }

        private void CreateCommandList()
        {
            // Position in this list decides when a reader runs and whether an earlier failure
            // skips it. The first entry that fails supplies the error message. A new reader needs
            // a method in the pattern below and a place in this list.
            m_diagnosticCommands = new List<Func<DiagnosticViewModelData, CommandResponse>>
            {
                GetCellOneMilliVolt,
                GetCellTwoMilliVolt,

                GetCellConnectionStatus,
                GetOverloadStatus,
                GetUnderloadStatus,

                GetPowerSupplyVoltage,
                GetPowerSupplyStatus,
                GetExcitationVoltage,
                GetExcitationStatus,

                GetLc1Trim,
                GetLc2Trim,

                GetCellNoise,

                GetFirmwareVersion,

                GetZeroChange
            };
        }

        /// <summary>
        /// Every reader follows this pattern: it sends one command, copies ProcessedResponse into
        /// its matching property whether the response is valid or not, and returns the response so
        /// the loop can check IsValid.
        /// </summary>
        private CommandResponse GetCellConnectionStatus(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.CellConnectionStatus);
            viewModelData.CellConnectionStatus = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetCellNoise(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.CellNoise);
            viewModelData.CellNoise = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetCellOneMilliVolt(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.Lc1RawVoltage);
            viewModelData.CellOneRawMilliVolt = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetCellTwoMilliVolt(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.Lc2RawVoltage);
            viewModelData.CellTwoRawMilliVolt = response.ProcessedResponse;
            return response;
        }

        /// <summary>
        /// Gets the command value response.
        /// </summary>
        /// <param name="commandType">The command.</param>
        /// <returns>CommandResponse</returns>
        private CommandResponse GetCommandValueResponse(CommandType commandType)
        {
            // Blocks on the async dispatcher request. GetAwaiter().GetResult() rethrows the task's
            // own exception rather than an AggregateException, and no method in this class catches
            // it.
            return m_commandDispatcher.RequestValueAsync(command: commandType).GetAwaiter().GetResult();
        }

        private CommandResponse GetExcitationStatus(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.ExcitationStatus);
            viewModelData.ExcitationStatus = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetExcitationVoltage(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.ExcitationVoltage);
            viewModelData.ExcitationVoltage = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetFirmwareVersion(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.FirmwareVersion);
            viewModelData.JBoxFirmwareVersion = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetLc1Trim(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.Lc1Trim);
            viewModelData.Lc1Trim = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetLc2Trim(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.Lc2Trim);
            viewModelData.Lc2Trim = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetOverloadStatus(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.OverloadStatus);
            viewModelData.OverloadStatus = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetPowerSupplyStatus(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.PowerSupplyStatus);
            viewModelData.PowerSupplyStatus = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetPowerSupplyVoltage(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.PowerSupplyVoltage);
            viewModelData.PowerSupplyVoltage = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetUnderloadStatus(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.UnderloadStatus);
            viewModelData.UnderloadStatus = response.ProcessedResponse;
            return response;
        }

        private CommandResponse GetZeroChange(DiagnosticViewModelData viewModelData)
        {
            var response = GetCommandValueResponse(commandType: CommandType.ZeroChange);

            // An invalid ZeroChange answer is still accepted when its processed text is exactly
            // "??" or blank. For example, "??" with IsValid false ends as IsValid true with the
            // text "Not Supported", so the whole diagnostic read still succeeds. Any other invalid
            // text stays invalid and fails the read.
            if (!response.IsValid)
            {
                if (response.ProcessedResponse.Equals("??") || string.IsNullOrWhiteSpace(response.ProcessedResponse))
                {
                    response.IsValid = true;
                    response.ProcessedResponse = "Not Supported";
                }
            }

            // Runs in both cases, so the property holds the device text, the substituted "Not
            // Supported", or the invalid text.
            viewModelData.ZeroChange = response.ProcessedResponse;
            return response;
        }

        /// <summary>
        /// Determines whether [is response type acceptable] [the specified response type].
        /// </summary>
        /// <param name="responseType">Type of the response.</param>
        /// <returns>bool</returns>
        private static bool IsResponseTypeAcceptable(CommandResponseType responseType)
        {
            // Ok counts as success as well as Data.
            return responseType == CommandResponseType.Data || responseType == CommandResponseType.Ok;
        }
    }
}
