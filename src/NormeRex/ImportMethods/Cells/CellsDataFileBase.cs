/*
 * Turns an import file into RawData by opening a spreadsheet stream from the subclass and reading
 * cells according to the context's data type and settings. Measurement imports go through
 * CellsReferencesReader and get default plus custom metadata appended. List-style imports read the
 * configured cell range directly as lines. The ExcelReader is disposed when ReadData returns, so
 * every read is materialized inside it.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal abstract class CellsDataFileBase : RawDataFileBase
	{
		protected abstract Stream GetSpreadsheetStream();

		protected ImportMethodSettings Settings => Context.Settings;

		protected CellsDataFileBase(IImportFile file, IImportContext context) : base(file, context) { }

		protected override RawData ReadData()
		{
			using ExcelReader reader = new ExcelReader(GetSpreadsheetStream());

			// Any data type other than measurements and the three list kinds throws
			// NotSupportedException.
			return Context.DataType switch
			{
				DataType.Measurements => ReadMeasurementsData(reader),
				DataType.ListNumeric or DataType.SingleNumeric or DataType.ListText => ReadList(reader),
				_ => throw new NotSupportedException()
			};
		}

		private RawData ReadList(ExcelReader reader)
		{
			ValidateCellRange();

			return new RawData
			{
				Lines = reader.ReadCellsData(Settings.CellsRange).ToArray(),
				ContainerIds = null
			};
		}

		private RawData ReadMeasurementsData(ExcelReader reader)
		{
			// Explicit references from settings win; when none are configured, the whole cell
			// range is treated as one container holding one grid matrix.
			CellsReferences references = Settings.CellsReferences ?? CreateEndpointReferences();
			CellsReferencesReader parser = new CellsReferencesReader(Context.Measurements, Context.Layout);

			return new RawData
			{
				Lines = parser.ReadContainers(reader, references).ToArray(),
				ContainerIds = parser.ReadContainerIds(reader, references)?.ToArray(),
				Meta = File.GetDefaultMetaData().Concat(GetCustomMeta(reader)).ToArray()
			};
		}

		private IEnumerable<MetaData> GetCustomMeta(ExcelReader reader)
		{
			var meta = Context.Settings?.ImportMetaSettings;

			if (meta is null)
			{
				yield break;
			}

			foreach (ImportMeta import in meta)
			{
				// Only the first cell of each selection is used; an empty selection gives a null
				// value to MetaDataHelper.Create.
				string value = reader.ReadCellsData(import.Selection).FirstOrDefault();

				yield return MetaDataHelper.Create(import.Name, value);
			}
		}

		private CellsReferences CreateEndpointReferences()
		{
			ValidateCellRange();

			return new CellsReferences
			{
				Containers = new[]
				{
					new ContainerCellsReferences
					{
						Matrices = new MatrixReferencesBase[]
						{
							new GridMatrixReferences
							{
								DataReference = Settings.CellsRange
							}
						}
					}
				}
			};
		}

		/// <summary>
		/// Throws for a null or empty CellsRange; list reads and generated grid references call it,
		/// but explicit references skip it.
		/// </summary>
		private void ValidateCellRange()
        {
			if (string.IsNullOrEmpty(Settings.CellsRange))
			{
				throw new Exception("The cell selection range must be specified.");
			}
        }

		public override string GetRaw() => File.GetRaw();
	}
}
