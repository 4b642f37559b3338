/*
 * Creates an enum evaluator for any struct type T that implements IConvertible.
 */
namespace Core.Parsers {

    using System;

    public interface IEnumEvaluatorFactory {

        IEnumEvaluator<T> Create<T>() where T : struct, IConvertible;
    }
}
