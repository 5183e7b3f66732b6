/*
 * File names and the extension shared by the logging setup and by log file lookup.
 */
namespace NormeRex.Desktop.Logging
{
	internal static class Constants
	{
		public const string LogFileExtension = ".log";
		public const string LogConfigFileName = "NormeRexLogging.config";
		public const string LogFileName = "NormeRexDesktop.log";
	}
}
