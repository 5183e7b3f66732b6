namespace NormeRex.Data.Report
{
    /// <summary>
    /// Text note part of a report.
    /// </summary>
    public class NoteData : TableDataBase
    {
        private string _text;

        /// <summary>
        /// Defaults to 0 when not set; nothing here limits the range, so any int value is accepted,
        /// including negatives.
        /// </summary>
        private int _sheetTextHeight;

        private bool _excludeIfEmpty;

        public NoteData()
        {
        }

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public int SheetTextHeight
        {
            get => _sheetTextHeight;
            set => _sheetTextHeight = value;
        }

        /// <summary>
        /// When set, a note with blank text is left out of the report instead of printing a
        /// placeholder.
        /// </summary>
        public bool ExcludeIfEmpty
        {
            get => _excludeIfEmpty;
            set => _excludeIfEmpty = value;
        }
    }
}
