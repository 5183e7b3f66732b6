namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for report content.
    /// </summary>
    public interface IReportContent
    {
        /// <summary>
        /// Gets or sets transform number.
        /// </summary>
        int UTransformNumber { get; set; }

        /// <summary>
        /// Gets or sets Z plate index.
        /// </summary>
        int ZPlateIndex { get; set; }

        /// <summary>
        /// Gets or sets anchor IDs.
        /// </summary>
        string ID { get; set; }
    }
}
