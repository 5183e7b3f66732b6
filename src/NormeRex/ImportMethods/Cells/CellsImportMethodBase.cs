using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	/// <summary>
	/// Provides support for the NormeRex Cells Import.
	/// </summary>
	public abstract class CellsImportMethodBase : IImportMethod
	{
		public string Name => Method.ToString();
		public abstract bool IsFallback { get; }
		/// <summary>
		/// All cells import methods share the same priority.
		/// </summary>
		public int Priority => 0;

		public abstract ImportMethod Method { get; }

		private CellsImporterBase Importer { get; }

		internal CellsImportMethodBase(CellsImporterBase importer)
		{
			// Every import call delegates to this importer, so it may not be null.
			Importer = importer ?? throw new ArgumentNullException(nameof(importer));
		}

		public IImportResult Import(IImportFile file, IImportContext context) =>
			Importer.Import(file, context);

		public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context) =>
			Importer.ImportMultipleFiles(files, context);

		/// <summary>
		/// Sets the <see cref="CultureInfo"/> used for parsing numbers from raw data.
		/// </summary>
		/// <param name="cultureInfo">The <see cref="CultureInfo"/> used for parsing.</param>
		public void SetSpecificCulture(CultureInfo cultureInfo) => Importer.SetCulture(cultureInfo);
	}
}
