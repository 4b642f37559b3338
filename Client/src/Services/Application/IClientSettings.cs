/*
 * Lists user-mode ids, saves user-mode settings, and gets or sets the current user mode; every
 * call except saving is asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model.Settings;

namespace Client.Services.Application
{
  public interface IClientSettings
  {
    Task<IList<string>> GetUserModeIdsAsync();
    string SaveUserMode(ClientUserModeSettings clientUserModeSettings);
    Task<(string, ClientUserModeSettings)> GetCurrentUserModeAsync();
    Task<string> SetUserModeIdAsync(string userModeId);
  }
}
