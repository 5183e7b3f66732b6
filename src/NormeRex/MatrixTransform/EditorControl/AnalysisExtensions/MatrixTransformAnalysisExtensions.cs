/*
 * Extension methods for editing a matrix transform analysis model: they look up output matrices by
 * type, find what consumes a transform's outputs, and add, remove and reorder evaluation,
 * validation and advice tables, their rows, and report items. Each expression table is paired with
 * a report item that carries the same id. Adding a table also adds its first row. Removing a table
 * first removes its matching report and then the table. Collection properties are updated by
 * assigning back the arrays returned from Add, RemoveAt and Move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal static partial class MatrixTransformAnalysisExtensions
    {
        /// <summary>
        /// Transform class names listed here as a fixed set of two; nothing in this file reads it.
        /// </summary>
        public static readonly IReadOnlyList<ClassName> NonChangeableTransforms =
            new[] { ClassName.ErrorTransformationGeneration, ClassName.ReportContentGeneration };

        /// <summary>
        /// False when ReportContent is null or has no items.
        /// </summary>
        public static bool HasReportContent(this Transform transform) =>
            transform.ReportContent != null && transform.ReportContent.Item.Any();

        public static List<OutputMatrix> GetMatricesOfType(
            this MatrixTransformAnalysis model,
            RawMatrixType matrixType) =>
            model.GetMatricesOfType(new[] { matrixType });

        /// <summary>
        /// For each requested type, raw matrices of that type come first, then outputs of every
        /// transform whose class produces the matching assay matrix type. Results are not
        /// de-duplicated. For example, passing the same type twice returns its matrices twice, and
        /// types [A, B] yield raw A, transform A, raw B, transform B.
        /// </summary>
        public static List<OutputMatrix> GetMatricesOfType(
            this MatrixTransformAnalysis model,
            IEnumerable<RawMatrixType> matrixTypes)
        {
            var result = new List<OutputMatrix>();
            foreach (var matrixType in matrixTypes)
            {
                result.AddRange(model.Raw.Where(r => r.Type == matrixType)
                    .Select(r => MatrixTransformAnalysisFactory.CreateMatrix(r.Id, r.Name)));

                // With no transforms, only raw matrices are returned.
                if (model.Transforms?.Transform != null)
                {
                    var assayMatrixType = matrixType.ToAssayMatrixType();
                    foreach (var t in model.Transforms.Transform
                        .Where(t => TransformRelevance.GetOutputMatrixTypes(t.ClassName).Contains(assayMatrixType)))
                    {
                        result.AddRange(t.Matrices.Output.Select(m => MatrixTransformAnalysisFactory.CreateMatrix(m.Id, m.Name)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the transform's output matrices in order and returns the first object that uses
        /// any of them, or null when none does. Consumers are checked in a fixed order for each
        /// matrix: downstream transforms, evaluation tables, validation tables, advice tables,
        /// matrix views, histograms, then XY scatter plots. For example, if output A is unused and
        /// output B feeds a histogram, the histogram is returned.
        /// </summary>
        public static object GetTransformDependentItem(this MatrixTransformAnalysis mtaModel, int zTransformIndex)
        {
            var matrices = mtaModel.Transforms.Transform[zTransformIndex].Matrices.Output;
            for (var i = 0; i < matrices.Length; i++)
            {
                var matrixId = matrices[i].Id;
                var dependentItem = GetTransformDependentTransform(mtaModel, matrixId) ??
                                    GetTransformDependentEvaluationTable(mtaModel, matrixId) ??
                                    GetTransformDependentValidationTable(mtaModel, matrixId) ??
                                    GetTransformDependentAdviceTable(mtaModel, matrixId) ??
                                    GetTransformDependentMatrixView(mtaModel, matrixId) ??
                                    GetTransformDependentHistogram(mtaModel, matrixId) ??
                                    GetTransformDependentScatterPlotXY(mtaModel, matrixId);
                if (dependentItem != null)
                {
                    return dependentItem;
                }
            }

            return null;
        }

        /// <summary>
        /// A transform depends on the id when any of its input matrices has that id.
        /// </summary>
        private static object GetTransformDependentTransform(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.Transforms?.Transform.FirstOrDefault(t => t.Matrices.Input.Any(m => m.Id == id));

        private static object GetTransformDependentEvaluationTable(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.EvaluationTables?.FirstOrDefault(t => t.Evaluation.Any(m => m.MatrixId == id));

        private static object GetTransformDependentValidationTable(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.ValidationTables?.FirstOrDefault(t => t.Condition.Any(m => m.MatrixId == id));

        private static object GetTransformDependentAdviceTable(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.AdviceTables?.FirstOrDefault(t => t.Condition.Any(m => m.MatrixId == id));

        private static object GetTransformDependentMatrixView(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.Report?.Items?.OfType<MatrixViewReport>().FirstOrDefault(x => x.MatrixId == id);

        private static object GetTransformDependentHistogram(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.Report?.Items?.OfType<HistogramReport>().FirstOrDefault(x => x.MatrixId == id);

        /// <summary>
        /// A scatter plot matches when either its X or its Y axis uses the matrix.
        /// </summary>
        private static object GetTransformDependentScatterPlotXY(MatrixTransformAnalysis mtaModel, string id) =>
            mtaModel.Report?.Items?.OfType<ScatterPlotXYReport>().FirstOrDefault(x => x.XMatrixId == id || x.YMatrixId == id);

        /// <summary>
        /// AddTable builds the table together with its report. The last table is then taken as the
        /// new one and given a first evaluation for the matrix.
        /// </summary>
        public static void AddEvaluationTable(
            this MatrixTransformAnalysis model,
            string matrixId,
            assayLayoutsType mode,
            bool isMultiPlex)
        {
            model.EvaluationTables = model.AddTable<EvaluationTable, EvaluationsTableReport>(
                model.EvaluationTables, mode, isMultiPlex);
            model.EvaluationTables.Last().AddEvaluation(matrixId);
        }

        public static void RemoveEvaluationTableAt(this MatrixTransformAnalysis model, int index) =>
            model.EvaluationTables = model.RemoveTable<EvaluationTable>(model.EvaluationTables, index);

        /// <summary>
        /// The description is generated from the current row count. That count is passed as null
        /// when the array does not exist yet.
        /// </summary>
        public static void AddEvaluation(this EvaluationTable evaluationTable, string matrixId)
        {
            const string evaluationItemDescription = "Evaluation";
            var evaluation = MatrixTransformAnalysisFactory.CreateEvaluation(
                TransformInformationHelper.GenerateTableItemDescription(evaluationItemDescription, evaluationTable.Evaluation?.Length), matrixId);
            evaluationTable.Evaluation = evaluationTable.Evaluation.Add(evaluation);
        }

        /// <summary>
        /// A table always keeps at least one evaluation. When only one is left, the call does
        /// nothing.
        /// </summary>
        public static void RemoveEvaluationAt(this EvaluationTable evaluationTable, int index)
        {
            if (evaluationTable.Evaluation.Length > 1)
            {
                evaluationTable.Evaluation = evaluationTable.Evaluation.RemoveAt(index);
            }
        }

        public static int MoveEvaluation(this EvaluationTable evaluationTable, int oldIndex, int newIndex) =>
            evaluationTable.Evaluation.Move(oldIndex, newIndex);

        /// <summary>
        /// Same pattern as AddEvaluationTable: create the table and its report, then seed the last
        /// table with one condition.
        /// </summary>
        public static void AddValidationTable(
            this MatrixTransformAnalysis model,
            string matrixId,
            assayLayoutsType mode,
            bool isMultiPlex)
        {
            model.ValidationTables = model.AddTable<ValidationTable, ValidationsTableReport>(
                model.ValidationTables, mode, isMultiPlex);
            model.ValidationTables.Last().AddCondition(matrixId);
        }

        public static void RemoveValidationTableAt(this MatrixTransformAnalysis model, int index) =>
            model.ValidationTables = model.RemoveTable<ValidationTable>(model.ValidationTables, index);

        public static void AddCondition(this ValidationTable validationTable, string matrixId)
        {
            const string conditionItemDescription = "Condition";
            var condition = MatrixTransformAnalysisFactory.CreateCondition<ValidationTableCondition>(
                TransformInformationHelper.GenerateTableItemDescription(conditionItemDescription, validationTable.Condition?.Length), matrixId);
            validationTable.Condition = validationTable.Condition.Add(condition);
        }

        /// <summary>
        /// Removal is skipped when it would leave the table with no conditions.
        /// </summary>
        public static void RemoveConditionAt(this ValidationTable validationTable, int index)
        {
            if (validationTable.Condition.Length > 1)
            {
                validationTable.Condition = validationTable.Condition.RemoveAt(index);
            }
        }

        public static int MoveCondition(this ValidationTable validationTable, int oldIndex, int newIndex) =>
            validationTable.Condition.Move(oldIndex, newIndex);

        public static void AddAdviceTable(
            this MatrixTransformAnalysis model,
            string matrixId,
            assayLayoutsType mode,
            bool isMultiPlex)
        {
            model.AdviceTables = model.AddTable<AdviceTable, AdviceTableReport>(
                model.AdviceTables, mode, isMultiPlex);
            model.AdviceTables.Last().AddAdviceCondition(matrixId);
        }

        public static void RemoveAdviceTableAt(this MatrixTransformAnalysis model, int index) =>
            model.AdviceTables = model.RemoveTable<AdviceTable>(model.AdviceTables, index);

        /// <summary>
        /// Built like a validation condition. The advice variant also has its Message set here.
        /// </summary>
        public static void AddAdviceCondition(this AdviceTable adviceTable, string matrixId)
        {
            const string adviceConditionItemDescription = "Condition";
            var condition = MatrixTransformAnalysisFactory.CreateCondition<AdviceTableCondition>(
                TransformInformationHelper.GenerateTableItemDescription(adviceConditionItemDescription, adviceTable.Condition?.Length), matrixId);
            condition.Message = string.Empty;
            adviceTable.Condition = adviceTable.Condition.Add(condition);
        }

        /// <summary>
        /// Removal is skipped when it would leave the table with no conditions.
        /// </summary>
        public static void RemoveAdviceConditionAt(this AdviceTable adviceTable, int index)
        {
            if (adviceTable.Condition.Length > 1)
            {
                adviceTable.Condition = adviceTable.Condition.RemoveAt(index);
            }
        }

        public static int MoveAdviceCondition(this AdviceTable adviceTable, int oldIndex, int newIndex) =>
            adviceTable.Condition.Move(oldIndex, newIndex);

        /// <summary>
        /// The paired report is found by matching its id to the table's id and is removed before
        /// the table. If the lookup yields an index outside the report array, RemoveReportAt
        /// ignores it and only the table is removed.
        /// </summary>
        private static T[] RemoveTable<T>(this MatrixTransformAnalysis model, T[] tables, int index)
            where T : IExpressionTable
        {
            var removedTableId = tables[index].Id;
            var removedTableIdIndex = model.Report.Items.GetIndexOf(r => model.GetReportId(r) == removedTableId);
            model.RemoveReportAt(removedTableIdIndex);
            tables = tables.RemoveAt(index);
            return tables;
        }

        /// <summary>
        /// The id generator is given the ids of all existing reports. The builder chosen for T
        /// creates the item from a configuration holding the model, layout mode, multiplex flag and
        /// optional default matrices. The report container is created on first use, and the item is
        /// appended at the end.
        /// </summary>
        public static void AddReportItem<T>(
            this MatrixTransformAnalysis model,
            assayLayoutsType mode,
            bool isMultiplex,
            string defaultEndpointMatrix = null,
            string defaultXYMatrix = null)
            where T : ReportItemBase, new()
        {
            var id = TransformInformationHelper.GenerateReportId<T>(model.GetReportsOfType<ReportItemBase>().Select(r => r.Id).ToList());
            var reportConfiguration = new ReportItemConfiguration(
                id, model, mode, isMultiplex, defaultEndpointMatrix, defaultXYMatrix);
            var reportBuilder = ReportItemBuilderFactory.Create<T>(reportConfiguration);
            var reportItem = reportBuilder.Build();

            if (model.Report == null)
            {
                model.Report = new MatrixTransformAnalysisReport();
            }

            model.Report.Items = model.Report.Items.Add(reportItem);
        }

        /// <summary>
        /// Out-of-range indexes are ignored.
        /// </summary>
        public static void RemoveReportAt(this MatrixTransformAnalysis model, int index)
        {
            if (index < 0 || index >= model.Report.Items.Length)
            {
                return;
            }

            // The item and its id are read before removal. GetReportId returns null for an item
            // that is no longer in Items, so this order matters. The corrector then receives the
            // removed item and its id.
            var itemBase = model.Report.Items[index];
            var reportId = model.GetReportId(itemBase);

            model.Report.Items = model.Report.Items.RemoveAt(index);
            var matrixReportContentCorrector = new MatrixReportContentCorrector(model);
            matrixReportContentCorrector.Correct(itemBase, reportId, null);
        }

        public static int MoveReport(this MatrixTransformAnalysis model, int oldIndex, int newIndex) =>
            model.Report.Items.Move(oldIndex, newIndex);

        /// <summary>
        /// Returns null when the model has no report items or the item is not among them.
        /// </summary>
        public static string GetReportId(this MatrixTransformAnalysis model, ReportItemBase reportItem)
        {
            if ((model.Report?.Items == null) || !model.Report.Items.Contains(reportItem))
            {
                return null;
            }

            try
            {
                // If reading Id throws a runtime binder exception, a fresh GUID string is returned
                // instead.
                return reportItem.Id;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                return Guid.NewGuid().ToString();
            }
        }

        public static IEnumerable<TransformContentReport> GetTransformContentReportItems(
            this MatrixTransformAnalysis model) =>
            model.GetReportsOfType<TransformContentReport>();

        /// <summary>
        /// Filters report items by type. When Report or Items is null, it yields an empty sequence
        /// instead of throwing.
        /// </summary>
        public static IEnumerable<T> GetReportsOfType<T>(this MatrixTransformAnalysis model) =>
            (model.Report?.Items?.OfType<T>() ?? Enumerable.Empty<T>());
    }
}
