/*
 * Maps an export configuration file name to the name of its XSLT or plug-in file, then finds that
 * file among the protocol package's paths. A name ending in "export<n>.resultsexport.xml" with n
 * above 1 gets an "Export<n>." prefix; other names use the unprefixed default.
 */
namespace NormeRex.Desktop.Reporting
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	using NormeRex.Common;
	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Security;
	using NormeRex.PlugIns.Packages;

	/// <summary>
	/// Class provides helper for reporting in NormeRex Desktop application
	/// </summary>
	public static class ReportingHelper
	{
		/// <summary>
		/// Example: "Export3.ResultsExport.xml" gives 3 and so "Export3.XslTransform.xslt"; export
		/// 1 and names without a number share the default name.
		/// </summary>
		public static string GetXsltName(string exportConfigName)
		{
			if (!GetNumberOfExport(exportConfigName, out var exportNumber) || exportNumber == 1)
			{
				return "XlstTransform.xslt";
			}

			return $"Export{exportNumber}.{"XslTransform.xslt"}";
		}
		public static string GetExportPluginName(string exportConfigName)
		{
			if (!GetNumberOfExport(exportConfigName, out var exportNumber) || exportNumber == 1)
			{
				return "ExportPlugin.dll";
			}

			return $"Export{exportNumber}.{"ExportPlugin.dll"}";
		}

		/// <summary>
		/// Returns false, with methodNumber 0, for null, a name without the pattern at its end, or
		/// the digits "0".
		/// </summary>
		private static bool GetNumberOfExport(string exportConfigName, out int methodNumber)
		{
			methodNumber = 0;
			if (exportConfigName == null)
			{
				return false;
			}

			// Case-insensitive and anchored at the end, so a full path works as well as a bare
			// file name.
			Regex regEx2 = new Regex(@"export(?<Number>[\d]{1,}).resultsexport.xml$", RegexOptions.IgnoreCase);
			if (!regEx2.IsMatch(exportConfigName))
			{
				return false;
			}
			var match = regEx2.Match(exportConfigName);
			if (!match.Success)
			{
				return false;
			}

			var numberStr = match.Groups["Number"].Value;
			if (string.IsNullOrEmpty(numberStr) || numberStr.Equals("0"))
			{
				return false;
			}
			methodNumber = int.Parse(numberStr);
			return true;
		}

		/// <summary>
		/// Gets the in protocol XSL transform path.
		/// </summary>
		/// <param name="protocolPackage">The protocol package.</param>
		/// <param name="exportConfigName">Path of the export configuration file.</param>
		/// <returns>Path of the xlst.</returns>
		public static string GetInProtocolXslTransformPath(this IAssayPackageProtocol protocolPackage, string exportConfigName)
		{
			string xsltName = GetXsltName(exportConfigName);
			// Compares bare file names with case-sensitive equality and returns null when none
			// matches.
			return protocolPackage.XslTransformFilePaths.FirstOrDefault(c => Path.GetFileName(c).Equals(xsltName));
		}

		/// <summary>
		/// Same lookup as for the XSLT, over the plug-in paths.
		/// </summary>
		public static string GetInProtocolExportPluginPath(this IAssayPackageProtocol protocolPackage, string exportConfigName)
		{
			string exportFilename = GetExportPluginName(exportConfigName);
			return protocolPackage.ExportPluginFilePaths.FirstOrDefault(c => Path.GetFileName(c).Equals(exportFilename));
		}
	}
}
