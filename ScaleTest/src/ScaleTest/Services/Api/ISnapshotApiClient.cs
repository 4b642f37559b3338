/*
 * Declares an asynchronous client that fetches a ClsmSnapshot without taking any arguments.
 */
using System.Threading.Tasks;
using Core.Model;

namespace ScaleTest.Services.Api
{
    public interface ISnapshotApiClient
    {
        Task<ClsmSnapshot> GetAsync();
    }
}
