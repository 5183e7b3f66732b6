namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettings : object, System.ComponentModel.INotifyPropertyChanged {
        
        private object itemField;
        
        private string typesField;
        
        private TransformSettingsExcludedResults excludedResultsField;
        
        private bool excludedResultsFieldSpecified;
        
        private string unitsField;
        
        public TransformSettings() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AutoFlag", typeof(TransformSettingsAutoFlag))]
        [System.Xml.Serialization.XmlElementAttribute("Average", typeof(TransformSettingsAverage))]
        [System.Xml.Serialization.XmlElementAttribute("BlankCorrection", typeof(TransformSettingsBlankCorrection))]
        [System.Xml.Serialization.XmlElementAttribute("DilutionFactors", typeof(TransformSettingsDilutionFactors))]
        [System.Xml.Serialization.XmlElementAttribute("DoseResponseCurves", typeof(DoseResponseCurvesSettings))]
        [System.Xml.Serialization.XmlElementAttribute("DualMatrixExpression", typeof(TransformSettingsDualMatrixExpression))]
        [System.Xml.Serialization.XmlElementAttribute("ExpressionBySampleGroup", typeof(MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup))]
        [System.Xml.Serialization.XmlElementAttribute("ExpressionBySampleReplicates", typeof(TransformSettingsExpressionBySampleReplicates))]
        [System.Xml.Serialization.XmlElementAttribute("ExpressionBySampleType", typeof(TransformSettingsExpressionBySampleType))]
        [System.Xml.Serialization.XmlElementAttribute("Factor", typeof(TransformSettingsFactor))]
        [System.Xml.Serialization.XmlElementAttribute("GeneralCurveFit", typeof(GeneralCurveFitSettings))]
        [System.Xml.Serialization.XmlElementAttribute("Median", typeof(TransformSettingsMedian))]
        [System.Xml.Serialization.XmlElementAttribute("MatrixDifference", typeof(TransformSettingsMatrixDifference))]
        [System.Xml.Serialization.XmlElementAttribute("MatrixExpression", typeof(TransformSettingsMatrixExpression))]
        [System.Xml.Serialization.XmlElementAttribute("Percentage", typeof(TransformSettingsPercentage))]
        [System.Xml.Serialization.XmlElementAttribute("PercentageCV", typeof(TransformSettingsPercentageCV))]
        [System.Xml.Serialization.XmlElementAttribute("PositionExpression", typeof(PositionExpressionSettingsData))]
        [System.Xml.Serialization.XmlElementAttribute("ReplicateOutlierRemoval", typeof(TransformSettingsReplicateOutlierRemoval))]
        [System.Xml.Serialization.XmlElementAttribute("ScanBlankCorrection", typeof(TransformSettingsScanBlankCorrection))]
        [System.Xml.Serialization.XmlElementAttribute("ScanFlag", typeof(TransformSettingsScanFlag))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionAverage", typeof(TransformSettingsScanReductionAverage))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionCount", typeof(TransformSettingsScanReductionCount))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionMedian", typeof(TransformSettingsScanReductionMedian))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionPercentageCV", typeof(TransformSettingsScanReductionPercentageCV))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionPeak", typeof(TransformSettingsScanReductionPeak))]
        [System.Xml.Serialization.XmlElementAttribute("ScanReductionStandardDeviation", typeof(TransformSettingsScanReductionStandardDeviation))]
        [System.Xml.Serialization.XmlElementAttribute("StandardCurveFit", typeof(StandardCurveFitSettings))]
        [System.Xml.Serialization.XmlElementAttribute("StandardCurveFitFromLibrary", typeof(TransformSettingsStandardCurveFitFromLibrary))]
        [System.Xml.Serialization.XmlElementAttribute("StandardDeviation", typeof(TransformSettingsStandardDeviation))]
        [System.Xml.Serialization.XmlElementAttribute("StandardErrorOfMean", typeof(TransformSettingsStandardErrorOfMean))]
        [System.Xml.Serialization.XmlElementAttribute("Variance", typeof(TransformSettingsVariance))]
        [System.Xml.Serialization.XmlElementAttribute("XYBaselineCorrection", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection))]
        [System.Xml.Serialization.XmlElementAttribute("XYBlankCorrection", typeof(TransformSettingsXYBlankCorrection))]
        [System.Xml.Serialization.XmlElementAttribute("XYDualExpression", typeof(TransformSettingsXYDualExpression))]
        [System.Xml.Serialization.XmlElementAttribute("XYExpression", typeof(TransformSettingsXYExpression))]
        [System.Xml.Serialization.XmlElementAttribute("XYFit", typeof(TransformSettingsXYFit))]
        [System.Xml.Serialization.XmlElementAttribute("XYJoin", typeof(TransformSettingsXYJoin))]
        [System.Xml.Serialization.XmlElementAttribute("XYOutlierRemoval", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval))]
        [System.Xml.Serialization.XmlElementAttribute("XYOutlierRemovalForHorizontal", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionAreaUnderCurve", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionAverage", typeof(TransformSettingsXYReductionAverage))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionFitParameter", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionFunction", typeof(TransformSettingsXYReductionFunction))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionMaximumSlope", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionPeak", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeak))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionPeakFit", typeof(TransformSettingsXYReductionPeakFit))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionTotal", typeof(TransformSettingsXYReductionTotal))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionXAtY", typeof(MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionXBetweenY", typeof(TransformSettingsXYReductionXBetweenY))]
        [System.Xml.Serialization.XmlElementAttribute("XYReductionYAtX", typeof(TransformSettingsXYReductionYAtX))]
        [System.Xml.Serialization.XmlElementAttribute("XYReplicatesAverage", typeof(TransformSettingsXYReplicatesAverage))]
        [System.Xml.Serialization.XmlElementAttribute("XYReplicatesFunction", typeof(TransformSettingsXYReplicatesFunction))]
        [System.Xml.Serialization.XmlElementAttribute("PromeganPlexTemplate", typeof(TransformSettingsPromeganPlexTemplate))]
        [System.Xml.Serialization.XmlElementAttribute("WLFit", typeof(TransformSettingsWLFit))]
        [System.Xml.Serialization.XmlElementAttribute("ClusterAnalysis", typeof(TransformSettingsClusterAnalysis))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
                this.RaisePropertyChanged("Types");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TransformSettingsExcludedResults ExcludedResults {
            get {
                return this.excludedResultsField;
            }
            set {
                this.excludedResultsField = value;
                this.RaisePropertyChanged("ExcludedResults");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcludedResultsSpecified {
            get {
                return this.excludedResultsFieldSpecified;
            }
            set {
                this.excludedResultsFieldSpecified = value;
                this.RaisePropertyChanged("ExcludedResultsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
                this.RaisePropertyChanged("Units");
            }
        }
        
        private bool flagCascadeField;
        
        /// <remarks>Whether a flagged input position flags the transform's output position (read by the analysis engine's transforms).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FlagCascade {
            get {
                return this.flagCascadeField;
            }
            set {
                this.flagCascadeField = value;
                this.RaisePropertyChanged("FlagCascade");
            }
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
