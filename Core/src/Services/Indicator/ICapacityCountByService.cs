/*
 * Serves a cached capacity count-by string, with explicit cache invalidation and disposal.
 */
namespace Core.Services.Indicator {

    using System;
    using System.Threading.Tasks;

    public interface ICapacityCountByService : IDisposable {

        Task<string> GetCachedAsync();

        void InvalidateCache();
    }
}
