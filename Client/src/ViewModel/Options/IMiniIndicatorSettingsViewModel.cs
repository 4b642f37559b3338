using Core.Model.Settings;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;

namespace Client.ViewModel.Options
{
    /// <summary>
    /// Interface that provides all of the data and methods required to interact with the mini indicator settings.
    /// </summary>
    public interface IMiniIndicatorSettingsViewModel : IViewModel
    {
        /// <summary>
        /// Gets/Sets the width of the buttons.
        /// </summary>
        double ButtonWidth { get; set; }

        /// <summary>
        /// Gets/Sets the user mode that will be used for the client UI.
        /// </summary>
        ClientUserModeSettings CurrentClientUserMode { get; set; }

        /// <summary>
        /// Command that will save the currently displayed settings.
        /// </summary>
        RelayCommand SaveCommand { get; }

        /// <summary>
        /// Gets/Sets the Window height.
        /// </summary>
        double WindowHeight { get; set; }

        /// <summary>
        /// Gets/Sets the width of the Window.
        /// </summary>
        double WindowWidth { get; set; }
    }
}
