/*
 * Describes an "S" stream frame as an ordered handler list built once in the constructor from the
 * supplied factory, with blank-space handlers placed between and after the data fields. Compared
 * with the in-motion layouts, it reads pitch and roll through the count handlers and has no
 * in-motion weight, capture mode or NTEP tokens. Several commented positions are taken up by
 * blank-space handlers instead of handlers that write to the snapshot.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.Parsers.TokenHandlers;

namespace Core.Parsers.CommandPatterns
{
    public class StaticStreamFrame<T> : ICommandPattern<T>
    {
        /// <summary>
        /// Same command string as the in-motion stream patterns.
        /// </summary>
        private const string COMMAND_STRING = "S";
        private readonly IEnumerable<ITokenHandler<T>> m_tokenHandlers;

        public StaticStreamFrame(ITokenHandlerFactory<T> tokenHandlerFactory)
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
            // The list opens with a BlankSpaceOne handler, and ScaleErrorStatus, CenterOfZero and
            // DiagnosticStatus follow one another with no separator between them. The commented
            // rate-of-change, line and paper-cut positions use BlankSpaceFive, BlankSpaceTwo and
            // BlankSpaceOne handlers, so none of them sets a snapshot property. A final
            // BlankSpaceOne comes after the checksum.
            return new List<ITokenHandler<T>>
                {
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.WeighMode),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.LiveWeightWithUnits),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.ScaleErrorStatus),
                    tokenHandlerFactory.Create(TokenHandlerType.CenterOfZero),
                    tokenHandlerFactory.Create(TokenHandlerType.DiagnosticStatus),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.MotionStatus),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.PitchCount),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.RollCount),
                    //Max Rate Of Change Pitch
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceFive),
                    //Max Rate Of Change Roll
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceFive),
                    //Jump Line
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceTwo),
                    //Post-Print Line
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceTwo),
                    tokenHandlerFactory.Create(TokenHandlerType.SerialNumber),
                    //Paper Cut/Tear
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                    tokenHandlerFactory.Create(TokenHandlerType.Crc16Checksum),
                    tokenHandlerFactory.Create(TokenHandlerType.BlankSpaceOne),
                };
        }
    }
}
