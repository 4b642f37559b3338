/*
 * Names the three UI layouts: Main, MainMax and Mini.
 */
namespace Client.Model.Application
{
  public enum UiType
  {
    Main,
    MainMax,
    Mini
  }
}
