/*
 * Returns the allowed commands keyed by string, each paired with its allowed request type.
 */
namespace Core.Services.Edp {

    using System.Collections.Generic;

    using Core.Model;

    public interface IAllowedEdpCommands{
        IDictionary<string,IEdpCommand> Get();
    }
}
