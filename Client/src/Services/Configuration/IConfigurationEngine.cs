using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Model.Configuration;
using Core.IO;
using Core.Model;

namespace Client.Services.Configuration
{
    /// <summary>
    /// Configuration steps and raw command access for a scale; the command lists depend on the
    /// current device type.
    /// The command lists let a caller apply each configuration read or write in turn, passing the
    /// data along.
    /// </summary>
    public interface IConfigurationEngine : IDisposable
    {
        IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationValueCommands();

        IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationSetCommands();

        Task<CommandResponse> RequestTerminatedCommandAsync(CommandType command);

        /// <summary>
        /// Sends raw data without terminator handling; invalid responses are logged and still
        /// returned.
        /// </summary>
        Task<CommandResponse> RequestNonTerminatedDataAsync(string data);

        Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command);

        /// <summary>
        /// Returns whether the save succeeded.
        /// Resolves false on a write failure instead of faulting.
        /// </summary>
        Task<bool> SaveDataToFileAsync(string filePath, string data);
    }
}
