/*
 * Returns an image name for each pitch AngleStatus.
 */
using Client.Model.Calibration;

namespace Client.ViewModel.Calibration
{
  public interface IPitchAngleImages
  {
    string GetImageName(AngleStatus angleStatus);
  }
}
