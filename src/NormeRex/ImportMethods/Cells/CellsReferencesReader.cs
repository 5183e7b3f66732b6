/*
 * Converts cell references into text lines, one block per container, for the raw import. Each
 * container yields a "Plate N" header followed by the lines of every matrix it references. Matrix
 * references are paired by position with the measurement matrices. Plate dimensions come from the
 * measurement width and height. For a non-rack Layout, the first container's used-position count
 * goes to every matrix reader so it can pad or trim values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Cells
{
	internal class CellsReferencesReader
	{
		private SupportedMeasurements Measurements { get; }
		private BaseLayout Layout { get; }
		private PlateDimensions Dimensions { get; }
		private int? UsedPositionsCount { get; }

		public CellsReferencesReader(SupportedMeasurements measurements, BaseLayout layout)
		{
			Measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
			Layout = layout ?? throw new ArgumentNullException(nameof(layout));
			Dimensions = new PlateDimensions(Measurements.Width, Measurements.Height);
			UsedPositionsCount = EvaluateUsedPositions();
		}

		/// <summary>
		/// Only a LayoutDetails.Layout on non-rack measurements gives a count; any other layout, or
		/// a rack, leaves it null, which turns off padding in ComplementPositions.
		/// </summary>
		private int? EvaluateUsedPositions() => Layout switch
		{
			LayoutDetails.Layout { } l when !Measurements.IsRack => l.Containers[0].NumPositionsUsed(),
			_ => null
		};

		public IEnumerable<string> ReadContainerIds(ExcelReader reader, CellsReferences references)
		{
			return null;
		}

		private string ReadContainerId(ContainerCellsReferences references, ExcelReader excelReader)
		{
			string evaluationRowReference = references.IdReference;
			IEnumerable<string> values = string.IsNullOrEmpty(evaluationRowReference) ?
				Enumerable.Empty<string>() :
				excelReader.ReadCellsData(evaluationRowReference);

			return string.Join(" ", values);
		}

		public IEnumerable<string> ReadContainers(ExcelReader reader, CellsReferences references)
		{
			// One factory serves all containers, so every matrix reader shares the same
			// spreadsheet reader, dimensions and used-position count.
			MatrixCellsReaderFactory factory = new MatrixCellsReaderFactory(reader, Dimensions, UsedPositionsCount);

			// The indexed SelectMany overload supplies the zero-based container index used for the
			// plate number; the sequence stays lazy until RawData materializes it.
			return references.Containers.SelectMany(ReadContainer);
			IEnumerable<string> ReadContainer(ContainerCellsReferences c, int i) => this.ReadContainer(factory, c, i);
		}

		private IEnumerable<string> ReadContainer(MatrixCellsReaderFactory factory, ContainerCellsReferences references, int zContainerIndex)
		{
			// Container index 0 gives the header "Plate 1", index 1 gives "Plate 2", and so on.
			var header = new[]
			{
				$"Plate {zContainerIndex + 1}"
			};

			var data = references.Matrices.SelectMany(ReadMatrix);

			return header.Concat(data);
			IEnumerable<string> ReadMatrix(MatrixReferencesBase m, int i) => this.ReadMatrix(factory, m, i);
		}

		private IEnumerable<string> ReadMatrix(MatrixCellsReaderFactory factory, MatrixReferencesBase references, int zMatrixIndex)
		{
			// The i-th matrix reference within a container is paired with the i-th measurement
			// matrix, so their order must line up.
			Matrix matrix = Measurements.Matrices[zMatrixIndex];
			IMatrixCellsReader reader = factory.Create(matrix, references);

			return reader.Read();
		}
	}
}
