namespace NormeRex.Data.Xml
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Import", Namespace="", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportConfig : MarshalByRefObject
    {

        private Methods methodsField;

        private int fileSizeLimitMBField = 15;

        /// <remarks/>
        public Methods Methods
        {
            get
            {
                return this.methodsField;
            }
            set
            {
                this.methodsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(15)]
        public int FileSizeLimitMB
        {
            get
            {
                return this.fileSizeLimitMBField;
            }
            set
            {
                this.fileSizeLimitMBField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Methods {
        
        private Wizard2XmlConfig wizard2XmlField;

        /// <remarks/>
        public Wizard2XmlConfig Wizard2Xml {
            get {
                return this.wizard2XmlField;
            }
            set {
                this.wizard2XmlField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Wizard2XmlConfig))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportMethodConfigBase {
        
        /// <remarks/>
        public ImportMethodConfigBase() {
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Wizard2XmlConfig : ImportMethodConfigBase
    {

        private bool skipTrailingIsHolderDetectedIsFalseField = false;

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SkipTrailingIsHolderDetectedIsFalse
        {
            get
            {
                return this.skipTrailingIsHolderDetectedIsFalseField;
            }
            set
            {
                this.skipTrailingIsHolderDetectedIsFalseField = value;
            }
        }
    }
}
