namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has is saving the result.
    /// </summary>
    public interface IPreSave<T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get; }
    }
}
