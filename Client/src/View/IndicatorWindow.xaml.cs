using System;
using System.ComponentModel;
using System.Windows;
using Client.Model.Application;
using Client.Services.Application;
using Client.ViewModel;
using Core.Windows.Wpf.Services;
using CommonServiceLocator;

namespace Client.View
{
    /// <summary>
    /// Codebehind for IndicatorWindow.xaml.
    /// </summary>
    public partial class IndicatorWindow
    {
        private readonly ICliArgsService m_cliArgsService;
        private readonly IClientSettings m_clientSettings;
        private readonly IWindowPositionManager m_positionManager;

        /// <summary>
        /// Holds the state the window was loaded in, so it can be reapplied after being forced to
        /// Normal. LoadUiStateOnFirstActivation may override it to Maximized before reapplying.
        /// </summary>
        private WindowState m_initialWindowState;
        private bool m_isFirstWindowActivation = true;



        /// <summary>
        /// Constructor for the IndicatorWindow class.
        /// </summary>
        /// <param name="positionManager"></param>
        /// <param name="clientSettings"></param>
        /// <param name="cliArgsService"></param>
        public IndicatorWindow(IWindowPositionManager positionManager, IClientSettings clientSettings,
                               ICliArgsService cliArgsService)
        {
            InitializeComponent();

            m_positionManager = positionManager;
            m_clientSettings = clientSettings;
            m_cliArgsService = cliArgsService;

            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();

            Loaded += OnLoaded;
            Activated += IndicatorWindow_OnActivated;
        }



        /// <summary>
        /// Initial forced change to WindowsState.Normal was required as a workaround for rendering issues in the initial launch of the window.
        /// When the application was launched with the main window maximized, the top part of the window would not render correctly.
        /// This approach was the simplest that was found to avoid the issue, without causing other side effects.
        /// </summary>
        private void ForceInitialWindowStateNormalDueToRenderingIssuesIfMaximizedFirst()
        {
            // This must be captured before the next line overwrites WindowState, or a maximized
            // start would be lost.
            m_initialWindowState = WindowState;
            WindowState = WindowState.Normal;
        }



        /// <summary>
        /// Handles the Activated event of the IndicatorWindow object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IndicatorWindow_OnActivated(object sender, EventArgs e)
        {
            // Must be done here instead of in the IndicatorWindow OnLoaded function because the parent Client.exe Bootstrapper.LoadMainForm
            // function may inadvertently change the UI state from maximized to normal after the window has been loaded and
            // is not yet activated.
            if (m_isFirstWindowActivation)
            {
                // The flag is cleared before the work runs, so any later activation, such as
                // Show() after the mini window closes, never repeats it.
                m_isFirstWindowActivation = false;
                LoadUiStateOnFirstActivation();
            }
        }



        /// <summary>
        /// Conditionally executes on the IndicatorWindow object's first activation event.
        /// Determines which UI the Client should launch with: Main or Mini. If the --ui command line argument was provided,
        /// it takes precedence over any saved UI settings.
        /// </summary>
        private void LoadUiStateOnFirstActivation()
        {
            // A --ui value takes precedence over saved settings. A value other than MainMax or
            // Mini leaves the captured state unchanged.
            if (m_cliArgsService.Get().StartupUi != null)
            {
                switch (m_cliArgsService.Get().StartupUi)
                {
                    case UiType.MainMax:
                        m_initialWindowState = WindowState.Maximized;
                        break;

                    case UiType.Mini:
                        ShowMiniIndicator();
                        break;
                }
            }
            else
            {
                // This blocks the UI thread until the settings task completes.
                if (m_clientSettings.GetCurrentUserModeAsync().GetAwaiter().GetResult().Item2
                                  .LaunchWithMiniIndicator) ShowMiniIndicator();
            }

            // This runs only after any mini window has closed, because ShowMiniIndicator blocks on
            // ShowDialog. The restored state is the captured one, or Maximized when --ui asked for
            // it.
            WindowState = m_initialWindowState;
        }



        /// <summary>
        /// Event handler for the 'OnClosing' event of the IndicatorWindow
        /// </summary>
        /// <param name="sender">Standard parameter for event handler methods.</param>
        /// <param name="e">Standard parameter for event handler methods.</param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((Core.Windows.Wpf.ViewModels.IViewModel)DataContext).Cleanup();

            // Environment.Exit ends the process with code 0, so nothing after this line runs,
            // whatever other windows remain.
            Bootstrapper.CleanUp();
            Environment.Exit(0);
        }



        /// <summary>
        /// Handles the loaded event of the main window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Initialise dialog service before window initialised.
            ServiceLocator.Current.GetInstance<IDialogServiceFactory>().Initialize(this);

            ((Core.Windows.Wpf.ViewModels.IViewModel)DataContext).RequestClose += Close;
            ToBeExecutedInLoadedEventHandler();
        }



        /// <summary>
        /// Shows the MiniIndicator. Hides the MainIndicator until the MiniIndicator is closed.
        /// </summary>
        private void ShowMiniIndicator()
        {
            // The main window stays hidden for the whole modal session. The finally block shows it
            // again even when the mini window throws.
            Hide();
            try
            {
                ServiceLocator.Current.GetInstance<MiniIndicatorWindow>().ShowDialog();
            }
            catch (Exception)
            {
                // Do Nothing
            }
            finally
            {
                Show();
            }
        }



        /// <summary>
        /// Click handler for the button to control change to the Mini Indicator UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMiniIndicator_OnClick(object sender, RoutedEventArgs e)
        {
            ShowMiniIndicator();
        }



        /// <summary>
        /// This is called from OnLoaded, so Closing is only subscribed once the window has loaded.
        /// Closing before that skips the view model and Bootstrapper cleanup.
        /// </summary>
        private void ToBeExecutedInLoadedEventHandler()
        {
            m_positionManager.RegisterForm(this);
            ForceInitialWindowStateNormalDueToRenderingIssuesIfMaximizedFirst();
            Closing += OnClosing;
        }
    }
}
