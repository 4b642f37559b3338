/*
 * Pairs a command type with the request type allowed for it; it holds no logic.
 */
using Core.Enums;

namespace Core.Model
{
    /// <summary>
    /// EDP command model
    /// </summary>
    public class EdpCommand : IEdpCommand
    {
        public CommandType CommandType { get; set; }
        public AllowedCommandRequestType AllowedCommandRequestType { get; set; }
    }
}
