/*
 * Nullable in-motion weight with its display text; unlike live and gross weight, it does not
 * inherit the weight-condition strings.
 */
namespace Core.Parsers.TokenHandlers {

    public interface IInMotionWeight {

        double? InMotionWeight { get; set; }

        string InMotionWeightString { get; set; }

        string GetNoWeightConditionString();
    }
}
