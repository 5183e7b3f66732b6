namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that is about to exit the MAD.
    /// </summary>
    public interface IPreExit<T>  : IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
