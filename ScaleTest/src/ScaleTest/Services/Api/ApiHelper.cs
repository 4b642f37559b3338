/*
 * Keeps one shared HttpClient for the web API, built by InitializeClient with a base address,
 * 30-second timeout and JSON Accept header; ApiClient is null until then.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ScaleTest.Services.Api
{
    public static class ApiHelper
    {
        /// <summary>
        /// API connection timeout
        /// </summary>
        private const int HTTP_TIMEOUT_IN_SECONDS = 30;

        public static HttpClient ApiClient { get; set; }

        /// <summary>
        /// Creates the client for Ram Web API
        /// </summary>
        public static void InitializeClient(string baseAddress)
        {
            ApiClient = new HttpClient
            {
                BaseAddress = new Uri(baseAddress),
                Timeout = new TimeSpan(0, 0, HTTP_TIMEOUT_IN_SECONDS)
            };
            // Clearing first leaves JSON as the only Accept value.
            ApiClient.DefaultRequestHeaders.Accept.Clear();
            ApiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
    }
}
