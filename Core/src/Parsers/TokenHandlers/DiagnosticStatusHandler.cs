/*
 * Reads a one-character diagnostic field into DiagnosticStatus via the enum evaluator. Unlike the
 * other status handlers, unknown text does not fail: it is stored as DiagnosticStatus.UnknownEvent
 * and the handler still returns true.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class DiagnosticStatusHandler<T> : ITokenHandler<T> where T : IDiagnosticStatus
    {
        private readonly IEnumEvaluator<DiagnosticStatus> m_enumEvaluator;
        private const int REQUIRED_MESSAGE_LENGTH = 1;

        public bool Handle(string message, T commandSnapshot)
        {
            // Only empty input fails, leaving the snapshot unchanged.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var diagnosticStatus = m_enumEvaluator.ParseEnum(message, DiagnosticStatus.UnknownEvent);
            commandSnapshot.DiagnosticStatus = diagnosticStatus;
            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        public DiagnosticStatusHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<DiagnosticStatus>();
        }
        
    }
}
