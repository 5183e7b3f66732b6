/*
 * Adapts the generic container data builder to string matrices by supplying, for each matrix
 * reference, an iterator over that matrix's string data, its name, and the builder's shared size
 * and style settings.
 */
using System.Collections.Generic;
using System.Windows.Media;
using NormeRex.Common;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    public class StringContainerDataBuilder : ContainerDataBuilderBase<string>
    {
        public StringContainerDataBuilder(ContainersBase<string> containers, IEnumerable<DataPointReference> matriceses, GridContentSize gridContentSize, LayoutGridStyle style, IStyleProvider styleProvider)
            : base(containers, matriceses, gridContentSize, style, styleProvider)
        {
        }

        protected override IMatrixDataIterator GetMatrixDataIterator(DataPointReference matrixReference)
        {
            // The "as" cast gives null instead of throwing when the referenced matrix is not a
            // string matrix, and that null is passed on into MatrixData.
            var matrix = Containers.GetMatrix(matrixReference) as IMatrix<string>;
            var matrixName = Containers.NamesOfMatrices[matrixReference.Matrix];
            // Size, style and style provider come from the base builder, so every iterator this
            // builder creates shares the same layout settings.
            return new StringMatrixDataIterator(new MatrixData<string>(matrixReference, matrix, matrixName), GridContentSize, Style, StyleProvider);
        }
    }
}
