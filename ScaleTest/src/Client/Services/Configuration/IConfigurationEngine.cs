/*
 * Declares a disposable contract for sending commands or raw data asynchronously, awaiting a
 * CommandResponse for each, and saving text to a file path with a boolean result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.IO;
using Core.Model;
using ScaleTest.Model;

namespace Client.Services.Configuration
{
    public interface IConfigurationEngine : IDisposable
    {
        Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command);

        Task<CommandResponse> RequestNonTerminatedDataAsync(string data);

        Task<CommandResponse> RequestTerminatedCommandAsync(CommandType command);

        Task<bool> SaveDataToFileAsync(string filePath, string data);

        /// <summary>
        /// Each entry takes a ConfigurationData and asynchronously returns a ConfigurationData, so
        /// a caller can pass one step's output into the next.
        /// </summary>
        IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationSetCommands();

        IList<Func<ConfigurationData, Task<ConfigurationData>>> GetConfigurationValueCommands();
    }
}
