/*
 * Describes the plate's matrices as a SupportedMeasurements built from the parsed data models.
 * Measurement matrices come from the first region group only. Field matrices come from every field
 * model. Ids are numbered from the zero-based Select index, giving Raw1, Raw2, … and Field1,
 * Field2, ….
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
	internal class SupportedMeasurementsBuilder
	{
		private Dimensions PlateSize { get; }

		public SupportedMeasurementsBuilder(Dimensions plateSize)
		{
			PlateSize = plateSize;
		}

		public SupportedMeasurements Build(IReadOnlyList<MeasurementDataModel> measurementDataModels, IReadOnlyList<FieldDataModel> fieldDataModels)
		{
			// One group is enough to name the matrices, because ModelBuilder's consistency check
			// requires every group to share names and order. First() throws if the list is empty.
			IEnumerable<Matrix> measurementMatrices = measurementDataModels
				.GroupBy(x => x.RegionUIndex).First()
				.Select(BuildMeasurementMatrix);

			IEnumerable<Matrix> fieldMatrices = fieldDataModels.Select(BuildFieldMatrix);
			
			return new SupportedMeasurements(measurementMatrices.Union(fieldMatrices).ToArray(), PlateSize.Width, PlateSize.Height, true, false);
		}

		/// <summary>
		/// zMatrixIndex is the position within the first region group, so the first matrix gets Id
		/// "Raw1".
		/// </summary>
		private Matrix BuildMeasurementMatrix(MeasurementDataModel dataModel, int zMatrixIndex)
		{
			return new Matrix
			{
				Id = $"Raw{zMatrixIndex + 1}",
				Name = dataModel.Name,
				NumericalFormatting = GetNumericalFormatting(),
				Type = MatrixType.Endpoint
			};
		}

		/// <summary>
		/// The index counts field models only, so field ids start again at "Field1".
		/// </summary>
		private Matrix BuildFieldMatrix(FieldDataModel dataModel, int zMatrixIndex)
		{
			return new Matrix
			{
				Id = $"Field{zMatrixIndex + 1}",
				Name = dataModel.Name,
				NumericalFormatting = GetNumericalFormatting(),
				Type = MatrixType.Field,
				FieldType = dataModel.MatrixFieldType
			};
		}

		private MatrixNumericalFormatting GetNumericalFormatting()
		{
			return new MatrixNumericalFormatting
			{
				Type = MatrixNumericalFormattingType.All
			};
		}
	}
}
