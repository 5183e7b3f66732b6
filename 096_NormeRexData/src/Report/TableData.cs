namespace NormeRex.Data.Report
{
    public static class TableData
    {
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
