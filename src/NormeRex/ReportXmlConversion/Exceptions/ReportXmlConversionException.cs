/*
 * Base type for report conversion errors, carrying the id of the element involved so callers can
 * point at it.
 */
namespace NormeRex.ReportXmlConversion.Exceptions {
	using System;

    public class ReportXmlConversionException : Exception  {
        private readonly string _elementId;

        public ReportXmlConversionException(string elementId) {
            _elementId = elementId;
        }

        public ReportXmlConversionException(string message, string elementId) : base(message) {
            _elementId = elementId;
        }

        /// <summary>
        /// With this constructor, or any subclass constructor that calls it implicitly, ElementId
        /// is null.
        /// </summary>
        public ReportXmlConversionException() {}

        public string ElementId {
            get { return _elementId; }
        }
    }
}
