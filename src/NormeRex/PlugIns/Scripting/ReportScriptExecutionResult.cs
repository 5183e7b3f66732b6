using System.Linq;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.PlugIns.Scripting
{
    /// <summary>
    /// Result of a report script execution.
    /// </summary>
    public class ReportScriptExecutionResult
    {
        /// <summary>
        /// Mutable on purpose: the result is created empty and filled in after the script runs.
        /// </summary>
        private string[] _reportXmlNodes;
        private string _error;

        /// <summary>
        /// Initializes the <see cref="ReportScriptExecutionResult"/> model.
        /// </summary>
        public ReportScriptExecutionResult()
        {
        }

        /// <summary>
        /// Gets the output of the executed script which contains
        /// the XML string for reports.
        /// </summary>
        public string[] ReportXmlNodes
        {
            get { return _reportXmlNodes; }
            set { _reportXmlNodes = value; }
        }


        /// <summary>
        /// Gets the evaluation error encountered while executing the script.
        /// </summary>
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// Determines whether the script execution succeeded.
        /// </summary>
        public bool IsSuccess
        {
            // Any non-empty error means failure, whatever nodes were also set.
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Determines whether the script content returned by the script was empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Empty requires success; a failed run is never reported as empty, and both null
                // and zero-length node arrays count as empty.
                return IsSuccess &&
                    (ReportXmlNodes == null || !ReportXmlNodes.Any());
            }
        }

        /// <summary>
        /// Gets the empty <see cref="ReportScriptExecutionResult"/>.
        /// </summary>
        public static ReportScriptExecutionResult Empty
        {
            // Returns a new instance on every read, so changing one Empty result does not affect
            // others.
            get { return new ReportScriptExecutionResult(); }
        }
    }
}
