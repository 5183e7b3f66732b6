/*
 * Builds new report-definition objects for the matrix transform editor, each with only a few
 * fields set. These include report contents whose replicate setting depends on the matrix class,
 * output matrices, tables, evaluations, conditions and transform content items. Every method is
 * static, keeps no state and returns a fresh object. The generic table method sends each request
 * to a private builder chosen by exact type.
 */
using System;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using SampleTableReplicates = NormeRex.Data.Xml.MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates;
using NormeRex.Types;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	internal static class MatrixTransformAnalysisFactory
	{
		public static MatrixReportContents CreateMatrixReportContents(ClassName className)
		{
			// The ten classes listed first get Both, UniqueMatrix and ReplicateConsolidation get
			// Neither, and every other value falls to List.
			switch (className)
			{
				case ClassName.EvalMatrix:
				case ClassName.ItemReps:
				case ClassName.ItemMatrix:
				case ClassName.SampleMatrix:
				case ClassName.PredMatrix:
				case ClassName.File:
				case ClassName.CurveMatrix:
				case ClassName.SplitMatrix:
				case ClassName.RunGradientMatrix:
				case ClassName.MergeMatrix:
					return new MatrixReportContents
					{
						SampleTableReplicates = SampleTableReplicates.Both
					};
				case ClassName.UniqueMatrix:
				case ClassName.ReplicateConsolidation:
					return new MatrixReportContents
					{
						SampleTableReplicates = SampleTableReplicates.Neither
					};
				default:
					return new MatrixReportContents
					{
						SampleTableReplicates = SampleTableReplicates.List
					};
			}
		}

		public static OutputMatrix CreateMatrix(String id, String name)
		{
			return new OutputMatrix
			{
				Id = id,
				Name = name
			};
		}

		/// <summary>
		/// T is matched by exact type, so a subclass of a table type is not recognised. For any
		/// other T the result is default(T), which is null under the class constraint.
		/// </summary>
		public static T CreateTable<T>(String tableId) where T : class, new()
		{
			if (typeof(T) == typeof(EvaluationTable))
				return CreateEvaluationTable(tableId) as T;

			if (typeof(T) == typeof(ValidationTable))
				return CreateValidationTable(tableId) as T;

			if (typeof(T) == typeof(AdviceTable))
				return CreateAdviceTable(tableId) as T;

			return default(T);
		}

		public static EvaluationTableEvaluation CreateEvaluation(String description, String matrixId)
		{
			return new EvaluationTableEvaluation { MatrixId = matrixId, Description = description, Expression = String.Empty };
		}

		/// <summary>
		/// The interface constraint lets one method fill any condition type. New conditions get
		/// Error severity and an empty expression.
		/// </summary>
		public static T CreateCondition<T>(String description, String matrixId) where T : ITableCondition, new()
		{
			var t = new T();

			t.MatrixId = matrixId;
			t.Description = description;
			t.Type = ValidationType.Error;
			t.Expression = String.Empty;

			return t;
		}

		/// <summary>
		/// New transform content items are included by default.
		/// </summary>
		public static TransformContentReportContent CreateTransformContentItem(String id)
		{
			return new TransformContentReportContent { Include = true, ItemId = id };
		}

		private static EvaluationTable CreateEvaluationTable(String evaluationTableId)
		{
			return new EvaluationTable { Id = evaluationTableId };
		}

		private static ValidationTable CreateValidationTable(String validationsTableId)
		{
			return new ValidationTable { Id = validationsTableId };
		}

		private static AdviceTable CreateAdviceTable(String adviceTableId)
		{
			return new AdviceTable { Id = adviceTableId };
		}
	}
}
