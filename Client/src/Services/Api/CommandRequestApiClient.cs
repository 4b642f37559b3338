/*
 * Posts a ClientCommandRequest as JSON to api/v1/commandRequest/ on the factory's HttpClient and
 * reads a CommandResponse back. A non-success status or an exception is not passed on. Either one
 * becomes a CommandResponse with IsValid false that echoes the request's type fields and explains
 * the failure in UserMessage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.IO;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class CommandRequestApiClient : ICommandRequestApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
    
        public CommandRequestApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public async Task<CommandResponse> RequestAsync(ClientCommandRequest clientCommandRequest)
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/commandRequest/", clientCommandRequest)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CommandResponse>()
                        .ConfigureAwait(false);
                }
                
                // The status reason phrase, for example "Not Found" for a 404, becomes the
                // UserMessage.
                return CreateInvalidResponseAsync(clientCommandRequest, response.ReasonPhrase);
            }
            catch (Exception exception)
            {
                // The exception is logged first. The user message then adds the inner exception's
                // message when there is one; a missing inner exception adds empty text.
                m_logger.Error(exception);
                return CreateInvalidResponseAsync(clientCommandRequest,
                    "The following error occurred while communicating with VIRTUi3 server.\r\n\r\n" +
                    $"{exception.Message} {exception?.InnerException?.Message}");
            }
        }
        
        /// <summary>
        /// Builds the result synchronously. Copying CommandRequestType, CommandType and
        /// SendDataToDevice from the request lets the caller see which request failed.
        /// </summary>
        private static CommandResponse CreateInvalidResponseAsync(ClientCommandRequest clientCommandRequest,
            string userMessage)
        {
            return new CommandResponse
            {
                IsValid = false,
                CommandRequestType = clientCommandRequest.CommandRequestType,
                CommandType = clientCommandRequest.CommandType,
                SendDataToDevice = clientCommandRequest.SendDataToDevice,
                UserMessage = userMessage
            };
        }
    }
}
