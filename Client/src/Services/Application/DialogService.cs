/*
 * Shows MahApps Metro dialogs over one window and runs every call on the UI thread through
 * MvvmLight's DispatcherHelper, so callers on any thread can use it. The question and message
 * methods return the dialog's task, and callers await it to get the user's choice. Two progress
 * methods hand their controller back to the caller. ShowProgressAsync and CloseProgressAsync
 * instead share one stored controller, which they replace and close themselves.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Client.Services.Application
{
    class DialogService : IDialogService
    {
        readonly MetroWindow m_metroWindow;

        /// <summary>
        /// Holds only the dialog opened by ShowProgressAsync; controllers returned by the other
        /// progress methods are not tracked here.
        /// </summary>
        ProgressDialogController m_progressDialogController;

        public DialogService(MetroWindow metroWindow)
        {
            m_metroWindow = metroWindow;
        }

        public Task<MessageDialogResult> AskQuestionAsync(string title, string message)
        {
            // Invoke runs the lambda synchronously on the UI thread and passes back the Task from
            // ShowMessageAsync; the caller awaits the dialog, not this method.
            return DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                var settings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "Yes",
                    NegativeButtonText = "Cancel"
                };

                // With AffirmativeAndNegative, "Yes" produces the Affirmative result and "Cancel"
                // produces Negative.
                return DialogManager.ShowMessageAsync(m_metroWindow, title, message, MessageDialogStyle.AffirmativeAndNegative, settings);
            });
        }

        public Task<MessageDialogResult> ShowMessageAsync(string title, string message)
        {
            return DispatcherHelper.UIDispatcher.Invoke(() =>
                DialogManager.ShowMessageAsync(m_metroWindow, title, message, MessageDialogStyle.Affirmative));
        }

        public Task<MessageDialogResult> ShowMessageResultAsync(string title, string message)
        {
            return DispatcherHelper.UIDispatcher.Invoke(() => DialogManager.ShowMessageAsync(m_metroWindow, title, message, MessageDialogStyle.Affirmative));
        }

        public Task<ProgressDialogController> ShowIndeterminateProgressAsync(string title, string message)
        {
            // With an async lambda, Invoke returns its Task. ConfigureAwait(true) keeps
            // SetIndeterminate on the UI thread.
            return DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                var controller = await DialogManager.ShowProgressAsync(m_metroWindow, title, message).ConfigureAwait(true);
                controller.SetIndeterminate();
                return controller;
            });
        }

        public Task<ProgressDialogController> ShowCancellableProgressAsync(string title, string message)
        {
            return DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                // The true argument makes the dialog cancelable, so the caller must watch the
                // returned controller for cancellation and close it.
                var controller = await DialogManager.ShowProgressAsync(m_metroWindow, title, message, true).ConfigureAwait(true);
                controller.SetIndeterminate();
                return controller;
            });
        }

        public Task ShowProgressAsync(string title, string message)
        {
            return DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                // Closing any earlier dialog first means at most one dialog is tracked in
                // m_progressDialogController.
                await CloseProgressAsync().ConfigureAwait(true);
                m_progressDialogController = await DialogManager.ShowProgressAsync(m_metroWindow, title, message).ConfigureAwait(true);
                m_progressDialogController.SetIndeterminate();
            });
        }

        public Task CloseProgressAsync()
        {
            return DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                if (m_progressDialogController != null)
                {
                    await (m_progressDialogController?.CloseAsync()).ConfigureAwait(true);
                }

                // The field is cleared even when no dialog was open, so calling this repeatedly is
                // harmless.
                m_progressDialogController = null;
            });
        }
    }
}
