namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface for interacting with loggers.
    /// </summary>
    public interface ILoggers
    {
        /// <summary>
        /// Gets the <see cref="IScriptLogger"></see>.
        /// </summary>
        IScriptLogger Script { get; }
    }
}
