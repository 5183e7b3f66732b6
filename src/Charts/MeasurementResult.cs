using System;
using NormeRex.QualityControl;

namespace Charts
{
    /// <summary>
    /// Represents a measurement analysis result.
    /// </summary>
    internal class MeasurementResult
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MeasurementResult"/> class.
        /// </summary>
        /// <param name="measurement">The analyzed measurement.</param>
        /// <param name="isSuccess">
        /// True if the measurement was successfully analyzed; otherwise false.
        /// </param>
        /// <param name="result">The result of the analysis.</param>
        /// <param name="errorMessage">
        /// The error description for failed measurements.
        /// </param>
        private MeasurementResult(
            IQualityMeasurement measurement,
            bool isSuccess,
            double result = double.NaN,
            string errorMessage = null)
        {
            // Measurement values are read once here, so a null measurement throws
            // NullReferenceException.
            this.Name = measurement.Name;
            this.Timestamp = measurement.Timestamp;
            this.IsCurrent = measurement.IsCurrent;
            this.IsMandatory = measurement.IsMandatory;
            this.IsSuccess = isSuccess;
            // Failures keep the default NaN. Test IsSuccess rather than Result, because NaN
            // compares unequal to everything, itself included.
            this.Result = result;
            this.ErrorMessage = errorMessage;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the measurement.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the timestamp of the measurement.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Gets true if the measurement is current; otherwise false.
        /// </summary>
        public bool IsCurrent { get; private set; }

        /// <summary>
        /// Gets true is the measurement is mandatory; otherwise false.
        /// </summary>
        public bool IsMandatory { get; private set; }

        /// <summary>
        /// Gets true if the measurement was successfully analyzed; otherwise false.
        /// </summary>
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Gets the result of the analysis.
        /// </summary>
        public double Result { get; private set; }

        /// <summary>
        /// Gets the error description for failed measurements.
        /// </summary>
        public string ErrorMessage { get; private set; }

        #endregion

        #region Factories

        /// <summary>
        /// Creates a successful result for the specified measurement.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <param name="value">The measurement value.</param>
        /// <returns>The analysis result.</returns>
        public static MeasurementResult Success(
            IQualityMeasurement measurement, double value)
        {
            // The constructor is private, so this and Failure are the only ways to build a result.
            // A success always has a null ErrorMessage.
            return new MeasurementResult(
                measurement,
                isSuccess: true,
                result: value);
        }

        /// <summary>
        /// Creates a failed result for the specified measurement.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <param name="errorMessage">The error description for failed measurements.</param>
        /// <returns>The analysis result.</returns>
        public static MeasurementResult Failure(
            IQualityMeasurement measurement, string errorMessage)
        {
            // A failure's Result is always NaN. The message is stored as given, even when null.
            return new MeasurementResult(
                measurement,
                isSuccess: false,
                errorMessage: errorMessage);
        }

        #endregion
    }
}
