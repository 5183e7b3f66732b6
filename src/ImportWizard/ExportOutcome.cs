using NormeRex;

namespace ImportWizard
{
    /// <summary>
    /// Outcome of an export: either the written output file path or an error message
    /// </summary>
    internal class ExportOutcome
    {
        private readonly string _outputFilePath;
        private readonly RichTextMessage _errorMessage;

        /// <summary>
        /// Private so that instances come only from ForFilePath or ForError, and each outcome
        /// carries exactly the pair those factories supply.
        /// </summary>
        private ExportOutcome(string outputFilePath = null, RichTextMessage errorMessage = null)
        {
            // Stored as given, with no null or existence check, so an empty path passed to
            // ForFilePath comes back unchanged.
            _outputFilePath = outputFilePath;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Gets <c>true</c> if the text of the error message is empty
        /// </summary>
        public bool HasError
        {
            get { return string.IsNullOrEmpty((string)ErrorMessage); }
        }

        /// <summary>
        /// Gets the path of the exported file
        /// </summary>
        public string OutputFilePath
        {
            get { return _outputFilePath; }
        }

        /// <summary>
        /// Gets the error message
        /// </summary>
        public RichTextMessage ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Creates an outcome for the given output file path
        /// </summary>
        /// <param name="outputFilePath">The exported file path</param>
        public static ExportOutcome ForFilePath(string outputFilePath)
        {
            return new ExportOutcome(outputFilePath, RichTextMessageHolder.Value);
        }

        /// <summary>
        /// Creates an outcome for the given error message
        /// </summary>
        /// <param name="errorMessage">The error message</param>
        public static ExportOutcome ForError(RichTextMessage errorMessage)
        {
            // The path is left null here, so callers reading OutputFilePath on an error outcome
            // get null.
            return new ExportOutcome(null, errorMessage);
        }
    }
}
