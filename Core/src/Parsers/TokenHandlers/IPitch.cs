/*
 * Nullable pitch angle plus the text shown for it.
 */
namespace Core.Parsers.TokenHandlers {

    public interface IPitch {

        double? PitchAngle { get; set; }

        string PitchDisplayString { get; set; }
    }
}
