/*
 * Asynchronously fetches one ClsmSnapshot, the type that DataLogManager's snapshot messages carry.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Client.Services.Api
{
  public interface ISnapshotApiClient
  {
    Task<ClsmSnapshot> GetAsync();
  }
}
