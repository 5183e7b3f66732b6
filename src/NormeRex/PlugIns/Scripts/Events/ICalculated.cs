namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has just calculated results and transforms.
    /// </summary>
    public interface ICalculated<T> : IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
