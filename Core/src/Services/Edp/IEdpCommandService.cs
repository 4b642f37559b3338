/*
 * Processes a user request asynchronously, returning a user message and the unprocessed response;
 * it must be disposed.
 */
namespace Core.Services.Edp {

    using System;
    using System.Threading.Tasks;

    public interface IEdpCommandService:IDisposable {

        Task<(string UserMessage, string UnprocessedResponse)> ProcessAsync(string userRequest);
    }
}
