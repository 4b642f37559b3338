/*
 * Describes an "S" stream frame as a fixed, ordered list of token handlers. The constructor builds
 * the list once from the supplied factory, and GetTokenHandlers returns that same list each time.
 * The sequence matches the combined in-motion-and-static layout up to NtepStatus, then goes
 * straight to the checksum, with no forklift-mode or gross-weight tokens.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.Parsers.TokenHandlers;

namespace Core.Parsers.CommandPatterns
{
    public class InMotionStreamFrame<T> : ICommandPattern<T>
    {
        /// <summary>
        /// The other stream frame patterns share this string, so it cannot be used to pick between
        /// them.
        /// </summary>
        private const string COMMAND_STRING = "S";
        private readonly IEnumerable<ITokenHandler<T>> m_tokenHandlers;

        public IEnumerable<ITokenHandler<T>> GetTokenHandlers()
        {
            return m_tokenHandlers;
        }

        public string GetCommandString()
        {
            return COMMAND_STRING;
        }

        public InMotionStreamFrame(ITokenHandlerFactory<T> tokenHandlerFactory)
        {
            m_tokenHandlers = CreateStreamFramePattern(tokenHandlerFactory);
        }

        private static IEnumerable<ITokenHandler<T>> CreateStreamFramePattern(ITokenHandlerFactory<T> tokenHandlerFactory)
        {
            // Both WeighMode entries write the same snapshot property, so the later one decides
            // the stored value. The Pitch and Roll handlers are used here, not PitchCount and
            // RollCount as in the static frame.
            return new List<ITokenHandler<T>>
            {
                tokenHandlerFactory.Create(TokenHandlerType.WeighMode),
                tokenHandlerFactory.Create(TokenHandlerType.LiveWeightWithUnits),
                tokenHandlerFactory.Create(TokenHandlerType.ScaleErrorStatus),
                tokenHandlerFactory.Create(TokenHandlerType.CenterOfZero),
                tokenHandlerFactory.Create(TokenHandlerType.DiagnosticStatus),
                tokenHandlerFactory.Create(TokenHandlerType.MotionStatus),
                tokenHandlerFactory.Create(TokenHandlerType.Pitch),
                tokenHandlerFactory.Create(TokenHandlerType.Roll),
                //Weigh mode
                tokenHandlerFactory.Create(TokenHandlerType.WeighMode),

                tokenHandlerFactory.Create(TokenHandlerType.InMotionWeight),
                tokenHandlerFactory.Create(TokenHandlerType.CaptureMode),
                tokenHandlerFactory.Create(TokenHandlerType.SerialNumber),
                tokenHandlerFactory.Create(TokenHandlerType.NtepStatus),
                tokenHandlerFactory.Create(TokenHandlerType.Crc16Checksum)
            };
        }
    }
}
