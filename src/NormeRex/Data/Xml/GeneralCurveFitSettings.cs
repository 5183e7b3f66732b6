    /*
     * Holds general curve-fit settings as a plain object that XmlSerializer maps to and from XML.
     * It carries a list of fit-parameter entries, a mixed array of transform settings, a
     * multiple-series flag and a permitted difference between vertical scales. Each property only
     * reads or writes its backing field, so all XML behaviour comes from the serialization
     * attributes. The two value-type settings each pair with a Specified flag that the serializer
     * checks when writing and sets when reading. Code that assigns one of those values must also
     * set its flag, or the value is not saved.
     */
    #pragma warning disable 1591

    namespace NormeRex.Data.Xml {
        using System.Xml.Serialization;
        using System;
        using System.Xml.Schema;
        using System.ComponentModel;
        using System.Diagnostics;
        using System.Xml;
        
        /// <remarks/>
        public partial class GeneralCurveFitSettings {
            
            /// <summary>
            /// Backing store for FitPointSettings. The constructor fills it with an empty list, so
            /// it is null only after a caller assigns null.
            /// </summary>
            private System.Collections.Generic.List<CurveSettingsFitParameter> fitPointSettingsField;
            
            /// <summary>
            /// Backing store for TransformAnalysis. Unlike the list, the constructor does not
            /// create it, so it stays null until it is assigned or read from XML.
            /// </summary>
            private object[] transformAnalysisField;
            
            private bool evaluateMultipleSeriesField;
            
            /// <summary>
            /// The serializer reads this flag to decide whether EvaluateMultipleSeries is written.
            /// It is false by default, so a value of true is still dropped unless this flag is also
            /// true.
            /// </summary>
            private bool evaluateMultipleSeriesFieldSpecified;
            
            private float permissableDifferenceBetweenVerticalScalesField;
            
            /// <summary>
            /// Plays the same role for PermissableDifferenceBetweenVerticalScales. With this flag
            /// false, a value such as 0.5 is not written and reads back as 0.
            /// </summary>
            private bool permissableDifferenceBetweenVerticalScalesFieldSpecified;
            
            public GeneralCurveFitSettings() {
                // Starting with an empty list lets callers and the deserializer add FitParameter
                // entries without a null check.
                this.fitPointSettingsField = new System.Collections.Generic.List<CurveSettingsFitParameter>();
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlArrayAttribute()]
            [System.Xml.Serialization.XmlArrayItemAttribute("FitParameter", IsNullable=false)]
            public System.Collections.Generic.List<CurveSettingsFitParameter> FitPointSettings {
                get {
                    return this.fitPointSettingsField;
                }
                set {
                    // Assigning null replaces the list created in the constructor, so readers of
                    // FitPointSettings then need their own null check.
                    this.fitPointSettingsField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlArrayAttribute()]
            [System.Xml.Serialization.XmlArrayItemAttribute("Peak", typeof(TransformSettingsXYReductionPeak), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("XAtY", typeof(TransformSettingsXYReductionXAtY), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("MaximumSlope", typeof(TransformSettingsXYReductionMaximumSlope), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("FitParameter", typeof(TransformSettingsXYReductionFitParameter), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ReplicatesNonBayesian", typeof(TransformSettingsXYReplicatesNonBayesian), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("BaselineCorrection", typeof(TransformSettingsXYBaselineCorrection), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("DilutionFactors", typeof(TransformSettingsDilutionFactors), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("Average", typeof(TransformSettingsAverage), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("PercentageCV", typeof(TransformSettingsPercentageCV), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("StandardDeviation", typeof(TransformSettingsStandardDeviation), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("StandardErrorOfMean", typeof(TransformSettingsStandardErrorOfMean), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ReductionPeak", typeof(TransformSettingsScanReductionPeak), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ReductionMedian", typeof(TransformSettingsScanReductionMedian), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ReductionCount", typeof(TransformSettingsScanReductionCount), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ReductionStandardDeviation", typeof(TransformSettingsScanReductionStandardDeviation), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ExpressionBySampleGroup", typeof(TransformSettingsExpressionBySampleGroup), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("ExpressionBySampleType", typeof(TransformSettingsExpressionBySampleType), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("MatrixExpression", typeof(TransformSettingsMatrixExpression), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("DualMatrixExpression", typeof(TransformSettingsDualMatrixExpression), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("OutlierRemoval", typeof(TransformSettingsXYOutlierRemoval), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("OutlierRemovalForHorizontal", typeof(TransformSettingsXYOutlierRemovalForHorizontal), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("CsvExport", typeof(TransformSettingsCsvExport), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("Text", typeof(TransformSettingsText), IsNullable=false)]
            [System.Xml.Serialization.XmlArrayItemAttribute("XYAreaUnderCurve", typeof(TransformSettingsXYReductionAreaUnderCurve), IsNullable=false)]
            public object[] TransformAnalysis {
                // Each item's runtime type picks its element name from the attributes above; for
                // example, a TransformSettingsAverage item is written as an Average element. On
                // reading, each element name picks the type to create, and an item of a type not
                // listed cannot be serialized.
                get {
                    return this.transformAnalysisField;
                }
                set {
                    this.transformAnalysisField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute()]
            public bool EvaluateMultipleSeries {
                get {
                    return this.evaluateMultipleSeriesField;
                }
                set {
                    this.evaluateMultipleSeriesField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool EvaluateMultipleSeriesSpecified {
                // XmlIgnore keeps this flag out of the XML itself. The serializer sets it to true
                // when it reads an EvaluateMultipleSeries element.
                get {
                    return this.evaluateMultipleSeriesFieldSpecified;
                }
                set {
                    this.evaluateMultipleSeriesFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute()]
            public float PermissableDifferenceBetweenVerticalScales {
                get {
                    return this.permissableDifferenceBetweenVerticalScalesField;
                }
                set {
                    this.permissableDifferenceBetweenVerticalScalesField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool PermissableDifferenceBetweenVerticalScalesSpecified {
                // Like the other flag, this is ignored in XML. It is true after reading a document
                // that contains the element and false when the element was absent.
                get {
                    return this.permissableDifferenceBetweenVerticalScalesFieldSpecified;
                }
                set {
                    this.permissableDifferenceBetweenVerticalScalesFieldSpecified = value;
                }
            }
        }
    }

    #pragma warning restore 1591
