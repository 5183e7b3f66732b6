/*
 * Represents a conversion failure caused by repeated element ids, and rebuilds its message from
 * the stored id list each time it is read.
 */
namespace NormeRex.ReportXmlConversion.Exceptions 
{
    using System.Collections.Generic;

    public class DuplicateElementIdException : ReportXmlConversionException {
        private readonly IEnumerable<string> _duplicates;

        /// <summary>
        /// Only the parameterless base constructor runs here, so ElementId stays null for this
        /// exception.
        /// </summary>
        public DuplicateElementIdException(IEnumerable<string> duplicates) {
            _duplicates = duplicates;
        }

        public override string Message {
            get { return "Report contains elements with id duplicates: " + string.Join(", ", _duplicates); }
        }
    }
}
