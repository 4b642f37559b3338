/*
 * Parses the one-character weigh-mode field into the WeighMode enum on the snapshot.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class WeighModeHandler<T> : ITokenHandler<T> where T : IWeighMode
    {
        private const int REQUIRED_MESSAGE_LENGTH = 1;
        private readonly IEnumEvaluator<WeighMode> m_enumEvaluator;

        public WeighModeHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<WeighMode>();
        }

        /// <summary>
        /// Null or empty input returns false without writing. Otherwise the parsed value is always
        /// stored, Unparsable included, so a bad character replaces any earlier WeighMode value and
        /// the method returns false.
        /// </summary>
        public bool Handle(string message, T commandSnapshot)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var parsedWeighMode = m_enumEvaluator.ParseEnum(message, WeighMode.Unparsable);
            commandSnapshot.WeighMode = parsedWeighMode;
            return parsedWeighMode != WeighMode.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
