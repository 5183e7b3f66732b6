namespace NormeRex.Data
{
    /// <summary>
    /// Result of a <see cref="MatrixTransform.Compare(Pmc.IContainer, Pmc.IContainer, string)"/> check.
    /// </summary>
    public enum MeasurementsComparisonResultType
    {
        /// <summary>
        /// Both matrices have the same positions and data.
        /// </summary>
        Equal = 0,

        /// <summary>
        /// Source matrix has some data missing relative to the specified required file.
        /// </summary>
        MissingFieldData = 1,

        /// <summary>
        /// Source matrix has some data which is not present in the specified required file.
        /// </summary>
        ExcessFieldData = 2,

        /// <summary>
        /// One or more of the data points are different in the other file.
        /// </summary>
        NotEqual = 3,
    }
}
