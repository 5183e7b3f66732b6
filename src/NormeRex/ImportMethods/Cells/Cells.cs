/*
 * Registers the spreadsheet cell import method as a non-fallback option, wiring a CellsImporter
 * for the Cells method into the shared base.
 */
using NormeRex.Data.Import;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Cells
{
	public class Cells : CellsImportMethodBase
	{
		private const ImportMethod ImportMethod = Data.Xml.ImportMethod.Cells;

		public override ImportMethod Method => ImportMethod;
		public override bool IsFallback => false;

		public Cells() : base(new CellsImporter(ImportMethod, "Excel file import")) { }
	}
}
