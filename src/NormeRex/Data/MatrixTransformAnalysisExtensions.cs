/*
 * Extension methods that read and edit a matrix-transform analysis configuration. They convert raw
 * matrix types, list the raw matrices followed by each transform's output matrix with its numeric
 * formatting, and look transforms up or replace them by a 1-based index. They also enumerate the
 * report content that is switched on, build table-row text by evaluating report label rules, and
 * build default per-container dose matrices from a plate layout. To get the full matrix list,
 * GetRawMatrices is called first and its array is passed to GetAllMatrices, because that method
 * pairs the array with the config's Raw entries by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;

namespace NormeRex.Data
{
    public static class MatrixTransformAnalysisExtensions
    {
        /// <summary>
        /// Used by ExpandEvaluationLabels: a null or whitespace return means the condition was
        /// evaluated, and its numeric value comes back through result; any other returned string
        /// makes the rule be skipped.
        /// </summary>
        public delegate string EvaluateSafeDelegate(string condition, out double result);

        /// <summary>
        /// Looked up by GetRuleLabelSymbol, so a rule symbol other than these three keys throws
        /// KeyNotFoundException there.
        /// </summary>
        private static readonly Dictionary<int, StockImageType> StockImageTypes =
            new Dictionary<int, StockImageType>
            {
                {1, StockImageType.Tick16},
                {2, StockImageType.Cross16},
                {3, StockImageType.Question16}
            };

        /// <summary>
        /// Helper function to convert a raw matrix type to assay matrix type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static MatrixType ToAssayMatrixType(this RawMatrixType type)
        {
            // Each supported raw type maps to the matrix type of the same name; any value not
            // listed falls through to the exception below.
            switch (type)
            {
                case RawMatrixType.Endpoint:
                    return MatrixType.Endpoint;
                case RawMatrixType.Kinetics:
                    return MatrixType.Kinetics;
                case RawMatrixType.Spectral:
                    return MatrixType.Spectral;
                case RawMatrixType.ZFocusScan:
                    return MatrixType.ZFocusScan;
                case RawMatrixType.Scan:
                    return MatrixType.Scan;
                case RawMatrixType.Field:
                    return MatrixType.Field;
            }
            throw new NotSupportedException(string.Format("Matrix {0} is not supported.", type));
        }

        /// <summary>
        /// Helper function to convert a raw matrix field type to assay matrix field type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static MatrixFieldType ToAssayMatrixFieldType(this RawMatrixFieldType type)
        {
            // Only String and Numeric map; any other value throws.
            switch (type)
            {
                case RawMatrixFieldType.String:
                    return MatrixFieldType.String;
                case RawMatrixFieldType.Numeric:
                    return MatrixFieldType.Numeric;
            }
            throw new NotSupportedException(string.Format("Matrix {0} is not supported.", type));
        }

        public static string GetMatrixName(this MatrixTransformAnalysis model, string id)
        {
            // Raw matrices are searched before calculated ones, so a raw id hides a transform
            // output with the same id. The match is ordinal and case-sensitive, and an empty
            // string comes back when neither list has the id.
            var matrix = model.Raw.FirstOrDefault(x => string.Equals(x.Id, id));
            if (matrix != null)
                return matrix.Name;
            var calcMatrix = model.GetCalcMatrices().FirstOrDefault(x => string.Equals(x.Id, id));
            return calcMatrix == null ? string.Empty : calcMatrix.Name;
        }

        public static List<OutputMatrix> GetCalcMatrices(this MatrixTransformAnalysis model)
        {
            // Flattens every transform's output matrices in transform order; with no Transforms
            // element the list is empty.
            var result = new List<OutputMatrix>();
            var transform = model.Transforms?.Transform;
            if (transform != null)
            {
                var outputs = transform.SelectMany(t => t.Matrices.Output);
                result.AddRange(outputs);
            }
            return result;
        }

        /// <summary>
        /// Create an output matrix based on a transform.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="assayMatrices"></param>
        /// <returns></returns>
        public static Matrix GetOutputAssayMatrix(this Transform transform, List<Matrix> assayMatrices)
        {
            // The source is the first input matrix. When exactly one matrix is available, it is
            // used whatever its id; for example, with available [A] and input id "B", A is still
            // the source.
            var inputMatrixId = transform.Matrices.Input[0].Id;
            var matrix = assayMatrices.Count == 1
                   ? assayMatrices.First()
                   : assayMatrices.FirstOrDefault(c => c.Id == inputMatrixId);
            var assayMatrix = transform.Matrices.Output[0];
            // A null result is skipped by GetAllMatrices, so a transform whose source cannot be
            // found adds no matrix.
            if (matrix == null || assayMatrix == null) return null;

            // The type comes from the first output type for the transform's class. A Kinetics
            // result from a Spectral or ZFocusScan source keeps the source's type instead, so a
            // Spectral source under a Kinetics class stays Spectral.
            var outputMatrixTypes = TransformRelevance.GetOutputMatrixTypes(transform.ClassName);
            var matrixType = (matrix.Type == MatrixType.Spectral && outputMatrixTypes[0] == MatrixType.Kinetics)
                ? MatrixType.Spectral
                : outputMatrixTypes[0];

            matrixType = (matrix.Type == MatrixType.ZFocusScan && outputMatrixTypes[0] == MatrixType.Kinetics)
                ? MatrixType.ZFocusScan
                : matrixType;

            // The name falls back to the id. XAxisTypeSpecified stays set only when the type is
            // unchanged, so an Endpoint source turned Kinetics carries XAxisType with the flag
            // cleared.
            return new Matrix
            {
                Id = assayMatrix.Id,
                Name = assayMatrix.Name ?? assayMatrix.Id,
                NumericalFormatting = matrix.NumericalFormatting,
                Type = matrixType,
                XAxisType = matrix.XAxisType,
                XAxisTypeSpecified = matrix.Type == matrixType && matrix.XAxisTypeSpecified,
                XAxisUnits = matrix.XAxisUnits,
            };
        }

        // Returns raw matrices from the config file or an empty array if there are no raw matrices
        public static Matrix[] GetRawMatrices(this MatrixTransformAnalysis config)
        {
            // The length is zero when the config or its Raw list is null, so callers get an empty
            // array rather than null.
            var matrices = new Matrix[config?.Raw?.Length ?? 0];

            if (config?.Raw == null) return matrices;

            for (var i = 0; i < matrices.Length; i++)
            {
                var id = config.Raw[i].Id;
                // Name starts as the id. FieldType is cast by underlying value rather than mapped
                // through ToAssayMatrixFieldType.
                matrices[i] = new Matrix
                {
                    Id = id,
                    Name = id,
                    Type = config.Raw[i].Type.ToAssayMatrixType(),
                    FieldType = (MatrixFieldType)config.Raw[i].FieldType
                };
            }
            return matrices;
        }

        /// <summary>
        /// Returns a list of all matrices in a config file.
        /// </summary>
        /// <param name="matrixTransformAnalysis"></param>
        /// <param name="rawMatrices"></param>
        /// <param name="includeStringFieldMatrices">Flag indicates whether the method should include string field matrices or not</param>
        /// <returns></returns>
        public static List<Matrix> GetAllMatrices(
            this MatrixTransformAnalysis matrixTransformAnalysis,
            Matrix[] rawMatrices,
            bool includeStringFieldMatrices = false)
        {
            // Raw matrices that pass the filter come first. Each transform's output is then
            // appended in transform order. Because the list grows as it goes, a later transform
            // can take an earlier transform's output as its input.
            var availableMatrices = matrixTransformAnalysis.FilterAvailableMatricesFromMatrixTransformConfig(rawMatrices, includeStringFieldMatrices);

            var transforms = matrixTransformAnalysis.Transforms?.Transform;
            if (transforms != null)
            {
                foreach (var transform in transforms)
                {
                    var outputMatrix = GetOutputAssayMatrix(transform, availableMatrices);
                    if (outputMatrix != null)
                        availableMatrices.Add(outputMatrix);
                }
            }

            // Apply numerical formatting settings from the RAW and CALCULATED matrix
            foreach (var matrix in availableMatrices)
            {
                // This replaces any formatting copied earlier, including the source formatting set
                // in GetOutputAssayMatrix. A matrix with no entry in the config's Matrices list
                // gets six significant figures.
                var matrixFormatSettings = matrixTransformAnalysis.Matrices.FirstOrDefault(m => m.Id.Equals(matrix.Id));
                matrix.NumericalFormatting = matrixFormatSettings?.NumericalFormatting?.Convert() ?? CreateDefaultRepresentationOfNumericalFormat();
            }

            return availableMatrices;
        }

        /// <summary>
        /// Filters the matrices from the Matrix Transform config to only include the ones we should list in
        /// the dropdown to define what is charted in the Dose Response page
        /// </summary>
        /// <returns></returns>
        private static List<Matrix> FilterAvailableMatricesFromMatrixTransformConfig(
            this MatrixTransformAnalysis matrixTransformAnalysis,
            Matrix[] matrices,
            bool includeStringFieldMatrices = false)
        {
            // Entry i of matrices is paired with Raw[i] for its id, so the array must run parallel
            // to the config's Raw list, as the one from GetRawMatrices does.
            if (matrices == null)
                throw new ArgumentNullException("matrices");

            var availableMatrices = new List<Matrix>();

            for (var i = 0; i < matrices.Length; i++)
            {
                var matrix = matrices[i];
                // Non-field matrices and numeric field matrices are always kept; string field
                // matrices are kept only when the flag is set.
                if (!matrix.IsField() || matrix.FieldType == MatrixFieldType.Numeric || includeStringFieldMatrices)
                {
                    // Each matrix kept is a new copy, so GetAllMatrices can change formatting
                    // later without touching the caller's array.
                    var newAssayMatrix = new Matrix
                    {
                        Type = matrix.Type,
                        Id = matrixTransformAnalysis.Raw[i].Id,
                        Name = matrix.Name,
                        XAxisType = matrix.XAxisType,
                        XAxisTypeSpecified = matrix.XAxisTypeSpecified,
                        NumericalFormatting = matrix.NumericalFormatting,
                        FieldType = matrix.FieldType,
                        XAxisUnits = matrix.XAxisUnits,
                        XAxisTitle = matrix.XAxisTitle,
                        YAxisTitle = matrix.YAxisTitle
                    };

                    if (string.IsNullOrWhiteSpace(newAssayMatrix.Name))
                    {
                        newAssayMatrix.Name = newAssayMatrix.Id;
                    }

                    availableMatrices.Add(newAssayMatrix);
                }
            }

            return availableMatrices;
        }

        /// <summary>
        /// Helper function to get the plate symbol from transform rule.
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static StockImageType? GetRuleLabelSymbol(this Rule rule)
        {
            // No symbol when none is specified or it is zero; otherwise the value indexes
            // StockImageTypes.
            if (!rule.SymbolSpecified || rule.Symbol == 0) return null;
            return StockImageTypes[(int)rule.Symbol];
        }

        /// <summary>
        /// Enumerate the elements of the IncludedReportContent element that
        /// are a.) a report content type and b.) are to be included.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<TransformContentReportContent> EnumerateIncludedReportContentItems(
            this MatrixTransformAnalysis mta)
        {
            // A null Report or Items ends the chain as null and yields an empty sequence. A report
            // element is walked only if it is included, and only its included content items come
            // out. Null Content counts as empty.
            return mta.Report?.Items?
                       .OfType<TransformContentReport>()
                       .Where(e => e.Include)
                       .SelectMany(e => e.Content ?? Enumerable.Empty<TransformContentReportContent>())
                       .Where(e => e.Include)
                   ?? Enumerable.Empty<TransformContentReportContent>();
        }

        /// <summary>
        /// Enumerates every T ReportContent element on the Transform element
        /// of the MTA, filtered by the given function.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mta"></param>
        /// <param name="filter"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static IEnumerable<T> EnumerateTransformContentItems<T>(
            this MatrixTransformAnalysis mta, 
            Func<Transform, TransformContentItem, bool> filter,
            Func<Transform, TransformContentItem, T> selector)
        {
            // The filter and selector get the owning transform along with each item, and only
            // included transforms are visited; a transform without report contents has none.
            return (mta.Transforms?.Transform ?? Enumerable.Empty<Transform>())
                    .Where(e => e.Include)
                    .SelectMany(e => (e.ReportContent?.Item ?? Enumerable.Empty<TransformContentItem>()).Where(ex => filter(e, ex)).Select(ex => selector(e, ex)));
        }

        /// <summary>
        /// Replaces the {x} variable in a report label with a value from the MTA,
        /// transaltes the formatted string and returns the result.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="xValue"></param>
        /// <param name="formatting"></param>
        /// <returns></returns>
        public static string ReplaceLabelXVariable(this string label, double xValue, MatrixNumericalFormatting formatting)
        {
            // Only the template is translated. The formatted number is inserted afterwards, and
            // every "{x}" occurrence is replaced, matching case exactly.
            return label.TranslateFromCurrentToInvariant().Replace("{x}", xValue.Format(formatting));
        }

        /// <summary>
        /// Replaces the {x} variable in a report label with a value from the MTA,
        /// translates the formatted string and returns the result.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ReplaceLabelXVariable(this string label, string value)
        {
            // Same order as the overload above: the label is translated first, then every "{x}"
            // takes the value as given.
            return label.TranslateFromCurrentToInvariant().Replace("{x}", value);
        }

        public static string GetUniqueReportItemId(
            this string reportItemId,
            Containers<double> pmc,
            bool isMultiplex,
            int zContainerNum)
        {
            // With more than one container, the id is prefixed with the container name and the
            // 1-based container number; zContainerNum 0 gives the name, then "1", then the id.
            // With one container the id is returned unchanged.
            return pmc.NumContainers > 1
                       ? string.Format(
                           "{0}{1}",
                           ContainerNamingHelper.GetContainerName(isMultiplex, false),
                           zContainerNum + 1) + reportItemId
                       : reportItemId;
        }

        public static Containers<double> GetDefaultDoseContainers(
            Layout.LayoutDetails.Layout layout,
            Containers<double> pmcContainers,
            int[] types, double[] doses)
        {
            // Only the count of pmcContainers is used, to decide how many containers to build;
            // each matrix holds Height times Width positions.
            var numContainers = pmcContainers.Count;
            var matrixSize = layout.Height * layout.Width;

            var matrixDoseMapper = new Func<int, Dictionary<int, double>>(
                i =>
                {
                    // Maps each type id to its place in types, for ordering. Duplicate ids in
                    // types make ToDictionary throw. The map is rebuilt for every container.
                    var typeOrder = types
                        .Select((t, index) => new { t, i = index })
                        .ToDictionary(x => x.t, x => x.i);
                    var containerIndex = layout.GetContainerIndexByPlateIndex(i);
                    // Groups of the requested types are ordered by their place in types, then by
                    // group. Within each group, the nth position gets doses[n], or 1.0 once doses
                    // run out, and the count restarts for each group. For example, with doses [10,
                    // 5], a three-position group gets 10, 5 and 1.0. A position that appears in
                    // two selected groups makes ToDictionary throw.
                    return layout.SampleGroups(containerIndex)
                        .Where(s => types.Contains(s.TypeId))
                        .OrderBy(x => typeOrder[x.TypeId])
                        .ThenBy(y => y.Group)
                        .ToList()
                        .SelectMany(
                            v => layout.Positions(containerIndex, v)
                                .Select((p, n) => new
                                {
                                    p,
                                    d = n < doses.Length ? doses[n] : 1.0
                                })
                        )
                        .ToDictionary(u => u.p, u => u.d);
                });

            var danserMatrixGenerator = new Func<int, IMatrix<double>>(
                d =>
                {
                    // Positions outside every selected group get a dose of 1.0.
                    var positionDose = matrixDoseMapper(d);
                    return new Matrix1D<double>(
                        Enumerable.Range(0, matrixSize)
                            .Select(e => new Position1D<double>(
                                positionDose.ContainsKey(e) ? positionDose[e] : 1.0)));
                }
                );

            // Container i is built from layout plate index i, and the containers are given no
            // names.
            return new Containers<double>(Enumerable.Range(0, numContainers).Select(i =>
                    new Container<double>(danserMatrixGenerator(i))),
                    Enumerable.Empty<string>());
        }

        public static Transform GetTransform(this MatrixTransformAnalysis matrixTransformAnalysis, int uTransformIndex)
        {
            // uTransformIndex is 1-based: 1 reads the first transform.
            return matrixTransformAnalysis.GetTransformInternal(uTransformIndex, e => e);
        }

        public static ClassName GetTransformType(this MatrixTransformAnalysis matrixTransformAnalysis, int uTransformIndex)
        {
            return matrixTransformAnalysis.GetTransformInternal(uTransformIndex, e => e.ClassName);
        }

        private static TReturn GetTransformInternal<TReturn>(
            this MatrixTransformAnalysis matrixTransformAnalysis,
            int uTransformIndex, Func<Transform, TReturn> getter)
        {
            // Transforms must be present, since it is read without a null check. Indices outside 1
            // to Length throw; for example, 0 or Length + 1 both throw.
            var transforms = matrixTransformAnalysis.Transforms.Transform;
            if (uTransformIndex < 1 || uTransformIndex > transforms.Length)
            {
                throw new System.IndexOutOfRangeException("uTransformIndex");
            }

            return getter(transforms[uTransformIndex - 1]);
        }

        /// <summary>
        /// Returns a transform of a given type.
        /// </summary>
        /// <param name="matrixTransformAnalysis"></param>
        /// <returns></returns>
        public static Transform[] GetTransformsByType(
            this MatrixTransformAnalysis matrixTransformAnalysis,
            ClassName className)
        {
            // Returns every transform of that class in config order, or an empty array when none
            // match.
            return matrixTransformAnalysis.Transforms.Transform
                         .Where(c => c.ClassName == className)
                         .ToArray();
        }

        /// <summary>
        /// Sets MTA transform.
        /// </summary>
        /// <param name="mta">MTA to update.</param>
        /// <param name="uTransformIndex">Transform index.</param>
        /// <param name="transform">New transform.</param>
        public static void SetTransform(this MatrixTransformAnalysis mta, int uTransformIndex, Transform transform)
        {
            // Uses the same 1-based bounds as GetTransformInternal but throws ArgumentException
            // instead.
            if (uTransformIndex < 1)
            {
                throw new ArgumentException("Transform index should be greater than zero.");
            }

            var transforms = mta.Transforms.Transform;
            if (uTransformIndex > transforms.Length)
            {
                throw new ArgumentException("Transform index should be less than transforms count.");
            }

            // Replaces the element inside the existing array, so anything holding that array sees
            // the new transform.
            transforms[uTransformIndex - 1] = transform;
        }

        private static string ApplyReportLabelTransform(
            string label,
            double result,
            Xml.NumericalFormatting formatting)
        {
            // Converts the XML formatting into the matrix formatting type, then substitutes the
            // result for "{x}".
            return label.ReplaceLabelXVariable(result, formatting.Convert());
        }

        /// <summary>
        /// A read-only holder for one table row. Result returns the same list instance that was
        /// passed to the constructor.
        /// </summary>
        public class TableRowInfo
        {
            private readonly StockImageType? _stockImage;
            private readonly List<string> _result;
            private readonly ReplicateStyle _style;
            private readonly bool _highlightRow;

            public TableRowInfo(List<string> result, ReplicateStyle style, bool highlightRow, StockImageType? stockImage)
            {
                _result = result;
                _style = style;
                _highlightRow = highlightRow;
                _stockImage = stockImage;
            }

            public StockImageType? StockImage
            {
                get { return _stockImage; }
            }

            public List<string> Result
            {
                get { return _result; }
            }

            public ReplicateStyle Style
            {
                get { return _style; }
            }

            public bool HighlightRow
            {
                get { return _highlightRow; }
            }
        }

        /// <summary>
        /// Evalutes ReportLabel rules agains supplied result and forms data for Table rows.
        /// </summary>
        /// <param name="evaluation">Evaluation transform.</param>
        /// <param name="result">Result of transform.</param>
        /// <param name="evaluationTableReportLabels">Rules from the EvaluationTableRow.</param>
        /// <param name="evaluator">An evaluator delegate.</param>
        /// <returns></returns>
        public static TableRowInfo ExpandEvaluationLabels(
            this EvaluationTableEvaluation evaluation, double result,
            Rule[] evaluationTableReportLabels,
            EvaluateSafeDelegate evaluator)
        {
            var results = new List<string>();
            var style = new ReplicateStyle();
            var highlightRow = false;
            StockImageType? symbol = null;

            // With no rules on the evaluation and none from the table, an empty row comes back: no
            // text, a new style, no highlight and no symbol.
            if (evaluation.ReportLabels == null || !evaluation.ReportLabels.Any())
            {
                if (evaluationTableReportLabels == null || !evaluationTableReportLabels.Any())
                {
                    return new TableRowInfo(results, style, highlightRow, symbol);
                }
            }

            // The evaluation's own labels take precedence; the table's rules are used only when
            // the evaluation has none.
            var rules = (evaluation.ReportLabels != null
                            && evaluation.ReportLabels.Any())
                               ? evaluation.ReportLabels
                               : evaluationTableReportLabels;

            foreach (var reportLabel in rules)
            {
                double ifResult;
                // Each rule is evaluated on its own, and every rule that fires adds its label in
                // rule order.
                if (string.IsNullOrWhiteSpace(evaluator(reportLabel.Condition, out ifResult)))
                {
                    // A condition fires when its value is further than 1e-5 from zero; 0.000001
                    // does not fire, while 1 or -1 does.
                    if (Math.Abs(ifResult) > 1e-5) // 0.00001 - arbitrary small value
                    {
                        var reportLabelText = ApplyReportLabelTransform(
                            reportLabel.Label,
                            result,
                            evaluation.NumericalFormatting);

                        // Add a stock image of the first rule that fires
                        if (!symbol.HasValue) symbol = reportLabel.GetRuleLabelSymbol();

                        results.Add(reportLabelText);
                        style.UpdateColorsIfEmpty(
                            reportLabel.ForeColour,
                            reportLabel.BackColour);
                        // Each firing rule overwrites the flag, so the last one decides: a
                        // highlighted rule followed by a firing rule without highlight ends with
                        // no highlight.
                        highlightRow = reportLabel.HighlightTableRowSpecified && reportLabel.HighlightTableRow;
                    }
                }
            }

            return new TableRowInfo(
                results,
                style,
                highlightRow,
                symbol);
        }

        /// <summary>
        /// Used by GetAllMatrices for matrices that have no formatting settings in the config.
        /// </summary>
        private static MatrixNumericalFormatting CreateDefaultRepresentationOfNumericalFormat()
        {
            return new MatrixNumericalFormatting
            {
                Type = MatrixNumericalFormattingType.SignificantFigures,
                Precision = 6
            };
        }

        /// <summary>
        /// The zero-based indices of the containers the analysis runs on: those of its ContainerSubset
        /// (1-based, "1,3") that the data has, or every container when it names none.
        /// </summary>
        public static IReadOnlyList<int> GetContainerSubset(this MatrixTransformAnalysis mta, int numContainers)
        {
            // A null or empty subset selects indices 0 to numContainers - 1. Otherwise the values
            // are parsed with the invariant culture, shifted to zero-based, out-of-range values
            // dropped and duplicates removed, keeping first order: "1,3,3,9" with 4 containers
            // gives [0, 2].
            if (string.IsNullOrEmpty(mta.ContainerSubset))
                return Enumerable.Range(0, numContainers).ToArray();

            return CsvFormatter.ReadCsvToInts(mta.ContainerSubset, System.Globalization.CultureInfo.InvariantCulture)
                .Select(u => u - 1)
                .Where(z => z >= 0 && z < numContainers)
                .Distinct()
                .ToArray();
        }
    }
}
