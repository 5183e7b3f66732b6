namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has just saved the result.
    /// </summary>
    public interface ISaved<T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
