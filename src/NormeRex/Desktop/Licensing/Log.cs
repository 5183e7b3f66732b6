using log4net;

namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// The client licensing's logger.
    /// </summary>
    internal static class Log
    {
        private static readonly ILog _log = LogManager.GetLogger("NormeRex.Desktop.Licensing");

        public static ILog Write
        {
            get { return _log; }
        }
    }
}
