namespace NormeRex.Data
{
    /// <summary>
    /// Specifies the content type of a matrix cell.
    /// </summary>
    public enum CellContentType
    {
        /// <summary>
        /// An endpoint (single numbered value) with associated coordinates.
        /// </summary>
        Endpoint = 0,

        /// <summary>
        /// A kinetic curve with a timebase (a list of times).
        /// </summary>
        Kinetic = 1,

        /// <summary>
        /// A multi-valued (x,y,z) data point in 3D.
        /// </summary>
        XYZ = 2,
    }
}
