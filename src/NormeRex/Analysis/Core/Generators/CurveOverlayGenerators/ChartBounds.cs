/*
 * Pairs the x-axis and y-axis Bounds of one chart.
 */
namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	internal class ChartBounds
	{
		public Bounds XBounds { get; set; }
		public Bounds YBounds { get; set; }
	}
}
