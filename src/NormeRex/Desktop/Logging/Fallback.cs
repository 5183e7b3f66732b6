/*
 * Writes an error text to a new file with a random name under a temp subfolder. The folder is
 * created first, and each call makes a separate file.
 */
using System.IO;

namespace NormeRex.Desktop.Logging
{
	internal static class Fallback
	{
		public static void Report(string error)
		{
			string path = GetFallbackPath();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, error);
		}

		private static string GetFallbackPath()
		{
			return Path.Combine(Path.GetTempPath(), "NormeRexDesktop", Path.GetRandomFileName() + "_ERROR.log");
		}
	}
}
