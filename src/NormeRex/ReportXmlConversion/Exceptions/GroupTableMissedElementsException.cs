/*
 * Collects column-count mismatches for one group table and turns them into a multi-line message.
 * Callers fill the MissedElements list after construction. The message is built on each read: at
 * most one header line comes first, then one line per non-header row.
 */
namespace NormeRex.ReportXmlConversion.Exceptions {
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class GroupTableMissedElementsException : ReportXmlConversionException {
        
        private readonly List<MissedElementExceptionDescription> _missedElements = new List<MissedElementExceptionDescription>();

        public GroupTableMissedElementsException(string groupTableId) : base(groupTableId) {}

        public List<MissedElementExceptionDescription> MissedElements {
            get { return _missedElements; }
        }

        public override string Message {
            get {
                // With no entries the message is empty; it does not fall back to the base
                // exception text.
                if (!MissedElements.Any()) {
                    return string.Empty;
                }

                var builder = new StringBuilder(
                    "Unable to process group table '" + ElementId + "'.\r\nInvalid elements are:\r\n");

                // Only the first header entry is reported, and any further header entries are
                // ignored.
                if (MissedElements.Any(description => description.IsHeader)) {
                    var missedElementExceptionDescription = MissedElements.First(description => description.IsHeader);
                    builder.AppendLine(string.Format("Header row expected column numbers: {0}, actual: {1}",
                                                     missedElementExceptionDescription.Expected,
                                                     missedElementExceptionDescription.Current));
                }

                // Rows print in list order. For example, RowNumber 3, Expected 4 and Current 2
                // give "Row #3 expected column numbers: 4, actual: 2".
                foreach (MissedElementExceptionDescription description in MissedElements.Where(desc => !desc.IsHeader))
                    builder.AppendLine(string.Format("Row #{0} expected column numbers: {1}, actual: {2}", description.RowNumber,
                                                     description.Expected, description.Current));

                return builder.ToString();
            }
        }
    }
}
