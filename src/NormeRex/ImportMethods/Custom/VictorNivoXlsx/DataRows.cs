namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class DataRows.
    /// </summary>
    internal class DataRows
    {
        #region Public Properties
        /// <summary>
        /// Gets the undefined.
        /// </summary>
        /// <value>The undefined.</value>
        public static DataRows Undefined => new DataRows(0, 0);

        /// <summary>
        /// Gets the name row.
        /// </summary>
        /// <value>The name row.</value>
        public int NameRow { get; }

        /// <summary>
        /// Gets the plate row.
        /// </summary>
        /// <value>The plate row.</value>
        public int PlateRow { get; }
        #endregion
        #region Ctors and Dtor
        /// <summary>
        /// Pairs the row of a matrix name with the row where its plate data begins; Undefined uses
        /// zero for both, which callers must treat as not found.
        /// </summary>
        public DataRows(int nameRow, int plateRow)
        {
            NameRow = nameRow;
            PlateRow = plateRow;
        }
        #endregion
    }
}
