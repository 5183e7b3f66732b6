using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public static partial class GridContentSizeExtensions
    {
        /// <summary>
        /// The content size of the shown matrices (one a data point reference) of a layout width x height: each position is
        /// as wide and high as the widest and highest of the shown 3D matrices' positions (one cell when none is 3D).
        /// </summary>
        public static GridContentSize CreateContentSize<T>(ContainersBase<T> containers, IReadOnlyList<DataPointReference> matrixReferences, int width, int height)
        {
            var matrices = matrixReferences.Select(reference => containers[reference.Container][reference.Matrix]).OfType<Matrix3D<T>>().ToArray();
            return new GridContentSize(
                matrixReferences.Count,
                width,
                height,
                containers.NumPositions,
                matrices.Any() ? matrices.CalcMatricesMaxWidth() : 1,
                matrices.Any() ? matrices.CalcMatricesMaxHeight() : 1);
        }
    }
}
