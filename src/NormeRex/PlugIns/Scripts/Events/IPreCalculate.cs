namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has just calculated the field data but has not yet applied transforms.
    /// </summary>
    public interface IPreCalculate<T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
