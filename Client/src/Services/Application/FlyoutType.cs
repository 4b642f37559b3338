/*
 * Keys that IFlyoutService and OpenFlyoutCommand use to pick a flyout panel.
 */
namespace Client.Services.Application
{
  public enum FlyoutType
  {
    ScaleCommunicationsSettings,
    PrinterCommunicationsSettings,
    MiniIndicatorSettings,
    Diagnostics,
    ScaleTest,
    Calibration,
    UserMode,
    JBoxType,
    ScaleSettings,
    SaveAndRestore,
    Terminal,
    Menu
  }
}
