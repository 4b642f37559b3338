/*
 * Parses the two-character units field into the Units enum on the snapshot.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class UnitsHandler<T> : ITokenHandler<T> where T : IUnits
    {
        private const int REQUIRED_MESSAGE_LENGTH = 2;
        private readonly IEnumEvaluator<Units> m_enumEvaluator;

        public UnitsHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<Units>();
        }
        
        /// <summary>
        /// Null or empty input returns false and leaves Units untouched. Any other text is parsed
        /// with Unparsable as the fallback, and that fallback is stored even on failure, so a
        /// rejected field still overwrites an earlier Units value.
        /// </summary>
        public bool Handle(string message, T commandSnapshot)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var parsedUnits = m_enumEvaluator.ParseEnum(message, Units.Unparsable);
            commandSnapshot.Units = parsedUnits;
            return parsedUnits != Units.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
