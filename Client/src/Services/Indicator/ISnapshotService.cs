/*
 * Start, Stop and a Dispose declared directly, not inherited from IDisposable.
 */
using Core.Model;
using Core.Model.Messages;

namespace Client.Services.Indicator
{
  public interface ISnapshotService
  {
    void Dispose();
    void Start();
    void Stop();
  }
}
