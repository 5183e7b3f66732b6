/*
 * Immutable settings for an event destination that round-trip through a comma-joined string.
 * ToString writes type, log file and three folder paths in that order, and Parse reads them back
 * by position. For example, new EventConfig(NoEvent).ToString() gives "NoEvent,,,," and parses
 * back to the same empty paths.
 */
using System;
using System.Security.Permissions;
using NormeRex.Data.Roslyn;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class EventConfig
    {
        /// <summary>
        /// The shorter constructors chain to the full one and fill the omitted paths with empty
        /// strings.
        /// </summary>
        public EventConfig(EventDestinationType type) : this(type,"","")
        {

        }
        public EventConfig(EventDestinationType type, string logsFile, string globalScriptsFolder)
            : this(type,logsFile, globalScriptsFolder, "", "")
        {

        }

        public EventConfig(EventDestinationType type, string logsFile, string globalScriptsFolder, string localScriptsFolder, string localAssembliesFolder)
        {
            Type = type;
            LogsFile = logsFile;
            GlobalScriptsFolder = globalScriptsFolder;
            LocalScriptsFolder  = localScriptsFolder;
            LocalAssembliesFolder = localAssembliesFolder;
        }

        public EventDestinationType Type { get;}
        public String LogsFile { get; }
        public String GlobalScriptsFolder { get; }
        public String LocalScriptsFolder { get; } 
        public String LocalAssembliesFolder { get; }

        private const String separator = ",";

        public override String ToString()
        {
            var res = new[] { Type.ToString(), LogsFile, GlobalScriptsFolder, LocalScriptsFolder ,LocalAssembliesFolder};
            return String.Join(separator, res);
        }

        public static EventConfig Parse(String config)
        {
            // Null or empty text yields a NoEvent config with empty paths.
            if(String.IsNullOrEmpty(config))
                return new EventConfig(EventDestinationType.NoEvent);

            // At least three fields are needed, or indexing throws. The first field must name an
            // EventDestinationType member, or Enum.Parse throws.
            var values = config.Split(new[] { separator }, StringSplitOptions.None);
            var type = (EventDestinationType)Enum.Parse(typeof(EventDestinationType), values[0]);
            var logsFile = values[1];
            var globalScripts = values[2];
            // Three- or four-field strings still parse, and any missing folder becomes an empty
            // string.
            var localScripts = values.Length > 3 ? values[3] : String.Empty;
            var localAssemblies = values.Length > 4 ? values[4] : String.Empty;

            return new EventConfig(type,logsFile, globalScripts, localScripts, localAssemblies);
        }
    }
}
