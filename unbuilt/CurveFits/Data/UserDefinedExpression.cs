/*
 * Holds an expression string with its named estimates, and parses one from JSON by taking the
 * userdefined property and deserializing its text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CurveFits.Data
{
    public class UserDefinedExpression
    {
        private readonly List<Estimate> _estimates;
        private readonly string _expression;

        /// <summary>
        /// The list passed in is stored as is and exposed as Estimates.
        /// </summary>
        public UserDefinedExpression(string expression, List<Estimate> estimates)
        {
            _estimates = estimates;
            _expression = expression;
        }

        public List<Estimate> Estimates { get { return _estimates; }}
        public string Expression { get { return _expression; } }

        public class Estimate
        {
            private readonly string _name;
            private readonly string _expression;
            private readonly string _max;
            private readonly string _min;

            /// <summary>
            /// Min and max stay as strings and default to null when omitted.
            /// </summary>
            public Estimate(string name, string expression, string min = null, string max = null)
            {
                _name = name;
                _expression = expression;
                _max = max;
                _min = min;
            }

            public string Name { get { return _name;} }
            public string Expression { get { return _expression; } }
            public string Max { get { return _max; } }
            public string Min { get { return _min; } }
        }
    }

    public class UserDefinedExpressionFactory
    {
        public static UserDefinedExpression CreateFromJson(string userDefinedJson)
        {
            try
            {
                // Parsed as dynamic first so the nested userdefined value can be turned back into
                // text and then bound to UserDefinedExpression through its constructor.
                dynamic userdefined1 = JsonConvert.DeserializeObject<dynamic>(userDefinedJson);
                dynamic userdefined = userdefined1.userdefined.ToString();

                return JsonConvert.DeserializeObject<UserDefinedExpression>(userdefined);
            }
            catch (Exception )
            {
                // Any failure, such as a missing userdefined property, becomes an
                // ArgumentException quoting the input; the inner exception is dropped.
                throw new ArgumentException(string.Format("Could not parse JSON userdefined string {0}", userDefinedJson));
            }
        }
    }
}
