using System;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.CurveFits.Fits;
using Extreme.Numerics;

namespace NormeRex.CurveFits {
    using NormeRex.CurveFits.Data;

    namespace BestFit {
        /// <summary>
        /// Scoring method.  This is the way of scoring a set of calculated (curve-fit) points against actual data points.
        /// </summary>
        public class ScoreMethod {
            /// <summary>
            /// Type of scoring.  Either a user expression, or a goodness-measure.
            /// </summary>
            public enum ScoreMethodType {
                /// <summary>
                /// Use a builtin score expression.  The builtin scoring methods are Goodness Measures. 
                /// </summary>
                GoodnessMeasure,
                /// <summary>
                /// Use a user-defined scoring expression.
                /// </summary>
                Expression
            }
            /// <summary>
            /// Only one of goodnessMeasureType and expression carries meaning, selected by type.
            /// </summary>
            private readonly ScoreMethodType type;
            private readonly GoodnessMeasureType goodnessMeasureType;
            private readonly string expression;
            /// <summary>
            /// Constructor to create a goodness-of-fit scoring method.
            /// </summary>
            /// <param name="goodnessMeasureType">Goodness-of-fit type to use for scoring</param>
            public ScoreMethod(GoodnessMeasureType goodnessMeasureType = GoodnessMeasureType.RSquared) {
                // expression stays null on this path, and ScoreMethodName relies on that to fall
                // back to the measure's name.
                this.goodnessMeasureType = goodnessMeasureType;
                this.type = ScoreMethodType.GoodnessMeasure;
            }
            /// <summary>
            /// Constructor to create a user-defined score expression.
            /// </summary>
            /// <param name="expression">The expressions to score points against actual data.  ("Actual y Data: x", "Calculated y Data: y") are already Estimated Estimates.  Example: Sqrt(Pow(y - x, 2))</param>
            public ScoreMethod(string expression) {
                // goodnessMeasureType keeps its enum default here, so GoodnessMeasure must only be
                // read when Type is GoodnessMeasure.
                this.expression = expression;
                this.type = ScoreMethodType.Expression;
            }
            /// <summary>
            /// Type of scoring method.  Either an expression is used, or a goodness-of-fit is used.
            /// </summary>
            public ScoreMethodType Type { get { return type; } }
            /// <summary>
            /// The goodness-of-fit type, if the <see cref="Type"/> is a <c>Goodness Measure</c>.
            /// </summary>
            public GoodnessMeasureType GoodnessMeasure { get { return goodnessMeasureType; } }
            /// <summary>
            /// The scoring expression, if a <c>User Expression</c> is used as the scoring expression.  Null is returned otherwise.
            /// </summary>
            public string Expression { get { return expression; } }
            /// <summary>
            /// String for the expression used in this ScoreMethod.
            /// </summary>
            public string ScoreMethodName { get { return !string.IsNullOrEmpty(Expression) ? Expression : Data.GoodnessMeasure.TypeToString(GoodnessMeasure); } }
        }
    }
}
