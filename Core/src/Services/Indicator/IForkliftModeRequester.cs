/*
 * Asynchronously requests the current forklift mode.
 */
namespace Core.Services.Indicator {
    using System.Threading.Tasks;

    using Core.Enums;

    public interface IForkliftModeRequester {

        Task<ForkliftMode> GetAsync();
    }
}
