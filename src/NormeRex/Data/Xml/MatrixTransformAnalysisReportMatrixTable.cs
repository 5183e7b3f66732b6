namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisReportMatrixTable : ThumbPlotItemBase {
        
        private MatrixTransformAnalysisReportMatrixTableFieldData fieldDataField;
        
        private bool fieldDataFieldSpecified;
        
        private MatrixTableReportArrangement arrangementField;
        
        private bool arrangementFieldSpecified;
        
        private bool includeThumbPlotsField;
        
        private bool includeThumbPlotsFieldSpecified;
        
        public MatrixTransformAnalysisReportMatrixTable() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisReportMatrixTableFieldData FieldData {
            get {
                return this.fieldDataField;
            }
            set {
                this.fieldDataField = value;
                this.RaisePropertyChanged("FieldData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FieldDataSpecified {
            get {
                return this.fieldDataFieldSpecified;
            }
            set {
                this.fieldDataFieldSpecified = value;
                this.RaisePropertyChanged("FieldDataSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTableReportArrangement Arrangement {
            get {
                return this.arrangementField;
            }
            set {
                this.arrangementField = value;
                this.RaisePropertyChanged("Arrangement");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ArrangementSpecified {
            get {
                return this.arrangementFieldSpecified;
            }
            set {
                this.arrangementFieldSpecified = value;
                this.RaisePropertyChanged("ArrangementSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeThumbPlots {
            get {
                return this.includeThumbPlotsField;
            }
            set {
                this.includeThumbPlotsField = value;
                this.RaisePropertyChanged("IncludeThumbPlots");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeThumbPlotsSpecified {
            get {
                return this.includeThumbPlotsFieldSpecified;
            }
            set {
                this.includeThumbPlotsFieldSpecified = value;
                this.RaisePropertyChanged("IncludeThumbPlotsSpecified");
            }
        }
    }
}
