/*
 * Resolves a transform's input and output matrix ids to matrix facades once, through the matrix
 * collection, and keeps them in the transform's order. The first input and first output matrices
 * serve as "the" input and output matrix. Values are formatted with the numerical formatting of
 * the first matrix on either side, or with none.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public class TransformMatrixData
    {
        private readonly Transform _transform;
        private readonly IMatrixCollection _matrixCollection;
        private readonly IReadOnlyList<IMatrixFacade> _inputMatrices;
        private readonly IReadOnlyList<IMatrixFacade> _outputMatrices;

        public TransformMatrixData(Transform transform, IMatrixCollection matrixCollection)
        {
            _transform = transform;
            _matrixCollection = matrixCollection;
            // ToArray runs the id lookups here, once, so later reads of the lists never query the
            // collection again.
            _inputMatrices = GetMatrices(transform.Matrices.Input.Select(m => m.Id)).ToArray();
            _outputMatrices = GetMatrices(transform.Matrices.Output.Select(m => m.Id)).ToArray();
        }

        private Transform Transform => _transform;

        private IMatrixCollection MatrixCollection => _matrixCollection;

        /// <summary>
        /// Goes through InputMatrix, so it throws when the transform has no input matrices.
        /// </summary>
        public bool IsInputMatrixFieldType => InputMatrix.Type.IsField();

        public IReadOnlyList<IMatrixFacade> InputMatrices => _inputMatrices;

        /// <summary>
        /// Indexes element 0 directly and throws on an empty list, unlike the formatting methods,
        /// which guard against that.
        /// </summary>
        public IMatrixFacade InputMatrix => InputMatrices[0];

        public IReadOnlyList<IMatrixFacade> OutputMatrices => _outputMatrices;

        public IMatrixFacade OutputMatrix => OutputMatrices[0];

        public string FormatValueAsInputMatrix(double value, string units = "")
        {
            // With no input matrices, or a null first one, a null formatting is passed, which
            // gives the same result as FormatValueAsDefault.
            return NormeRex.Data.DoubleFormatting.Format(value, InputMatrices.Count > 0 ? InputMatrices[0]?.NumericalFormatting : null, units);
        }

        public string FormatValueAsOutputMatrix(double value, string units = "")
        {
            return NormeRex.Data.DoubleFormatting.Format(value, OutputMatrices.Count > 0 ? OutputMatrices[0]?.NumericalFormatting : null, units);
        }

        public string FormatValueAsDefault(double value, string units = "")
        {
            // The cast picks the Format overload that takes a NumericalFormatting for the null
            // argument.
            return NormeRex.Data.DoubleFormatting.Format(value, (NormeRex.Data.Xml.NumericalFormatting)null, units);
        }

        private IEnumerable<IMatrixFacade> GetMatrices(IEnumerable<string> matrixIds)
        {
            return matrixIds.Select(matrixId => MatrixCollection[matrixId]);
        }
    }
}
