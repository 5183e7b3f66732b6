namespace CurveFits
{
    /// <summary>
    /// Fit parameter
    /// </summary>
    public class FitParameter
    {
        /// <summary>
        /// All fields are readonly and set only in the constructor, so an instance never changes
        /// after creation.
        /// </summary>
        private readonly string _parameter;
        private readonly string _description;
        private readonly double _value;
        private readonly double _errorValue;

        ///<summary>
        /// Fit parameter
        ///</summary>
        ///<param name="parameter">Parameter name</param>
        ///<param name="description">Parameter description</param>
        ///<param name="value">Parameter value</param>
        ///<param name="errorValue">Parameter error</param>
        public FitParameter(string parameter, string description, double value, double errorValue = 0)
        {
            _parameter = parameter;
            _description = description;
            _value = value;
            // Only the error is snapped to zero; the value is stored as given. For example, 3E-17
            // becomes 0.
            _errorValue = RoundValueToZeroIfSmall(errorValue);
        }

        /// <summary>
        /// The bounds are strict, so exactly 1E-15 or -1E-15 is kept unchanged.
        /// </summary>
        private double RoundValueToZeroIfSmall(double d)
        {
            if ((d > -1E-15) && (d < 1E-15))
            {
                return 0;
            }
            else
            {
                return d;
            }
        }

        /// <summary>
        /// Parameter name
        /// </summary>
        public string Parameter
        {
            get { return _parameter; }
        }

        /// <summary>
        /// Parameter description
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Parameter value
        /// </summary>
        public double Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Parameter error
        /// </summary>
        public double ErrorValue
        {
            get { return _errorValue; }
        }
    }
}
