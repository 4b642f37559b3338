/*
 * Asynchronous front end for sending indicator commands. EnqueueRequestAsync takes a prepared
 * CommandRequest. The other methods take a CommandType or raw data string. The two RequestCommand
 * methods return the response as a string, not a CommandResponse.
 */
using System;
using System.Threading.Tasks;
using Core.Model;

namespace Core.IO
{
    public interface ICommandDispatcher : IDisposable
    {
        Task<CommandResponse> EnqueueRequestAsync(CommandRequest commandRequest);

        Task<string> RequestCommandSetAsync(CommandType command, string setValue);

        Task<string> RequestCommandValueAsync(CommandType command);

        Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command);

        Task<CommandResponse> RequestNonTerminatedDataAsync(string data);

        Task<CommandResponse> RequestSetAsync(CommandType command, string setValue);

        Task<CommandResponse> RequestTerminatedDataAsync(string data);

        Task<CommandResponse> RequestValueAsync(CommandType command);
    }
}
