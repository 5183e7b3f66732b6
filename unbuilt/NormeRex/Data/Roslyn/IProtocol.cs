namespace NormeRex.Data.Roslyn {
    /// <summary>
    /// Gives scripts the folder the protocol is stored in.
    /// </summary>
    public interface IProtocol {
        /// <summary>
        /// The folder in which the protocol is stored
        /// </summary>
        string ContentFolder { get; }
    }
}
