namespace NormeRex.Data.Xml
{
    using System.ComponentModel;
using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ImportCertificationReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NotesReport))]
    public abstract class ReportTextItemBase : ReportItemBase {

        private int sheetTextHeightField;

        public ReportTextItemBase() {
            this.sheetTextHeightField = 0;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(0)]
        public int SheetTextHeight {
            get {
                return this.sheetTextHeightField;
            }
            set {
                this.sheetTextHeightField = value;
                this.RaisePropertyChanged("SheetTextHeight");
            }
        }
    }
}
