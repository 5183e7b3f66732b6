namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents a script interface.
    /// </summary>
    public interface IScriptUi
    {
        /// <summary>
        /// Gets the message manager to interact with messages.
        /// </summary>
        IAdviceMessageManager AdviceMessage { get; }
    }
}
