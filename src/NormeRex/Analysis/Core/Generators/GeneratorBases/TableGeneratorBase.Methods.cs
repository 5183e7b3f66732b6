/*
 * Copies a thumb-plot item's settings onto report table data and picks the matrices a table
 * covers. Each setting is taken from the item only when its Specified flag is set. Otherwise
 * auto-scale bounds fall back to Scale for X and Percentile for Y and Z, fixed bounds fall back to
 * null, and sizes fall back to defaults or are clamped. Matrices come from the generator context.
 * They are filtered first by type, then by the subclass's criteria, and are ordered by type
 * according to position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

#nullable enable
namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
	partial class TableGeneratorBase
	{
		protected void ApplyThumbPlotSettings(Data.Report.ThumbPlotTableData tableData)
		{
			tableData.ThumbAutoScaleMaxX = ToTableScale(ThumbPlotItem.ThumbAutoScaleMaxXSpecified
				? ThumbPlotItem.ThumbAutoScaleMaxX
				: ThumbAutoScaleType.Scale);

			tableData.ThumbAutoScaleMaxY = ToTableScale(ThumbPlotItem.ThumbAutoScaleMaxYSpecified
				? ThumbPlotItem.ThumbAutoScaleMaxY
				: ThumbAutoScaleType.Percentile);

			tableData.ThumbAutoScaleMaxZ = ToTableScale(ThumbPlotItem.ThumbAutoScaleMaxZSpecified
				? ThumbPlotItem.ThumbAutoScaleMaxZ
				: ThumbAutoScaleType.Percentile);

			tableData.ThumbAutoScaleMinX = ToTableScale(ThumbPlotItem.ThumbAutoScaleMinXSpecified
				? ThumbPlotItem.ThumbAutoScaleMinX
				: ThumbAutoScaleType.Scale);

			tableData.ThumbAutoScaleMinY = ToTableScale(ThumbPlotItem.ThumbAutoScaleMinYSpecified
				? ThumbPlotItem.ThumbAutoScaleMinY
				: ThumbAutoScaleType.Percentile);

			tableData.ThumbAutoScaleMinZ = ToTableScale(ThumbPlotItem.ThumbAutoScaleMinZSpecified
				? ThumbPlotItem.ThumbAutoScaleMinZ
				: ThumbAutoScaleType.Percentile);

			tableData.ThumbScaleMaxX = ThumbPlotItem.ThumbScaleMaxXSpecified
				? ThumbPlotItem.ThumbScaleMaxX
				: null;

			tableData.ThumbScaleMaxY = ThumbPlotItem.ThumbScaleMaxYSpecified
				? ThumbPlotItem.ThumbScaleMaxY
				: null;

			tableData.ThumbScaleMaxZ = ThumbPlotItem.ThumbScaleMaxZSpecified
				? ThumbPlotItem.ThumbScaleMaxZ
				: null;

			tableData.ThumbScaleMinX = ThumbPlotItem.ThumbScaleMinXSpecified
				? ThumbPlotItem.ThumbScaleMinX
				: null;

			tableData.ThumbScaleMinY = ThumbPlotItem.ThumbScaleMinYSpecified
				? ThumbPlotItem.ThumbScaleMinY
				: null;

			tableData.ThumbScaleMinZ = ThumbPlotItem.ThumbScaleMinZSpecified
				? ThumbPlotItem.ThumbScaleMinZ
				: null;

			// An unspecified or too-small height takes the default rather than the minimum. For
			// example, 10 gives 40, 500 gives 450 and 300 stays 300.
			if ((ThumbPlotItem.ThumbPlotHeightSpecified == false) || (ThumbPlotItem.ThumbPlotHeight < MinPlotHeight))
			{
				tableData.ThumbPlotHeight = DefaultPlotHeight;
			}
			else if (ThumbPlotItem.ThumbPlotHeight > MaxPlotHeight)
			{
				tableData.ThumbPlotHeight = MaxPlotHeight;
			}
			else
			{
				tableData.ThumbPlotHeight = ThumbPlotItem.ThumbPlotHeight;
			}

			// The same rule applies to width: 10 gives 40, 2000 gives 1600 and 800 stays 800.
			if ((ThumbPlotItem.ThumbPlotWidthSpecified == false) || (ThumbPlotItem.ThumbPlotWidth < MinPlotWidth))
			{
				tableData.ThumbPlotWidth = DefaultPlotWidth;
			}
			else if (ThumbPlotItem.ThumbPlotWidth > MaxPlotWidth)
			{
				tableData.ThumbPlotWidth = MaxPlotWidth;
			}
			else
			{
				tableData.ThumbPlotWidth = ThumbPlotItem.ThumbPlotWidth;
			}
		}

		/// <summary>
		/// The item's auto-scale setting as the report table's setting of the same name.
		/// </summary>
		private static ThumbAutoScale ToTableScale(ThumbAutoScaleType scale)
		{
			// Every value other than Percentile maps to Scale.
			return scale == ThumbAutoScaleType.Percentile ? ThumbAutoScale.Percentile : ThumbAutoScale.Scale;
		}

		protected IReadOnlyList<IMatrixFacade> GetMatricesForTable(FieldDataRelativePosition position)
		{
			IEnumerable<IMatrixFacade> matrices = EnumIncludedMatrices();

			// After sorts matrices by type in ascending order, and any other position sorts them
			// in descending order.
			matrices = position == FieldDataRelativePosition.After
				? ReportHelpers.OrderByMatrixType(matrices)
				: ReportHelpers.OrderByMatrixTypeDescending(matrices);

			// Materialising runs the lazy filter here, so callers get a fixed list rather than a
			// query that re-reads the context.
			return matrices.ToList();
		}

		protected bool CsvContains(string? csv, string value)
		{
			// A null list counts as containing every value, so an unset filter includes
			// everything.
			if (csv is null)
			{
				return true;
			}

			IEnumerable<string> strings = Data.CsvFormatter.ReadCsvToStrings(csv, CultureHolder.Culture);
			// The match is an exact string comparison against each parsed entry.
			return strings.Contains(value);
		}

		/// <summary>
		/// Iteration is lazy. The type check runs first, so the subclass's IsMatrixIncluded only
		/// ever sees matrices of an accepted type.
		/// </summary>
		private IEnumerable<IMatrixFacade> EnumIncludedMatrices()
		{
			// exclude matrices not matching the item's matrix type
			// include matrices meeting the matrix item's criteria

			foreach (IMatrixFacade matrix in GeneratorContext.GetMatrices())
			{
				if (IsMatrixTypeIncluded(matrix) == false)
				{
					continue;
				}

				if (IsMatrixIncluded(matrix) == false)
				{
					continue;
				}

				yield return matrix;
			}
		}

		protected bool HasContent(IMatrixFacade matrix)
		{
			MatrixReportContents contents = matrix.GetSettings().ReportContents;

			// Exclusion for the current ZContainerNum wins before emptiness is considered.
			if (matrix.IsExcluded(ZContainerNum))
			{
				return false;
			}

			if (ExcludeEmpty(contents) && IsMatrixEmpty(matrix))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Subclasses may override this to widen or narrow the accepted types; the default accepts
		/// only Field and Saam.
		/// </summary>
		protected virtual bool IsMatrixTypeIncluded(IMatrixFacade matrix)
		{
			return matrix.Type switch
			{
				MatrixType.Field => true,
				MatrixType.Saam => true,
				_ => false,
			};
		}

		protected bool ExcludeEmpty(MatrixReportContents contents)
		{
			// When the setting is absent, empty matrices are excluded by default.
			return contents.ExcludeIfEmptySpecified
				? contents.ExcludeIfEmpty
				: true;
		}

		protected bool IsMatrixEmpty(IMatrixFacade matrix)
		{
			// Only field matrices are checked against the field containers. Any other type, such
			// as Saam, is never treated as empty here.
			return matrix.Type.IsField()
				? GeneratorContext.GetFieldContainers().IsMatrixEmpty(matrix.ZIndex)
				: false;
		}
	}
}
