using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for a Custom event script.
    /// </summary>
    public interface ICustomScriptIn : IOrdinaryScriptIn, IEventScriptIn, IScriptIn, ITransaction, IProtocolContext<IProtocol>
    {
        /// <summary>
        /// Gets the current version of the plugin generated results.
        /// </summary>
        IResultsCurrentVersion CurrentVersion { get; }
    }
}
