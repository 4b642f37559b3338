/*
 * Nullable gross weight with its display text, plus the weight-condition strings.
 */
namespace Core.Parsers.TokenHandlers {

    public interface IGrossWeight : IWeightConditions {

        double? GrossWeight { get; set; }

        string GrossWeightString { get; set; }
    }
}
