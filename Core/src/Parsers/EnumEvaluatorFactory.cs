/*
 * Creates a new EnumEvaluator for the requested enum type on each call.
 */
using System;

namespace Core.Parsers
{
    public class EnumEvaluatorFactory : IEnumEvaluatorFactory
    {
        public IEnumEvaluator<T> Create<T>() where T : struct, IConvertible
        {
            return new EnumEvaluator<T>();
        }
    }
}
