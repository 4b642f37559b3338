/*
 * Binding surface of the calibration view. Relay commands choose the two-point, linear-point or
 * re-zero flow, each gated by an Is…SelectionEnabled flag, and step next, previous, skip or
 * finish. Pitch and roll each expose a nullable angle, a string form, a settable AngleStatus and
 * paired in-range and not-in-range flags. Serial number, span weight and linear weight are
 * settable beside CalibrationViewModelData, and the view model also takes part in IDataErrorInfo
 * and ICleanup.
 */
using Client.Model.Calibration;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using System.ComponentModel;

namespace Client.ViewModel.Calibration
{
  public interface ICalibrationViewModel : IViewModel, IDataErrorInfo, ICleanup
  {
    CalibrationViewModelData CalibrationViewModelData { get; set; }
    RelayCommand FinishCommand { get; }
    bool IsLinearPointSelectionEnabled { get; }
    bool IsPitchInRange { get; set; }
    bool IsPitchNotInRange { get; set; }
    bool IsRollInRange { get; set; }
    bool IsRollNotInRange { get; set; }
    bool IsTwoPointSelectionEnabled { get; }
    RelayCommand LinearPointSelectCommand { get; }
    string LinearWeight { get; set; }
    RelayCommand NextCommand { get; }
    double? PitchAngle { get; }
    AngleStatus PitchAngleStatus { get; set; }
    string PitchAngleString { get; }
    RelayCommand PreviousCommand { get; }
    RelayCommand ReZeroSelectCommand { get; }
    double? RollAngle { get; }
    AngleStatus RollAngleStatus { get; set; }
    string RollAngleString { get; }
    int? SerialNumber { get; set; }
    RelayCommand SkipCommand { get; }
    double? SpanWeight { get; set; }
    RelayCommand TwoPointSelectCommand { get; }

    bool IsReZeroSelectionEnabled { get; }
  }
}
