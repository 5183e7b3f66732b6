    #pragma warning disable 1591

    namespace NormeRex.Data.Xml {
        using System.Xml.Serialization;
        using System;
        using System.Xml.Schema;
        using System.ComponentModel;
        using System.Diagnostics;
        using System.Xml;
        
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3101.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        public partial class TransformSettingsXYOutlierRemoval {
            
            private object[] transformsField;
            
            private ClassName classNameField;
            
            private string nameField;
            
            private bool hasErrorValueField;
            
            private bool hasErrorValueFieldSpecified;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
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
            public object[] Transforms {
                get {
                    return this.transformsField;
                }
                set {
                    this.transformsField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public ClassName ClassName {
                get {
                    return this.classNameField;
                }
                set {
                    this.classNameField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=2, IsNullable=true)]
            public string Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public bool HasErrorValue {
                get {
                    return this.hasErrorValueField;
                }
                set {
                    this.hasErrorValueField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool HasErrorValueSpecified {
                get {
                    return this.hasErrorValueFieldSpecified;
                }
                set {
                    this.hasErrorValueFieldSpecified = value;
                }
            }

            /// <remarks>The number of points each local regression takes.</remarks>
            [System.Xml.Serialization.XmlElementAttribute(Order=4)]
            public int NumRegressionPoints { get; set; }

            /// <remarks>NumRegressionPoints is set.</remarks>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NumRegressionPointsSpecified { get; set; }

            /// <remarks>The distance from the regression beyond which a point is an outlier (an expression).</remarks>
            [System.Xml.Serialization.XmlElementAttribute(Order=5)]
            public string Threshold { get; set; }
        }
    }

    #pragma warning restore 1591
