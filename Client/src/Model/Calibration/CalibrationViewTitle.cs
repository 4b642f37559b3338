/*
 * Four titles: TwoPoint, LinearPoint and ReZero calibration, plus MainMenu.
 */
namespace Client.Model.Calibration
{
  public enum CalibrationViewTitle
  {
    TwoPoint,
    LinearPoint,
    ReZero,
    MainMenu
  }
}
