/*
 * Holds shared helpers for report generation. They order matrices so that field matrices come
 * first or last, build a red error text element for a report element with a bad configuration, and
 * map a layout size to image dimensions. They also prefix element ids and fill in missing sheet
 * names, and generate a transform content id that no existing report item uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;

namespace Charting
{
    internal static class ReportHelpers
    {
        #region Matrix Sorting Extensions

        /// <summary>
        /// One comparer instance is shared by both sorting extensions. It holds no state, so
        /// reusing it across calls has no side effects.
        /// </summary>
        private static readonly MatrixFieldComparer comparer = new MatrixFieldComparer();

        private static MatrixFieldComparer IsNumericTypeComparer
        {
            get { return comparer; }
        }

        private class MatrixFieldComparer : IComparer<MatrixType>
        {
            public int Compare(MatrixType x, MatrixType y)
            {
                // Comparing booleans puts false before true, so non-field matrices sort ahead of
                // field matrices. Because OrderBy is stable, matrices keep their input order
                // within each group.
                var xBool = x.IsField();
                return xBool.CompareTo(y.IsField());
            }
        }

        /// <summary>
        /// Sorts matrices that are not fields first, then fields
        /// </summary>
        internal static IEnumerable<IMatrixFacade> OrderByMatrixType(this IEnumerable<IMatrixFacade> matrices)
        {
            return matrices.OrderBy(e => e.Type, IsNumericTypeComparer);
        }

        /// <summary>
        /// Sorts field matrices first, then the others
        /// </summary>
        internal static IEnumerable<IMatrixFacade> OrderByMatrixTypeDescending(this IEnumerable<IMatrixFacade> matrices)
        {
            return matrices.OrderByDescending(e => e.Type, IsNumericTypeComparer);
        }

        #endregion Matrix Sorting Extensions


        #region Helpers

        /// <summary>
        /// Returns a red italic text element rather than throwing. The message is wrapped in braces
        /// and embeds the element name and the quoted error text, followed by a new line and a hint
        /// to review or remove the element.
        /// </summary>
        internal static ITableData CreateInvalidConfigElement(string elementName, string errorMessage)
        {
            var text = new TextData
            {
                Color = "Red",
                Text = "{The configuration of the report element " + elementName + " is invalid: \"" + errorMessage +
                        "\"." + Environment.NewLine + "Please review the settings for this report element or remove it.}",
                IsItalic = true
            };
            return text;
        }

        /// <summary>
        /// Gets a sample name for the given sample
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sampleInfo"></param>
        /// <param name="plexNumber">Zero based plex number. Zero for non plex containers.</param>
        internal static string GetSampleName(IGeneratorContext context, SampleInfo sampleInfo,
            int plexNumber)
        {
            return context.GetLayout().GetSampleName(sampleInfo, plexNumber,
                context.GetUsePlexContainers(),
                context.GetUnknownSampleNames());
        }

        internal static ImageSize GetImageSize(ReportImageBase img)
        {
            // If no size is specified, the image falls back to Medium, which gives 616 by 500 in
            // the default units.
            var layoutSize = img.SizeSpecified ? img.Size : LayoutSize.Medium;
            var units = default(SizeUnits);
            // The preset sizes vary only the width and keep a height of 500. Only Custom takes its
            // width, height and units from the image itself.
            float width, height = 500;
            switch (layoutSize)
            {
                case LayoutSize.Large:
                    width = 868f;
                    break;
                case LayoutSize.Medium:
                    width = 616f;
                    break;
                case LayoutSize.Small:
                    width = 439f;
                    break;
                case LayoutSize.Custom:
                    width = (float)img.SizeCustomWidth;
                    height = (float)img.SizeCustomHeight;
                    units = img.SizeCustomUnits;
                    break;
                default:
                    // Any enum value outside the four handled sizes throws instead of returning a
                    // size.
                    throw new ArgumentOutOfRangeException("layoutSize");
            }

            return new ImageSize(width, height, units);
        }

        internal static void ApplyIdPrefix(IEnumerable<BaseReportElement> childElements, string randString,
            string sheetName)
        {
            var hasSheetName = !string.IsNullOrEmpty(sheetName);
            // Only elements that carry an id are changed, and every other element is skipped.
            foreach (BaseReportElementWithId elem in childElements.OfType<BaseReportElementWithId>())
            {
                // The prefix is prepended, so prefix "ab" and id "Chart1" give "abChart1". Calling
                // this twice on the same elements adds the prefix twice.
                elem.Id = String.Format("{0}{1}", randString, elem.Id);
                // A sheet name that is already set is kept, and the given name only fills in empty
                // ones.
                if (hasSheetName && string.IsNullOrEmpty(elem.SheetName))
                {
                    elem.SheetName = sheetName;
                }
            }
        }

        /// <summary>
        /// Get a report item data model id for a new transform group
        /// </summary>
        internal static string GenerateTransformContentId(IGeneratorContext context, ref int id)
        {
            // The counter is incremented before use, so id 2 yields "TransformContent3". Through
            // ref, the caller keeps the last number that was used.
            var transformDataId = "TransformContent" + ++id;
            var items = context.GetConfig().Report?.Items;
            if (items != null)
            {
                // The loop keeps incrementing while an existing transform content report has the
                // same id, so if "TransformContent3" is taken the result becomes
                // "TransformContent4". If the report or its items are null, no check is made.
                while (context.GetConfig().Report.Items.OfType<TransformContentReport>().Any(q => q.Id == transformDataId))
                {
                    transformDataId = "TransformContent" + ++id;
                }
            }
            return transformDataId;
        }

        #endregion Helpers
    }
}
