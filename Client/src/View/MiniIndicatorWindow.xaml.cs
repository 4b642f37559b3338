using System;
using System.Windows;
using Client.Services.Application;
using Client.ViewModel;
using Core.Model.Settings;
using Core.Windows.Wpf.Services;
using Core.Windows.Wpf.ViewModels;
using CommonServiceLocator;

namespace Client.View
{
    /// <summary>
    /// Codebehind for the MiniIndicatorWindow.xaml.
    /// </summary>
    public partial class MiniIndicatorWindow
    {
        private readonly IClientSettings m_clientSettings;
        private readonly IWindowPositionManager m_positionManager;

        /// <summary>
        /// This is copied from settings on first activation. While it is true, SizeChanged never
        /// resizes the buttons and closing saves no position.
        /// </summary>
        private bool m_forcePositionWhenLaunched;
        private bool m_isFirstWindowActivation = true;



        /// <summary>
        /// Constructor for the MiniIndicatorWindow class.
        /// </summary>
        /// <param name="positionManager"></param>
        public MiniIndicatorWindow(IWindowPositionManager positionManager, IClientSettings clientSettings)
        {
            InitializeComponent();

            m_positionManager = positionManager;
            m_clientSettings = clientSettings;

            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();

            Loaded += OnLoaded;
            Activated += MiniIndicatorWindow_Activated;
            ContentRendered += MiniIndicatorWindow_ContentRendered;
            SizeChanged += MiniIndicatorWindow_SizeChanged;
        }



        /// <summary>
        /// Runs once, on first activation. Position and size are applied only when forced, but the
        /// saved button width is always applied.
        /// </summary>
        private void InitializeSettings(IClientSettings clientSettings)
        {
            var userModeSettings = clientSettings.GetCurrentUserModeAsync().GetAwaiter().GetResult().Item2;

            // Verify the settings
            userModeSettings.MiniIndicatorSettings.ValidateData();

            m_forcePositionWhenLaunched = userModeSettings.MiniIndicatorSettings.ForcePositionWhenLaunched;
            if (m_forcePositionWhenLaunched)
            {
                MiniIndicatorSettings mis = userModeSettings.MiniIndicatorSettings;
                Top = mis.WindowTopPosition;
                Left = mis.WindowLeftPosition;
                Height = mis.WindowHeight;
                Width = mis.WindowWidth;
                // Workaround for the Readme article "Issues: Window is resized to fit content/mini indicator prts not scaled when LaunchWithMiniIndicator":
                // Including this setting fixes the problems when launching in the mini indicator mode by forcing everything to be regenerated properly.
                // This does mean however that if the ForcePositionWhenLaunched setting is enabled, the mini indicator may not perfectly match the
                // intended display settings.
                ResizeMode = ResizeMode.NoResize;
            }

            // This sets the buttons' MaxWidth, which SizeChanged reads to decide whether
            // initialization is over.
            SetButtonMaxWidth(userModeSettings.MiniIndicatorSettings.ButtonWidth);
        }



        /// <summary>
        /// Handles the Activated event of the MiniIndicatorWindow object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiniIndicatorWindow_Activated(object sender, EventArgs e)
        {
            // Do NOT move this with InitializeComponent, Constructor, or OnLoaded! The parent Client.exe Bootstrapper.LoadMainForm
            // function will inadvertently change the UI size if done too early. This causes the element positions to become unexpected.
            if (m_isFirstWindowActivation)
            {
                m_isFirstWindowActivation = false;
                InitializeSettings(m_clientSettings);
            }
        }



        /// <summary>
        /// Handles the ContentRendered event of the MiniIndicatorWindow object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiniIndicatorWindow_ContentRendered(object sender, EventArgs e)
        {
            // Do NOT move this with InitializeSettings! The parent Client.exe Bootstrapper.LoadMainForm
            // function will inadvertently change the minsize if done too early. This causes the element positions to become unexpected.
            // Force the MinHeight and MinWidth here to ensure our desired size is the minimum size (can be bigger) when sizing changes are
            // done without 'ForcePositionWhenLaunched' enabled.
            // These values were determined through empirical testing.
            MinHeight = 67;
            MinWidth = 400;
        }



        /// <summary>
        /// Handles the SizeChanged event of the MiniIndicatorWindow object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiniIndicatorWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_forcePositionWhenLaunched)
            {
                // Dont do anything. ForcePositionWhenLaunched disables the UI window resize functionality.
                // Window size changed events are possible when the ForcePositionWhenLaunched option is disabled, and not
                // during application initialization.
            }
            else
            {
                // A zero MaxWidth is treated as still initializing, so no recalculation happens.
                // Since the WPF default MaxWidth is positive infinity, this holds only after a
                // width of 0 was set.
                if (ZeroButton.MaxWidth.Equals(0))
                {
                    // Do nothing as this is part of the initialization process.
                }
                else
                {
                    ProcessSizeChangedEvent(e);
                }
            }
        }



        /// <summary>
        /// Handles the loaded event of the Indicator window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((IViewModel) DataContext).RequestClose += Close;
            ToBeExecutedInLoadedEventHandler();
        }



        /// <summary>
        /// Changes dynamically available button size to better match the current window size.
        /// </summary>
        /// <param name="e">The event to process.</param>
        private void ProcessSizeChangedEvent(SizeChangedEventArgs e)
        {
            // Actual widths & heights
            double actualWidth = e.NewSize.Width;
            // Worked example: a 600 by 87 window gives (87 - 20) * 1.507 = 100.969 here.
            double actualHeight = (e.NewSize.Height - 20) * 1.507D;

            // Target widths & heights
            double widthLimit = (actualWidth * 0.486D) / 3D;
            // Continuing the example: 600 * 0.486 / 3 = 97.2, so the smaller limit is 97.2. The
            // Floor below then yields 97.
            double heightLimit = actualHeight <= widthLimit ? actualHeight : widthLimit;
            // Truncate to nearest integer? This may prevent some future corner case issues.
            double maxWidth = Math.Floor(heightLimit);

            // The same width goes to all three buttons, so they stay the same size.
            SetButtonMaxWidth(maxWidth);
        }



        /// <summary>
        /// Sets the maximum width for all eligible buttons simultaneously.
        /// </summary>
        /// <param name="value">The value to be used for the 'MaxWidth' property.</param>
        private void SetButtonMaxWidth(double value)
        {
            ZeroButton.MaxWidth = value;
            ImclrButton.MaxWidth = value;
            PrintButton.MaxWidth = value;
        }



        private void ToBeExecutedInLoadedEventHandler()
        {
            m_positionManager.RegisterForm(this);

            Closing += (sender, args) =>
            {
                // Settings are read again at close time, so the check below uses the current
                // ForcePositionWhenLaunched value, not the one seen at launch.
                var userModeSettings = m_clientSettings.GetCurrentUserModeAsync().GetAwaiter().GetResult().Item2;

                // If this feature is disabled, save the last window location, size, font size, etc. using the ClientSettings framework
                if (!userModeSettings.MiniIndicatorSettings.ForcePositionWhenLaunched)
                {
                    userModeSettings.MiniIndicatorSettings.WindowTopPosition = Top;
                    userModeSettings.MiniIndicatorSettings.WindowLeftPosition = Left;
                    userModeSettings.MiniIndicatorSettings.WindowHeight = Height;
                    userModeSettings.MiniIndicatorSettings.WindowWidth = Width;
                    // The recalculated button width is saved too, so the next launch restores it
                    // through SetButtonMaxWidth in InitializeSettings.
                    userModeSettings.MiniIndicatorSettings.ButtonWidth = ZeroButton.MaxWidth;
                    m_clientSettings.SaveUserMode(userModeSettings);
                }
            };
        }
    }
}
