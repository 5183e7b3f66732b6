namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interfacte that represents a protocol.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Gets the full path to the protocol content folder (.net)
        /// </summary>
        string ContentFolder { get; }
    }
}
