/*
 * Declares an asynchronous client that fetches an IIndicatorViewModelData without taking any
 * arguments.
 */
using System.Threading.Tasks;
using Core.Model;

namespace ScaleTest.Services.Api
{
    public interface IIndicatorDataApiClient
    {
        Task<IIndicatorViewModelData> GetAsync();
    }
}
