/*
 * Asynchronously fetches an IIndicatorViewModelData instance for the indicator view.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Client.Services.Api
{
  public interface IIndicatorDataApiClient
  {
    Task<IIndicatorViewModelData> GetAsync();
  }
}
