/*
 * Groups parsed position values into matrices, keyed by each parser's MatrixName. Numeric endpoint
 * values and string field values are kept in two separate dictionaries. ImporterBase later turns
 * each dictionary into one container.
 */
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class Collector
    {
        /// <summary>
        /// Matrix name to numeric values. The keys become the assay id list, and a new Collector
        /// per run starts this empty.
        /// </summary>
        internal Dictionary<string, MatrixData<double>> MeasurementData { get; } = new Dictionary<string, MatrixData<double>>();
        internal Dictionary<string, MatrixData<string>> FieldData { get; } = new Dictionary<string, MatrixData<string>>();

        internal void Collect(EndpointParserBase endpointParser, PositionData<double> data) =>
            GetOrCreateMatrix(MeasurementData, endpointParser).Add(data);

        internal void Collect(FieldParserBase fieldParser, PositionData<string> data) =>
            GetOrCreateMatrix(FieldData, fieldParser).Add(data);

        /// <summary>
        /// Parsers that share a MatrixName append to the same matrix. The first parser to use a
        /// name sets its MatrixType, and later parsers with other types don't change it.
        /// </summary>
        private MatrixData<T> GetOrCreateMatrix<T>(Dictionary<string, MatrixData<T>> matrixSource, ParserBase<T> parser)
        {
            if (matrixSource.ContainsKey(parser.MatrixName))
            {
                return matrixSource[parser.MatrixName];
            }

            MatrixData<T> newMatrixData = new MatrixData<T>(parser.MatrixType);
            matrixSource[parser.MatrixName] = newMatrixData;
            return newMatrixData;
        }
    }
}
