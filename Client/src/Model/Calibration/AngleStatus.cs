/*
 * Nine Zero, Positive and Negative variants plus Invalid, as returned by IAngleRanger.
 */
namespace Client.Model.Calibration
{
  public enum AngleStatus
  {
    ZeroIncrease,
    ZeroMaintain,
    ZeroReduce,
    PositiveIncrease,
    PostiveMaintain,
    PositiveReduce,
    NegativeIncrease,
    NegativeMaintain,
    NegativeReduce,
    Invalid
  }
}
