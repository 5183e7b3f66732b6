/*
 * Feeds the cells reading pipeline the import file's own stream as the spreadsheet, with no
 * conversion step.
 */
using NormeRex.PlugIns.ImportMethod;

using System.IO;

namespace NormeRex.ImportMethods.Cells
{
	internal class CellsDataFile : CellsDataFileBase
	{
		public CellsDataFile(IImportFile file, IImportContext context) :
			base(file, context)
		{ }

		protected override Stream GetSpreadsheetStream() =>
			File.OpenRead();
	}
}
