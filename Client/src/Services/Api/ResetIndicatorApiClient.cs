/*
 * Asks the server to reset the indicator by posting an empty JSON string to api/v1/resetIndicator/
 * and blocking until the call completes. Exceptions are logged and swallowed, and the status is
 * not checked.
 */
using System;
using System.Net.Http;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class ResetIndicatorApiClient : IResetIndicatorApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
    
        public ResetIndicatorApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public void Reset()
        {
            try
            {
                // GetAwaiter().GetResult() blocks the calling thread and rethrows the original
                // exception rather than an AggregateException.
                m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/resetIndicator/", "")
                    .GetAwaiter()
                    .GetResult();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
            }
        }
    }
}
