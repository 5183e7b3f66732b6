/*
 * Concrete cells importer that builds a CellsDataFile for each imported file through its private
 * builder.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;
using System.Globalization;

namespace NormeRex.ImportMethods.Cells
{
	internal class CellsImporter : CellsImporterBase
	{
		public CellsImporter(ImportMethod method, string description) : base(method, description)
		{ }

		protected override IRawFileBuilder CreateFileBuilder() => new CellsFileBuilder();

		/// <summary>
		/// Always yields null, so this importer derives no culture from the context itself.
		/// </summary>
		protected override CultureInfo ResolveCulture(IImportContext context) => null;

		private class CellsFileBuilder : IRawFileBuilder
		{
			public RawDataFileBase Build(IImportFile file, IImportContext context) => 
				new CellsDataFile(file, context);
		}
	}
}
