using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Nivo.Launcher.Models {

    /// <summary>
    /// What the launcher does after a measurement besides exporting it (the Launch attribute of a Measurement;
    /// no attribute means measure and export only): MAA opens the chosen protocol in the analysis program,
    /// NPW opens the New Protocol Wizard.
    /// </summary>
    [Serializable]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [XmlType(AnonymousType = true)]
    public enum NivoLauncherMeasurementLaunch {

        /// <remarks/>
        MAA,

        /// <remarks/>
        NPW,
    }
}
