namespace Reporting
{
    /// <summary>
    /// A value/size ratio pair for creating export document columns.
    /// </summary>
    internal class ColumnDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnDefinition" /> class.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="sizeRatio">The relative width of the column.</param>
        public ColumnDefinition(string name, double sizeRatio)
        {
            // No validation is done; the ratio is used as a star width relative to the other
            // columns, so 1 and 3 give a quarter and three quarters.
            this.Name = name;
            this.SizeRatio = sizeRatio;
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the relative width of the column.
        /// </summary>
        public double SizeRatio { get; }
    }
}
