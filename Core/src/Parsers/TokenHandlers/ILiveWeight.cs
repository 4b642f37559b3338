/*
 * Nullable live weight with its display text, plus the weight-condition strings.
 */
namespace Core.Parsers.TokenHandlers {

    public interface ILiveWeight : IWeightConditions {

        double? LiveWeight { get; set; }

        string LiveWeightString { get; set; }
    }
}
