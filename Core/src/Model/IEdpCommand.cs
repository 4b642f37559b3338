/*
 * Pairs a command type with the kind of request allowed for it.
 */
namespace Core.Model {

    using Core.Enums;

    public interface IEdpCommand {

        AllowedCommandRequestType AllowedCommandRequestType { get; set; }

        CommandType CommandType { get; set; }
    }
}
