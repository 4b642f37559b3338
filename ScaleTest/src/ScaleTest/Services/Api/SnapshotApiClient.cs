using Core.Model;
using Core.Services.Api;
using log4net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ScaleTest.Services.Api
{
    /// <summary>
    /// SnapshotApiClient
    /// 
    /// This class sends http requests of type Http.Get
    /// To the server for us to get a snapshot from.
    /// 
    /// Errors are logged and an empty snapshot is returned.
    /// </summary>
    public class SnapshotApiClient : ISnapshotApiClient
    {
        readonly ILog m_logger;
        readonly IHttpClientFactory m_httpClientFactory;
        #region Constructor
        public SnapshotApiClient(ILog logger, IHttpClientFactory httpClientFactory)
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
        public async Task<ClsmSnapshot> GetAsync()
        {
            try
            {
                // The path is relative to the factory client's base address.
                System.Net.Http.HttpResponseMessage httpResponseMessage = await m_httpClientFactory
                    .Get()
                    .GetAsync("api/v1/snapshot/")
                    .ConfigureAwait(false);

                // A non-success status returns an empty snapshot without logging.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return await httpResponseMessage.Content.ReadAsAsync<ClsmSnapshot>().ConfigureAwait(false);
                }
                else
                {
                    // An empty snapshot stands for "no data", so callers cannot tell a failure
                    // from a snapshot with default values.
                    return new ClsmSnapshot();
                }
            }
            catch (System.Exception ex)
            {
                m_logger.Error(ex);
                return new ClsmSnapshot();
            }
        }
    }
}
