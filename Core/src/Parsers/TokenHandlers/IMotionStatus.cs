/*
 * Lets a token handler store the parsed motion status.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IMotionStatus {

        MotionStatus MotionStatus { get; set; }
    }
}
