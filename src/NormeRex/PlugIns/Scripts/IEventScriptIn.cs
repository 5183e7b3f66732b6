using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for a Custom event script.
    /// </summary>
    public interface IEventScriptIn : IScriptIn, ITransaction
    {
        /// <summary>
        /// Gets the path to the data root folder. The data root folder contains the plugin transformations and methods, the protocol and config (saam) files.
        /// </summary>
        string DataRootFolderPath { get; }

        /// <summary>
        /// Gets the analysis execution parameters. The current assay, results, qc and plugin script will not be used.
        /// </summary>
        AnalysisLaunchParameters LaunchArguments { get; }

        /// <summary>
        /// Gets the result sections.
        /// </summary>
        ISections Sections { get; }

        /// <summary>
        /// Gets the result flagging.
        /// </summary>
        IFlagging Flags { get; }
    }
}
