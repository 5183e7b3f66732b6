/*
 * Signals that a report image could not be placed, tagged with the image element's id and
 * optionally a reason.
 */
namespace NormeRex.ReportXmlConversion.Exceptions {
    public class ReportImageGenerationException : ReportXmlConversionException {
        public ReportImageGenerationException(string elementId) : base(elementId) { }
        public ReportImageGenerationException(string elementId, string message) : base(message, elementId) { }
    }
}
