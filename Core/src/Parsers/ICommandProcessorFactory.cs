/*
 * Creates command processors for a result type T that needs a public parameterless constructor,
 * either a single one or several keyed by string.
 */
namespace Core.Parsers {

    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Core.Model;

    [SuppressMessage("ReSharper", "UnusedTypeParameter")]
    public interface ICommandProcessorFactory<T> where T : ICommandBase, new() {

        ICommandProcessor<T> Create();

        /// <summary>
        /// The string keys are chosen by the implementation and let callers look up a processor per
        /// key.
        /// </summary>
        Dictionary<string, ICommandProcessor<T>> CreateProcessors();
    }
}
