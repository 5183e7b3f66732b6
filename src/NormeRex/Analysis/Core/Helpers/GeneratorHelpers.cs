/*
 * Holds independent helpers for report generators, covering matrix ordering, invalid-settings
 * text, sample naming, image sizing and element id handling. They share no state except one
 * comparer instance and take everything else from their arguments or the generator context.
 */
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.Helpers
{
    internal static class GeneratorHelpers
	{
		internal static IEnumerable<IMatrixFacade> OrderByIsNumeric(this IEnumerable<IMatrixFacade> matrices)
		{
			// OrderBy is stable and compares only IsField, so matrices whose type is not a field
			// come first and keep their relative order; the descending variant puts fields first.
			return matrices.OrderBy(m => m.Type, IsNumericTypeComparer);
		}

		internal static IEnumerable<IMatrixFacade> OrderByIsNumericDescending(this IEnumerable<IMatrixFacade> matrices)
		{
			return matrices.OrderByDescending(m => m.Type, IsNumericTypeComparer);
		}

		private static MatrixTypeComparer IsNumericTypeComparer { get; } = new MatrixTypeComparer();

		private class MatrixTypeComparer : IComparer<MatrixType>
		{
			public int Compare(MatrixType x, MatrixType y)
			{
				// bool.CompareTo orders false before true, so non-field types sort ahead of field
				// types.
				return x.IsField().CompareTo(y.IsField());
			}
		}

		internal static ITableData CreateInvalidReportSettingsMessage(string reportElementId, string errorMessage)
		{
			// The doubled braces in the text produce literal braces, so the whole two-line message
			// is wrapped in { and }.
			return new TextData
			{
				Color = "Red",
				Text = $"{{The configuration of the report element {reportElementId} is invalid: \"{errorMessage}\"." +
						 Environment.NewLine +
						 $"Please review the settings for this report element or remove it.}}",
				IsItalic = true,
			};
		}

		internal static string GetSampleName(IGeneratorContext generatorContext, SampleInfo sampleInfo, int zContainerIndex)
		{
			return generatorContext.GetLayout().GetSampleName(
				sampleInfo,
				zContainerIndex,
				generatorContext.GetUsePlexContainers(),
				generatorContext.GetUnknownSampleNames());
		}

		internal static ImageSize GetLayoutRendererSize(ReportImageBase reportImage)
		{
			// A missing size falls back to Medium, which gives 616 by 500 px.
			var layoutSize = reportImage.SizeSpecified
				? reportImage.Size
				: LayoutSize.Medium;

			var unit = SizeUnits.px;
			// Height is 500 for every preset; only Custom overrides it, together with the unit.
			float height = 500;
			float width;
			switch (layoutSize)
			{
				case LayoutSize.Large:
					width = 868;
					break;
				case LayoutSize.Medium:
					width = 616;
					break;
				case LayoutSize.Small:
					width = 439;
					break;
				case LayoutSize.Custom:
					// Custom dimensions are cast to float and keep their own units instead of px.
					width = (float)reportImage.SizeCustomWidth;
					height = (float)reportImage.SizeCustomHeight;
					unit = reportImage.SizeCustomUnits;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(layoutSize));
			}

			return new ImageSize(width, height, unit);
		}

		///<summary>Adds the sheet name to any sheet name that is empty and the id prefix to all id's</summary>
		internal static void ApplySheetAndIdToElements(IEnumerable<BaseReportElement> elements, string id, string sheetName)
		{
			var applySheetName = !string.IsNullOrEmpty(sheetName);
			// Only elements of type BaseReportElementWithId are changed. The prefix is applied
			// even when sheetName is empty; for example, id "A_" and element id "Chart1" give
			// "A_Chart1".
			foreach (var element in elements.OfType<BaseReportElementWithId>())
			{
				element.Id = id + element.Id;
				if (applySheetName && string.IsNullOrEmpty(element.SheetName))
				{
					element.SheetName = sheetName;
				}
			}
		}

		internal static string GetTransformContentUniqueId(IGeneratorContext generatorContext, ref int transformContentIndex)
		{
			// Pre-increment means an index of 0 first tries TransformContent1, and the ref
			// parameter hands the last index used back to the caller.
			var uniqueId = "TransformContent" + ++transformContentIndex;
			var reportItemList = generatorContext.GetConfig().Report?.Items;
			if (reportItemList != null)
			{
				// Keeps incrementing until no TransformContentReport has that id. For example, if
				// TransformContent1 and TransformContent2 exist and the index starts at 0, the
				// result is TransformContent3 and the index is left at 3. Without report items,
				// the first candidate is returned unchecked.
				while (reportItemList.OfType<TransformContentReport>().Any(content => content.Id == uniqueId))
				{
					uniqueId = "TransformContent" + ++transformContentIndex;
				}
			}
			return uniqueId;
		}
	}
}
