/*
 * Single hook that runs clean-up work on demand.
 */
namespace Core.Windows.Wpf.ViewModels
{
    public interface ICleanup
    {
        void Cleanup();
    }


}
