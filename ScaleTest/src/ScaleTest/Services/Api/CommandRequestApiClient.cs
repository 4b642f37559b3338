using System.Net.Http;
using System.Threading.Tasks;
using Core.IO;
using Core.Services.Api;
using log4net;

namespace ScaleTest.Services.Api
{
    /// <summary>
    /// Command Request Api Client portion of our application.
    /// 
    /// This class sends http requests of type Http.Post
    /// 
    /// Errors are logged and turned into an invalid response.
    /// </summary>
    public class CommandRequestApiClient : ICommandRequestApiClient
    {
        readonly ILog m_logger;
        readonly IHttpClientFactory m_httpClientFactory;
        #region Constructor
        public CommandRequestApiClient(ILog logger, IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
        #endregion //Constructor
        #region ICommandRequestApiClient

        /// <summary>
        /// Request async
        /// 
        /// This is the main worker of this class.
        /// It sends out requests to our server and returns the response from the server.
        /// </summary>
        /// <param name="clientCommandRequest"></param>
        /// <returns></returns>
        public async Task<CommandResponse> RequestAsync(ClientCommandRequest clientCommandRequest)
        {
            try
            {
                // ConfigureAwait(false) lets the continuation run off the UI thread, so callers
                // must marshal back before touching bound properties.
                HttpResponseMessage httpResponseMessage = await m_httpClientFactory
                    .Get()
                    .PostAsJsonAsync("api/v1/commandRequest/", clientCommandRequest)
                    .ConfigureAwait(false);

                // A non-success status is not an exception; it becomes an invalid response
                // carrying the reason phrase.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return await httpResponseMessage.Content.ReadAsAsync<CommandResponse>().ConfigureAwait(false);
                }
                else
                {
                    return CreateInvalidResponseAsync(clientCommandRequest, httpResponseMessage.ReasonPhrase);
                }
            }
            catch (System.Exception ex)
            {
                m_logger.Error(ex);
                return CreateInvalidResponseAsync(
                    clientCommandRequest,
                    "The following error occurred while communicating with VIRTUi3 server.\r\n\r\n" + ex.Message + " " + ex?.InnerException?.Message);
            }
        }

        /// <summary>
        /// Copies the request's type fields so the caller can still match the invalid response to
        /// what it sent.
        /// </summary>
        private static CommandResponse CreateInvalidResponseAsync
            (ClientCommandRequest clientCommandRequest, string userMessage) => new CommandResponse
        {
            IsValid = false,
            CommandRequestType = clientCommandRequest.CommandRequestType,
            CommandType = clientCommandRequest.CommandType,
            SendDataToDevice = clientCommandRequest.SendDataToDevice,
            UserMessage = userMessage,
        };
        #endregion //ICommandRequestApiClient
    }
}
