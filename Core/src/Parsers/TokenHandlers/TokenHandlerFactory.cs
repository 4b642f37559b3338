/*
 * Maps each TokenHandlerType to a new handler for snapshot type T, which must implement every
 * field interface those handlers write to. The command patterns call Create once for each entry in
 * their layouts. Handlers that parse enums get the enum evaluator factory passed to the
 * constructor. The two weight-with-units types are built from a weight handler plus a units
 * handler.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class TokenHandlerFactory<T> : ITokenHandlerFactory<T> where T : ICenterOfZero, ICrc16Checksum,
        IDiagnosticStatus, IInMotionWeight, ILiveWeight,
        IMotionStatus, IPitch, IRoll, IScaleErrorStatus,
        ISerialNumber, IUnits, IWeighMode, ICaptureMode, INtepStatus,IForkliftModeToken, IGrossWeight
    {
        /// <summary>
        /// Shared by every enum-parsing handler this factory creates.
        /// </summary>
        private readonly IEnumEvaluatorFactory m_enumEvaluatorFactory;

        public TokenHandlerFactory(IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_enumEvaluatorFactory = enumEvaluatorFactory;
        }

        /// <summary>
        /// Builds a new handler on every call, so no two layout entries share an instance, not even
        /// two entries of the same type.
        /// </summary>
        public ITokenHandler<T> Create(TokenHandlerType tokenHandlerType)
        {
            switch (tokenHandlerType)
            {
                // The three blank-space types differ only in the count passed to
                // BlankSpaceHandler: 1, 2 or 5.
                case TokenHandlerType.BlankSpaceOne:
                    return new BlankSpaceHandler<T>(1);
                case TokenHandlerType.BlankSpaceTwo:
                    return new BlankSpaceHandler<T>(2);
                case TokenHandlerType.BlankSpaceFive:
                    return new BlankSpaceHandler<T>(5);
                case TokenHandlerType.CenterOfZero:
                    return new CenterOfZeroHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.Crc16Checksum:
                    return new Crc16ChecksumHandler<T>();
                case TokenHandlerType.DiagnosticStatus:
                    return new DiagnosticStatusHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.InMotionWeight:
                    return new InMotionWeightHandler<T>();
                case TokenHandlerType.LiveWeight:
                    return new LiveWeightHandler<T>();
                case TokenHandlerType.MotionStatus:
                    return new MotionStatusHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.Pitch:
                    return new PitchHandler<T>();
                case TokenHandlerType.PitchCount:
                    return new PitchCountHandler<T>();
                case TokenHandlerType.Roll:
                    return new RollHandler<T>();
                case TokenHandlerType.RollCount:
                    return new RollCountHandler<T>();
                case TokenHandlerType.ScaleErrorStatus:
                    return new ScaleErrorStatusHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.SerialNumber:
                    return new SerialNumberHandler<T>();
                case TokenHandlerType.Units:
                    return new UnitsHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.WeighMode:
                    return new WeighModeHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.CaptureMode:
                    return new CaptureModeHandler<T>(m_enumEvaluatorFactory);
                // UnitsHandler needs 2 characters, so the combined token needs the weight
                // handler's length plus 3: one separator and two units characters.
                case TokenHandlerType.LiveWeightWithUnits:
                    return new WeightWithUnitsHandler<T>(new LiveWeightHandler<T>(), new UnitsHandler<T>(m_enumEvaluatorFactory));
                case TokenHandlerType.GrossWeightWithUnits:
                    return new WeightWithUnitsHandler<T>(new GrossWeightHandler<T>(), new UnitsHandler<T>(m_enumEvaluatorFactory));
                case TokenHandlerType.NtepStatus:
                    return new NtepStatusHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.ForkliftModeToken:
                    return new ForkliftModeTokenHandler<T>(m_enumEvaluatorFactory);
                case TokenHandlerType.GrossWeight:
                    return new GrossWeightHandler<T>();

                // A type with no case here gives a one-count blank-space handler instead of an
                // error. A new TokenHandlerType member therefore needs its own case, or it will be
                // treated as a single blank.
                default:
                    return new BlankSpaceHandler<T>(1);
            }
        }
    }
}
