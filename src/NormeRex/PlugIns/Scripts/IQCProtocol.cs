namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the QC protocol.
    /// </summary>
    public interface IQCProtocol: IProtocol
    {
        /// <summary>
        /// Gets the QC settings.
        /// </summary>
        IScriptQCGateway QCSettings { get; }
    }
}
