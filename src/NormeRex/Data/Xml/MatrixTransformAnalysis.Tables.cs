namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The protocol's expression tables (read by XPath in MatrixTransformAnalysisValidator as
    /// EvaluationTables/Table, ValidationTables/Table and AdviceTables/Table; the report items refer to them by id).
    /// </summary>
    public partial class MatrixTransformAnalysis {
        
        private EvaluationTable[] evaluationTablesField;
        
        private ValidationTable[] validationTablesField;
        
        private AdviceTable[] adviceTablesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", IsNullable=false)]
        public EvaluationTable[] EvaluationTables {
            get {
                return this.evaluationTablesField;
            }
            set {
                this.evaluationTablesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", IsNullable=false)]
        public ValidationTable[] ValidationTables {
            get {
                return this.validationTablesField;
            }
            set {
                this.validationTablesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", IsNullable=false)]
        public AdviceTable[] AdviceTables {
            get {
                return this.adviceTablesField;
            }
            set {
                this.adviceTablesField = value;
            }
        }
    }
}
