/*
 * Exception raised for failures while evaluating a quality measurement, with one constructor
 * taking a message and another taking a message plus the causing exception.
 */
using System;

namespace NormeRex.QualityControl.Evaluation
{
    public class QualityMeasurementEvaluationException : Exception
    {
        public QualityMeasurementEvaluationException(string message) : base(message)
        {
        }

        public QualityMeasurementEvaluationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
