/*
 * Outcome of a receive operation; Unknown is 0, the default value.
 */
namespace Core.Communications
{
    public enum ReceiveProcessStatus
    {
        Unknown = 0,
        Cancelled = 1,
        Success = 2,
        Failure = 3,
        TimeoutElapsed = 4
    }
}
