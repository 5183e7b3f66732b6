using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeRex.CurveFits.Data {
    /// <summary>
    /// A user defined expression for curve fitting.  This includes zero or more variable Estimates, and a compileable expression
    /// </summary>
    public class UserDefinedExpression {
        /// <summary>
        /// Stored as passed in, so a null list stays null and later changes by the caller are
        /// visible here.
        /// </summary>
        private readonly List<Estimate> estimates;
        private readonly string expression;
        /// <summary>
        /// A user defined expression for curve fitting.
        /// </summary>
        /// <param name="expression">A C# expression for curve fitting.  The "x" is the independent variable and is required.  Any variables should be defined in the estimates</param>
        /// <param name="estimates">variables</param>
        public UserDefinedExpression(string expression, List<Estimate> estimates) {
            this.estimates = estimates;
            this.expression = expression;
        }
        /// <summary>
        /// List of variable Estimates
        /// </summary>
        public List<Estimate> Estimates {get{return estimates;}}
        /// <summary>
        /// The expression for curve fitting.
        /// </summary>
        public string Expression {get{return expression;}}

        /// <summary>
        /// A variable estimate.
        /// </summary>
        public class Estimate {
            private readonly string name;
            private readonly string expression;
            private readonly string max;
            private readonly string min;
            /// <summary>
            /// A variable estimate.
            /// </summary>
            /// <param name="name">name of the variable</param>
            /// <param name="expression">C# expression to guess the variable</param>
            /// <param name="min">C# expression to provide an expression that constantly yields the minimum of this variable estimate</param>
            /// <param name="max">C# expression to provide an expression that constantly yields the maximum of this variable estimate</param>
            public Estimate(string name, string expression, string min = null, string max = null) {
                // Min and max stay null when omitted; these are expression strings, so a bound is
                // only known once it is evaluated.
                this.name = name;
                this.expression = expression;
                this.max = max;
                this.min = min;
            }
            /// <summary>
            /// Name of the variable
            /// </summary>
            public string Name { get { return name; } }
            /// <summary>
            /// C# expression of how to guess this variable from the data.
            /// </summary>
            public string Expression { get { return expression; } }
            /// <summary>
            /// C# expression for the maximum of this variable.  If null, possibly a default should be assumed.
            /// </summary>
            public string Max { get { return max; } }
            /// <summary>
            /// C# expression for the minimum of this variable.  If null, possibly a default should be assumed.
            /// </summary>
            public string Min {get {return min;}}
        }
    }
    /// <summary>
    /// Factory to create UserDefinedExpressions from JSON.
    /// </summary>
    public static class UserDefinedExpressionFactory {
        /// <summary>
        /// Create a UserDefinedExpression from a JSON string.
        /// </summary>
        /// <param name="userDefinedJson">JSON string defining the user-defined function</param>
        /// <returns>a new UserDefinedExpression</returns>
        public static UserDefinedExpression CreateFromJson(string userDefinedJson) {
            try {
                // The outer parse is untyped so the "userdefined" member can be picked out; its
                // text is then bound to UserDefinedExpression through the constructor parameters,
                // whose names must match the JSON property names.
                dynamic json = JsonConvert.DeserializeObject(userDefinedJson);
                return JsonConvert.DeserializeObject<UserDefinedExpression>(json.userdefined.ToString());
            } catch (Exception) {
                // Every failure, including a missing "userdefined" member, is reported as
                // ArgumentException, and the original exception is not kept as the inner
                // exception.
                throw new ArgumentException("Could not parse JSON user-defined string " + userDefinedJson);
            }
        }
        /// <summary>
        /// Copies a best-fit Method into a UserDefinedExpression so that Method-based and
        /// JSON-based expressions can share one compile path.
        /// </summary>
        internal static UserDefinedExpression FromBestFitMethod(NormeRex.CurveFits.BestFit.Method fitMethod) {
            List<UserDefinedExpression.Estimate> estimates = new List<UserDefinedExpression.Estimate>();
            foreach (NormeRex.CurveFits.BestFit.MethodEstimate estimate in fitMethod.Estimate) {
                // The Estimate constructor takes min before max, the same order used here.
                estimates.Add(new UserDefinedExpression.Estimate(estimate.Name, estimate.Expression, estimate.Min, estimate.Max));
            }
            return new UserDefinedExpression(fitMethod.Expression, estimates);
        }
    }
}
