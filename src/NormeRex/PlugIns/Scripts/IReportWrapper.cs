namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents a report wrapper.
    /// </summary>
    public interface IReportWrapper
    {
        /// <summary>
        /// Sets or gets the container number (result set) to be applied to printing all transforms.
        /// </summary>
        int ContainerNum { get; set; }
    }
}
