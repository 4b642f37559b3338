/*
 * Fetches a seed along with a user message and separately submits a password, with each call
 * returning text.
 */
namespace Core.Services.Indicator {

    using System.Threading.Tasks;

    public interface IPassCalcRequester {

        Task<(string UserMessage, string Response)> GetSeedAsync();

        Task<string> SetPasswordAsync(string password);
    }
}
