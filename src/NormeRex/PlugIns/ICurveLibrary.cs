using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for curve libraries.
    /// </summary>
    public interface ICurveLibrary
    {
        /// <summary>
        /// Gets curve name based on its location.
        /// </summary>
        /// <param name="curveLocation">Curve location.</param>
        /// <returns>Curve name.</returns>
        string GetCurveName(string curveLocation);

        /// <summary>
        /// Gets curve based on its location.
        /// </summary>
        /// <param name="curveLocation">Curve location.</param>
        /// <param name="curve">Found curve.</param>
        /// <returns>Curve name.</returns>
        string TryGetCurve(string curveLocation, out ICurveReference curve);
    }
}
