/*
 * Prints a ticket by posting an empty JSON string to api/v1/printTicket/ with a 500 ms timeout.
 * The result goes to completeAction: an empty string on success, the reason phrase on a
 * non-success status, and the exception message on failure, including a timeout. Both PrintAsync
 * overloads run ProcessPrintAsync through Task.Factory.StartNew.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.Services.Api;
using log4net;

namespace Client.Services.Api
{
    public class PrintTicketApiClient : IPrintTicketApiClient
    {
        private readonly ILog m_logger;
        private readonly IHttpClientFactory m_httpClientFactory;
        
        public PrintTicketApiClient(
            ILog logger,
            IHttpClientFactory httpClientFactory)
        {
            m_logger = logger;
            m_httpClientFactory = httpClientFactory;
        }
    
        public Task PrintAsync()
        {
            // StartNew with an async delegate yields a task that completes once ProcessPrintAsync
            // returns its inner task, not when the post finishes, so completion is signalled only
            // through the callback.
            return Task.Factory.StartNew(() => ProcessPrintAsync(DoNothingAction));

            // A no-op callback lets ProcessPrintAsync call completeAction without a null check.
            void DoNothingAction(string s)
            {
            }
        }
        
        public Task PrintAsync(Action<string> completeAction)
        {
            return Task.Factory.StartNew(() => ProcessPrintAsync(completeAction));
        }
    
        private async Task ProcessPrintAsync(Action<string> completeAction)
        {
            try
            {
                await TryProcessPrintAsync(completeAction)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // The callback runs before the log line, so the caller hears of the failure even
                // if logging is slow.
                completeAction(exception.Message);
                m_logger.Error(exception);
            }
        }
    
        private async Task TryProcessPrintAsync(Action<string> completeAction)
        {
            // The token cancels the post after 500 ms. The resulting cancellation exception
            // reaches ProcessPrintAsync and is reported through completeAction with its message.
            var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(500));
            var cancellationToken = cts.Token;
            var response = await m_httpClientFactory.Get()
                .PostAsJsonAsync("api/v1/printTicket/", "", cancellationToken)
                .ConfigureAwait(false);
            // An empty string means success, so callers test for empty rather than null.
            completeAction(response.IsSuccessStatusCode ? "" : response.ReasonPhrase);
        }
    }
}
