/*
 * Binding surface of the main indicator view. ViewModelData holds IIndicatorViewModelData, and
 * eleven settable Is…FlyoutOpen flags sit beside OpenFlyoutCommand, which takes a FlyoutType. The
 * zero, print and in-motion-clear actions each pair a command with a settable enabled flag.
 * Read-only members give RefreshRateHz, whether it is enabled, and the software version number,
 * and the view model also takes part in IDataErrorInfo and ICleanup.
 */
using System.ComponentModel;
using Client.Services.Application;
using Core.Model;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;

namespace Client.ViewModel.Indicator
{
  public interface IIndicatorViewModel : IViewModel, IDataErrorInfo, ICleanup
  {
    bool EnableRefreshRateHz { get; }
    RelayCommand<FlyoutType> OpenFlyoutCommand { get; }
    bool IsCalibrationFlyoutOpen { get; set; }
    bool IsDiagnosticFlyoutOpen { get; set; }
    bool IsJBoxTypeFlyoutOpen { get; set; }
    bool IsMenuFlyoutOpen { get; set; }
    bool IsMiniIndicatorSettingsFlyoutOpen { get; set; }
    bool IsPrinterCommunicationsFlyoutOpen { get; set; }
    bool IsSaveAndRestoreFlyoutOpen { get; set; }
    bool IsScaleCommunicationsFlyoutOpen { get; set; }
    bool IsScaleSettingsFlyoutOpen { get; set; }
    bool IsTerminalFlyoutOpen { get; set; }
    bool IsUserModeFlyoutOpen { get; set; }
    bool IsInMotionClearButtonEnabled { get; set; }
    RelayCommand InMotionClearCommand { get; }
    bool IsZeroButtonEnabled { get; set; }
    bool IsPrintButtonEnabled { get; set; }
    RelayCommand PrintCommand { get; }
    decimal RefreshRateHz { get; }
    string SoftwareVersionNumber { get; }
    IIndicatorViewModelData ViewModelData { get; set; }
    RelayCommand ZeroCommand { get; }
  }
}
