namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// Base interface for events that have in.
    /// </summary>
    public interface IEventHasIn<out T> : IEventBase where T : IScriptIn
    {
        /// <summary>
        /// Gets the in data set.
        /// </summary>
        T In { get; }
    }
}
