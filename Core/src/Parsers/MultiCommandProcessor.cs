/*
 * Runs every processor from the factory over the same message and accepts the result only when
 * exactly one of them yields a snapshot with IsValid set. When no snapshot is valid, each
 * processor's ErrorMessage is logged at Error level. Two or more valid snapshots are treated as
 * ambiguous. Both of these cases return a fresh T.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Core.Model;
using log4net;
using Microsoft.Practices.ObjectBuilder2;

namespace Core.Parsers
{
    public class MultiCommandProcessor<T> : ICommandProcessor<T>, IMultiCommandProcessor<T> where T : ICommandBase, new()
    {
        private readonly ILog m_logger;
        private readonly ICommandProcessorFactory<T> m_commandProcessorFactory;

        public MultiCommandProcessor(ILog logger, ICommandProcessorFactory<T> commandProcessorFactory)
        {
            m_logger = logger;
            m_commandProcessorFactory = commandProcessorFactory;
        }

        public T ProcessMessage(string message)
        {
            var snapshots = new ConcurrentQueue<T>();
            // Each entry has a Key used as a label in the error log and a Value that does the
            // parsing; the collection is read again after the loop, so errors are gathered only
            // after every processor has run.
            var processors = m_commandProcessorFactory.CreateProcessors();
            processors.ForEach(x =>
                                   {
                                       var snapshot = x.Value.ProcessMessage(message);
                                       snapshots.Enqueue(snapshot);
                                   });

            // With no processors at all, All on an empty queue is true, so this branch logs and
            // returns a fresh T.
            if (NoValidSnapshot(snapshots))
            {
                var errors = processors.Select(x => $"Parser - '{x.Key}' - {x.Value.ErrorMessage}")
                    .Where(e => !string.IsNullOrWhiteSpace(e))
                    .JoinStrings($"{Environment.NewLine}");
                m_logger.Error($"No valid snapshot resulted from parsing data '{message}'.{Environment.NewLine}" +
                               $"Parsers generated following errors,{Environment.NewLine}{errors}{Environment.NewLine}");
                return new T();
            }

            if (IsMoreThanOneValidSnapshot(snapshots))
            {
                m_logger.Error($"More than one valid snapshot resulted from parsing data '{message}'.");
                return new T();
            }

            // Example: with three processors where only the second marks its snapshot valid, that
            // snapshot is returned.
            return IsOneValidSnapshot(snapshots) ? snapshots.FirstOrDefault(x => x.IsValid) : new T();
        }
        public string ErrorMessage { get; }

        private static bool IsMoreThanOneValidSnapshot(ConcurrentQueue<T> snapshots)
        {
            return snapshots.Count(x => x.IsValid) > 1;
        }

        private static bool IsOneValidSnapshot(ConcurrentQueue<T> snapshots)
        {
            return snapshots.Count(x => x.IsValid) == 1;
        }

        private static bool NoValidSnapshot(ConcurrentQueue<T> snapshots)
        {
            return snapshots.All(x => !x.IsValid);
        }
    }
}
