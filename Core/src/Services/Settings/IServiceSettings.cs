/*
 * Asynchronously reads, lists, saves and selects user-mode settings, with the read and the two
 * writes reporting an error message string.
 */
namespace Core.Services.Settings {

    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Core.Model.Settings;

    public interface IServiceSettings {

        Task<(string errorMessage,ServiceUserModeSettings serviceUserModeSettings)> GetCurrentUserModeAsync();

        Task<IList<string>> GetUserModeIdsAsync();

        Task<string> SaveUserModeAsync(ServiceUserModeSettings serviceUserModeSettings);

        Task<string> SetUserModeIdAsync(string userModeId);
    }
}
