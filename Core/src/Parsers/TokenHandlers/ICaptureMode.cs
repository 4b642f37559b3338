/*
 * Lets a token handler store a parsed capture mode on a snapshot.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface ICaptureMode {

        CaptureMode CaptureMode { get; set; }
    }
}
