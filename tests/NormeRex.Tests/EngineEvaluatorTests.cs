using System.Globalization;
using System.Threading;
using NormeRex.Analysis.Expressions;
using Xunit;

namespace NormeRex.Tests
{
    // The expression evaluator of the transforms over the formula engine stand-in (NCalc).
    public class EngineEvaluatorTests
    {
        public EngineEvaluatorTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void TransformExpressionIsEvaluatedWithItsFunctionsAndNamedValues()
        {
            using (var evaluator = new Evaluator())
            {
                evaluator.DataContext.Scalars["Blank"] = 0.5;

                Assert.Null(evaluator.Evaluate("mean(2,4,9)*2^2-Blank", out var result));
                Assert.Equal(19.5, result, 10);

                Assert.True(evaluator.TryEvaluate("ifthenelse(sd(1,3)>1,max(1,7),0)", out var text));
                Assert.Equal("7", text);

                // A format suffix rounds the result (two decimal places).
                Assert.True(evaluator.TryEvaluate("10/3:dp2", out text));
                Assert.Equal("3.33", text);

                // A named value is not replaced inside a function name.
                evaluator.DataContext.Scalars["x"] = 3;
                Assert.Null(evaluator.Evaluate("max(x,1)", out result));
                Assert.Equal(3, result, 10);
            }
        }

        [Fact]
        public void EvaluationErrorsAreReportedNotThrown()
        {
            using (var evaluator = new Evaluator())
            {
                Assert.Equal("Attempted to divide by zero.", evaluator.Evaluate("1/0", out var result));
                Assert.True(double.IsNaN(result));

                Assert.NotNull(evaluator.Evaluate("nosuchfunction(1)", out result));
                Assert.NotNull(evaluator.Evaluate("(1+", out result));
                Assert.True(double.IsNaN(result));
            }
        }
    }
}
