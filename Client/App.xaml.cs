using System;
using System.IO;
using System.Linq;
using System.Windows;
using Client.Services.Application;
using Client.View;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using log4net.Config;

namespace Client
{
    /// <summary>
    /// The client's start: builds the container, hands the command line to CliArgsService, shows the
    /// indicator window with its view model from the ViewModelLocator, and disposes the container on
    /// exit.
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The view models hand readings and lists to the views through MvvmLight's UI dispatcher.
            DispatcherHelper.Initialize();
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));

            var locator = Bootstrapper.Initialize();
            ServiceLocator.SetLocatorProvider(() => locator);
            locator.GetInstance<ICliArgsService>().Update(e.Args.ToList());

            var window = locator.GetInstance<IndicatorWindow>();
            MainWindow = window;
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Bootstrapper.CleanUp();
            base.OnExit(e);
        }
    }
}
