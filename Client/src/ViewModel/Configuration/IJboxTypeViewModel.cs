/*
 * Exposes current state, seed and password strings, a DisablePassCalc flag, and commands to
 * refresh data or update the device.
 */
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using System.ComponentModel;

namespace Client.ViewModel.Configuration
{
  public interface IJBoxTypeViewModel : IViewModel, IDataErrorInfo, ICleanup
  {
    string CurrentState { get; set; }
    bool DisablePassCalc { get; set; }
    string Password { get; set; }
    RelayCommand RefreshDataCommand { get; }
    string Seed { get; set; }
    RelayCommand UpdateDeviceCommand { get; }
  }
}
