/*
 * Holds one DialogService bound to the main window; Initialize must run before Get, which
 * otherwise throws ObjectDisposedException, and calling Initialize again replaces the instance.
 */
using System;
using MahApps.Metro.Controls;

namespace Client.Services.Application
{
    public class DialogServiceFactory : IDialogServiceFactory
    {
        IDialogService m_dialogService;

        public void Initialize(MetroWindow mainWindow)
        {
            m_dialogService = new DialogService(mainWindow);
        }

        public IDialogService Get()
        {
            return m_dialogService ?? throw new ObjectDisposedException("Dialog Service has not been created!");
        }
    }
}
