/*
 * Prints a ticket asynchronously; an overload also takes a string-accepting completion callback.
 */
using System;
using System.Threading.Tasks;

namespace Client.Services.Api
{
  public interface IPrintTicketApiClient
  {
    Task PrintAsync();
    Task PrintAsync(Action<string> completeAction);
  }
}
