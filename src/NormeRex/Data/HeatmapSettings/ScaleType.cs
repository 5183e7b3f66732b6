namespace NormeRex.Data.HeatmapSettings
{
    /// <summary>
    /// Represents the type of a color scale used in heatmap rendering.
    /// </summary>
    public enum ScaleType
    {
        /// <summary>
        /// The green-to-red color scale.
        /// </summary>
        GreenToRed,
    }

}
