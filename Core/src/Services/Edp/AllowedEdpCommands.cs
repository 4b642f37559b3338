namespace Core.Services.Edp
{
    using System.Collections.Generic;
    using System.Linq;

    using Core.Enums;
    using Core.IO.Drivers;
    using Core.Model;

    /// <summary>
    /// The EDP commands a user may send: every command string of the device driver's table, read
    /// or set. A command string the driver does not know is not allowed.
    /// </summary>
    public class AllowedEdpCommands : IAllowedEdpCommands
    {
        private readonly IEdpCommands m_edpCommands;

        public AllowedEdpCommands(IEdpCommands edpCommands)
        {
            m_edpCommands = edpCommands;
        }

        public IDictionary<string, IEdpCommand> Get()
        {
            return m_edpCommands.Get().ToDictionary(x => x.CommandString,
                x => (IEdpCommand)new EdpCommand {CommandType = x.CommandType, AllowedCommandRequestType = AllowedCommandRequestType.GetOrSetCommand});
        }
    }
}
