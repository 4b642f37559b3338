/*
 * Fetches indicator view data with a GET on a fixed relative path of the shared
 * ApiHelper.ApiClient and deserializes the body into IndicatorViewModelData.
 */
namespace ScaleTest
{
    using Core.Model;
    using ScaleTest.Services.Api;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class IndicatorViewModelDataProcessor
    {
        public const string DEFAULT_INDICATOR_DATA = "api/v1/indicatorData/";
        public async Task<IndicatorViewModelData> GetIndicatorViewModelData()
        {
            using (var response = await ApiHelper.ApiClient.GetAsync(DEFAULT_INDICATOR_DATA))
            {
                if (response.IsSuccessStatusCode)
                {
                    return(await response.Content.ReadAsAsync<IndicatorViewModelData>().ConfigureAwait(false));
                }
                else
                {
                    // Non-success statuses surface as a plain Exception carrying only the reason
                    // phrase; the using block still disposes the response.
                    throw new Exception(response.ReasonPhrase);
                }
            }
        }
    }
}
