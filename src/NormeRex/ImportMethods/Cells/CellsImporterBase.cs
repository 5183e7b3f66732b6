/*
 * Adds validation and metadata to the raw import pipeline for cell-based imports. When an import
 * starts, measurement imports are checked first, and only setups whose matrices are all of
 * Endpoint type go on; anything else throws and stops the import. The configured cell range, when
 * present, is reported as contextual metadata.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal abstract class CellsImporterBase : RawImporterBase
	{
		protected CellsImporterBase(ImportMethod method, string description) : base(method, description)
		{ }

		protected override void OnImportStarted(IImportContext context)
		{
			// Validation runs before the base hook so an unsupported measurement setup fails
			// before any base start work.
			ValidateContext(context);

			base.OnImportStarted(context);
		}

		private void ValidateContext(IImportContext context)
        {
			// Non-measurement data types and a null context skip validation.
			if (context?.DataType == DataType.Measurements)
            {
				ValidateMeasurements(context?.Measurements);
			}
		}

		protected override IEnumerable<MetaData> GetContextualMetadata(IImportContext context)
		{
			string cellSelection = context.Settings.CellsRange;

			// No metadata entry is produced for a null or empty range.
			if (string.IsNullOrEmpty(cellSelection))
			{
				yield break;
			}

			yield return new MetaData("Measurement Cells Selection", "MeasurementCellsSelection", cellSelection);
		}

		private static void ValidateMeasurements(Data.SupportedMeasurements measurements)
		{
			// Null measurements, a null or empty matrix list, or any non-Endpoint matrix all fall
			// through to the throw below.
			if (measurements?.Matrices is not null && measurements.Matrices.Any())
            {
				if (measurements.Matrices.All(m => m.Type == MatrixType.Endpoint))
                {
					return;
                }
            }

			throw new Exception("Support for custom import of the selected reading type is in development.");
		}
	}
}
