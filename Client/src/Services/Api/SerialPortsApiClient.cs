/*
 * Lists serial port names from GET api/v1/serialPorts/. A non-success status yields an empty list,
 * while exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Communications;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class SerialPortsApiClient : IAvailableSerialPorts
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
    
        public SerialPortsApiClient(ILog logger, IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public async Task<IEnumerable<string>> GetAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/serialPorts/")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<IEnumerable<string>>()
                        .ConfigureAwait(false);
                    return result;
                }
                // An empty list can mean either no ports or a server error status; the caller
                // cannot tell which.
                return new List<string>();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                // A bare throw rethrows with the original stack trace after logging.
                throw;
            }
        }
    }
}
