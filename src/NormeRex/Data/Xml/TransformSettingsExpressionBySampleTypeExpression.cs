    #pragma warning disable 1591

    namespace NormeRex.Data.Xml {
        using System.Xml.Serialization;
        
        
        /// <remarks>One expression of the ExpressionBySampleType transform: the sample type it applies to (0: every
        /// type without its own) and the expression (the ExpressionBySampleType transform,
        /// its editor's generator and the transform descriptions).</remarks>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3101.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        public partial class TransformSettingsExpressionBySampleTypeExpression {
            
            private int typeField;
            
            private string valueField;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int Type {
                get {
                    return this.typeField;
                }
                set {
                    this.typeField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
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

    #pragma warning restore 1591
