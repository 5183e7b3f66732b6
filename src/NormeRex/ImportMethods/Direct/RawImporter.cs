/*
 * Adapts the raw importer base to the Direct method, using RawDataFileBuilder to create each raw
 * data file.
 */
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Direct
{
	public class RawImporter : RawImporterBase
	{
		public RawImporter(ImportMethod method, string description) : base(method, description)
		{
		}

		protected override IRawFileBuilder CreateFileBuilder() => new RawDataFileBuilder();

		/// <summary>
		/// Ignores the context and returns the importer's own Culture.
		/// </summary>
		protected override CultureInfo ResolveCulture(IImportContext context) => Culture;

		protected override IEnumerable<MetaData> GetContextualMetadata(IImportContext context)
		{
			// Yields an empty sequence, so no contextual metadata is added.
			yield break;
		}
	}
}
