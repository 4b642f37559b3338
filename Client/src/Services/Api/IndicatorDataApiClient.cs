/*
 * Fetches indicator data with GET api/v1/indicatorData/ and reads it as IndicatorViewModelData. On
 * a non-success status, or on any exception after logging it, the method returns a new
 * IndicatorViewModelData instead. Callers therefore get an object rather than an exception, and a
 * failed call looks like data with default values.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Model;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class IndicatorDataApiClient : IIndicatorDataApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;

        public IndicatorDataApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
        
        public async Task<IIndicatorViewModelData> GetAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/indicatorData/")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<IndicatorViewModelData>()
                        .ConfigureAwait(false);
                }
    
                // The non-success path is not logged, unlike the exception path below.
                return new IndicatorViewModelData();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                return new IndicatorViewModelData();
            }
        }
    }
}
