using System;
using System.IO;
using System.Windows;

using CommonServiceLocator;

using iQube2FirmwareUpdate.View;

namespace iQube2FirmwareUpdate
{
    /// <summary>
    /// Start: configures logging, builds the container, sets the service locator and shows the main window;
    /// disposes the container on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));

            var locator = Bootstrapper.Initialize();
            ServiceLocator.SetLocatorProvider(() => locator);

            MainWindow = locator.GetInstance<MainWindow>();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Bootstrapper.CleanUp();
            base.OnExit(e);
        }
    }
}
