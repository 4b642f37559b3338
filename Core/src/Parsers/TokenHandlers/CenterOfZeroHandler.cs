/*
 * Reads a one-character center-of-zero field into the CenterOfZero enum via the evaluator built in
 * the constructor. Non-empty input always updates the snapshot, with CenterOfZero.Unparsable for
 * unknown text, and only a recognized value reports success.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class CenterOfZeroHandler<T> : ITokenHandler<T> where T : ICenterOfZero
    {
        private readonly IEnumEvaluator<CenterOfZero> m_enumEvaluator;
        private const int REQUIRED_MESSAGE_LENGTH = 1;

        public bool Handle(string message, T commandSnapshot)
        {
            // Empty input fails and leaves the snapshot untouched.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var centerOfZero = m_enumEvaluator.ParseEnum(message, CenterOfZero.Unparsable);
            commandSnapshot.CenterOfZero = centerOfZero;
            return centerOfZero != CenterOfZero.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        public CenterOfZeroHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<CenterOfZero>();
        }
    }
}
