/*
 * Reads and writes scale communication settings at api/v1/scaleCommunicationsSettings/. GetAsync
 * never surfaces a failure: a non-success status or a logged exception yields a new
 * CommunicationSettingsData. UpdateAsync does the opposite and rethrows, so a failed write reaches
 * the caller while a failed read does not.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Communications;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class ScaleCommunicationsSettingsApiClient : IScaleCommunicationsSettingsApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
    
        public ScaleCommunicationsSettingsApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public async Task<CommunicationSettingsData> GetAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/scaleCommunicationsSettings/")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CommunicationSettingsData>()
                        .ConfigureAwait(false);

                    return result;
                }

                // A default-constructed object stands in for the settings on a non-success status,
                // with no log entry.
                return new CommunicationSettingsData();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                return new CommunicationSettingsData();
            }
        }

        /// <summary>
        /// A non-success status or an exception is logged and rethrown, so callers can
        /// learn whether the update took effect.
        /// </summary>
        public async Task UpdateAsync(CommunicationSettingsData communicationSettingsData)
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/scaleCommunicationsSettings/", communicationSettingsData)
                    .ConfigureAwait(false);
                // Turns any non-2xx status, for example 400, into an HttpRequestException so it
                // follows the same catch path as transport errors.
                response.EnsureSuccessStatusCode();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
