/*
 * Signals a nonlinear fit failure. NonLinearFitBase catches it during fitting and turns its
 * message into a failed FitResult. Each constructor forwards to CurveFitException.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    [Serializable]
    public class NonLinearFitException : CurveFitException
    {
        public NonLinearFitException()
        {
        }

        public NonLinearFitException(string message) : base(message)
        {
        }

        public NonLinearFitException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NonLinearFitException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
