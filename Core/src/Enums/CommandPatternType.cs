/*
 * Selects which stream frame pattern a command uses.
 */
namespace Core.Enums
{
    public enum CommandPatternType
    {
        ClsmStreamFrame,
        GalbeTroStreamFrame
    }
}
