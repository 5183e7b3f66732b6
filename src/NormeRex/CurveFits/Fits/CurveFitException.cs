/*
 * Exception for curve-fitting failures. It provides the usual message and inner-exception
 * constructors. The protected SerializationInfo constructor lets the runtime rebuild a
 * Serializable instance during deserialization.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;

using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits
{
    [Serializable]
    public class CurveFitException : Exception
    {
        public CurveFitException()
        {
        }

        public CurveFitException(string message)
            : base(message)
        {
        }

        public CurveFitException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CurveFitException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
