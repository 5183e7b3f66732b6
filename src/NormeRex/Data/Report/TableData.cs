namespace NormeRex.Data.Report
{
    public static class TableData
    {
        /// <summary>
        /// The part an image item gives when it cannot be drawn: its message, in the error style, under the item's id.
        /// </summary>
        public static TextData CreateErrorImage(string id, string message)
        {
            return new TextData
            {
                Id = id,
                Text = message,
                TextStyle = Xml.ReportTextStyle.Error
            };
        }

        /// <summary>
        /// Builds a placeholder part that carries only an id and sets IsEmpty to true. TData needs
        /// a public parameterless constructor, so any field initializers still run, for example the
        /// empty Rows list.
        /// </summary>
        public static TData CreateEmpty<TData>(string id) where TData : ITableData, new()
        {
            return new TData
            {
                Id = id,
                IsEmpty = true
            };
        }
    }
}
