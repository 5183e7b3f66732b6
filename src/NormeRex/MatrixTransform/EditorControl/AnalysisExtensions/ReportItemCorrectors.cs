/*
 * Correctors adjust report items. The base class passes non-generic calls to the typed Correct by
 * casting, the chart corrector supplies a missing ChartCustomization, and the default corrector
 * changes nothing.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	internal abstract class ReportItemCorrector<T> : IReportItemCorrector<T>, IReportItemCorrector
		where T : ReportItemBase
	{
		public abstract void Correct(T reportItem);

		void IReportItemCorrector.Correct(ReportItemBase reportItem)
		{
			// The cast throws InvalidCastException when the item is not a T.
			this.Correct((T)reportItem);
		}
	}

	internal class ChartReportItemCorrector : ReportItemCorrector<ChartItemBase>
	{
		public override void Correct(ChartItemBase chartItemBase)
		{
			// An existing ChartCustomization is kept; only null is replaced.
			chartItemBase.ChartCustomization = chartItemBase.ChartCustomization ?? new NormeRex.Data.Xml.ChartCustomization();
		}
	}

	internal class DefaultReportItemCorrector<T> : ReportItemCorrector<T>
		where T : ReportItemBase
	{
		public override void Correct(T chartItemBase)
		{
		}
	}
}
