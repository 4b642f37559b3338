/*
 * Supplies the display strings for the gyro motion, overload, underload and unstable weight
 * conditions.
 */
namespace Core.Parsers.TokenHandlers {

    public interface IWeightConditions {

        string GetGyroMotionWeightString();

        string GetOverloadWeightString();

        string GetUnderloadWeightString();

        string GetUnstableWeightString();
    }
}
