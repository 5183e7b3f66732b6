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
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        public partial class TransformSettingsScanReductionMedian {
            
            private ClassName classNameField;
            
            private string nameField;
            
            private bool hasErrorValueField;
            
            private bool hasErrorValueFieldSpecified;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public ClassName ClassName {
                get {
                    return this.classNameField;
                }
                set {
                    this.classNameField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=1, IsNullable=true)]
            public string Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public bool HasErrorValue {
                get {
                    return this.hasErrorValueField;
                }
                set {
                    this.hasErrorValueField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool HasErrorValueSpecified {
                get {
                    return this.hasErrorValueFieldSpecified;
                }
                set {
                    this.hasErrorValueFieldSpecified = value;
                }
            }
        }
    }

    #pragma warning restore 1591
