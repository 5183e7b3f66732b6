using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for a Calculation Started event script.
    /// </summary>
    public interface ICalculationStartedScriptIn : IScriptIn, ITransaction, IProtocolContext<IProtocol>
    {
        /// <summary>
        /// Gets the path to the data root folder. The data root folder contains the plugin transformations and methods, the protocol and config (saam) files.
        /// </summary>
        string DataRootFolderPath { get; }

        /// <summary>
        /// Gets the analysis execution parameters. The current assay, results, qc and plugin script will not be used.
        /// </summary>
        AnalysisLaunchParameters LaunchArguments { get; }
    }
}
