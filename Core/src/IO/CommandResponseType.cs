/*
 * Result kinds for a command response. Data and Ok are listed first, followed by error categories.
 */
namespace Core.IO
{
    public enum CommandResponseType
    {
        Data,
        Ok,
        RangeError,  
        PrivilegeError,
        CommunicationsError,
        UnknownCommandError,
        NoResponseError,
        Error,
        ModeError,
        ModeInvalidError,
        LockError,
        DriverError
    }
}
