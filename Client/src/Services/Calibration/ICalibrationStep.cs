/*
 * One calibration step. It answers pitch, roll, serial-number and span-weight queries, handles
 * finish, next, previous and skip, and links back to its ICalibrationEngine along with settable
 * view-model data.
 */
using Client.ViewModel.Calibration;
using Client.Model.Calibration;
using System.Threading.Tasks;
using Client.Services.Indicator;

namespace Client.Services.Calibration
{
  public interface ICalibrationStep
  {
    AngleStatus GetPitchAngleStatus(double? pitch);
    AngleStatus GetRollAngleStatus(double? roll);
    Task<int?> GetSerialNumberAsync();
    Task<double?> GetSpanWeightAsync();

    void ProcessFinish();
    void ProcessNext(CalibrationData inputData);
    void ProcessPrevious();
    void ProcessSkip();

    ICalibrationEngine CalibrationEngine { get; }
    CalibrationViewModelData CalibrationViewModelData { get; set; }
  }
}
