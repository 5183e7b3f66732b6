/*
 * Hands out a corrector for a report item. The four chart report types get
 * ChartReportItemCorrector, and every other item gets a DefaultReportItemCorrector. A Unity
 * container built in the static constructor holds singleton registrations of
 * IReportItemCorrector<T> for the chart types, and Create resolves concrete corrector classes from
 * it.
 */
using System;
using NormeRex.Data.Xml;
using Unity;
using Unity.Injection;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	public static class ReportItemCorrectorFactory
	{
		static ReportItemCorrectorFactory()
		{
			Container = new UnityContainer();
			Register<CurveOverlayReport, ChartReportItemCorrector>();
			Register<HistogramReport, ChartReportItemCorrector>();
			Register<ScatterPlotXYReport, ChartReportItemCorrector>();
			Register<XYPlotReport, ChartReportItemCorrector>();
		}

		private static IUnityContainer Container { get; }

		public static IReportItemCorrector Create<T>(T reportItem)
			where T : ReportItemBase
		{
			// The chart test checks the item's runtime type, but the fallback uses the
			// compile-time T. So an item passed as ReportItemBase gets
			// DefaultReportItemCorrector<ReportItemBase>.
			if (reportItem is CurveOverlayReport || reportItem is HistogramReport || reportItem is ScatterPlotXYReport ||
				reportItem is XYPlotReport)
				return Container.Resolve<ChartReportItemCorrector>();

			return Container.Resolve<DefaultReportItemCorrector<T>>();
		}

		/// <summary>
		/// Registers singleton report item corrector in the container.
		/// </summary>
		/// <typeparam name="T">Type of report item</typeparam>
		/// <typeparam name="TCorrector">Type of report item corrector</typeparam>
		private static void Register<T, TCorrector>()
			 where T : ReportItemBase
			 where TCorrector : IReportItemCorrector<T>
		{
			Container.RegisterSingleton<IReportItemCorrector<T>, TCorrector>();
		}
	}
}
