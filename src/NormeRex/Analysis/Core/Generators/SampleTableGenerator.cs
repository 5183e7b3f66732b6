/*
 * Builds the ordered column list for a sample table report. It first resolves the matrices shown
 * in the table and the transform content items configured as sample table columns. It then yields
 * columns in a fixed layout around a sample column and one column per matrix. Matrix inclusion
 * adds the overrides here on top of the base class checks. Each transform content column carries
 * the content flag of its output matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using SampleTableColumnPosition = NormeRex.Data.Xml.MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition;

namespace NormeRex.Analysis.Core.Generators
{
	/// <summary>
	/// Generator for Sample Table report element.
	/// </summary>
	internal class SampleTableGenerator: SampleTableGeneratorBase
	{
		/// <summary>
		/// Kept as the concrete report type so that the report-specific options (numbers,
		/// positions, icons, XY and scan data) can be reached.
		/// </summary>
		private SampleTableReport Report { get; }

		public SampleTableGenerator(IGeneratorContext context, AnalysisSessionData analysisSessionData, SampleTableReport report) : base(context, analysisSessionData, report, false)
		{
			this.Report = report ?? throw new ArgumentNullException("report");
		}

		/// <summary>
		/// Columns come out in this order: the sample column, RightOfSample items, the optional
		/// number column, the optional positions column, LeftMost items, each matrix followed by
		/// its AfterOutputMatrix item, and then RightMost items. Nothing is computed until
		/// enumeration starts.
		/// </summary>
		protected override IEnumerable<SampleTableColumnBase> EnumerateColumns()
		{
			var matrices = GetMatricesForTable(Report.FieldData);
			var tcColumns = GetTransformContentColumns(matrices);

			yield return CreateSampleColumn();

			foreach (var c in ForPosition(tcColumns, SampleTableColumnPosition.RightOfSample))
				yield return c;

			if (Report.IncludeSampleNumbers)
				yield return CreatePositionNumberColumn();

			if (Report.IncludePositions)
				yield return CreatePositionReferenceColumn();

			foreach (var c in ForPosition(tcColumns.ToArray(), SampleTableColumnPosition.LeftMost))
				yield return c;

			foreach (var matrix in matrices)
			{
				yield return CreateMatrixColumn(matrix);

				// Only the first AfterOutputMatrix item aimed at this matrix is placed. Null means
				// no item targets it.
				var tcm = After(tcColumns, matrix.Id);

				if (tcm != null)
					yield return tcm;
			}

			foreach (var c in ForPosition(tcColumns, SampleTableColumnPosition.RightMost))
				yield return c;
		}
		/// <summary>
		/// A matrix stays in only if the base accepts it. When its report contents ask to exclude
		/// empty matrices, it must also hold data.
		/// </summary>
		protected override bool IsMatrixIncluded(IMatrixFacade matrix)
		{
			var mrc = matrix.GetSettings().ReportContents;

			return base.IsMatrixIncluded(matrix) &&
				(!ExcludeEmpty(mrc) || !IsMatrixEmpty(matrix));
		}

		private MatrixColumn CreateMatrixColumn(IMatrixFacade matrix)
		{
			return new MatrixColumn() { MatrixId = matrix.Id, XYData = Report.XYData, ScanData = Report.ScanData, HasContent = HasContent(matrix) };
		}

		/// <summary>
		/// Inner join of the config's included report content items with the sample table items, so
		/// an item appears only if both sides have it. The output keeps the config's item order,
		/// and each pair of matching ids yields one column.
		/// </summary>
		private IReadOnlyList<SampleColumnTransformContent> GetTransformContentColumns(IReadOnlyList<IMatrixFacade> matrices)
		{
			var tcInfos = GetTransformContentItems(matrices).ToArray();
			var reportItems = GeneratorContext.GetConfig().EnumerateIncludedReportContentItems();

			return reportItems.Join(
				tcInfos,
				ri => ri.ItemId,
				ti => ti.Id,
				(ri, ti) => new SampleColumnTransformContent { Id = ri.ItemId, OutputMatrixId = ti.OutputMatrixId, ColumnPosition = ti.ColumnPosition, HasContent = ti.HasContent }
				).ToArray();
		}

		/// <summary>
		/// Picks items of type SampleTableColumn whose transform's first output matrix is one of
		/// the table matrices.
		/// </summary>
		private IEnumerable<SampleColumnTransformContent> GetTransformContentItems(IReadOnlyList<IMatrixFacade> matrices)
		{
			var transforms = GeneratorContext.GetConfig()
				.EnumerateTransformContentItems(
					(t, tci) => matrices.Any(
						x => x.Id == t.Matrices.Output.FirstOrDefault()?.Id
						) && tci.Type == TransformContentItemType.SampleTableColumn,
					(t, tci) => {
						var matrixId = t.Matrices.Output.FirstOrDefault()?.Id;
						// The filter above ensures that a table matrix has this id, so First finds
						// one.
						return new SampleColumnTransformContent {
							Id = tci.Id, ColumnPosition = tci.SampleTableColumnPosition, OutputMatrixId = matrixId, HasContent = HasContent(matrices.First(x => x.Id == matrixId))
						};
						}
				);

			return transforms;
		}

		/// <summary>
		/// Turns every item at the given position into a column, keeping list order.
		/// </summary>
		private IEnumerable<SampleTableColumnBase> ForPosition(IReadOnlyList<SampleColumnTransformContent> columns, SampleTableColumnPosition position)
		{
			return columns
				.Where(c => c.ColumnPosition == position)
				.Select(c => new TransformContentColumn { TransformContentId = c.Id, HasContent = c.HasContent });
		}

		private SampleTableColumnBase After(IReadOnlyList<SampleColumnTransformContent> columns, string matrixId)
		{
			return columns
				.Where(c => c.ColumnPosition == SampleTableColumnPosition.AfterOutputMatrix && c.OutputMatrixId == matrixId)
				.Select(c => new TransformContentColumn { TransformContentId = c.Id, HasContent = c.HasContent }).FirstOrDefault();
		}

		private SampleColumn CreateSampleColumn()
		{
			return new SampleColumn() { Name = "Sample", IncludeIcons = Report.IncludeSampleIcons, GroupNumbers = Report.SampleGroupNumbers };
		}

		private PositionColumn CreatePositionNumberColumn()
		{
			// Null or empty text falls back to the default header. For example, an empty
			// SampleNumbersText gives "Number".
			return new PositionColumn() { Name = string.IsNullOrEmpty(Report.SampleNumbersText) ? "Number" : Report.SampleNumbersText, Type = PositionColumnType.Column };
		}

		private PositionColumn CreatePositionReferenceColumn()
		{
			return new PositionColumn() { Name = string.IsNullOrEmpty(Report.PositionsText) ? "Positions" : Report.PositionsText, Type = PositionColumnType.Reference };
		}

		protected override bool IsMatrixTypeIncluded(IMatrixFacade matrix)
		{
			var excludeThumbPlots = Report.IncludeThumbPlotsSpecified && !Report.IncludeThumbPlots && Report.XYData == XYDataDisplayType.ThumbPlot; // Excel will fail generating XY chart with no data
			return base.IsMatrixTypeIncluded(matrix) || !excludeThumbPlots;
		}

		private class SampleColumnTransformContent
		{
			public string Id { get; set; }
			public SampleTableColumnPosition ColumnPosition { get; set; }
			public string OutputMatrixId { get; set; }
			public bool HasContent { get; set; }
		}
	}
}
