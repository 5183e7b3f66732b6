using System;
using NormeRex.PlugIns.Saam;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for analysis SAAM service.
    /// </summary>
    public interface IAnalysisSaamService
    {
        /// <summary>
        /// The event occurs when SAAM is requested for visualization.
        /// </summary>
        event Action<Saam.PluginSaamMessageInfo> PluginSaamMessageRequested;

        /// <summary>
        /// Visualizes SAAM.
        /// </summary>
        /// <param name="msgInfo">Information to visualize in SAAM.</param>
        void ShowSaam(Saam.PluginSaamMessageInfo msgInfo);
    }
}
