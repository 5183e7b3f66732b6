using System;
using System.IO;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal static partial class ReportHelpers
    {
        /// <summary>
        /// The first row below the element set written so far on the sheet.
        /// </summary>
        internal static int NextFreeRow(SheetLayoutState state)
        {
            return Math.Max(state.CurrentCellRow, state.LastElementStartRow + state.CurrentElementSetHeight);
        }

        /// <summary>
        /// Moves the layout below the elements written so far, unless the element floats beside the last one
        /// (its row is then the last element's start row).
        /// </summary>
        internal static void MoveToNextCell(BaseReportElementWithId element, SheetLayoutState state)
        {
            if (element.Float)
            {
                state.CurrentCellRow = state.LastElementStartRow;
                return;
            }

            state.CurrentCellRow = NextFreeRow(state);
        }

        /// <summary>
        /// Resolves the image's sources before it is loaded: a source found beside the report file is given as
        /// its full path.
        /// </summary>
        internal static void HandleMacros(ReportImage image, string reportPath)
        {
            image.BuildFileName(reportPath);
        }
    }

    internal static class ReportImageExtensions
    {
        /// <summary>
        /// Gives each image source (bitmap, vector, plain) that is not found as it is, but is found relative to the
        /// report file's folder, as that full path. Sources found nowhere are left as they are.
        /// </summary>
        internal static void BuildFileName(this ReportImage image, string reportPath)
        {
            image.Source = FullPath(image.Source, reportPath);
            image.SourceBitmap = FullPath(image.SourceBitmap, reportPath);
            image.SourceVector = FullPath(image.SourceVector, reportPath);
        }

        private static string FullPath(string source, string reportPath)
        {
            if (string.IsNullOrEmpty(source) || File.Exists(source) || string.IsNullOrEmpty(reportPath))
                return source;
            var path = Path.Combine(Path.GetDirectoryName(reportPath) ?? string.Empty, source);
            return File.Exists(path) ? Path.GetFullPath(path) : source;
        }
    }
}
