/*
 * Shows MahApps.Metro dialogs asynchronously: plain and result-returning messages, questions, and
 * progress dialogs. The indeterminate and cancellable variants hand back a
 * ProgressDialogController for the caller to drive, while ShowProgressAsync is paired with
 * CloseProgressAsync instead.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;

namespace Client.Services.Application
{
  public interface IDialogService
  {
    Task<MessageDialogResult> ShowMessageAsync(string title, string message);
    Task<MessageDialogResult> ShowMessageResultAsync(string title, string message);
    Task<ProgressDialogController> ShowIndeterminateProgressAsync(string title, string message);
    Task<ProgressDialogController> ShowCancellableProgressAsync(string title, string message);
    Task<MessageDialogResult> AskQuestionAsync(string title, string message);
    Task ShowProgressAsync(string title, string message);
    Task CloseProgressAsync();
  }
}
