namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    public class MatrixColumn : ContainerReferenceColumnBase {

        private string matrixIdField;

        private XYDataDisplayType xYDataField;

        private ScanDataDisplayType scanDataField;

        public MatrixColumn() {
            this.xYDataField = XYDataDisplayType.ThumbPlot;
            this.scanDataField = ScanDataDisplayType.ThumbPlot;
        }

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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(XYDataDisplayType.ThumbPlot)]
        public XYDataDisplayType XYData {
            get {
                return this.xYDataField;
            }
            set {
                this.xYDataField = value;
                this.RaisePropertyChanged("XYData");
            }
        }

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

        public override int GetHashCode() {
            return (((((base.GetHashCode() * 31) ^ ((this.MatrixId != null) ? this.MatrixId.GetHashCode() : 0)) * 31) 
                        ^ ((int) this.XYData)) * 31) 
                        ^ ((int) this.ScanData);
        }
    }
}
