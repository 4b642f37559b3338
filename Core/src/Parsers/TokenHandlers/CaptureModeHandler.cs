/*
 * Reads a one-character capture-mode field into CaptureMode through an enum evaluator. For any
 * non-empty input the parsed value is stored on the snapshot, including CaptureMode.Unparsable for
 * unknown text, and the handler succeeds only when parsing succeeded.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class CaptureModeHandler<T> : ITokenHandler<T> where T : ICaptureMode
    {
        private const int REQUIRED_MESSAGE_LENGTH = 1;
        private readonly IEnumEvaluator<CaptureMode> m_enumEvaluator;

        public CaptureModeHandler(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluator = enumEvaluatorFactory.Create<CaptureMode>();
        }

        public bool Handle(string message, T commandSnapshot)
        {
            // Empty input fails without touching the snapshot's CaptureMode.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            var captureMode = m_enumEvaluator.ParseEnum(message, CaptureMode.Unparsable);
            commandSnapshot.CaptureMode = captureMode;
            return captureMode != CaptureMode.Unparsable;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
