/*
 * Exposes the Direct import method as an IImportMethod by forwarding every import and culture call
 * to one RawImporter. That RawImporter is created in the constructor and given this method's enum
 * value and the description text.
 */
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Direct
{
	public class Direct : IImportMethod
	{
		private const string Description = "Split and Parse";

		public ImportMethod Method => ImportMethod.Direct;
		public string Name => Method.ToString();
		public bool IsFallback => false;
		public int Priority => 0;
		private RawImporterBase Importer { get; }

		/// <summary>
		/// The importer is built once here and reused for every later Import, ImportMultipleFiles
		/// and SetSpecificCulture call.
		/// </summary>
		public Direct() => Importer = new RawImporter(Method, Description);

		public IImportResult Import(IImportFile file, IImportContext context) => Importer.Import(file, context);

		public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context) => Importer.ImportMultipleFiles(files, context);

		public void SetSpecificCulture(CultureInfo cultureInfo) => Importer.SetCulture(cultureInfo);
	}
}
