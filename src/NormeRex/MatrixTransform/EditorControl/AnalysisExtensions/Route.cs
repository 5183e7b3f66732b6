/*
 * Connects an output slot index of one transform to an input slot index of the next.
 */
namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class Route
    {
        public Route(int from, int to)
        {
            From = from;
            To   = to;
        }

        public int From { get; }
        public int To { get; }
    }
}
