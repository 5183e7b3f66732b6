using System.Xml.Serialization;

namespace PlugInSettings {
    // The settings of the MyCurveFit plug-in, which Utility/PluginSettingsHelpers.cs names (its GetAxis) and no part
    // declares: written with the one member read, its axes, as the Quantitative settings hold theirs.

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    [XmlRootAttribute(Namespace="http://www.normerex/plugins", IsNullable=false)]
    public class MyCurveFit {
        [System.Xml.Serialization.XmlArrayItemAttribute("Axis", IsNullable=false)]
        public AxesAxis[] Axes { get; set; }
    }
}
