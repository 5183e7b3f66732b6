namespace NormeRex.PlugIns.External
{
    /// <summary>
    /// The settings an external process is configured with (see IConfigurableProcess.Configure); each
    /// process knows its own configuration type.
    /// </summary>
    public interface IProcessConfiguration
    {
    }
}
