/*
 * Checks the parsers that turn one indicator reply line into a ClsmSnapshot, building a new
 * processor for each case. A space-separated frame is read as live weight and the pipe-separated
 * frames as in-motion weight, with the same field values expected from all three. Malformed,
 * truncated or empty input gives an invalid snapshot.
 */
using Core.Enums;
using Core.Model;
using Core.Parsers;
using Core.Parsers.TokenHandlers;
using Xunit;

namespace Tests.Core
{
    public class ParserTests
    {
        /// <summary>
        /// Builds the processor chain that picks a parser for each frame.
        /// </summary>
        private static MultiCommandProcessor<ClsmSnapshot> CreateProcessor() =>
            new MultiCommandProcessor<ClsmSnapshot>(Indicator.Log, new CommandProcessorFactory<ClsmSnapshot>(Indicator.Log,
                new TokenHandlerFactory<ClsmSnapshot>(new EnumEvaluatorFactory()), null));

        [Fact]
        public void EnumEvaluator_ParsesStatusLetterOrFallsBack()
        {
            var evaluator = new EnumEvaluator<ScaleErrorStatus>();

            // Lower-case "i" reads as Invalid; an unknown letter falls back to the default passed
            // in.
            Assert.Equal(ScaleErrorStatus.Invalid, evaluator.ParseEnum("i", ScaleErrorStatus.Unparsable));
            Assert.Equal(ScaleErrorStatus.Unparsable, evaluator.ParseEnum("?", ScaleErrorStatus.Unparsable));
        }

        // Each of the three frame formats is read by exactly one of the parsers.
        [Theory]
        [InlineData(" G   250.0 lb     M      28     -14              123456 1A2B ", CaptureMode.LiveWeight)]
        [InlineData("G|  250.0 lb| | | |M|  2.0| -1.0|G|  250.0 lb|C|123456|X|1A2B", CaptureMode.InMotionWeight)]
        [InlineData("G|  250.0 lb| | | |M|  2.0| -1.0|G|  250.0 lb|C|123456|X|M|  260.0 lb|1A2B", CaptureMode.InMotionWeight)]
        public void MultiCommandProcessor_ReadsEachFrameFormat(string frame, CaptureMode captureMode)
        {
            // A carriage return is appended as the end of the frame.
            var snapshot = CreateProcessor().ProcessMessage(frame + "\r");

            Assert.True(snapshot.IsValid);
            Assert.Equal(250.0, snapshot.LiveWeight);
            Assert.Equal(Units.Pounds, snapshot.Units);
            Assert.Equal(MotionStatus.InMotion, snapshot.MotionStatus);
            Assert.Equal(2.0, snapshot.PitchAngle);
            Assert.Equal(-1.0, snapshot.RollAngle);
            Assert.Equal("123456", snapshot.ScaleSerialNumber);
            Assert.Equal(captureMode, snapshot.CaptureMode);
        }

        [Theory]
        [InlineData("G|  25x.0 lb| | | |M|  2.0| -1.0|G|  250.0 lb|C|123456|X|1A2B")]
        [InlineData("G|  250.0 lb| | | |M|  2.0")]
        [InlineData("")]
        public void MultiCommandProcessor_RejectsMalformedFrame(string frame)
        {
            // Covers a bad digit in the weight, a frame cut off after the angles, and empty input.
            Assert.False(CreateProcessor().ProcessMessage(frame).IsValid);
        }
    }
}
