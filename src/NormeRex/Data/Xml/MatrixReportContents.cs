namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixReportContents {
        
        private bool includeInMatrixTablesField;
        
        private bool includeInMatrixTablesSpecifiedField;
        
        private bool includeInSampleTablesField;
        
        private bool includeInSampleTablesSpecifiedField;
        
        private string sampleTableIdsField;
        
        private bool excludeIfEmptyField;
        
        private bool excludeIfEmptySpecifiedField;
        
        public MatrixReportContents() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeInMatrixTables {
            get {
                return this.includeInMatrixTablesField;
            }
            set {
                this.includeInMatrixTablesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeInMatrixTablesSpecified {
            get {
                return this.includeInMatrixTablesSpecifiedField;
            }
            set {
                this.includeInMatrixTablesSpecifiedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeInSampleTables {
            get {
                return this.includeInSampleTablesField;
            }
            set {
                this.includeInSampleTablesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeInSampleTablesSpecified {
            get {
                return this.includeInSampleTablesSpecifiedField;
            }
            set {
                this.includeInSampleTablesSpecifiedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleTableIds {
            get {
                return this.sampleTableIdsField;
            }
            set {
                this.sampleTableIdsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExcludeIfEmpty {
            get {
                return this.excludeIfEmptyField;
            }
            set {
                this.excludeIfEmptyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcludeIfEmptySpecified {
            get {
                return this.excludeIfEmptySpecifiedField;
            }
            set {
                this.excludeIfEmptySpecifiedField = value;
            }
        }
        
        /// <remarks>How a sample table shows the matrix's replicates (written by the protocol wizard).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates SampleTableReplicates { get; set; }

        /// <remarks>The ids of the matrix tables the matrix is listed in, comma separated (as SampleTableIds).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MatrixTableIds { get; set; }

        /// <remarks>The colour scale the matrix's values are shown with in matrix tables.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(MatrixTransformColourScale.None)]
        public MatrixTransformColourScale ColourScales { get; set; }

        /// <remarks>The conditional formatting of the matrix's sample table column.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ConditionalFormattingType ConditionalFormatting { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ConditionalFormattingDataBarBorder ConditionalFormattingDataBarBorder { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConditionalFormattingDataBarBorderColour { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingDataBarBorderSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ConditionalFormattingDataBarFill ConditionalFormattingDataBarFill { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConditionalFormattingDataBarFillColour { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingDataBarFillSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConditionalFormattingDataBarMax { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConditionalFormattingDataBarMin { get; set; }
    }
}
