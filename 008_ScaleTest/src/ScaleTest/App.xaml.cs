namespace ScaleTest
{
    using System.Windows;
    using CommonServiceLocator;

    /// <summary>
    /// The start: builds the container, shows the main window it resolves (which ends the process
    /// if another copy is already running), and ends the container on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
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
