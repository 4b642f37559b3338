/*
 * Carries a CommandRequest to the indicator communications and returns the CommandResponse.
 */
using System;

namespace Core.IO
{
    public interface IIndicatorCommunicationsAdapter : IDisposable
    {
        CommandResponse ProcessRequest(CommandRequest commandRequest);
    }
}
