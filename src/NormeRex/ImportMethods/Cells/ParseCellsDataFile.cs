/*
 * Gives the cells pipeline a spreadsheet stream converted from the raw file with the parse
 * settings, so the converted data then goes through the same cell reading as a spreadsheet.
 */
using System.IO;

using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Cells
{
	internal class ParseCellsDataFile : CellsDataFileBase
	{
		private ImportParseSettings ParseSettings => Settings.ParseCellsSettings;
		private ParseCellsConverter Converter { get; } = new ParseCellsConverter();

		public ParseCellsDataFile(IImportFile file, IImportContext context) :
			base(file, context)
		{ }

		/// <summary>
		/// The parse settings are read from the context each time a stream is requested.
		/// </summary>
		protected override Stream GetSpreadsheetStream() =>
			Converter.Convert(File.OpenRead(), ParseSettings);
	}
}
