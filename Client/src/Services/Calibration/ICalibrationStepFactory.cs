/*
 * Creates calibration steps. Create builds the step for a StepType and is also given an existing
 * step, while the other four methods each build the first step of a flow (selection, linear-point,
 * re-zero or two-point) from an engine.
 */
using Core.Model;

namespace Client.Services.Calibration
{
  public interface ICalibrationStepFactory
  {
    ICalibrationStep Create(StepType stepType, ICalibrationStep step);
    ICalibrationStep CreateCalibrationSelectionStep(ICalibrationEngine calibrationEngine);
    ICalibrationStep CreateLinearPointFirstStep(ICalibrationEngine calibrationEngine);
    ICalibrationStep CreateReZeroFirstStep(ICalibrationEngine calibrationEngine);
    ICalibrationStep CreateTwoPointFirstStep(ICalibrationEngine calibrationEngine);
  }

  /// <summary>
  /// Step identifiers covering the two-point, linear-point and re-zero flows, their end markers,
  /// process selection, and NotImplemented; Create turns one of these values into a step.
  /// </summary>
  public enum StepType
  {
    SerialNumber,
    ZeroPitchAndRoll,
    CalibrateZero,
    CalibrateForkOne,
    CalibrateForkTwo,
    DisplayTrimValues,
    ReZeroScale,
    CalibratePositivePitchNoWeight,
    CalibrateNegativePitchNoWeight,
    CalibrateZeroPitchWithWeight,
    CalibratePositivePitchWithWeight,
    CalibrateNegativePitchWithWeight,
    EndOfTwoPointCalibration,
    LinearPointStartReZero,
    CalibrateLinearPointOne,
    CalibrateLinearPointTwo,
    CalibrateLinearPointThree,
    CalibrateLinearPointFour,
    CalibrateLinearPointFive,
    LinearPointFinalReZero,
    EndOfLinearPointCalibration,
    CalibrationProcessSelection,
    EndOfRedJBoxTwoPointCalibration,
    ReZeroScaleCalibration,
    EndOfReZeroCalibration,
    NotImplemented
  }
}
