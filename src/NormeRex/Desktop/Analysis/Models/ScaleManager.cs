/*
 * Lists the kinds of colour scale and the linear or base-10 logarithmic scale functions.
 */
namespace NormeRex.Desktop.Analysis.Models
{
    public enum ScaleType
    {
        GreenToRed,
    }

    public enum ScaleFunction
    {
        Linear,
        Log10,
    }
} 
