/*
 * Runs a text EDP request end to end. The parser turns it into an EDP command request, the device
 * driver converts that into a device CommandRequest, and the dispatcher sends it and awaits the
 * response. Each stage reports failure through a non-empty user message, and the first such
 * message stops the chain and is returned with an empty response.
 */
using System;
using System.Threading.Tasks;
using Core.IO;
using Core.IO.Drivers;
using Core.Model.Edp;

namespace Core.Services.Edp
{
    public class EdpCommandService : IEdpCommandService
    {
        private readonly IEdpCommandParser m_edpCommandParser;
        private readonly IDeviceDriver m_deviceDriver;
        private readonly ICommandDispatcher m_commandDispatcher;

        public EdpCommandService(IEdpCommandParser edpCommandParser, IDeviceDriver deviceDriver,
            ICommandDispatcher commandDispatcher)
        {
            m_edpCommandParser = edpCommandParser;
            m_deviceDriver = deviceDriver;
            m_commandDispatcher = commandDispatcher;
        }

        public async Task<(string UserMessage, string UnprocessedResponse)> ProcessAsync(
            string userRequest)
        {
            var (userMessage, edpCommandRequest) = m_edpCommandParser.Parse(userRequest);

            if (HasErred(userMessage))
            {
                return GetErrorResponse(userMessage);
            }

            CommandRequest deviceCommandRequest;
            (userMessage, deviceCommandRequest) = m_deviceDriver.CreateRequest(edpCommandRequest);
            if (HasErred(userMessage))
            {
                return GetErrorResponse(userMessage);
            }
            
            var commandResponse = await m_commandDispatcher.EnqueueRequestAsync(deviceCommandRequest).ConfigureAwait(false);

            // When the dispatcher sets a user message, the unprocessed response is returned in
            // both fields and that message is not passed on. Otherwise the dispatcher's empty
            // message is returned together with the unprocessed response.
            return HasErred(commandResponse.UserMessage)
                ? new ValueTuple<string, string>(commandResponse.UnprocessedResponse,
                    commandResponse.UnprocessedResponse)
                : (commandResponse.UserMessage, commandResponse.UnprocessedResponse);
        }

        private static (string UserMessage, string UnprocessedResponse) GetErrorResponse(string errorMessage)
        {
            return (errorMessage, "");
        }

        private static bool HasErred(string errorMessage)
        {
            return !String.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Disposes the dispatcher passed in through the constructor, so the dispatcher's lifetime
        /// ends with this service.
        /// </summary>
        public void Dispose()
        {
            m_commandDispatcher?.Dispose();
        }
    }
}
