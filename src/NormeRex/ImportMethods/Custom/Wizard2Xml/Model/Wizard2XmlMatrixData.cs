namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Model
{


    /// <summary>
    /// A structure element of measure data with all levels i.e. Measurement => Isotope
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class WizardMeasurementData {
        
        private WizardMeasurementDataIsotope[] isotopeListField;
        
        private WizardMeasurementDataMeasurementList measurementListField;

        private string wizardSoftwareVersionField;
        
        private string measuredByField;
        
        private string instrumentSerialNumberField;
        
        private string protocolNameField;
        
        private string protocolCustomRunIdField;
        
        private string protocolDescriptionField;
        
        private string protocolIDField;
        
        private bool dynamicWindowsInUseField;
        
        private bool spilloverCorrectionInUseField;
        
        private bool backgroundCorrectionInUseField;

        private bool decayCorrectionInUseField;

        private string cpmAssayRunIdField;

        private string assayMeasurementIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Isotope", IsNullable=false)]
        public WizardMeasurementDataIsotope[] IsotopeList {
            get {
                return this.isotopeListField;
            }
            set {
                this.isotopeListField = value;
            }
        }
        
        /// <remarks/>
        public WizardMeasurementDataMeasurementList MeasurementList {
            get {
                return this.measurementListField;
            }
            set {
                this.measurementListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WizardSoftwareVersion {
            get {
                return this.wizardSoftwareVersionField;
            }
            set {
                this.wizardSoftwareVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MeasuredBy {
            get {
                return this.measuredByField;
            }
            set {
                this.measuredByField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InstrumentSerialNumber {
            get {
                return this.instrumentSerialNumberField;
            }
            set {
                this.instrumentSerialNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProtocolName {
            get {
                return this.protocolNameField;
            }
            set {
                this.protocolNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProtocolCustomRunId {
            get {
                return this.protocolCustomRunIdField;
            }
            set {
                this.protocolCustomRunIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProtocolDescription {
            get {
                return this.protocolDescriptionField;
            }
            set {
                this.protocolDescriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string ProtocolID {
            get {
                return this.protocolIDField;
            }
            set {
                this.protocolIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DynamicWindowsInUse {
            get {
                return this.dynamicWindowsInUseField;
            }
            set {
                this.dynamicWindowsInUseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SpilloverCorrectionInUse {
            get {
                return this.spilloverCorrectionInUseField;
            }
            set {
                this.spilloverCorrectionInUseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BackgroundCorrectionInUse {
            get {
                return this.backgroundCorrectionInUseField;
            }
            set {
                this.backgroundCorrectionInUseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DecayCorrectionInUse {
            get {
                return this.decayCorrectionInUseField;
            }
            set {
                this.decayCorrectionInUseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string CpmAssayRunId {
            get {
                return this.cpmAssayRunIdField;
            }
            set {
                this.cpmAssayRunIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string AssayMeasurementId {
            get {
                return this.assayMeasurementIdField;
            }
            set {
                this.assayMeasurementIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class WizardMeasurementDataIsotope {
        
        private string nameField;

        private string lowerEnergyWindowKevField;
        
        private string upperEnergyWindowKevField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string LowerEnergyWindowKev {
            get {
                return this.lowerEnergyWindowKevField;
            }
            set {
                this.lowerEnergyWindowKevField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string UpperEnergyWindowKev {
            get {
                return this.upperEnergyWindowKevField;
            }
            set {
                this.upperEnergyWindowKevField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class WizardMeasurementDataMeasurementList {
        
        private Measurement[] measurementField;

        private int numberOfSamplesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Measurement")]
        public Measurement[] Measurement {
            get {
                return this.measurementField;
            }
            set {
                this.measurementField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int NumberOfSamples {
            get {
                return this.numberOfSamplesField;
            }
            set {
                this.numberOfSamplesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Measurement {
        
        private MeasurementSpectrumChannelCounts spectrumChannelCountsField;
        
        private MeasurementIsotope[] isotopeListField;
        
        private string idField;
        
        private string rackField;
        
        private int rackSizeField;
        
        private string samplePositionInRackField;
        
        private int repeatField;
        
        private string detectorField;
        
        private string isHolderDetectedField;
        
        private string deadTimePercentField;
        
        private string sampleBarCodeField;
        
        private string allChannelCountsField;
        
        private string lastChannelCountsField;
        
        private string startTimeField;
        
        private string sampleCountTimeSecsField;
        
        /// <remarks/>
        public MeasurementSpectrumChannelCounts SpectrumChannelCounts {
            get {
                return this.spectrumChannelCountsField;
            }
            set {
                this.spectrumChannelCountsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Isotope", IsNullable=false)]
        public MeasurementIsotope[] IsotopeList {
            get {
                return this.isotopeListField;
            }
            set {
                this.isotopeListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Rack {
            get {
                return this.rackField;
            }
            set {
                this.rackField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RackSize {
            get {
                return this.rackSizeField;
            }
            set {
                this.rackSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string SamplePositionInRack {
            get {
                return this.samplePositionInRackField;
            }
            set {
                this.samplePositionInRackField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Repeat {
            get {
                return this.repeatField;
            }
            set {
                this.repeatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Detector {
            get {
                return this.detectorField;
            }
            set {
                this.detectorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsHolderDetected {
            get {
                return this.isHolderDetectedField;
            }
            set {
                this.isHolderDetectedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DeadTimePercent {
            get {
                return this.deadTimePercentField;
            }
            set {
                this.deadTimePercentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleBarCode {
            get {
                return this.sampleBarCodeField;
            }
            set {
                this.sampleBarCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string AllChannelCounts {
            get {
                return this.allChannelCountsField;
            }
            set {
                this.allChannelCountsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string LastChannelCounts {
            get {
                return this.lastChannelCountsField;
            }
            set {
                this.lastChannelCountsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleCountTimeSecs {
            get {
                return this.sampleCountTimeSecsField;
            }
            set {
                this.sampleCountTimeSecsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MeasurementSpectrumChannelCounts {
        private string numberOfChannelsField;
        
        private decimal kevEnergyPerChannelField;

        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string NumberOfChannels {
            get {
                return this.numberOfChannelsField;
            }
            set {
                this.numberOfChannelsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal KevEnergyPerChannel {
            get {
                return this.kevEnergyPerChannelField;
            }
            set {
                this.kevEnergyPerChannelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MeasurementIsotope {
        
        private string nameField;
        
        private double countsField;
        
        private double cPMField;
        
        private double dPMField;
        
        private double efficiencyField;
        
        private double errorCpmPercentField;
        
        private string infoFlagField;
        
        private string diagnosticInfoField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Counts {
            get {
                return this.countsField;
            }
            set {
                this.countsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double CPM {
            get {
                return this.cPMField;
            }
            set {
                this.cPMField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double DPM {
            get {
                return this.dPMField;
            }
            set {
                this.dPMField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Efficiency {
            get {
                return this.efficiencyField;
            }
            set {
                this.efficiencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ErrorCpmPercent {
            get {
                return this.errorCpmPercentField;
            }
            set {
                this.errorCpmPercentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InfoFlag {
            get {
                return this.infoFlagField;
            }
            set {
                this.infoFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DiagnosticInfo {
            get {
                return this.diagnosticInfoField;
            }
            set {
                this.diagnosticInfoField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    public enum IsotopeFlag {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("")]
        Item,
        
        /// <remarks/>
        U,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        S,
        
        /// <remarks/>
        I,
    }


}
