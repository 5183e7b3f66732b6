/*
 * Holds one series point: an id, X and Y values and a colour.
 */
namespace NormeRex.Analysis.Core.Generators
{
	internal class SeriesPoint
	{
		public int Id { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
		public string Colour { get; set; }
	}
}
