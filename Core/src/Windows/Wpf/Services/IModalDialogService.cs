/*
 * Shows a modal view for a view model of type TDialogViewModel. Overloads let callers leave out
 * the view model, the close callback, or both.
 */
namespace Core.Windows.Wpf.Services {

    using System;

    public interface IModalDialogService {

        void ShowDialog<TDialogViewModel>(
            IModalWindow view,
            TDialogViewModel viewModel,
            Action<TDialogViewModel> onDialogClose);

        void ShowDialog<TDialogViewModel>(IModalWindow view, Action<TDialogViewModel> onDialogClose);

        void ShowDialog<TDialogViewModel>(IModalWindow view, TDialogViewModel viewModel);

        void ShowDialog<TDialogViewModel>(IModalWindow view);
    }
}
