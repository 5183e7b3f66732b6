namespace NormeRex.Security.Files
{
    /// <summary>
    /// Reads and writes the login and audit-trail logs of one storage.
    /// </summary>
    public interface ILogEditor : ILogReader, ILogWriter
    {
    }
}
