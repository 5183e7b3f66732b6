namespace NormeRex.Data.Xml {
    /// <summary>
    /// Settings of the scan (XYZ) transforms that read their points within optional X and Y ranges: the bounds as the
    /// analysis file stores them (a number or an expression evaluated per position; empty leaves that side open).
    /// Read by the XYZ input transforms.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class ScanBase {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XMin { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XMax { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YMin { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YMax { get; set; }
    }

    /// <summary> The coordinate of the peak point a scan peak reduction gives. </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum ReductionPeakResult {

        X,

        Y,

        Z,
    }

    // The scan reduction settings whose generated pieces name no base.
    public partial class TransformSettingsScanReductionCount : ScanBase { }
    public partial class TransformSettingsScanReductionMedian : ScanBase { }
    public partial class TransformSettingsScanReductionStandardDeviation : ScanBase { }

    public partial class TransformSettingsScanReductionPeak : ScanBase, NormeRex.Data.MatrixTransform.IReductionPeakTransformSettings {

        /// <summary> The maximum or the minimum of Z. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReductionPeaks Peak { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeakSpecified { get; set; }

        /// <summary> The coordinate of the peak point given. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReductionPeakResult Result { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultSpecified { get; set; }
    }

    public partial class TransformSettingsScanBlankCorrection : ScanBase, NormeRex.Data.MatrixTransform.IBlankCorrectionTransformSettings {

        /// <summary> The sample type of the blanks. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte BlankType { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlankTypeSpecified { get; set; }

        /// <summary> The group (an expression of groups) of the blanks. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BlankGroup { get; set; }
    }
}
