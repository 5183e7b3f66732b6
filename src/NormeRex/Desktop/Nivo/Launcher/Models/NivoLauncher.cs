using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Nivo.Launcher.Models {

    /// <remarks/>
    [Serializable]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public partial class NivoLauncher {

        private NivoLauncherMeasurement[] measurementField;

        /// <remarks/>
        [XmlElement("Measurement")]
        public NivoLauncherMeasurement[] Measurement {
            get {
                return this.measurementField;
            }
            set {
                this.measurementField = value;
            }
        }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [DesignerCategory("code")]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    public partial class NivoLauncherMeasurement {
        private string nameField;
        private NivoLauncherMeasurementLaunch launchField;
        private bool launchFieldSpecified;
        private string protocolField;
        private string valueField;

        /// <remarks/>
        [XmlAttribute]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public NivoLauncherMeasurementLaunch Launch {
            get {
                return this.launchField;
            }
            set {
                this.launchField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool LaunchSpecified {
            get {
                return this.launchFieldSpecified;
            }
            set {
                this.launchFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string Protocol {
            get {
                return this.protocolField;
            }
            set {
                this.protocolField = value;
            }
        }

        /// <remarks/>
        [XmlText]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
