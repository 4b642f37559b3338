/*
 * Asks the server to refresh indicator data by posting an empty JSON string to
 * api/v1/refreshIndicatorData/. Exceptions are logged and swallowed, and the response status is
 * ignored.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class RefreshIndicatorDataApiClient : IRefreshIndicatorDataApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
    
        public RefreshIndicatorDataApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public async Task RefreshAsync()
        {
            try
            {
                // The response is not inspected, so a non-success status completes just like
                // success.
                await m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/refreshIndicatorData/", "")
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
            }
        }
    }
}
