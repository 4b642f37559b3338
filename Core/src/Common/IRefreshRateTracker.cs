/*
 * Kick records an event and returns the current refresh rate as a decimal.
 */
namespace Core.Common
{
    public interface IRefreshRateTracker
    {
        decimal Kick(bool isValid);
    }
}
