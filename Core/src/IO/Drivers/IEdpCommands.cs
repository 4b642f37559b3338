/*
 * Returns the list of available EDP command definitions.
 */
using System.Collections.Generic;

namespace Core.IO.Drivers
{
    public interface IEdpCommands
    {
        IList<EdpCommandInfo> Get();
    }
}
