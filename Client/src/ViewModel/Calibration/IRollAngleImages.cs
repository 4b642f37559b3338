/*
 * Returns an image name for each roll AngleStatus.
 */
using Client.Model.Calibration;

namespace Client.ViewModel.Calibration
{
  public interface IRollAngleImages
  {
    string GetImageName(AngleStatus angleStatus);
  }
}
