/*
 * Handles a CommandRequest synchronously and returns its CommandResponse.
 */
using System;

namespace Core.IO
{
    public interface IEndpoint : IDisposable
    {
        CommandResponse ProcessRequest(CommandRequest commandRequest);
    }
}
