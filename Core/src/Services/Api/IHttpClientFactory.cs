/*
 * Supplies the HttpClient instance that callers use for requests.
 */
namespace Core.Services.Api {

    using System.Net.Http;

    public interface IHttpClientFactory {

        HttpClient Get();
    }
}
