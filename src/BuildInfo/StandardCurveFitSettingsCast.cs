using NormeRex.Data.Xml;

namespace BuildInfo
{
    internal sealed class StandardCurveFitSettingsCast
    {
        /// <summary>The transform's settings item as standard curve fit settings, or null when it is another kind.</summary>
        internal static StandardCurveFitSettings AsStandardCurveFitSettings(object value) => value as StandardCurveFitSettings;
    }
}
