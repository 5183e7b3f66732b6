/*
 * Holds one static EditableRangeStart that is shared process-wide and stays null until some code
 * assigns it.
 */
namespace ReportExport
{
    internal sealed class EditableRangeStartHolder
    {
        internal static Aspose.Words.EditableRangeStart Start;
    }
}
