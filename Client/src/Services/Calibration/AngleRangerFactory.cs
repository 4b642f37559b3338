/*
 * Builds AngleRanger instances, first checking that the lower threshold is below the upper one.
 */
using System;

namespace Client.Services.Calibration
{
    public class AngleRangerFactory : IAngleRangerFactory
    {
        public IAngleRanger Create(double negativeThreshold, double positiveThreshold)
        {
            // Equal thresholds are rejected as well as reversed ones.
            if (negativeThreshold >= positiveThreshold)
            {
                throw new ArgumentOutOfRangeException(nameof(negativeThreshold), "Negative threshold must be less than positive threshold");
            }

            return new AngleRanger(negativeThreshold, positiveThreshold);
        }
    }
}
