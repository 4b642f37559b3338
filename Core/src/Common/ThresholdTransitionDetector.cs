/*
 * Detects rising edges. HasTransitionedHigh returns true only on the first value that meets the
 * threshold function after a value that did not. For example, over, over, under, over yields true,
 * false, false, true.
 */
using System;

namespace Core.Common
{
    public class ThresholdTransitionDetector<T> : IThresholdTransitionDetector<T>
    {
        public bool HasTransitionedHigh(T value)
        {
            // A null value returns false without touching the state, so it neither arms nor resets
            // the detector.
            if(null == value)
            {
                return false;
            }

            var isOverThreshold = m_thresholdDetectFunc(value);

            if (!isOverThreshold)
            {
                // Only a value under the threshold re-arms the detector for the next rising edge.
                SetTransitioned(false);
                return false;
            }

            if(HasAlreadyTransitioned())
            {
                return false;
            }
            SetTransitioned(true);
            return true;
        }

        public ThresholdTransitionDetector(Func<T, bool> thresholdDetectFunc)
        {
            this.m_thresholdDetectFunc = thresholdDetectFunc;
        }

        void SetTransitioned(bool state)
        {
            m_isTransitioned = state;
        }

        bool HasAlreadyTransitioned()
        {
            return m_isTransitioned;
        }

        bool m_isTransitioned;
        readonly Func<T, bool> m_thresholdDetectFunc;
    }
}
