using GalaSoft.MvvmLight.CommandWpf;
using Core.Model;

namespace Client.ViewModel.Indicator
{
    /// <summary>
    /// View model for the mini indicator, providing the zero, print and in-motion clear commands.
    /// </summary>
    public interface IMiniIndicatorViewModel
    {
        RelayCommand InMotionClearCommand { get; }

        /// <summary>
        /// Settable, so each button's enabled state can be changed from outside, separately from
        /// its command.
        /// </summary>
        bool IsInMotionClearButtonEnabled { get; set; }

        bool IsPrintButtonEnabled { get; set; }

        bool IsZeroButtonEnabled { get; set; }

        RelayCommand PrintCommand { get; }

        /// <summary>
        /// Settable, so the shown indicator data can be swapped after creation.
        /// </summary>
        IIndicatorViewModelData ViewModelData { get; set; }

        RelayCommand ZeroCommand { get; }
    }
}
