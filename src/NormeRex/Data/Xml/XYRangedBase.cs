namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// Settings of the XY transforms that read their points within an optional X range: XMin and XMax hold the
    /// bounds as the analysis file stores them (a number or an expression evaluated per position; empty leaves
    /// that side open). Read by the analysis core's ranged XY transforms and set by the import wizard's kinetic chart.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class XYRangedBase : XYBase {
        
        private string xMinField;
        
        private string xMaxField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XMin {
            get {
                return this.xMinField;
            }
            set {
                this.xMinField = value;
                this.RaisePropertyChanged("XMin");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XMax {
            get {
                return this.xMaxField;
            }
            set {
                this.xMaxField = value;
                this.RaisePropertyChanged("XMax");
            }
        }
    }
    
    // The ranged XY settings whose generated pieces name no base.
    public partial class TransformSettingsXYBaselineCorrection : XYRangedBase { }
    public partial class TransformSettingsXYOutlierRemoval : XYRangedBase { }
    public partial class TransformSettingsXYOutlierRemovalForHorizontal : XYRangedBase { }
    public partial class TransformSettingsXYReductionAreaUnderCurve : XYRangedBase { }
    public partial class TransformSettingsXYReductionFitParameter : XYRangedBase { }
    public partial class TransformSettingsXYReductionMaximumSlope : XYRangedBase { }
    public partial class TransformSettingsXYReductionPeak : XYRangedBase { }
    public partial class TransformSettingsXYReductionXAtY : XYRangedBase { }
    public partial class TransformSettingsXYReplicatesAverage : XYRangedBase { }
}
