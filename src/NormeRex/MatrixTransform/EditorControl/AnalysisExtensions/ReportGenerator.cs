/*
 * Creates report items with default settings for an analysis model, and keeps the model's matrix
 * list in step with its transforms. ReportItemBuilderFactory uses a Unity container to resolve the
 * builder registered for a report type. It passes the ReportItemConfiguration as a constructor
 * parameter, and falls back to DefaultReportItemBuilder when the type has no registration. Build
 * creates the item, sets its Id and sheet name, runs the corrector, and then calls the subclass
 * InitState hook. MatrixCollectionBuilder inserts and removes entries in MtaModel.Matrices at
 * positions worked out from the order of the transforms.
 */
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	internal class CurveOverlayReportItemBuilder : ReportItemBuilder<CurveOverlayReport>
	{
		public CurveOverlayReportItemBuilder(ReportItemConfiguration configuration)
			: base(configuration)
		{
		}

		protected override void InitState(CurveOverlayReport curveOverlayReport)
		{
			base.InitState(curveOverlayReport);

			var defaultCurve = new CurveOverlayReportCurve { Name = "Curve 1" };
			// The value is -1 when Transforms or its list is null; otherwise it comes from
			// IndexWhere, and anything above -1 counts as a match for CurveOverlay or
			// DoseResponseCurves.
			var transformNum = Model.Transforms?.Transform == null ? -1 : EnumerableExtensions.IndexWhere(Model.Transforms.Transform, t => t.ClassName == ClassName.CurveOverlay || t.ClassName == ClassName.DoseResponseCurves);
			if (transformNum > -1)
			{
				// TransformNum is one-based, so a match at index 2 stores 3. The Specified flag
				// follows the XmlSerializer pattern, so the number counts as present.
				defaultCurve.TransformNum = transformNum + 1;
				defaultCurve.TransformNumSpecified = true;
			}

			// Replaces any curves with this single default curve.
			curveOverlayReport.Curves = new[] { defaultCurve };
		}
	}

	internal class DefaultReportItemBuilder<T> : ReportItemBuilder<T> where T : ReportItemBase, new()
	{
		public DefaultReportItemBuilder(ReportItemConfiguration configuration)
			: base(configuration)
		{
		}
	}

	internal class EvaluationsTableReportItemBuilder : ReportItemBuilder<EvaluationsTableReport>
	{
		public EvaluationsTableReportItemBuilder(ReportItemConfiguration configuration)
			: base(configuration)
		{
		}

		protected override void InitState(EvaluationsTableReport evaluationsTableReport)
		{
			base.InitState(evaluationsTableReport);
			evaluationsTableReport.Include = true;
		}
	}

	internal class HistogramReportItemBuilder : ReportItemBuilder<HistogramReport>
	{
		public HistogramReportItemBuilder(ReportItemConfiguration configuration)
			: base(configuration)
		{
		}

		protected override void InitState(HistogramReport histogramReport)
		{
			base.InitState(histogramReport);
			histogramReport.MatrixId = DefaultEndpointMatrix;
		}
	}

	internal class MatrixViewReportItemBuilder : ReportItemBuilder<MatrixViewReport>
	{
		public MatrixViewReportItemBuilder(ReportItemConfiguration configuration)
			: base(configuration)
		{
		}

		protected override void InitState(MatrixViewReport matrixViewReport)
		{
			base.InitState(matrixViewReport);
			// The XY matrix is used only when it is non-empty and the endpoint matrix is null or
			// the literal "Undefined". For example, XY "M2" with a null endpoint gives "M2", while
			// an empty XY with endpoint "Undefined" keeps "Undefined".
			matrixViewReport.MatrixId = !string.IsNullOrEmpty(DefaultXYMatrix) && (DefaultEndpointMatrix?.Equals("Undefined") ?? true)
				                           ? DefaultXYMatrix
				                           : DefaultEndpointMatrix;
		}
	}

	internal class MatrixCollectionBuilder
	{
		public MatrixCollectionBuilder(MatrixTransformAnalysis mtaModel)
		{
			if (mtaModel == null)
			{
				throw new ArgumentNullException(nameof(mtaModel));
			}

			MtaModel = mtaModel;
		}

		private MatrixTransformAnalysis MtaModel { get; }

		public void Insert(IReadOnlyList<MatrixSettings> matrices, int transformInsertPosition)
		{
			if (matrices == null)
			{
				throw new ArgumentNullException(nameof(matrices));
			}

			if (transformInsertPosition < 0)
			{
				// A negative position is clamped to 0, which places the new matrices straight
				// after the raw matrices.
				transformInsertPosition = 0;
			}

			InsertMatrices(matrices, transformInsertPosition);
		}

		public void Remove(Transform transform)
		{
			// Only the transform's output matrices are removed from MtaModel.Matrices; the
			// transform stays in Transforms.
			foreach (OutputMatrix outputMatrix in transform.Matrices.Output)
			{
				RemoveMatrix(outputMatrix.Id);
			}
		}

		private void InsertMatrices(IReadOnlyList<MatrixSettings> matrix, int insertPosition)
		{
			IEnumerable<Transform> existingTransforms = MtaModel.Transforms.Transform.Take(insertPosition);
			int totalMatrices = existingTransforms.SelectMany(x => x.Matrices.Output).Count();

			for (var i = 0; i < matrix.Count; i++)
			{
				// Raw matrices come first, then the outputs of the transforms before the insert
				// position. With Raw.Length 2 and earlier transforms producing 1 and 3 outputs,
				// the new matrices go at 6, 7 and so on. The result of InsertAt is assigned back
				// each time.
				int index = totalMatrices + MtaModel.Raw.Length + i;
				MtaModel.Matrices = MtaModel.Matrices.InsertAt(matrix[i], index);
			}
		}

		private void RemoveMatrix(string id)
		{
			int index = MtaModel.Matrices.GetIndexOf(m => m.Id == id);
			MtaModel.Matrices = MtaModel.Matrices.RemoveAt(index);
		}
	}

	public class ReportItemConfiguration
	{
		public ReportItemConfiguration(string reportId, MatrixTransformAnalysis model, assayLayoutsType mode, bool isMultiPlex, string defaultEndpointMatrix = null, string defaultXYMatrix = null)
		{
			ReportId = reportId;
			Model = model;
			Mode = mode;
			IsMultiPlex = isMultiPlex;
			DefaultEndpointMatrix = defaultEndpointMatrix;
			DefaultXYMatrix = defaultXYMatrix;
		}

		public string ReportId { get; }

		public MatrixTransformAnalysis Model { get; }

		public assayLayoutsType Mode { get; }

		public bool IsMultiPlex { get; }

		public string DefaultEndpointMatrix { get; }

		public string DefaultXYMatrix { get; }
	}

	internal abstract class ReportItemBuilder<T> : IReportItemBuilder<T> where T : ReportItemBase, new()
	{
		internal ReportItemBuilder(ReportItemConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			Configuration = configuration;
		}

		private ReportItemConfiguration Configuration { get; }

		protected string ReportId => Configuration.ReportId;

		protected MatrixTransformAnalysis Model => Configuration.Model;

		protected assayLayoutsType Mode => Configuration.Mode;

		protected string DefaultEndpointMatrix => Configuration.DefaultEndpointMatrix;

		protected string DefaultXYMatrix => Configuration.DefaultXYMatrix;

		public T Build()
		{
			var reportItem = new T();
			InitStatePrivate(reportItem);
			return reportItem;
		}

		private void InitStatePrivate(T reportItem)
		{
			// Id and sheet name are set before the corrector runs. InitState runs last, so
			// subclass defaults are applied after correction and take precedence.
			reportItem.Id = ReportId;
			reportItem.SheetName = GetDefaultSheetName(reportItem);

			ReportItemCorrectorFactory.Create(reportItem)
				.Correct(reportItem);

			InitState(reportItem);
		}

		private string GetDefaultSheetName(T reportItem)
		{
			// A sheet name is set only in multiplex mode; otherwise it stays null.
			if (!Configuration.IsMultiPlex)
			{
				return null;
			}

			ContainerInclusionType containerInclusion = reportItem.GetContainerInclusion(true);
			// First maps to a fixed "Information" sheet and All maps to the "{AnalyteName}"
			// placeholder. Every other inclusion type gets "{TransformName}".
			return containerInclusion switch
			{
				ContainerInclusionType.First       => "Information",
				ContainerInclusionType.All         => "{AnalyteName}",
				_                                  => "{TransformName}"
			};
		}

		/// <summary>
		/// Override point for type-specific defaults. Overrides must call base first.
		/// </summary>
		protected virtual void InitState(T reportItem) { }
	}

	public static class ReportItemBuilderFactory
	{
		private static IUnityContainer Container { get; }

		static ReportItemBuilderFactory()
		{
			// The static constructor fills the container once, before the first Create call.
			Container = new UnityContainer();

			Register<ValidationsTableReport, ValidationsTableReportItemBuilder>();
			Register<EvaluationsTableReport, EvaluationsTableReportItemBuilder>();
			Register<MatrixViewReport, MatrixViewReportItemBuilder>();
			Register<HistogramReport, HistogramReportItemBuilder>();
			Register<SampleTableReport, SampleTableReportItemBuilder>();
			Register<SampleTableCustomColumnsReport, SampleTableCustomColumnsReportItemBuilder>();
			Register<TextReport, TextReportItemBuilder>();
			Register<XYPlotReport, XYPlotReportItemBuilder>();
			Register<CurveOverlayReport, CurveOverlayReportItemBuilder>();
			Register<ScatterPlotXYReport, ScatterPlotXYReportItemBuilder>();
			Register<ScriptReport, ScriptReportItemBuilder>();
		}

		public static IReportItemBuilder<T> Create<T>(ReportItemConfiguration configuration) where T : ReportItemBase, new()
		{
			// Matches the builder constructor parameter of type ReportItemConfiguration, so each
			// builder receives the caller's configuration.
			var parameters = new ParameterOverride(typeof(ReportItemConfiguration), configuration);

			// Types without a registration fall back to the generic builder, which only applies
			// the base defaults.
			return Container.IsRegistered<IReportItemBuilder<T>>()
				       ? Container.Resolve<IReportItemBuilder<T>>(parameters)
				       : Container.Resolve<DefaultReportItemBuilder<T>>(parameters);
		}

		private static void Register<T, TBuilder>()
			where T : ReportItemBase, new()
			where TBuilder : IReportItemBuilder<T>
		{
			// With a per-resolve lifetime, each Create call resolves a new builder.
			Container.RegisterType<IReportItemBuilder<T>, TBuilder>(new PerResolveLifetimeManager());
		}
	}
}
