/*
 * A serializable export outcome whose success depends only on ErrorMessage: null, empty or
 * whitespace means success, whatever Result holds.
 */
using System;

namespace NormeRex.PlugIns
{
    [Serializable]
    public class ExportReportResults
    {
        public ExportReportResults()
        {
        }

        public ExportReportResults(string result, string errorMessage = null)
        {
            Result = result;
            ErrorMessage = errorMessage;
        }

        public string Result { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsSuccess => string.IsNullOrWhiteSpace(ErrorMessage);
    }
}
