/*
 * Holds one HttpClient set up with the given base address, a 30 second timeout and a JSON-only
 * Accept header, and returns that same instance on every Get call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Core.Services.Api
{
    public class HttpClientFactory : IHttpClientFactory
    {
        private readonly HttpClient m_httpClient;

        public HttpClientFactory(string apiBaseAddress)
        {
            m_httpClient = CreateHttpClient(apiBaseAddress);
        }

        public HttpClient Get()
        {
            return m_httpClient;
        }

        private static HttpClient CreateHttpClient(string apiBaseAddress)
        {
            // new Uri throws here if apiBaseAddress is null or not an absolute URI, so the factory
            // cannot be constructed with such an address.
            var client = new HttpClient
            {
                BaseAddress = new Uri(apiBaseAddress),
                Timeout = TimeSpan.FromMilliseconds(30000d)
            };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
