namespace NormeRex.Data
{
    /// <summary>
    /// Indicates what the rows in the calculation layout represent.
    /// </summary>
    public enum LayoutRowCountMeaning
    {
        /// <summary>
        /// The number of groups in the calculation layout. Each group must represent the same number of replicates.
        /// </summary>
        LayoutGroups = 0,

        /// <summary>
        /// The maximum number of replicates in the calculation layout. The value is zero when the layout is empty.
        /// </summary>
        LayoutMaxReplicates = 1,

        /// <summary>
        /// The number of rows the transforms read (counted as the layout groups are).
        /// </summary>
        Transforms = 2,
    }
}
