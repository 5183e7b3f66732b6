/*
 * Holds an event destination type, a global event scripts folder, a log file and an optional
 * unpacked folder, and converts them to and from one comma-separated string.
 */
using System;
using NormeRex.Data.Roslyn;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Event scripting configuration encapsulator.
	/// </summary>
	public class EventConfig
	{
		private const char CHAR_SEPARATOR = ',';
		private string _unpackedFolder;
		private readonly EventDestinationType _type;
		private string _globalEventScriptsFolder;
		private readonly string _logsFile;

		/// <summary>
		/// The constructor takes the unpacked folder before the log file, while the string form
		/// puts the log file third and the unpacked folder last.
		/// </summary>
		public EventConfig(EventDestinationType type, string globalEventScriptsFolder, string unPackedFolder, string logsFile)
		{
			_type = type;
			GlobalEventScriptsFolder = globalEventScriptsFolder;
			UnPackedFolder = unPackedFolder;
			_logsFile = logsFile;
		}

		public string UnPackedFolder
		{
			get
			{ return _unpackedFolder; }
			private set
			{ _unpackedFolder = value; }
		}

		public EventDestinationType Type { get { return _type; } }
		public string GlobalEventScriptsFolder
		{
			get
			{ return _globalEventScriptsFolder; }
			private set
			{ _globalEventScriptsFolder = value; }
		}

		public string LogsFile { get { return _logsFile; } }

		/// <summary>
		/// Returns a string representation of this configuration.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The fourth part is written only when UnPackedFolder is non-empty, so the string has
			// either three or four parts.
			return !string.IsNullOrEmpty(UnPackedFolder)
				? $"{Type}{CHAR_SEPARATOR}{GlobalEventScriptsFolder}{CHAR_SEPARATOR}{LogsFile}{CHAR_SEPARATOR}{UnPackedFolder}"
				: $"{Type}{CHAR_SEPARATOR}{GlobalEventScriptsFolder}{CHAR_SEPARATOR}{LogsFile}";
		}

		/// <summary>
		/// Parses a string into a EventConfig.
		/// </summary>
		/// <param name="config"></param>
		/// <returns></returns>
		public static EventConfig Parse(string config)
		{
			// Null or empty input gives NoEvent with empty folders and an empty log file.
			if (string.IsNullOrEmpty(config))
				return new EventConfig(EventDestinationType.NoEvent, string.Empty, string.Empty, string.Empty);

			var parts = config.Split(CHAR_SEPARATOR);
			// Enum.Parse is case-sensitive here and throws for an unknown name; the next lines
			// index parts 1 and 2, so at least three parts are required.
			var type = (EventDestinationType) Enum.Parse(typeof(EventDestinationType), parts[0]);
			var globalEventScriptsFolder = parts[1];
			var logsFile = parts[2];
			var unPackedFolder = parts.Length > 3 ? parts[3] : string.Empty;

			return new EventConfig(type, globalEventScriptsFolder, unPackedFolder, logsFile);
		}
	}
}
