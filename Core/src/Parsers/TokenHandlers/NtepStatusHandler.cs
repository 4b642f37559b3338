/*
 * Reads a one-character field into NtepStatus through the enum evaluator. Non-empty input is
 * always stored on the snapshot, as NtepStatus.Unparsable for unknown text, and success means a
 * member matched.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class NtepStatusHandler<T> : ITokenHandler<T> where T : INtepStatus
    {
        private const int REQUIRED_MESSAGE_LENGTH = 1;
        private readonly IEnumEvaluator<NtepStatus> m_enumEvaluator;

        public NtepStatusHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<NtepStatus>();
        }

        public bool Handle(string message, T commandSnapshot)
        {
            // Empty input returns false before any write to the snapshot.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var ntepStatus = m_enumEvaluator.ParseEnum(message, NtepStatus.Unparsable);
            commandSnapshot.NtepStatus = ntepStatus;
            return ntepStatus != NtepStatus.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
