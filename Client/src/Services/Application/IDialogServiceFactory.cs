/*
 * Takes the main MetroWindow through Initialize and hands out IDialogService instances through
 * Get.
 */
using MahApps.Metro.Controls;

namespace Client.Services.Application
{
  public interface IDialogServiceFactory
  {
    void Initialize(MetroWindow mainWindow);
    IDialogService Get();
  }
}
