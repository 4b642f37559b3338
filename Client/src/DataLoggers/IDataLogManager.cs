using System;

namespace Client.DataLoggers
{
  /// <summary>
  /// Starts and stops weighment data logging; logging runs until the manager is disposed.
  /// </summary>
  public interface IDataLogManager : IDisposable
  {
  }
}
