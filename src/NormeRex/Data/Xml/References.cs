namespace NormeRex.Data.Xml
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CellsReferences {
        
        private ContainerCellsReferences[] containersField;
                
        public bool HasDataReferences()
        {
            if (this.Containers == null) return false;
            return this.Containers
                .SelectMany(cr => cr.Matrices
                    .SelectMany(m => m.EnumerateDataReferences().Where(r => !string.IsNullOrWhiteSpace(r))))
                .Any();
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Containers")]
        public ContainerCellsReferences[] Containers {
            get {
                return this.containersField;
            }
            set {
                this.containersField = value;
            }
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GridMatrixReferences : MatrixReferencesBase {
        
        private string dataReferenceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DataReference {
            get {
                return this.dataReferenceField;
            }
            set {
                this.dataReferenceField = value;
            }
        }

        public override IEnumerable<string> EnumerateDataReferences()
        {
            return new[] { this.DataReference };
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ColumnsMatrixReferences : MatrixReferencesBase {
        
        private ColumnCellsReference[] columnsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Columns")]
        public ColumnCellsReference[] Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }

        public override IEnumerable<string> EnumerateDataReferences()
        {
            return this.Columns.Select(c => c.Reference);
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RowsMatrixReferences : MatrixReferencesBase {
        
        private RowCellsReference[] rowsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Rows")]
        public RowCellsReference[] Rows {
            get {
                return this.rowsField;
            }
            set {
                this.rowsField = value;
            }
        }

        public override IEnumerable<string> EnumerateDataReferences()
        {
            return this.Rows.Select(c => c.Reference);
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PositionsMatrixReferences : MatrixReferencesBase {
        
        private PositionCellsReference[] positionsField;
        

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Positions")]
        public PositionCellsReference[] Positions {
            get {
                return this.positionsField;
            }
            set {
                this.positionsField = value;
            }
        }

        public override IEnumerable<string> EnumerateDataReferences()
        {
            return this.Positions.Select(c => c.Reference);
        }
    }
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ColumnsMatrixReferences))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PositionsMatrixReferences))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RowsMatrixReferences))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GridMatrixReferences))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class MatrixReferencesBase {
        
        private string nameReferenceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NameReference {
            get {
                return this.nameReferenceField;
            }
            set {
                this.nameReferenceField = value;
            }
        }

        public abstract IEnumerable<string> EnumerateDataReferences();
    }
}
