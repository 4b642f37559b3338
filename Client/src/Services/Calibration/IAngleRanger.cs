/*
 * Maps a nullable angle plus negative and positive ranges to an AngleStatus.
 */
using Client.Model.Calibration;

namespace Client.Services.Calibration
{
  public interface IAngleRanger
  {
    AngleStatus GetAngleStatus(double? angle, double negativeRange, double positiveRange);
  }
}
