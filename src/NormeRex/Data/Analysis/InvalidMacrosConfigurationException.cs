using System;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// The protocol's macros are configured wrongly (MatrixTransformAnalysisProcessor: two macros of one name).
    /// </summary>
    [Serializable]
    public class InvalidMacrosConfigurationException : Exception
    {
        public InvalidMacrosConfigurationException(string message) : base(message)
        {
        }
    }
}
