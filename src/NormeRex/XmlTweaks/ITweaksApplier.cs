/*
 * Contract for applying XML tweaks to an XML string, returning a result.
 */
using NormeRex.Data.Xml;

namespace NormeRex.XmlTweaks
{
    /// <summary>
    /// +generate
    /// </summary>
    public interface ITweaksApplier
    {
        TweaksApplyResult Apply(string xml, ProtocolTweaks tweaks);
    }
}
