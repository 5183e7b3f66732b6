using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that is a custom plugin to the analysis
    /// </summary>
    public interface ICustom<T>: IEventHasIn<T>, IEventBase where T  :ICustomScriptIn
    {
        /// <summary>
        /// Gets the Analysis interface.
        /// </summary>
        ICustomScriptOperations Analysis { get; set; }

        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get; }
    }
}
