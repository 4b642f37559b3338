/*
 * Diagnostic data plus refresh and clear-flags commands, using RelayCommand from
 * GalaSoft.MvvmLight.Command rather than CommandWpf.
 */
using GalaSoft.MvvmLight.Command;

namespace Client.ViewModel.Diagnostic
{
  public interface IDiagnosticViewModel
  {
    RelayCommand ClearDiagnosticFlagsCommand { get; }
    DiagnosticViewModelData DiagnosticViewModelData { get; set; }
    RelayCommand RefreshDiagnosticDataCommand { get; }
  }
}
