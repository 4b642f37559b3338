/*
 * Reads a one-character motion-status field into MotionStatus via the enum evaluator made in the
 * constructor. For non-empty input the parsed value is stored on the snapshot, or
 * MotionStatus.Unparsable when no member matches, and only a matching member returns true.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class MotionStatusHandler<T> : ITokenHandler<T> where T : IMotionStatus
    {
        private readonly IEnumEvaluator<MotionStatus> m_enumEvaluator;
        private const int REQUIRED_MESSAGE_LENGTH = 1;
        
        public bool Handle(string message, T commandSnapshot)
        {
            // Empty input fails and writes nothing.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var motionStatus = m_enumEvaluator.ParseEnum(message, MotionStatus.Unparsable);
            commandSnapshot.MotionStatus = motionStatus;
            return motionStatus != MotionStatus.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        public MotionStatusHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<MotionStatus>();
        }
    }
}
