/*
 * Exposes one field matrix of a base import target as a separate selectable target. Priority,
 * known type and measurements come from the base. The name adds a one-based index to the base
 * name, and the data type and element name come from the field matrix at the zero-based index.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;

namespace NormeRex.Desktop.Analysis
{
	public class FieldMatrixImportTarget : ISelectableImportTarget
	{
		private readonly string _importTargetName;
		private readonly DataType _dataType;
		private readonly int _index;
		private readonly IImportTarget _baseTarget;

		public FieldMatrixImportTarget(IImportTarget baseTarget, int index)
		{
			// The displayed index is one-based: index 0 gives a name ending in "1", while Index
			// stays 0.
			_importTargetName = ImportTargetNaming.CreateIndexed(baseTarget.ImportTargetName, $"{index + 1}");
			_baseTarget = baseTarget;
			_index = index;
			// Index must be within FieldMatrices, otherwise construction throws; numeric fields map
			// to ListNumeric and all others to ListText.
			_dataType = Measurements.FieldMatrices[index].FieldType == MatrixFieldType.Numeric
				? DataType.ListNumeric
				: DataType.ListText;
		}

		/// <summary>
		/// Looked up from the base target's measurements on every access, not cached like the data
		/// type.
		/// </summary>
		public string ElementName => Measurements.FieldMatrices[Index].Name;

		public string ImportTargetName => _importTargetName;

		public DataType DataType => _dataType;

		public SupportedMeasurements Measurements => BaseTarget.Measurements;

		public int Priority => BaseTarget.Priority;

		public ImportTargetKnownType KnownType => BaseTarget.KnownType;

		public int Index => _index;

		public IImportTarget BaseTarget => _baseTarget;
	}
}
