/*
 * Asynchronously requests an indicator data refresh; the returned Task carries no result.
 */
using System.Threading.Tasks;

namespace Client.Services.Api
{
  public interface IRefreshIndicatorDataApiClient 
  {
    Task RefreshAsync();
  }
}
