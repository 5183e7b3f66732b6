/*
 * Enumerates two ways of calculating blank correction, with explicit integer values 0 and 1.
 */
namespace NormeRex.Analysis.Transforms
{
    public enum BlankCorrectionCalculationType
    {
        PointByPointAverage = 0,
        SingleAverage = 1
    }
}
