/*
 * Nullable roll angle plus the text shown for it.
 */
namespace Core.Parsers.TokenHandlers {

    public interface IRoll {
        double? RollAngle { get; set; }

        string RollDisplayString { get; set; }
    }
}
