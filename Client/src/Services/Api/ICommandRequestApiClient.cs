/*
 * Sends a client command request asynchronously and yields a CommandResponse.
 */
using System.Threading.Tasks;
using Core.IO;

namespace Client.Services.Api
{
  public interface ICommandRequestApiClient
  {
    Task<CommandResponse> RequestAsync(ClientCommandRequest clientCommandRequest);
  }
}
