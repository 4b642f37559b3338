/*
 * Describes an "S" stream frame as a fixed, ordered list of token handlers. The list is built once
 * in the constructor from the supplied factory, and GetTokenHandlers returns that same list on
 * every call. This layout adds forklift-mode and gross-weight-with-units tokens, before the
 * checksum, to the in-motion layout.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.Parsers.TokenHandlers;

namespace Core.Parsers.CommandPatterns
{
    public class InMotionAndStaticStreamFrame<T> : ICommandPattern<T>
    {
        /// <summary>
        /// The other stream frame patterns share this command string, so the string alone does not
        /// tell these layouts apart.
        /// </summary>
        private const string COMMAND_STRING = "S";
        /// <summary>
        /// Filled once by the constructor and never replaced.
        /// </summary>
        private readonly IEnumerable<ITokenHandler<T>> m_tokenHandlers;

        public InMotionAndStaticStreamFrame(ITokenHandlerFactory<T> tokenHandlerFactory)
        {
            m_tokenHandlers = CreateStreamFramePattern(tokenHandlerFactory);
        }

        public IEnumerable<ITokenHandler<T>> GetTokenHandlers()
        {
            return m_tokenHandlers;
        }

        public string GetCommandString()
        {
            return COMMAND_STRING;
        }

        private static IEnumerable<ITokenHandler<T>> CreateStreamFramePattern(ITokenHandlerFactory<T> tokenHandlerFactory)
        {
            // WeighMode appears twice, and both handlers write the same WeighMode property, so
            // whichever runs later decides the stored value. Unlike the static frame, this list
            // has no blank-space handlers between fields.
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
                tokenHandlerFactory.Create(TokenHandlerType.ForkliftModeToken),
                tokenHandlerFactory.Create(TokenHandlerType.GrossWeightWithUnits),
                tokenHandlerFactory.Create(TokenHandlerType.Crc16Checksum)
            };
        }
    }
}
