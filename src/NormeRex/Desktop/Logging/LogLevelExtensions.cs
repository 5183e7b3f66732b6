using System;
using log4net.Core;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Logging
{
	/// <summary>
	/// Turns a log level into the level value of the log4net configuration file and back.
	/// </summary>
	internal static class LogLevelExtensions
	{
		public static string GeXmlString(this LogLevel level)
		{
			switch (level)
			{
				case LogLevel.None:
					return Level.Off.Name;
				case LogLevel.Detailed:
					return Level.Debug.Name;
				case LogLevel.Verbose:
					return Level.All.Name;
				default:
					throw new ArgumentOutOfRangeException(nameof(level), level, null);
			}
		}

		/// <summary>
		/// Any log4net level name is accepted: OFF gives None, a level that lets trace entries
		/// through gives Verbose, any other gives Detailed. A missing or unknown value gives
		/// Detailed, since log4net then keeps its default root level, DEBUG.
		/// </summary>
		public static LogLevel Parse(this string value)
		{
			Level level = value == null ? null : log4net.LogManager.GetRepository().LevelMap[value];

			if (level == null)
			{
				return LogLevel.Detailed;
			}

			if (level >= Level.Off)
			{
				return LogLevel.None;
			}

			return level <= Level.Trace ? LogLevel.Verbose : LogLevel.Detailed;
		}
	}
}
