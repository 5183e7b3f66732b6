/*
 * Organises the measurement matrices found in an EnSight import. MatrixResults pairs one snippet
 * with its iteration results. OperationData holds the operation type and its snippets, and answers
 * two questions per matrix: whether it is primary, and which XML nodes belong to it.
 * SupportedMeasurementsEx sorts snippets into numeric and field sets, builds an assayMatrix
 * description for each reportable snippet, and wraps those descriptions in a
 * SupportedMeasurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using log4net;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    internal class MatrixResults {
        public MatrixSnippet Snippet { get; }
        public IEnumerable<IterationResult> Results { get; }

        public MatrixResults(
            MatrixSnippet snippet,
            IEnumerable<IterationResult> results
            ) {
            Snippet = snippet;
            Results = results;
        }
    }

    internal class OperationData {
        public OperationData(
            OperationType type,
            List<MatrixSnippet> snippets
            ) {
            Type = type;
            Snippets = snippets;
        }

        public OperationType Type { get; }
        public List<MatrixSnippet> Snippets { get; }
        /// <summary>
        /// Only the LabelFree type makes a distinction, where the matrix at index 0 is the sole
        /// primary one. Every other type treats all matrices as primary.
        /// </summary>
        public bool GetOperationTypeNodeIsPrimary(int matrixIndex) {
            switch (Type) {
                case OperationType.LabelFree:
                    return matrixIndex == 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Imaging keeps nodes whose AnalysisParameter equals the snippet name.
        /// TimeResolvedFluorescence compares trfwindowindex against the 1-based position, so
        /// matrixIndex 0 matches "1". Any other type accepts every node. A node missing the
        /// attribute yields null and is rejected whenever the compared value is non-null.
        /// </summary>
        public Func<XmlNode, bool> GetOperationTypeNodeFilter(MatrixSnippet snippet, int matrixIndex) {

            switch (Type) {
                case OperationType.Imaging:
                    return (node) => node.Attributes?["AnalysisParameter"]?.Value == snippet.Name;
                case OperationType.TimeResolvedFluorescence:
                    return (node) => node.Attributes?["trfwindowindex"]?.Value == $"{matrixIndex + 1}";
                default:
                    return (node) => true;
            }
        }
    }

    /// <summary>
    /// Collects information about supported measurements.
    /// </summary>
    internal class SupportedMeasurementsEx {
        public int NumPlates { get; }
        public int Width { get; }
        public int Height { get; }
        public MatrixSnippet[] AllSnippets { get; }
        public MatrixSnippet[] NumericSnippets { get; }
        public MatrixSnippet[] FieldSnippets { get; }
        /// <summary>
        /// Filled once in the constructor in input order, with one entry per numeric snippet and
        /// one per heatmap field snippet. It is exposed only through ToSupportedMeasurements.
        /// </summary>
        readonly assayMatrix[] _allMatrices;

        public SupportedMeasurementsEx(IEnumerable<MatrixSnippet> matrices, int width, int height, int numPlates) {
            // A null sequence throws, while an empty one produces empty arrays and no matrices.
            if (matrices == null) {
                throw new ArgumentNullException(nameof(matrices));
            }

            var allSnippets = new List<MatrixSnippet>();
            var numericSnippets = new List<MatrixSnippet>();
            var fieldSnippets = new List<MatrixSnippet>();
            var allMatricesTemp = new List<assayMatrix>();

            foreach (var snippet in matrices) {
                allSnippets.Add(snippet);
                // A calculation name, when present, prefixes the display name: calculation "Ratio"
                // and name "Em1" give "Ratio - Em1", otherwise just "Em1".
                var name = $"{(string.IsNullOrEmpty(snippet.CalculationName) ? "" : $"{snippet.CalculationName} - ")}{snippet.Name}";
                if (snippet.IsFieldData) {
                    fieldSnippets.Add(snippet);
                    // A field snippet yields a matrix only when its type is heatmap, and that
                    // matrix is registered as colormetric without an Id. Other field snippets
                    // appear only in FieldSnippets.
                    if (snippet.ReadingParameters.Type == assayMatrixType.heatmap) {
                        allMatricesTemp.Add(new assayMatrix {
                            Name = name,
                            Type = assayMatrixType.colormetric
                        });
                    }
                } else {
                    numericSnippets.Add(snippet);
                    // The name serves as both Id and Name. XAxisType is always Time, but it is
                    // flagged as specified only for kinetic matrices.
                    allMatricesTemp.Add(new assayMatrix {
                        Id = name,
                        Name = name,
                        Type = snippet.ReadingParameters.Type,
                        XAxisTypeSpecified = snippet.ReadingParameters.Type == assayMatrixType.kinetic,
                        XAxisType = assayMatrixXAxisType.Time
                    });
                }
            }

            _allMatrices = allMatricesTemp.ToArray();
            AllSnippets = allSnippets.ToArray();
            NumericSnippets = numericSnippets.ToArray();
            FieldSnippets = fieldSnippets.ToArray();
            NumPlates = numPlates;
            Width = width;
            Height = height;
        }

        public SupportedMeasurements ToSupportedMeasurements() {
            // Width and height pass through unchanged, and NumPlates is not forwarded.
            return new SupportedMeasurements(_allMatrices, Width, Height, false, false);
        }
    }
}
