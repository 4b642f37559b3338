/*
 * Sorts a nullable angle into an AngleStatus using two separate tests. The thresholds fixed at
 * construction pick the band: zero between them, negative below the lower one, positive above the
 * upper one. The per-call range then picks the action within that band: maintain inside it,
 * increase below it, reduce above it. A null angle returns Invalid before either test runs.
 */
using Client.Model.Calibration;

namespace Client.Services.Calibration
{
    public class AngleRanger : IAngleRanger
    {
        private readonly double m_negativeThreshold;
        private readonly double m_positiveThreshold;

        public AngleRanger(double negativeThreshold, double positiveThreshold)
        {
            m_negativeThreshold = negativeThreshold;
            m_positiveThreshold = positiveThreshold;
        }

        /// <summary>
        /// Example with thresholds -1 and 1: angle 0.5 with range 0 to 0.3 is in the zero band,
        /// outside the range and not below 0, so the result is ZeroReduce. Angle -3 with range -2
        /// to 2 gives NegativeIncrease.
        /// </summary>
        public AngleStatus GetAngleStatus(double? angle, double negativeRange, double positiveRange)
        {
            if (!angle.HasValue)
            {
                return AngleStatus.Invalid;
            }

            if (IsWithinThreshold(angle.Value))
            {
                if (IsWithinRange(angle.Value, negativeRange, positiveRange))
                {
                    return AngleStatus.ZeroMaintain;
                }

                if (IsLessThanRange(angle.Value, negativeRange))
                {
                    return AngleStatus.ZeroIncrease;
                }

                return AngleStatus.ZeroReduce;
            }

            // Only angles outside the zero band reach this test. It separates angles below the
            // lower threshold from those above the upper one, which fall through.
            if (IsLessThanThreshold(angle.Value))
            {
                if (IsWithinRange(angle.Value, negativeRange, positiveRange))
                {
                    return AngleStatus.NegativeMaintain;
                }

                if (IsLessThanRange(angle.Value, negativeRange))
                {
                    return AngleStatus.NegativeIncrease;
                }

                return AngleStatus.NegativeReduce;
            }

            if (IsWithinRange(angle.Value, negativeRange, positiveRange))
            {
                return AngleStatus.PostiveMaintain;
            }

            if (IsLessThanRange(angle.Value, negativeRange))
            {
                return AngleStatus.PositiveIncrease;
            }

            return AngleStatus.PositiveReduce;
        }

        private bool IsLessThanThreshold(double angle)
        {
            return angle < m_negativeThreshold;
        }

        private bool IsLessThanRange(double angle, double negativeRange)
        {
            return angle < negativeRange;
        }

        private bool IsWithinRange(double angle, double negativeRange, double positiveRange)
        {
            return angle >= negativeRange && angle <= positiveRange;
        }

        private bool IsWithinThreshold(double angle)
        {
            // Both ends are inclusive, so an angle equal to either threshold counts as the zero
            // band.
            return angle >= m_negativeThreshold && angle <= m_positiveThreshold;
        }
    }
}
