using Core.Enums;
using Core.Parsers;
using Xunit;

namespace Tests.Core
{
    public class ParserTests
    {
        [Fact]
        public void EnumEvaluator_ParsesStatusLetterOrFallsBack()
        {
            var evaluator = new EnumEvaluator<ScaleErrorStatus>();

            Assert.Equal(ScaleErrorStatus.Invalid, evaluator.ParseEnum("i", ScaleErrorStatus.Unparsable));
            Assert.Equal(ScaleErrorStatus.Unparsable, evaluator.ParseEnum("?", ScaleErrorStatus.Unparsable));
        }
    }
}
