/*
 * Says whether a command may be read, written or both.
 */
namespace Core.Enums
{
    public enum AllowedCommandRequestType
    {
        GetCommandOnly,
        SetCommandOnly,
        GetOrSetCommand
    }
}
