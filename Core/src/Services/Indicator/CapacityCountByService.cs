/*
 * Keeps the last formatted capacity count-by string and fetches a new one only when the cache is
 * empty. GetCachedAsync returns the cache or asks ICapacityCountBy, and it stores the result only
 * when the response is valid. The action repeater started in the constructor calls
 * ProcessRefreshIndicatorData, which takes a refresh item and clears the cache so the next read
 * fetches again. IndicatorDataEngine also clears the cache on invalid snapshots.
 */
using Core.Common;
using Core.IO;
using Core.Model;
using System;
using System.Threading.Tasks;

namespace Core.Services.Indicator
{
    public class CapacityCountByService : ICapacityCountByService, IDisposable
    {
        private const double TIMEOUT_MILLISECONDS = 60;

        private readonly ICapacityCountBy m_capacityCountBy;
        private readonly IActionRepeater m_processRefreshIndicatorDataAction;
        private readonly Common.IObserver<RefreshIndicatorData> m_refreshIndicatorDataObserver;
        /// <summary>
        /// Empty means no cached value. A valid reply that is itself empty is stored, but it is
        /// still fetched again on the next call.
        /// </summary>
        private string m_capacityCountByCache = @"";

        public CapacityCountByService(ICapacityCountBy capacityCountBy,
            IActionRepeater processRefreshIndicatorDataAction,
            Common.IObserver<RefreshIndicatorData> refreshIndicatorDataObserver)
        {
            m_capacityCountBy = capacityCountBy;
            m_refreshIndicatorDataObserver = refreshIndicatorDataObserver;
            m_processRefreshIndicatorDataAction = InitializeActionRepeater(processRefreshIndicatorDataAction);
        }

        public async Task<string> GetCachedAsync()
        {
            if (!string.IsNullOrEmpty(m_capacityCountByCache))
            {
                return m_capacityCountByCache;
            }

            var capacityCountByCommand = await GetNewAsync().ConfigureAwait(false);
            return CacheValidCommandResponse(capacityCountByCommand);
        }

        public void InvalidateCache()
        {
            m_capacityCountByCache = @"";
        }

        public void Dispose()
        {
            m_refreshIndicatorDataObserver?.Dispose();
            m_processRefreshIndicatorDataAction?.Dispose();
        }

        public void ProcessRefreshIndicatorData()
        {
            // The taken item's contents are not used; taking it is only the signal to clear the
            // cache.
            m_refreshIndicatorDataObserver.TakeNext();
            InvalidateCache();
        }

        /// <summary>
        /// Returns the cache after updating it, so an invalid response yields an empty string
        /// rather than the previous value.
        /// </summary>
        private string CacheValidCommandResponse(CommandResponse commandResponse)
        {
            if (commandResponse.IsValid)
            {
                m_capacityCountByCache = commandResponse.ProcessedResponse;
            }
            else
            {
                InvalidateCache();
            }

            return m_capacityCountByCache;
        }

        private Task<CommandResponse> GetNewAsync()
        {
            return m_capacityCountBy.GetAsync();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessRefreshIndicatorData, TIMEOUT_MILLISECONDS);
            actionRepeater.Start();
            return actionRepeater;
        }
    }
}
