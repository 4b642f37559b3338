/*
 * Turns requests for indicator commands into text lines to send and trims the replies, using a
 * command table supplied at construction. CreateRequest checks that the command is in the table
 * and marks it as a get or a set depending on whether a value is given. ProcessRequest then builds
 * the outgoing line ending in CRLF. ProcessResponse cuts a terminated reply down to the text after
 * its last '='.
 */
namespace Core.IO.Drivers.ClsIM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Core.Model;
    using Core.Model.Edp;

    public class ClsImDriver : IDeviceDriver
    {
        private const string CRLF = "\r\n";

        /// <summary>
        /// Static, so constructing any driver replaces the table for every instance. Every lookup
        /// reads it.
        /// </summary>
        private static IEnumerable<EdpCommandInfo> m_edpCommands;

        public ClsImDriver(IEdpCommands edpCommands)
        {
            m_edpCommands = edpCommands.Get();
        }

        /// <summary>
        ///     string.IsEmpty if successful, otherwise contains an error message
        /// </summary>
        public (string, CommandRequest) CreateRequest(IEdpCommandRequest edpCommandRequest)
        {
            // Example: CommandType.Tare is in the table, so the message is empty and the entry
            // with its 2000 ms timeout is used.
            var (errorMessage, edpCommandInfo) = IsCommandImplemented(edpCommandRequest.CommandType);

            // On failure the caller gets the message together with a default CommandRequest.
            return string.IsNullOrEmpty(errorMessage) ?
                (string.Empty, CreateCommandRequest(edpCommandRequest, edpCommandInfo)) : 
                (errorMessage, new CommandRequest());
        }

        /// <summary>
        ///     Prepare the data to send to the device.
        /// </summary>
        public CommandRequest ProcessRequest(CommandRequest commandRequest)
        {
            switch (commandRequest.CommandRequestType)
            {
                case CommandRequestType.GetTerminatedCommand:
                case CommandRequestType.GetNonTerminatedCommand:
                    // Example: a get for Tare sends "SC1.TARE" followed by CRLF. A command missing
                    // from the table throws CommandNotImplementedException here.
                    commandRequest.SendDataToDevice = CreateGetCommandString(commandRequest.CommandType);
                    break;
                case CommandRequestType.SetTerminatedCommand:
                    // Example: SpanWeight with SetValue "500" sends "SC1.WVAL=500" followed by
                    // CRLF.
                    commandRequest.SendDataToDevice = CreateSetCommandString(commandRequest.CommandType, commandRequest.SetValue);
                    break;
                case CommandRequestType.GetNonTerminatedData:
                case CommandRequestType.GetTerminatedData:
                    // Raw data is sent as given with CRLF appended. The command table is not
                    // consulted.
                    commandRequest.SendDataToDevice = commandRequest.Data + CRLF;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(CommandRequestType),
                        commandRequest.CommandRequestType, $"Cannot process invalid {typeof(CommandRequestType)}.");
            }
            return commandRequest;
        }

        /// <summary>
        /// Process the device response.
        /// </summary>
        public CommandResponse ProcessResponse(CommandResponse commandResponse)
        {
            // Invalid responses are returned untouched, so ProcessedResponse keeps whatever it
            // held.
            if (!commandResponse.IsValid)
            {
                return commandResponse;
            }

            switch (commandResponse.CommandRequestType)
            {
                case CommandRequestType.GetTerminatedCommand:
                case CommandRequestType.SetTerminatedCommand:
                case CommandRequestType.GetTerminatedData:
                    // Example: "SC1.WVAL=500\r\n" becomes "500". A reply with no '=' keeps its
                    // whole text minus CR and LF, and a null reply throws NullReferenceException.
                    var tempResponse = RemoveCommandString(commandResponse.UnprocessedResponse);
                    commandResponse.ProcessedResponse = tempResponse;
                    break;
                case CommandRequestType.GetNonTerminatedCommand:
                case CommandRequestType.GetNonTerminatedData:
                    // Non-terminated replies are passed through without trimming.
                    commandResponse.ProcessedResponse = commandResponse.UnprocessedResponse;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(CommandRequestType),
                        commandResponse.CommandRequestType,
                        $"Cannot process invalid {typeof(CommandRequestType)}.");
            }
            return commandResponse;
        }

        public string CreateGetCommandString(CommandType command)
        {
            return AppendTerminator(GetCommandString(command));
        }

        public string CreateSetCommandString(CommandType command, string setValue)
        {
            return AppendTerminator(GetCommandString(command) + "=" + setValue);
        }

        private static string AppendTerminator(string data)
        {
            return data + CRLF;
        }

        private static CommandRequest CreateCommandRequest(IEdpCommandRequest edpCommandRequest, EdpCommandInfo edpCommandInfo)
        {
            var commandType = GetCommandRequestType(edpCommandRequest);
            return new CommandRequest
            {
                CommandType = edpCommandRequest.CommandType,
                SetValue = edpCommandRequest.SetValue,
                CommandRequestType = commandType,
                ResponseTimeout = edpCommandInfo.ResponseTimeout
            };
        }

        private static CommandRequestType GetCommandRequestType(IEdpCommandRequest edpCommandRequest)
        {
            // A null or empty SetValue means a get, so CreateRequest only ever produces
            // GetTerminatedCommand or SetTerminatedCommand.
            return IsGetCommandRequest(edpCommandRequest.SetValue)
                ? CommandRequestType.GetTerminatedCommand
                : CommandRequestType.SetTerminatedCommand;
        }

        private string GetCommandString(CommandType commandType)
        {
            var (errorMessage, edpCommandInfo) = IsCommandImplemented(commandType);
            // Unlike CreateRequest, which returns the error as a message, this path throws
            // CommandNotImplementedException.
            return string.IsNullOrEmpty(errorMessage) ? edpCommandInfo.CommandString : throw new CommandNotImplementedException(errorMessage);
        }

        private (string, EdpCommandInfo) IsCommandImplemented(CommandType commandType)
        {
            // If the table held several entries for one command type, the first one would be used.
            if (m_edpCommands.Any(x => x.CommandType.Equals(commandType)))
            {
                return (string.Empty, m_edpCommands.FirstOrDefault(x => x.CommandType.Equals(commandType)));
            }

            return ($"Command type '{commandType}' not " + "implemented by driver 'ClsImDriver'.", new EdpCommandInfo());
        }

        private static bool IsGetCommandRequest(string setValue)
        {
            return string.IsNullOrEmpty(setValue);
        }

        private static string RemoveCommandString(string response)
        {
            var tempResponse = response.Split('=').ToList();
            // Split always yields at least one piece, and the Replace calls strip CR and LF
            // wherever they appear in it.
            return tempResponse.LastOrDefault()?.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
    }
}
