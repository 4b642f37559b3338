/*
 * Declares an asynchronous client that sends a ClientCommandRequest and returns a CommandResponse.
 */
using System.Threading.Tasks;
using Core.IO;

namespace ScaleTest.Services.Api
{
    public interface ICommandRequestApiClient
    {
        Task<CommandResponse> RequestAsync(ClientCommandRequest clientCommandRequest);
    }
}
