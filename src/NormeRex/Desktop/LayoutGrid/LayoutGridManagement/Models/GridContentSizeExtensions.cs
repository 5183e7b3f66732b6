/*
 * Extension helpers that return the largest PositionWidth or PositionHeight found across a
 * sequence of Matrix3D values.
 */
using System.Linq;
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Common;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public static partial class GridContentSizeExtensions
    {
        public static int CalcMatricesMaxWidth<T>(this IEnumerable<Matrix3D<T>> matrices)
        {
            var matricesWidths = matrices.Select(c => c.PositionWidth);
            // Any() guards Max(), which throws on an empty sequence, so no matrices gives 0, while
            // widths 3, 7 and 5 give 7.
            return matricesWidths.Any() ? matricesWidths.Max() : 0;
        }

        public static int CalcMatricesMaxHeight<T>(this IEnumerable<Matrix3D<T>> matrices)
        {
            var matricesHeights = matrices.Select(c => c.PositionHeight);
            // Same guard as the width helper: an empty sequence gives 0.
            return matricesHeights.Any() ? matricesHeights.Max() : 0;
        }
    }
}
