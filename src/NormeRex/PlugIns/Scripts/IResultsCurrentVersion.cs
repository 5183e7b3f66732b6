namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents an object that has access to the transform plug-in results
    /// </summary>
    public interface IResultsCurrentVersion
    {
        /// <summary>
        /// Gets a value indicating if the plugins applied to this version of the assay have generated results.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets the number of the current version. The number 0 will represent the plugin has not been applied. 
        /// A number &gt; 0 will correspond to a report in the <see cref="Report">Report API</see> e.g. 1 = Reports[0].
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Gets access to the current results report.
        /// </summary>
        IReadOnlyReport Report { get;}
    }
}
