/*
 * Wraps four server calls under api/v1/serviceSettings/. Two are reads: the current user mode as
 * an id and settings pair, and the list of user mode ids. Two are writes: saving user mode
 * settings and selecting a user mode id. In every method an exception is logged and rethrown. A
 * non-success status does not throw: the reads return a fallback value and the writes return a
 * fixed error string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Model.Settings;
using Core.Services.Api;
using Core.Services.Settings;
using log4net;

namespace Client.Services.Api
{
    public class ServiceSettingsApiClient : IServiceSettings
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;

        public ServiceSettingsApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }

        public async Task<(string, ServiceUserModeSettings)> GetCurrentUserModeAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/serviceSettings/currentUserMode")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    // Tuple element names exist only at compile time, so the JSON body is matched
                    // against the tuple's Item1 and Item2 fields.
                    var result = await response.Content.ReadAsAsync<(string userModeId, ServiceUserModeSettings serviceUserModeSettings)>()
                        .ConfigureAwait(false);
                    return result;
                }
                // On a non-success status the id is null and the settings are a new default
                // object, so callers should check the id.
                return new ValueTuple<string, ServiceUserModeSettings>(null, new ServiceUserModeSettings());
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                throw;
            }
        }

        public async Task<IList<string>> GetUserModeIdsAsync()
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .GetAsync("api/v1/serviceSettings/userModeIds")
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<IList<string>>()
                        .ConfigureAwait(false);
                    return result;
                }
                // An empty list also stands for a non-success status.
                return new List<string>();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                throw;
            }
        }

        public async Task<string> SaveUserModeAsync(ServiceUserModeSettings serviceUserModeSettings)
        {
            try
            {
                var response = await m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/serviceSettings/userMode", serviceUserModeSettings)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    // On success the server's string body is returned as is; this code does not
                    // interpret it.
                    var result = await response.Content.ReadAsAsync<string>()
                        .ConfigureAwait(false);
                    return result;
                }
                
                // The fallback message has the same type as a success result, so callers receive
                // only text either way.
                return "A server error occurred and has been logged.";
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                throw;
            }
        }
        
        public async Task<string> SetUserModeIdAsync(string userModeId)
        {
            try
            {
                // The id is serialized as a JSON string body.
                var response = await m_httpClientFactory.Get()
                    .PostAsJsonAsync("api/v1/serviceSettings/userModeId", userModeId)
                    .ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<string>()
                        .ConfigureAwait(false);
                    return result;
                }
                
                // Same fallback text as SaveUserModeAsync on a non-success status.
                return "A server error occurred and has been logged.";
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                throw;
            }
        }
    }
}
