namespace NormeRex.Data.Roslyn
{
    using System.Linq;

    /// <summary>Exposes common information accassible from scripts. It will be initialized with its property values</summary>
    [System.Serializable]
    public class Protocol : IProtocol
    {
        /// <param name="contentFolder">Protocol folder</param>
        public Protocol(string contentFolder)
        {
            // Stored as given, with no check for null or for the folder existing.
            ContentFolder = contentFolder;
        }

        /// <summary>Gets protocol folder path</summary>
        public string ContentFolder { get; }
    }
}
