/*
 * Parses a message into a struct T, taking a value to use for unparsable input.
 */
namespace Core.Parsers {

    using System;

    public interface IEnumEvaluator<T> where T : struct, IConvertible {

        T ParseEnum(string message, T unparsable);
    }
}
