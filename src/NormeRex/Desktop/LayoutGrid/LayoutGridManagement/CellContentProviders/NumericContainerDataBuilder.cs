/*
 * Builds the data iterators for containers of double values. Each matrix reference is turned into
 * an iterator chosen by that matrix's MatrixType. The matrix name and the type are both looked up
 * at the reference's Matrix index. This means NamesOfMatrices and the matrixTypes list must follow
 * the same order as the containers' matrices. The grid size, style and style provider are
 * inherited from the base class and passed unchanged to every iterator.
 */
using System;
using System.Collections.Generic;
using CastHelpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;

public class NumericContainerDataBuilder : ContainerDataBuilderBase<double>
{
    private readonly IReadOnlyList<MatrixType> _matrixTypes;

    /// <summary>
    /// Rejects a null matrixTypes list with ArgumentNullException; the other arguments are handled
    /// by the base constructor.
    /// </summary>
    public NumericContainerDataBuilder(ContainersBase<double> containers,
                                       IEnumerable<DataPointReference> matrices,
                                       IReadOnlyList<MatrixType> matrixTypes,
                                       GridContentSize gridContentSize,
                                       LayoutGridStyle style,
                                       IStyleProvider styleProvider)
        : base(containers, matrices, gridContentSize, style, styleProvider)
        => _matrixTypes = matrixTypes ?? throw new ArgumentNullException(nameof(matrixTypes));

    private IReadOnlyList<MatrixType> MatrixTypes => _matrixTypes;

    protected override IMatrixDataIterator GetMatrixDataIterator(DataPointReference matrixReference)
    {
        // The "as" cast gives null when the stored matrix is not an IMatrix<double>, and that null
        // is passed on to the chosen iterator.
        var matrix = Containers.GetMatrix(matrixReference) as IMatrix<double>;
        var matrixName = Containers.NamesOfMatrices[matrixReference.Matrix];
        // The same Matrix index serves both lists, so each matrix in the container needs a
        // matching entry in MatrixTypes.
        var matrixType = MatrixTypes[matrixReference.Matrix];                                            
        return GetMatrixDataIterator(matrix, matrixType, matrixName, matrixReference);                                                                 
    }

    private IMatrixDataIterator GetMatrixDataIterator(IMatrix<double> matrix,
                                                      MatrixType matrixType,
                                                      string matrixName,
                                                      DataPointReference matrixReference)
    {                                
        // One MatrixData object bundles the reference, values and name for whichever iterator is
        // selected below.
        var matrixData = new MatrixData<double>(matrixReference, matrix, matrixName);
        switch (matrixType)
        {
            case MatrixType.Endpoint:
            // The dose editor's doses (ParamLayoutControl) hold one value a position, as an endpoint matrix does.
            case MatrixType.Calibration:
                return new EndpointMatrixNumericDataIterator
                    (
                        matrixData,
                        GridContentSize,
                        Style,
                        StyleProvider
                    );
            // Dynamic (the model's Kinetics), fitted and interpreted kinetic results all share one kinetic reader.
            case MatrixType.Kinetics:
            case MatrixType.DynamicFits:
            case MatrixType.KineticInterpretation:
                return new KineticMatrixNumericDataIterator
                    (
                        matrixData,
                        GridContentSize,
                        Style,
                        StyleProvider
                    );
            // Quantitative melting matrices are read by the plain double iterator rather than the
            // endpoint or kinetic one.
            case MatrixType.QuantitativeMelting:
                return new DoubleMatrixDataIterator
                    (
                        matrixData,
                        GridContentSize,
                        Style,
                        StyleProvider
                    );
            // Any MatrixType without a case above throws ArgumentOutOfRangeException. A new matrix
            // type needs its own case here before its matrices can be shown.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
