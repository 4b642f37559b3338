/*
 * Asynchronously reads the current mode, lists the available modes and sets a mode; both reads
 * pair their result with an error message string.
 */
namespace Core.Services.Indicator {

    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IModeRequester {

        Task<(string getErrorMessage, string mode)> GetModeAsync();

        Task<(string getErrorMessage, IList<string> modes)> GetModesAsync();

        Task<string> SetModeAsync(string setValue);
    }
}
