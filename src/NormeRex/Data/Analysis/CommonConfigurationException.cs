using System;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// An analysis stopped by an error in its configuration (a matrix id, a macro, an expression); its message is
    /// shown as it is.
    /// </summary>
    [Serializable]
    public class CommonConfigurationException : Exception
    {
        public CommonConfigurationException(string message, bool hasLogs) : base(message)
        {
            HasLogs = hasLogs;
        }

        /// <summary>
        /// An error with no details in the calculation log (MatrixTransformAnalysisProcessor: invalid field data).
        /// </summary>
        public CommonConfigurationException(string message) : this(message, false)
        {
        }

        /// <summary>
        /// Whether the calculation log holds details of the error (the message then offers to open it).
        /// </summary>
        public bool HasLogs { get; }
    }
}
