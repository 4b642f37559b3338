/*
 * Lets XAML bindings reach view models by resolving each one from the global CommonServiceLocator
 * on every property read. Whether a read returns a new or a shared instance depends on how each
 * type is registered with the container, not on this class.
 */
using Client.ViewModel.Calibration;
using Client.ViewModel.Configuration;
using Client.ViewModel.Diagnostic;
using Client.ViewModel.Indicator;
using Client.ViewModel.Options;
using CommonServiceLocator;

namespace Client.ViewModel
{
    public class ViewModelLocator
    {
        public static void Cleanup()
        {
        }

        /// <summary>
        /// Most properties resolve by interface; MenuViewModel, SaveAndRestore, ScaleSettings,
        /// ScaleTest and Terminal resolve by concrete type, so those classes must be registered
        /// under the class itself.
        /// </summary>
        public ICalibrationViewModel Calibration => Locator.GetInstance<ICalibrationViewModel>();
        public IDiagnosticViewModel Diagnostic => Locator.GetInstance<IDiagnosticViewModel>();
        public IIndicatorViewModel Indicator => Locator.GetInstance<IIndicatorViewModel>();
        public IJBoxTypeViewModel JBoxType => Locator.GetInstance<IJBoxTypeViewModel>();
        /// <summary>
        /// ServiceLocator.Current is read on every access, so the locator provider must be set
        /// before any of these properties is bound.
        /// </summary>
        private static IServiceLocator Locator => ServiceLocator.Current;
        public MenuViewModel MenuViewModel => Locator.GetInstance<MenuViewModel>();
        public IMiniIndicatorViewModel MiniIndicator => Locator.GetInstance<IMiniIndicatorViewModel>();
        public IMiniIndicatorSettingsViewModel MiniIndicatorSettings => Locator.GetInstance<IMiniIndicatorSettingsViewModel>();
        public IPrinterCommunicationsViewModel PrinterCommunications => Locator.GetInstance<IPrinterCommunicationsViewModel>();
        public SaveAndRestoreViewModel SaveAndRestore => Locator.GetInstance<SaveAndRestoreViewModel>();
        public IScaleCommunicationsViewModel ScaleCommunications => Locator.GetInstance<IScaleCommunicationsViewModel>();
        public ScaleSettingsViewModel ScaleSettings => Locator.GetInstance<ScaleSettingsViewModel>();
        public ScaleTestViewModel ScaleTest => Locator.GetInstance<ScaleTestViewModel>();
        public TerminalViewModel Terminal => Locator.GetInstance<TerminalViewModel>();
        public IUserModeViewModel UserMode => Locator.GetInstance<IUserModeViewModel>();
    }
}
