using Core.Model;
using Core.Services.Api;
using log4net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ScaleTest.Services.Api
{
    /// <summary>
    /// IndicatorDataApiClient
    /// 
    /// This class sends http requests of type Http.Get
    /// To the server for us to get IndicatorData from.
    /// 
    /// Errors are logged and an empty result is returned.
    /// </summary>
    public class IndicatorDataApiClient : IIndicatorDataApiClient
    {
        readonly ILog m_logger;
        readonly IHttpClientFactory m_httpClientFactory;
        #region Constructor
        public IndicatorDataApiClient(ILog logger, IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
        #endregion //Constructor
        /// <summary>
        /// GetAsync
        /// 
        /// This is the main worker of this class.
        /// It sends out requests to our server and returns the response from the server.
        /// </summary>
        /// <returns></returns>
        public async Task<IIndicatorViewModelData> GetAsync()
        {
            try
            {
                // The path is relative to the factory client's base address.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await m_httpClientFactory
                    .Get()
                    .GetAsync("api/v1/indicatorData/")
                    .ConfigureAwait(false);

                // On a non-success status nothing is logged; only exceptions reach the log.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return await httpResponseMessage.Content.ReadAsAsync<IndicatorViewModelData>().ConfigureAwait(false);
                }
                else
                {
                    // An empty instance stands for "no data", so callers cannot tell a failure
                    // from a reading with default values.
                    return new IndicatorViewModelData();
                }
            }
            catch (System.Exception ex)
            {
                m_logger.Error(ex);
                return new IndicatorViewModelData();
            }
        }
    }
}
