/*
 * Shows a view modally, optionally setting its DataContext to a view model and calling back with
 * that view model once the window closes.
 */
using System;
using System.Windows;

namespace Core.Windows.Wpf.Services
{
    ///  <summary>
    /// Service for using Modal Dialogs
    /// </summary>
    public class ModalDialogService : IModalDialogService
    {
        public void ShowDialog<TDialogViewModel>(IModalWindow view, TDialogViewModel viewModel, Action<TDialogViewModel> onDialogClose)
        {
            view.DataContext = viewModel;

            // Closed is hooked before ShowDialog because ShowDialog blocks until the window
            // closes; a null callback adds no handler.
            if (onDialogClose != null)
                view.Closed += (sender2, e2) => onDialogClose(viewModel);

            view.ShowDialog();
        }

        public void ShowDialog<TDialogViewModel>(IModalWindow view, TDialogViewModel viewModel)
        {
            ShowDialog(view, viewModel, null);
        }
                
        public void ShowDialog<TDialogViewModel>(IModalWindow view)
        {
            view.ShowDialog();
        }

        public void ShowDialog<TDialogViewModel>(IModalWindow view, Action<TDialogViewModel> onDialogClose)
        {
            if (onDialogClose != null)
            {
                // The view model is read from DataContext at close and cast, so a DataContext of
                // another type makes the cast throw.
                view.Closed += (sender2, e2) => onDialogClose((TDialogViewModel)view.DataContext);
            }

            view.ShowDialog();
        }
    }
}
