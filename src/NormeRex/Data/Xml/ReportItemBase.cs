namespace NormeRex.Data.Xml {
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The base of every element of a matrix transform analysis report.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChartItemBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportImageBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportTextItemBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ThumbPlotItemBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransformsConfigurationReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(XmlReport))]
    public abstract class ReportItemBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idField;
        
        private string titleField;
        
        private string sheetNameField;
        
        private bool includeField;
        
        private ContainerInclusionType containerInclusionField;
        
        private bool containerInclusionFieldSpecified;
        
        protected ReportItemBase() {
            this.includeField = true;
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
                this.RaisePropertyChanged("Title");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetName {
            get {
                return this.sheetNameField;
            }
            set {
                this.sheetNameField = value;
                this.RaisePropertyChanged("SheetName");
            }
        }
        
        /// <summary>
        /// Whether the element is generated into the report.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Include {
            get {
                return this.includeField;
            }
            set {
                this.includeField = value;
                this.RaisePropertyChanged("Include");
            }
        }
        
        /// <summary>
        /// For which containers the element is generated.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ContainerInclusionType ContainerInclusion {
            get {
                return this.containerInclusionField;
            }
            set {
                this.containerInclusionField = value;
                this.RaisePropertyChanged("ContainerInclusion");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContainerInclusionSpecified {
            get {
                return this.containerInclusionFieldSpecified;
            }
            set {
                this.containerInclusionFieldSpecified = value;
                this.RaisePropertyChanged("ContainerInclusionSpecified");
            }
        }
        
        /// <summary>
        /// The container inclusion in force: the one set, or else the default of the element's
        /// kind. Text items, the measurement meta data and the QC results are generated for the
        /// first container only; layouts for each container, or once when the containers are
        /// plexes; all other elements for each container.
        /// </summary>
        public ContainerInclusionType GetContainerInclusion(bool usePlexContainers) {
            if (this.ContainerInclusionSpecified && this.ContainerInclusion != ContainerInclusionType.Default) {
                return this.ContainerInclusion;
            }
            if (this is ReportTextItemBase || this is MeasurementMetaDataReport || this is QCResultsReport) {
                return ContainerInclusionType.First;
            }
            if (this is LayoutReport || this is MatrixTransformAnalysisReportLayout) {
                return usePlexContainers ? ContainerInclusionType.First : ContainerInclusionType.All;
            }
            return ContainerInclusionType.All;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
