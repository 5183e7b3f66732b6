/*
 * Enumerates three ways of grouping blank correction, with explicit integer values 0 through 2.
 */
namespace NormeRex.Analysis.Transforms
{
    public enum BlankCorrectionGroupType
    {
        Number = 0,
        X = 1,
        Expression = 2
    }
}
