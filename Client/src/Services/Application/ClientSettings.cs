/*
 * Reconciles the user mode reported by the device through IModeRequester with the settings file
 * kept by IFilePersistence. Every Read and every device call returns a message paired with its
 * data, and a non-blank message means that call failed. Getting the current mode asks the device
 * first, writes the id back to the file when both sources succeed, and then looks up the settings
 * for that mode. When no settings exist for the mode, it falls back to the built-in defaults and
 * saves them. Saving replaces any stored entry with the same Id.
 */
using Core.Files;
using Core.Model.Settings;
using Core.Services.Indicator;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Services.Application
{
    public class ClientSettings : IClientSettings
    {
        readonly IModeRequester m_modeRequester;

        readonly IFilePersistence<ClientSettingsData> m_settingsPersistence;

        public ClientSettings(IModeRequester modeRequester, IFilePersistence<ClientSettingsData> settingsPersistence)
        {
            m_modeRequester = modeRequester;
            m_settingsPersistence = settingsPersistence;
        }

        public async Task<(string, ClientUserModeSettings)> GetCurrentUserModeAsync()
        {
            var userModeId = await GetCurrentUserModeIdAsync().ConfigureAwait(false);

            // This second Read comes after GetCurrentUserModeIdAsync, which may have just written
            // the file, so it sees the updated current id.
            var (message, clientSettingsData) = m_settingsPersistence.Read();

            // If the read fails, default settings are returned with an empty message, so the
            // caller does not see the read error.
            return string.IsNullOrWhiteSpace(message)
                ? GetCurrentUserModeSettings(userModeId, clientSettingsData.UserModes)
                : ("", GetDefaultUserMode(userModeId));
        }

        public string SaveUserMode(ClientUserModeSettings clientUserModeSettings)
        {
            var (message, clientSettingsData) = m_settingsPersistence.Read();

            // Any non-null message, even an empty one, stops the save and is returned unchanged.
            if (message != null)
            {
                return message;
            }

            // Removing and then adding keeps at most one entry per Id, and the updated entry moves
            // to the end of the list.
            clientSettingsData.UserModes.RemoveAll(x => x.Id.Equals(clientUserModeSettings.Id));
            clientSettingsData.UserModes.Add(clientUserModeSettings);

            // The caller receives whatever message Write reports.
            return m_settingsPersistence.Write(clientSettingsData);
        }

        public async Task<IList<string>> GetUserModeIdsAsync()
        {
            var (message, userModeIds) = await m_modeRequester.GetModesAsync().ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(message))
            {
                // When the device fails, the ids come from the locally stored modes, and the
                // message from this Read is not checked.
                userModeIds = m_settingsPersistence.Read().Item2.UserModes.Select(x => x.Id).ToList();
            }

            // The result is sorted by id whichever source supplied it.
            return userModeIds.OrderBy(x => x).ToList();
        }

        public async Task<string> SetUserModeIdAsync(string userModeId)
        {
            var message = await m_modeRequester.SetModeAsync(userModeId).ConfigureAwait(false);

            // A reply that mentions setup mode is returned before the settings file is read or
            // written.
            var isInSetupMode = message.Contains("setup mode");

            if (isInSetupMode)
            {
                return message;
            }

            var (messagePersistence, clientSettingsData) = m_settingsPersistence.Read();

            // When both the device and the file fail, the two errors are joined into one message.
            if (!string.IsNullOrWhiteSpace(message) && !string.IsNullOrWhiteSpace(messagePersistence))
            {
                return "The following errors occurred when trying to set current user mode,\r\n" +
                       $"Device error: {message}\r\n\r\n" +
                       $"{messagePersistence}";
            }

            // The local current id is written whenever the file was read, even if the device
            // reported an error; in that case the device message is dropped and Write's message is
            // returned.
            if (string.IsNullOrWhiteSpace(messagePersistence))
            {
                clientSettingsData.CurrentUserModeId = userModeId;

                return m_settingsPersistence.Write(clientSettingsData);
            }

            // Reached only when the device succeeded and the read failed, so an empty string is
            // returned and the read error is not reported.
            return "";
        }

        private async Task<string> GetCurrentUserModeIdAsync()
        {
            var (messageDevice, userModeIdModular) = await m_modeRequester.GetModeAsync().ConfigureAwait(false);

            var (messagePersistence, clientSettingsData) = m_settingsPersistence.Read();

            // Outcomes: both succeed, so the device id is stored and returned; device fails, so
            // the stored id is used; file fails, so the device id is used; both fail, so the id
            // from whatever Read returned is used.
            if (string.IsNullOrWhiteSpace(messageDevice) && string.IsNullOrWhiteSpace(messagePersistence))
            {
                clientSettingsData.CurrentUserModeId = userModeIdModular;
                // The message from Write is ignored here.
                m_settingsPersistence.Write(clientSettingsData);

                return userModeIdModular;
            }

            if (!string.IsNullOrWhiteSpace(messageDevice) && string.IsNullOrWhiteSpace(messagePersistence))
            {
                return clientSettingsData.CurrentUserModeId;
            }

            if (string.IsNullOrWhiteSpace(messageDevice) && !string.IsNullOrWhiteSpace(messagePersistence))
            {
                return userModeIdModular;
            }

            return clientSettingsData.CurrentUserModeId;
        }

        private (string, ClientUserModeSettings) GetCurrentUserModeSettings(string id, IEnumerable<ClientUserModeSettings> userModes)
        {
            // Matches on Id with Equals, so the comparison is exact and case-sensitive.
            var clientUserModeSettings = userModes.FirstOrDefault(x => x.Id.Equals(id));

            if (clientUserModeSettings != null)
            {
                return ("", clientUserModeSettings);
            }

            var userModeSettings = GetDefaultUserMode(id);
            // A missing mode gets default settings, which are saved so the next lookup finds them;
            // the save message is returned together with those settings.
            return (SaveUserMode(userModeSettings), userModeSettings);
        }

        private static ClientUserModeSettings GetDefaultUserMode(string id)
        {
            // Uses the built-in default for this id if one exists, otherwise a new settings object
            // that has only its Id set.
            var clientUserModeSettings = ApplicationSettingsDataDefaults.GetClientUserModeSettingsDefaults().Find(x => x.Id.Equals(id));

            if (clientUserModeSettings == null)
            {
                clientUserModeSettings = new ClientUserModeSettings
                {
                    Id = id
                };
            }

            return clientUserModeSettings;
        }
    }
}
