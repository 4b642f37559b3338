/*
 * Turns a flat list of command-line arguments into the one CliArgs object this service holds. It
 * pairs the arguments as key and value, looks up each key case-insensitively in a table of
 * handlers, and lets the handler write into that CliArgs. Update changes and returns the same
 * instance that Get returns, so every caller sees the same state. Unknown keys and handler
 * exceptions are logged and skipped rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Model.Application;
using log4net;
using Microsoft.Practices.ObjectBuilder2;

namespace Client.Services.Application
{
    public class CliArgsService : ICliArgsService
    {
        private readonly ILog m_logger;
        private readonly CliArgs m_cliArguments;
        /// <summary>
        /// Keys are stored lowercased through NormalizedString, so every lookup has to normalize
        /// the incoming key the same way.
        /// </summary>
        private readonly Dictionary<string, Action<string>> m_parameterProcessors;

        public CliArgsService(ILog logger)
        {
            m_logger = logger;
            m_cliArguments = new CliArgs();

            m_parameterProcessors = CreateParameterProcessors();
        }

        public CliArgs Get()
        {
            return m_cliArguments;
        }

        public CliArgs Update(List<string> cliArgs)
        {
            GetKeyValuePairs(cliArgs)
                .ForEach(x =>
                {
                    string key = x.ElementAtOrDefault(0) ?? "";
                    // With an odd-length list the last key gets a null value, which becomes ""
                    // here: ["-StartupUi"] gives value "", Enum.Parse throws on it, and
                    // SafeExecute logs the error.
                    string value = x.ElementAtOrDefault(1) ?? "";

                    // Because the incoming key is normalized too, "-STARTUPUI" and "-startupui"
                    // both reach StartupUiAction.
                    if (m_parameterProcessors.TryGetValue(NormalizedString(key), out var parameterProcessor))
                    {
                        SafeExecute(parameterProcessor, key, value);
                        return;
                    }

                    m_logger.Error($"Error processing key:'{key}', value:'{value}' CLI args. Invalid key.");
                });

            return m_cliArguments;
        }

        private Dictionary<string, Action<string>> CreateParameterProcessors()
        {
            return new Dictionary<string, Action<string>>
            {
                { NormalizedString("-StartupUi"), StartupUiAction }
            };
        }

        private static IEnumerable<List<string>> GetKeyValuePairs(IEnumerable<string> cliArgs)
        {
            // Pairs by index / 2: ["-a","1","-b","2","-c"] gives groups 0, 1 and 2, which become
            // ["-a","1"], ["-b","2"] and ["-c", null].
            return cliArgs.Select((i, index) => new { i, index })
                .GroupBy(group => group.index / 2, element => element.i)
                .Select(x => new List<string>{ x.ElementAtOrDefault(0), x.ElementAtOrDefault(1) })
                .ToList();
        }

        private static string NormalizedString(string value)
        {
            return value.ToLower();
        }

        private void SafeExecute(Action<string> paramAction, string key, string value)
        {
            try
            {
                paramAction.Invoke(value);
            }
            catch (Exception exception)
            {
                m_logger.Error($"Error processing key:'{key}', value:'{value}' CLI args", exception);
            }
        }

        private void StartupUiAction(string value)
        {
            // Parsing ignores case. A value that cannot be parsed throws, SafeExecute catches it,
            // and StartupUi keeps its previous value.
            var startupUi = (UiType) Enum.Parse(typeof(UiType), value, true);

            m_cliArguments.StartupUi = startupUi;
        }
    }
}
