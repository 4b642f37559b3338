/*
 * Disposable indicator data service controlled only through Start and Stop.
 */
using System;
using Core.Model;

namespace Client.Services.Indicator
{
  public interface IIndicatorDataService : IDisposable
  {
    void Start();
    void Stop();
  }
}
