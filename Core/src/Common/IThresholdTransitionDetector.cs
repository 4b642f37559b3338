/*
 * Reports true when a value first crosses above a threshold.
 */
namespace Core.Common
{
    public interface IThresholdTransitionDetector<in T>
    {
        bool HasTransitionedHigh(T value);
    }
}
