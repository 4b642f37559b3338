/*
 * Drives calibration: the Initialize methods start a selection, two-point, linear-point or re-zero
 * flow, the Process methods move through its steps, and the settable Step property holds an
 * ICalibrationStep, whose members mirror these calls. It also reports device type, serial number,
 * span weight, pitch and roll status and view-model data, and is disposable.
 */
using Client.Model.Calibration;
using Core.Enums;
using System;

namespace Client.Services.Calibration
{
  public interface ICalibrationEngine : IDisposable
  {
    Core.Enums.DeviceType GetDeviceType();
    AngleStatus GetPitchAngleStatus(double? pitch);
    AngleStatus GetRollAngleStatus(double? roll);
    int? GetSerialNumber();
    double? GetSpanWeight();
    ViewModel.Calibration.CalibrationViewModelData GetViewModelData();
    void InitializeCalibrationSelectionStep();
    void InitializeLinearPointCalibration();
    void InitializeTwoPointCalibration();
    void InitializeReZeroCalibration();
    void ProcessFinish();
    void ProcessNext(CalibrationData inputData);
    void ProcessPrevious();
    void ProcessSkip();

    ICalibrationStep Step { get; set; }
  }
}
