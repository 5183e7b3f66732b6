namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// Sets the log up when an application starts.
    /// </summary>
    public interface ILogInitializer
    {
        void Init(string applicationName);
    }
}
