using System;

namespace Client.DataLoggers
{
  /// <summary>
  /// Turns logging requests into lines for the weighment log file while it lives.
  /// </summary>
  public interface IWeighmentLogger : IDisposable
  {
  }
}
