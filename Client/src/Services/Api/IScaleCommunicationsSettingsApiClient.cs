/*
 * Reads and updates the scale communication settings asynchronously, both as one
 * CommunicationSettingsData object.
 */
using System.Threading.Tasks;
using Core.Communications;

namespace Client.Services.Api
{
  public interface IScaleCommunicationsSettingsApiClient
  {
    Task<CommunicationSettingsData> GetAsync();
    Task UpdateAsync(CommunicationSettingsData communicationSettingsData);
  }
}
