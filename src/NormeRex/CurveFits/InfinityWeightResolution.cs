/*
 * Defines two named options with fixed integer values 0 and 1.
 */
namespace NormeRex.CurveFits
{
    public enum InfinityWeightResolution
    {
        /// <summary>
        /// Being zero, this is the value of any unassigned field of this enum.
        /// </summary>
        None = 0,
        MaxFiniteMultipliedByFactor = 1
    }
}
