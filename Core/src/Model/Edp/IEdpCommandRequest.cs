/*
 * Carries a command type together with the value a request wants set.
 */
namespace Core.Model.Edp {

    using Core.Enums;

    public interface IEdpCommandRequest {

        CommandType CommandType { get; set; }

        string SetValue { get; set; }
    }
}
