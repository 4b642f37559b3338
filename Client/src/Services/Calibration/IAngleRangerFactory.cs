/*
 * Builds an IAngleRanger configured with negative and positive thresholds.
 */
namespace Client.Services.Calibration
{
  public interface IAngleRangerFactory
  {
    IAngleRanger Create(double negativeThreshold, double positiveThreshold);
  }
}
