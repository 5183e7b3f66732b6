using System;
using System.IO;
using System.Linq;

namespace NormeRex.ImportMethods
{
	public static class ImportMethodHelper
	{
		private const string XLS_FILE_EXTENSION = ".xls";
		private const string XLSX_FILE_EXTENSION = ".xlsx";
		public const string IncompatibleNivoFileMessage =
			"Your product is licensed for Nivo GxP; this only permits the import of Nivo XLSX files." +
			"\r\n" +
			"To process data from other measurement sources please contact your product supplier or support@vendor.example for a different type of license.";

		/// <summary>
		/// Matches only .xls and .xlsx, ignoring case; a null or empty path is never a source.
		/// </summary>
		public static bool IsCellsImportMethodSource(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return false;
			var extension = Path.GetExtension(filePath);
			return string.Equals(extension, XLS_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(extension, XLSX_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Resolves a satellite assembly path for a .NET import script from the first word of the script file name.
		/// If the script is not a .NET import script or the assembly does not exist, this method returns false.
		/// </summary>
		public static bool ResolveMISSatelliteAssembly(string scriptFilePath, out string satelliteAssemblyPath)
		{
			satelliteAssemblyPath = null;
			// Reads the whole script; this throws if the file is missing, before any check on the
			// marker text.
			var scriptContents = File.ReadAllText(scriptFilePath);
			// Only scripts containing the marker text, in any case, count as .NET import scripts.
			if (scriptContents.IndexOf("NETImport", StringComparison.OrdinalIgnoreCase) <= -1)
				return false;

			var scriptDirectory = Path.GetDirectoryName(scriptFilePath);
			var fileName = Path.GetFileName(scriptFilePath);
			// The assembly name is the text before the first space of the file name. For example,
			// "Alpha beta.mis" resolves to "Alpha.dll" in the same folder.
			var attribute = fileName.Split(new[] { ' ' }).First();
			satelliteAssemblyPath = Path.Combine(scriptDirectory, attribute + ".dll");
			return File.Exists(satelliteAssemblyPath);
		}
	}
}
