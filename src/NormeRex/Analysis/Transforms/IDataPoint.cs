/*
 * Exposes a data point's value and its used and flagged states as read-only properties.
 */
namespace NormeRex.Analysis.Transforms
{
    public interface IDataPoint
    {
        bool IsUsed { get; }
        bool IsFlagged { get; }
        double Value { get; }
    }
}
