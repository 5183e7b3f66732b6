namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// A list of known values that are used in PMC data calculations and visualization
    /// </summary>
    public static class PmcDataConstants
    {
        /// <summary>
        /// A string to display when a point has no values
        /// </summary>
        public const string EmptyPointString = "-";

        /// <summary>
        /// A character that is used to describe a distance between two adjacent points that contain data
        /// </summary>
        public const string PointSeparator = " ";

        /// <summary>
        /// A character used to describe a distance between two values (points that are with in the same group) that contain data
        /// </summary>
        public const string ValueSeparator = ";";
    }
}
