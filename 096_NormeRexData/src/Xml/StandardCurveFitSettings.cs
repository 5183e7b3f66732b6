    #pragma warning disable 1591

    namespace NormeRex.Data.Xml {
        using System.Xml.Serialization;
        using System;
        using System.Xml.Schema;
        using System.ComponentModel;
        using System.Diagnostics;
        using System.Xml;
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3101.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
        public partial class StandardCurveFitSettings : StandardCurveFitSettingsBase {
            
            private System.Collections.Generic.List<CurveSettingsFitParameter> fitPointSettingsField;
            
            public StandardCurveFitSettings() {
                this.fitPointSettingsField = new System.Collections.Generic.List<CurveSettingsFitParameter>();
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlArrayAttribute()]
            [System.Xml.Serialization.XmlArrayItemAttribute("FitParameter", IsNullable=false)]
            public System.Collections.Generic.List<CurveSettingsFitParameter> FitPointSettings {
                get {
                    return this.fitPointSettingsField;
                }
                set {
                    this.fitPointSettingsField = value;
                }
            }
        }
    }

    #pragma warning restore 1591
