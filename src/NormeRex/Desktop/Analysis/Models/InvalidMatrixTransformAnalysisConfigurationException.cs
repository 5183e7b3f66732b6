/*
 * Exception for an invalid matrix transform analysis configuration, carrying a message; the
 * serialization constructor lets a serialized instance be restored.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Desktop.Analysis.Models
{
    [Serializable]
    public class InvalidMatrixTransformAnalysisConfigurationException : Exception
    {
        public InvalidMatrixTransformAnalysisConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidMatrixTransformAnalysisConfigurationException(string message)
            : base(message)
        {
        }
    }
}
