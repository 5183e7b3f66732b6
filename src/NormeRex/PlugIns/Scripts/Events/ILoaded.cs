namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has just loaded the result.
    /// </summary>
    public interface ILoaded<out T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
