using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// Base interface for events
    /// </summary>
    public interface IEventBase
    {
        /// <summary>
        /// Performs the action that follows the script.
        /// </summary>
        /// <param name="errorMessage">Indicates why the operation failed</param>
        /// <returns>false if the event should be cancelled.</returns>
        bool PostScriptAction(out string errorMessage);

        /// <summary>
        /// Gets the out data. For return event types this is required for any data that comes from the plugin. event specific return values e.g. a return value from a <see cref="IReport">report</see>.
        /// </summary>
        IScriptErrorReporting Out { get; }
    }
}
