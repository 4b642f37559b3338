namespace ScaleTest
{
    using System;
    using System.IO;
    using System.Windows;
    using CommonServiceLocator;
    using log4net.Config;

    /// <summary>
    /// The start: configures log4net from log4net.config, builds the container, shows the main window
    /// it resolves (which ends the process if another copy is already running), and ends the container
    /// on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
            IServiceLocator serviceLocator = Bootstrapper.Initialize();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            serviceLocator.GetInstance<MainWindow>().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Bootstrapper.CleanUp();
            base.OnExit(e);
        }
    }
}
