/*
 * Signals an invalid report, carrying a message and the offending element's id.
 */
namespace NormeRex.ReportXmlConversion.Exceptions {
    public class ReportValidationException : ReportXmlConversionException {
        public ReportValidationException(string message, string elementId) : base(message, elementId) {}
    }
}
