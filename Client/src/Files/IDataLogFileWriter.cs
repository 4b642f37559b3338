using System;

namespace Client.Files
{
  /// <summary>
  /// Writes each requested line to the current hour's data log file while it lives.
  /// </summary>
  public interface IDataLogFileWriter : IDisposable
  {
  }
}
