namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the operations of a script logger.
    /// </summary>
    public interface IScriptLogger : ILogger
    {
        /// <summary>
        /// Sets the format to output log messages.
        /// </summary>
        /// <param name="template">The format that is to be printed to the log.
        /// <para>Expression followed by string:</para>
        /// <para>['day' (2) '/' mnth (2) '/' year (2) ' ' hour (2) ':' min (2) ':' sec (2) ' - ']</para>
        /// <para>['message']</para>
        /// </param>
        void SetLogTemplate(string template);
    }
}
