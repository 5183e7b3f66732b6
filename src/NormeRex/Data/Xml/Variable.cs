namespace NormeRex.Data.Xml
{
    using System.Linq;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QualificationColumn : SampleTableColumnBase {
        
        private QualificationColumnReference[] referencesField;
        
        private QualificationRule[] sampleReportLabelField;
        
        private QualificationTargetType evaluateField;
        
        public QualificationColumn() {
            this.evaluateField = QualificationTargetType.Average;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Reference", IsNullable=false)]
        public QualificationColumnReference[] References {
            get {
                return this.referencesField;
            }
            set {
                this.referencesField = value;
                this.RaisePropertyChanged("References");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public QualificationRule[] SampleReportLabel {
            get {
                return this.sampleReportLabelField;
            }
            set {
                this.sampleReportLabelField = value;
                this.RaisePropertyChanged("SampleReportLabel");
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(QualificationTargetType.Average)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public QualificationTargetType Evaluate {
            get {
                return this.evaluateField;
            }
            set {
                this.evaluateField = value;
                this.RaisePropertyChanged("Evaluate");
            }
        }


        public override int GetHashCode()
        {
            var hash = base.GetHashCode();
            foreach (var child in this.References ?? Enumerable.Empty<QualificationColumnReference>())
            {
                hash = hash * 53 ^ child.GetHashCode();
            }
            foreach (var child in this.SampleReportLabel ?? Enumerable.Empty<QualificationRule>())
            {
                hash = hash * 53 ^ child.GetHashCode();
            }
            hash = hash * 53 ^ (int)this.Evaluate;
            return hash;
        }
    }



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QualificationColumnReference : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idField;
        
        private string matrixIdField;
        
        private int containerField;

        private bool containerFieldSpecified;


        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MatrixId {
            get {
                return this.matrixIdField;
            }
            set {
                this.matrixIdField = value;
                this.RaisePropertyChanged("MatrixId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Container {
            get {
                return this.containerField;
            }
            set {
                this.containerField = value;
                this.RaisePropertyChanged("Container");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContainerSpecified {
            get {
                return this.containerFieldSpecified;
            }
            set {
                this.containerFieldSpecified = value;
                this.RaisePropertyChanged("ContainerSpecified");
            }
        }


        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public override int GetHashCode()
        {
            return (((((this.Id != null ? this.Id.GetHashCode() : 0) * 71) ^ (this.MatrixId != null ? this.MatrixId.GetHashCode() : 0)) * 71) ^ this.Container) * 71 ^ this.ContainerSpecified.GetHashCode();
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PositionColumn : SampleTableColumnBase {
        
        private PositionColumnType typeField;

        public PositionColumn() {
            this.typeField = PositionColumnType.Reference;
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(PositionColumnType.Reference)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PositionColumnType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }


        }

        public override int GetHashCode()
        {
            return base.GetHashCode() * 11 ^ (int)this.Type;
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SampleColumn : SampleTableColumnBase {
        
        private SampleGroupNumbers groupNumbersField;
        
        private bool includeIconsField;

        public SampleColumn() {
            this.groupNumbersField = SampleGroupNumbers.Include;
            this.includeIconsField = true;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(SampleGroupNumbers.Include)]
        public SampleGroupNumbers GroupNumbers {
            get {
                return this.groupNumbersField;
            }
            set {
                this.groupNumbersField = value;
                this.RaisePropertyChanged("GroupNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IncludeIcons {
            get {
                return this.includeIconsField;
            }
            set {
                this.includeIconsField = value;
                this.RaisePropertyChanged("IncludeIcons");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ShapeIconType IconType { get; set; }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 5 ^ (int)this.GroupNumbers) * 5 ^ this.IncludeIcons.GetHashCode();
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformContentColumn : ContainerReferenceColumnBase {
        
        private string transformContentIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransformContentId {
            get {
                return this.transformContentIdField;
            }
            set {
                this.transformContentIdField = value;
                this.RaisePropertyChanged("TransformContentId");
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() * 41 ^ (this.TransformContentId == null ? 0 : this.TransformContentId.GetHashCode());
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SampleTableReport : SampleTableBase {
        
        private SampleGroupNumbers sampleGroupNumbersField;
        
        private FieldDataRelativePosition fieldDataField;

        private bool fieldDataFieldSpecified;

        private bool includeThumbPlotsField;

        private bool includeThumbPlotsFieldSpecified;

        private bool includePositionsField;
        
        private bool includeSampleNumbersField;
        
        private bool includeSampleIconsField;
        
        private string positionsTextField;
        
        private string sampleNumbersTextField;
        
        private XYDataDisplayType xYDataField;
        
        private ScanDataDisplayType scanDataField;

        public SampleTableReport() {
            this.sampleGroupNumbersField = SampleGroupNumbers.Include;
            this.includePositionsField = true;
            this.includeSampleNumbersField = false;
            this.includeSampleIconsField = true;
            this.xYDataField = XYDataDisplayType.ThumbPlot;
            this.scanDataField = ScanDataDisplayType.ThumbPlot;
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(SampleGroupNumbers.Include)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SampleGroupNumbers SampleGroupNumbers {
            get {
                return this.sampleGroupNumbersField;
            }
            set {
                this.sampleGroupNumbersField = value;
                this.RaisePropertyChanged("SampleGroupNumbers");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FieldDataRelativePosition FieldData {
            set {
                this.fieldDataField = value;
                RaisePropertyChanged("FieldData");
            }
            get {
                return this.fieldDataField;
            }
        }


        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FieldDataSpecified {
            set {
                this.fieldDataFieldSpecified = value;
                RaisePropertyChanged("FieldDataSpecified");
            }
            get {
                return fieldDataFieldSpecified;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeThumbPlots {
            set {
                this.includeThumbPlotsField = value;
                RaisePropertyChanged("IncludeThumbPlots");
            }
            get {
                return this.includeThumbPlotsField;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeThumbPlotsSpecified {
            set {
                this.includeThumbPlotsFieldSpecified = value;
                RaisePropertyChanged("IncludeThumbPlotsSpecified");
            }
            get {
                return includeThumbPlotsFieldSpecified;
            }
        }


        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludePositions {
            get {
                return this.includePositionsField;
            }
            set {
                this.includePositionsField = value;
                this.RaisePropertyChanged("IncludePositions");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IncludeSampleNumbers {
            get {
                return this.includeSampleNumbersField;
            }
            set {
                this.includeSampleNumbersField = value;
                this.RaisePropertyChanged("IncludeSampleNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IncludeSampleIcons {
            get {
                return this.includeSampleIconsField;
            }
            set {
                this.includeSampleIconsField = value;
                this.RaisePropertyChanged("IncludeSampleIcons");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PositionsText {
            get {
                return this.positionsTextField;
            }
            set {
                this.positionsTextField = value;
                this.RaisePropertyChanged("PositionsText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleNumbersText {
            get {
                return this.sampleNumbersTextField;
            }
            set {
                this.sampleNumbersTextField = value;
                this.RaisePropertyChanged("SampleNumbersText");
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(XYDataDisplayType.ThumbPlot)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XYDataDisplayType XYData {
            get {
                return this.xYDataField;
            }
            set {
                this.xYDataField = value;
                this.RaisePropertyChanged("XYData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(ScanDataDisplayType.ThumbPlot)]
        public ScanDataDisplayType ScanData {
            get {
                return this.scanDataField;
            }
            set {
                this.scanDataField = value;
                this.RaisePropertyChanged("ScanData");
            }
        }
    }
}
