/*
 * Fetches the current snapshot with GET api/v1/snapshot/ and reads it as ClsmSnapshot. A
 * non-success status, or any exception after logging it, yields a new ClsmSnapshot instead, so
 * failures never reach the caller as exceptions.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Model;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class SnapshotApiClient : ISnapshotApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;

        public SnapshotApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
        
        public async Task<ClsmSnapshot> GetAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/snapshot/")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClsmSnapshot>()
                        .ConfigureAwait(false);
                }
    
                // A default snapshot is returned with no log entry, so a status failure looks like
                // an empty snapshot.
                return new ClsmSnapshot();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                return new ClsmSnapshot();
            }
        }
    }
}
