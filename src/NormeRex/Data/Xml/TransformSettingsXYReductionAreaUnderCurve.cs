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
        public partial class TransformSettingsXYReductionAreaUnderCurve {
            
            private string methodField;
            
            private int numberOfDoublingField;
            
            private bool numberOfDoublingFieldSpecified;
            
            private decimal minimumArcField;
            
            private bool minimumArcFieldSpecified;
            
            private bool hasErrorValueField;
            
            private bool hasErrorValueFieldSpecified;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string Method {
                get {
                    return this.methodField;
                }
                set {
                    this.methodField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public int NumberOfDoubling {
                get {
                    return this.numberOfDoublingField;
                }
                set {
                    this.numberOfDoublingField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NumberOfDoublingSpecified {
                get {
                    return this.numberOfDoublingFieldSpecified;
                }
                set {
                    this.numberOfDoublingFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public decimal MinimumArc {
                get {
                    return this.minimumArcField;
                }
                set {
                    this.minimumArcField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool MinimumArcSpecified {
                get {
                    return this.minimumArcFieldSpecified;
                }
                set {
                    this.minimumArcFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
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
