namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CurveOverlayReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ScatterPlotXYReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistogramReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(XYPlotReport))]
    public abstract class ChartItemBase : ReportItemBase {

        private ChartCustomization chartCustomizationField;

        protected ChartItemBase() {
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/ChartCustomizations")]
        public ChartCustomization ChartCustomization {
            get {
                return this.chartCustomizationField;
            }
            set {
                this.chartCustomizationField = value;
                this.RaisePropertyChanged("ChartCustomization");
            }
        }
    }
}
