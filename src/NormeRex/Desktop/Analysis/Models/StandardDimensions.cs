/*
 * Grid sizes valued by their product: 12x8 gives 96.
 */
namespace NormeRex.Desktop.Analysis.Models
{
    public enum StandardDimensions
    {
        None = 0,
        // ReSharper disable once InconsistentNaming
        _12x8 = 96,
        _24x16 = 384,
        _48x32 = 1536
    }
}
