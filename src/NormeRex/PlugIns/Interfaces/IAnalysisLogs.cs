using System;

namespace NormeRex.PlugIns.Interfaces
{
    /// <summary>
    /// Analysis Logs part between the Measurement Load and the Transformations
    /// </summary>
    public interface IAnalysisLogs
    {
        /// <summary>
        /// Handlers are supplied by the host; the plug-in calls them to send log lines and
        /// messages.
        /// </summary>
        void SetCalculationLog(Action<string> messageHandler);
        void SetErrorLog(Action<string> messageHandler);
        void SetSaamMessageHandler(Action<PluginSaamMessageInfo> saamHandler);
    }
}
