namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MatrixViewReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LayoutReport))]
    public abstract class ReportImageBase : ReportItemBase {

        private LayoutSize sizeField;

        private bool sizeFieldSpecified;

        private SizeUnits sizeCustomUnitsField;

        private bool sizeCustomUnitsFieldSpecified;

        private double sizeCustomWidthField;

        private bool sizeCustomWidthFieldSpecified;

        private double sizeCustomHeightField;

        private bool sizeCustomHeightFieldSpecified;

        protected ReportImageBase() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LayoutSize Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.RaisePropertyChanged("Size");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeSpecified {
            get {
                return this.sizeFieldSpecified;
            }
            set {
                this.sizeFieldSpecified = value;
                this.RaisePropertyChanged("SizeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SizeUnits SizeCustomUnits {
            get {
                return this.sizeCustomUnitsField;
            }
            set {
                this.sizeCustomUnitsField = value;
                this.RaisePropertyChanged("SizeCustomUnits");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeCustomUnitsSpecified {
            get {
                return this.sizeCustomUnitsFieldSpecified;
            }
            set {
                this.sizeCustomUnitsFieldSpecified = value;
                this.RaisePropertyChanged("SizeCustomUnitsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double SizeCustomWidth {
            get {
                return this.sizeCustomWidthField;
            }
            set {
                this.sizeCustomWidthField = value;
                this.RaisePropertyChanged("SizeCustomWidth");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeCustomWidthSpecified {
            get {
                return this.sizeCustomWidthFieldSpecified;
            }
            set {
                this.sizeCustomWidthFieldSpecified = value;
                this.RaisePropertyChanged("SizeCustomWidthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double SizeCustomHeight {
            get {
                return this.sizeCustomHeightField;
            }
            set {
                this.sizeCustomHeightField = value;
                this.RaisePropertyChanged("SizeCustomHeight");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeCustomHeightSpecified {
            get {
                return this.sizeCustomHeightFieldSpecified;
            }
            set {
                this.sizeCustomHeightFieldSpecified = value;
                this.RaisePropertyChanged("SizeCustomHeightSpecified");
            }
        }
    }
}
