namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that has is before rendering the result.
    /// </summary>
    public interface IPreRender<T>: IEventHasIn<T>, IEventBase where T  :IScriptIn
    {
        /// <summary>
        /// Gets the report.
        /// </summary>
        IReport Report { get; }

        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get; }
    }
}
