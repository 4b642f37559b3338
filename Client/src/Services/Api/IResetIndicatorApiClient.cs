/*
 * Resets the indicator with a synchronous call that returns nothing.
 */
namespace Client.Services.Api
{
  public interface IResetIndicatorApiClient 
  {
    void Reset();
  }
}
