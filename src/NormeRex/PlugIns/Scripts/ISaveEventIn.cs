using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for a Save event script.
    /// </summary>
    public interface ISaveEventIn : IEventScriptIn, IScriptIn, ITransaction
    {
        /// <summary>
        /// Gets the assay (.adf) file path. The <see cref="ITransaction.Apply">commit()</see>  method **will** save all data, it cannot be cancelled.
        /// </summary>
        string SaveFilePath { get; }
    }
}
