namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisReport {
        
        private ReportItemBase[] itemsField;
        
        public MatrixTransformAnalysisReport() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SampleTable", typeof(SampleTableReport))]
        [System.Xml.Serialization.XmlElementAttribute("MatrixTable", typeof(MatrixTableReport))]
        [System.Xml.Serialization.XmlElementAttribute("Layout", typeof(LayoutReport))]
        [System.Xml.Serialization.XmlElementAttribute("MatrixView", typeof(MatrixViewReport))]
        [System.Xml.Serialization.XmlElementAttribute("EvaluationsTable", typeof(EvaluationsTableReport))]
        [System.Xml.Serialization.XmlElementAttribute("Notes", typeof(NotesReport))]
        [System.Xml.Serialization.XmlElementAttribute("Histogram", typeof(HistogramReport))]
        [System.Xml.Serialization.XmlElementAttribute("MeasurementMetaData", typeof(MeasurementMetaDataReport))]
        [System.Xml.Serialization.XmlElementAttribute("Text", typeof(TextReport))]
        [System.Xml.Serialization.XmlElementAttribute("TransformContent", typeof(TransformContentReport))]
        [System.Xml.Serialization.XmlElementAttribute("ScatterPlotXY", typeof(ScatterPlotXYReport))]
        [System.Xml.Serialization.XmlElementAttribute("Script", typeof(ScriptReport))]
        [System.Xml.Serialization.XmlElementAttribute("CurveOverlay", typeof(CurveOverlayReport))]
        [System.Xml.Serialization.XmlElementAttribute("ElectronicSignature", typeof(ElectronicSignatureReport))]
        [System.Xml.Serialization.XmlElementAttribute("QCResults", typeof(QCResultsReport))]
        [System.Xml.Serialization.XmlElementAttribute("SampleTableCustomColumns", typeof(SampleTableCustomColumnsReport))]
        [System.Xml.Serialization.XmlElementAttribute("ValidationsTable", typeof(ValidationsTableReport))]
        [System.Xml.Serialization.XmlElementAttribute("XYPlot", typeof(XYPlotReport))]
        [System.Xml.Serialization.XmlElementAttribute("ImportCertification", typeof(ImportCertificationReport))]
        [System.Xml.Serialization.XmlElementAttribute("AdviceTable", typeof(AdviceTableReport))]
        [System.Xml.Serialization.XmlElementAttribute("TransformsConfiguration", typeof(TransformsConfigurationReport))]
        [System.Xml.Serialization.XmlElementAttribute("Xml", typeof(XmlReport))]
        public ReportItemBase[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks>The report's print scaling, sheet order, font and Word template settings, which AnalysisReportGenerator
        /// copies onto the report it makes (AnalysisRoutineWrapper sets the font).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SheetPrintScaling SheetPrintScaling { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetOrdering { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool WordTemplateRemoveUnusedReferences { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WordTemplateRemoveReferences { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontName { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double FontSize { get; set; }
    }
}
