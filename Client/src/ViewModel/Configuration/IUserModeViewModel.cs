/*
 * Binds an observable list of modes and the selected one, with commands to refresh that data and
 * update the device.
 */
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Client.ViewModel.Configuration
{
  public interface IUserModeViewModel : IViewModel, IDataErrorInfo, ICleanup
  {
    ObservableCollection<string> Modes { get; }
    RelayCommand RefreshDataCommand { get; }
    string SelectedMode { get; set; }
    RelayCommand UpdateDeviceCommand { get; }
  }
}
