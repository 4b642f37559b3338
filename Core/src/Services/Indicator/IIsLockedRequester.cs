/*
 * Asynchronously fetches the lock state together with an error message text.
 */
namespace Core.Services.Indicator {
    
    using System.Threading.Tasks;

    using Core.Enums;

    public interface IIsLockedRequester {

        Task<(string ffwErrorMessage, IsLocked isLocked)> GetAsync();
    }
}
