/*
 * Reads a one-character scale-error field into ScaleErrorStatus using the enum evaluator built in
 * the constructor. For any non-empty text the result is written to the snapshot, as
 * ScaleErrorStatus.Unparsable when unrecognized, and the handler succeeds only for a recognized
 * member.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class ScaleErrorStatusHandler<T> : ITokenHandler<T> where T : IScaleErrorStatus
    {
        private readonly IEnumEvaluator<ScaleErrorStatus> m_enumEvaluator;
        private const int REQUIRED_MESSAGE_LENGTH = 1;

        public bool Handle(string message, T commandSnapshot)
        {
            // Empty text fails with the snapshot left untouched.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var errorStatus = m_enumEvaluator.ParseEnum(message, ScaleErrorStatus.Unparsable);
            commandSnapshot.ScaleErrorStatus = errorStatus;
            return errorStatus != ScaleErrorStatus.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        public ScaleErrorStatusHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<ScaleErrorStatus>();
        }
    }
}
