using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Model.Configuration;
using Core.IO;
using Core.Model;

namespace Client.Services.Configuration
{
  /// <summary>
  /// The command lists let a caller apply each configuration read or write in turn, passing the
  /// data along.
  /// </summary>
  public interface IConfigurationEngine : IDisposable
  {
    IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationSetCommands();
    IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationValueCommands();
    Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command);
    Task<CommandResponse> RequestNonTerminatedDataAsync(string data);
    Task<CommandResponse> RequestTerminatedCommandAsync(CommandType command);
    /// <summary>
    /// Returns whether the save succeeded.
    /// </summary>
    Task<bool> SaveDataToFileAsync(string filePath, string data);
  }
}
