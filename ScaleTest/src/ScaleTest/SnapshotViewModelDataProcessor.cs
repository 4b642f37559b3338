/*
 * Fetches the current snapshot with a GET on a fixed relative path of the shared
 * ApiHelper.ApiClient and deserializes it into ClsmSnapshot, throwing on non-success statuses.
 */
namespace ScaleTest
{
    using Core.Model;
    using ScaleTest.Services.Api;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class SnapshotViewModelDataProcessor
    {
        public const string DEFAULT_SNAPSHOT_DATA = "api/v1/snapshot/";
        public async Task<ClsmSnapshot> GetSnapshot()
        {
            try
            {
                using (var response = await ApiHelper.ApiClient.GetAsync(DEFAULT_SNAPSHOT_DATA))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return (await response.Content.ReadAsAsync<ClsmSnapshot>().ConfigureAwait(false));
                    }
                    else
                    {
                        throw new Exception(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace, so callers see the same exception,
                // including the reason-phrase one, as if there were no catch.
                throw;
            }
        }
    }
}
