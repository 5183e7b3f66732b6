/*
 * Registers the parsing cells import method as a fallback option, backed by a ParseCellsImporter
 * under the ParseCells method.
 */
using NormeRex.Data.Import;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Cells
{
	public class ParseCells : CellsImportMethodBase
	{
		private const ImportMethod ImportMethod = Data.Xml.ImportMethod.ParseCells;

		public override ImportMethod Method => ImportMethod;
		public override bool IsFallback => true;

		public ParseCells() : base(new ParseCellsImporter(ImportMethod, "CSV Parser")) { }
	}
}
