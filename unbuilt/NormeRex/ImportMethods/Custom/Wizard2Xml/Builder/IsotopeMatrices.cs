/*
 * Groups, under one isotope name, the numeric matrices and the string field-data matrices that
 * Result builds for that isotope. Each matrix is wrapped in MeasurmentMatrix with the name used
 * for labelling and an assay matrix type.
 */
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Builder
{
    internal class IsotopeMatrices
    {
        internal string IsotopeName { get; set; }

        internal List<MeasurmentMatrix<double>> MeasurmentMatrices { get; set; }

        internal List<MeasurmentMatrix<string>> FieldDataMatrices { get; set; }

        internal IsotopeMatrices(string isotopeName)
        {
            IsotopeName = isotopeName;
            MeasurmentMatrices = new List<MeasurmentMatrix<double>>();
            FieldDataMatrices = new List<MeasurmentMatrix<string>>();
        }

        internal class MeasurmentMatrix<T>
        {
            internal string Name          { get; set; }
            internal IMatrix<T> Matrix    { get; set; }
            internal assayMatrixType Type { get; set; }

            /// <summary>
            /// When no type is passed, Type holds default(assayMatrixType); Result relies on this
            /// for per-isotope numeric matrices.
            /// </summary>
            internal MeasurmentMatrix(string name, IMatrix<T> matrix, assayMatrixType type=default(assayMatrixType))
            {
                Name = name;
                Matrix = matrix;
                Type = type;
            }
        }
    }
}
