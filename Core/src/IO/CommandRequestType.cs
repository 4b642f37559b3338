/*
 * Kinds of command request, terminated or not and get or set.
 */
namespace Core.IO
{
    public enum CommandRequestType
    {
        GetTerminatedCommand,
        SetTerminatedCommand,
        GetNonTerminatedCommand,
        GetNonTerminatedData,
        GetTerminatedData
    }
}
