/*
 * Reads a one-character forklift-mode field into ForkliftModeToken through the enum evaluator
 * created in the constructor. Any non-empty input is written to the snapshot, with
 * ForkliftModeToken.Unparsable for unrecognized text, and success is reported only for a
 * recognized value.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class ForkliftModeTokenHandler<T> : ITokenHandler<T> where T : IForkliftModeToken
    {
        private const int REQUIRED_MESSAGE_LENGTH = 1;
        private readonly IEnumEvaluator<ForkliftModeToken> m_enumEvaluator;

        public ForkliftModeTokenHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<ForkliftModeToken>();
        }

        public bool Handle(string message, T commandSnapshot)
        {
            // Empty input fails before the snapshot is touched.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var enumStatus = m_enumEvaluator.ParseEnum(message, ForkliftModeToken.Unparsable);
            commandSnapshot.ForkliftModeToken = enumStatus;
            return enumStatus != ForkliftModeToken.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
