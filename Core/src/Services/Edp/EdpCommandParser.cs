/*
 * Turns a text request of the form COMMAND or COMMAND=value into an EDP command request, checked
 * against a case-insensitive table of allowed commands. Parse first decides get versus set from
 * the shape of the text. ProcessRequest then splits out the command name and value, looks the name
 * up, and asks the matching validator whether that request type is allowed for the command.
 * Failures come back as a non-empty user message with an empty request, and success comes back
 * with an empty message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.Model;
using Core.Model.Edp;

namespace Core.Services.Edp
{
    public class EdpCommandParser : IEdpCommandParser
    {
        /// <summary>
        /// This field is static, so every instance shares the table and each constructor call
        /// replaces it.
        /// </summary>
        private static IDictionary<string, IEdpCommand> m_allowedEdpCommands;

        public EdpCommandParser(IAllowedEdpCommands allowedEdpCommands)
        {
            m_allowedEdpCommands = CreateCaseInvariantDictionary(allowedEdpCommands.Get());
        }

        public (string UserMessage, IEdpCommandRequest CommandRequest) Parse(string userRequest)
        {
            if (string.IsNullOrEmpty(userRequest))
            {
                return ("Edp command request is empty. Please provide a valid edp command request.",
                    new EdpCommandRequest());
            }

            if (IsGetRequest(userRequest))
            {
                return ProcessRequest(userRequest, IsGetCommandAllowed);
            }

            return ProcessRequest(userRequest, IsSetCommandAllowed);
        }

        private static IDictionary<string, IEdpCommand> CreateCaseInvariantDictionary(
            IDictionary<string, IEdpCommand> oldDictionary)
        {
            // A null list of allowed commands yields an empty table, and every request is then
            // reported as unsupported.
            if (oldDictionary == null)
            {
                return new Dictionary<string, IEdpCommand>();
            }

            return new Dictionary<string, IEdpCommand>(oldDictionary, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Example: "zero=1" gives "ZERO". Split always returns at least one element for a non-null
        /// string, so the result here is not null.
        /// </summary>
        private static string GetCommand(string userRequest)
        {
            //takes everything before the equal (=) sign
            return userRequest.Split('=').ToList().FirstOrDefault()?.ToUpper();
        }

        /// <summary>
        /// Takes the last segment, so "a=b=c" yields "c". With no '=' the result is an empty
        /// string, and "unit=" also yields an empty string.
        /// </summary>
        private static string GetSetValue(string userRequest)
        {
            var requestParts = userRequest.Split('=').ToList();
            return requestParts.Count < 2 ? "" : requestParts.LastOrDefault();
        }

        private static bool IsGetCommandAllowed(AllowedCommandRequestType allowedCommandRequestType)
        {
            return allowedCommandRequestType == AllowedCommandRequestType.GetCommandOnly
                   || allowedCommandRequestType == AllowedCommandRequestType.GetOrSetCommand;
        }

        /// <summary>
        /// A request is a get when it has no '=' ("unit") or exactly one '=' with nothing after it
        /// ("unit="). Anything else, including "a=b=c", is treated as a set request.
        /// </summary>
        private static bool IsGetRequest(string userRequest)
        {
            var requestParts = userRequest.Split('=');
            if (requestParts.Length <= 1)
            {
                return true;
            }

            return requestParts.Length == 2 && string.IsNullOrEmpty(requestParts.LastOrDefault());
        }

        private static bool IsSetCommandAllowed(AllowedCommandRequestType allowedCommandRequestType)
        {
            return allowedCommandRequestType == AllowedCommandRequestType.SetCommandOnly
                   || allowedCommandRequestType == AllowedCommandRequestType.GetOrSetCommand;
        }

        /// <summary>
        /// requestTypeValidator is either IsGetCommandAllowed or IsSetCommandAllowed. A known
        /// command whose allowed type does not match gets a message that names the allowed type.
        /// </summary>
        private (string UserMessage, IEdpCommandRequest EdpCommandRequest) ProcessRequest(string userRequest,
            Func<AllowedCommandRequestType, bool> requestTypeValidator)
        {
            var (command, setValue) = SplitCommandAndSetValue(userRequest);
            if (m_allowedEdpCommands.ContainsKey(command))
            {
                var edpCommand = m_allowedEdpCommands[command];
                if (requestTypeValidator.Invoke(edpCommand.AllowedCommandRequestType))
                {
                    var edpCommandRequest = new EdpCommandRequest {CommandType = edpCommand.CommandType, SetValue = setValue};
                    return ("", edpCommandRequest);
                }

                return ($"The edp request type for '{userRequest}' is not supported. " +
                        $"Request type allowed is '{edpCommand.AllowedCommandRequestType}'.", new EdpCommandRequest());
            }

            return ($"Edp command '{command}' in request '{userRequest}' is not supported.", new EdpCommandRequest());
        }

        private static (string Command, string SetValue)
            SplitCommandAndSetValue(string userRequest)
        {
            var edpCommand = GetCommand(userRequest);
            var setValue = GetSetValue(userRequest);
            return (edpCommand, setValue);
        }
    }
}
