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
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
        public partial class StandardCurveFitSettings : StandardCurveFitSettingsBase, IFitSettings, IChartSettings, IChartAxisTypeSettings, ICurveFitWithLimits {
            
            private System.Collections.Generic.List<CurveSettingsFitParameter> fitPointSettingsField;
            
            public StandardCurveFitSettings() {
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
                    this.fitPointSettingsField = value;
                }
            }

            // Members also held by MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFit (the same
            // settings under the xsd's long name, not built).
            
            private int standardTypeField;
            
            private string concentrationsField;
            
            private int zeroTypeField;
            
            private bool zeroTypeFieldSpecified;
            
            private int zeroGroupField;
            
            private bool zeroGroupFieldSpecified;
            
            private MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard fitToStandardField;
            
            private bool xTransformFieldSpecified;
            
            private bool yTransformFieldSpecified;
            
            private double limitAccuracyField = 20D;
            
            private double limitPrecisionPcvField = 20D;
            
            private LimitPrecisionPcvSource limitPrecisionPcvSourceField;
            
            private bool limitPrecisionPcvSourceFieldSpecified;
            
            private ErrorBarsType errorBarsField;
            
            private bool errorBarsFieldSpecified;
            
            /// <summary>
            /// Multiplex settings (Item) carry a fit and weight method for each container (analyte), which the fit
            /// then takes where they are specified.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool FitMethodPerContainer {
                get {
                    return this.Item is MultiplexSettings;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int StandardType {
                get {
                    return this.standardTypeField;
                }
                set {
                    this.standardTypeField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string Concentrations {
                get {
                    return this.concentrationsField;
                }
                set {
                    this.concentrationsField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int ZeroType {
                get {
                    return this.zeroTypeField;
                }
                set {
                    this.zeroTypeField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ZeroTypeSpecified {
                get {
                    return this.zeroTypeFieldSpecified;
                }
                set {
                    this.zeroTypeFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int ZeroGroup {
                get {
                    return this.zeroGroupField;
                }
                set {
                    this.zeroGroupField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ZeroGroupSpecified {
                get {
                    return this.zeroGroupFieldSpecified;
                }
                set {
                    this.zeroGroupFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard FitToStandard {
                get {
                    return this.fitToStandardField;
                }
                set {
                    this.fitToStandardField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool XTransformSpecified {
                get {
                    return this.xTransformFieldSpecified;
                }
                set {
                    this.xTransformFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool YTransformSpecified {
                get {
                    return this.yTransformFieldSpecified;
                }
                set {
                    this.yTransformFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            [System.ComponentModel.DefaultValueAttribute(20D)]
            public double LimitAccuracy {
                get {
                    return this.limitAccuracyField;
                }
                set {
                    this.limitAccuracyField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            [System.ComponentModel.DefaultValueAttribute(20D)]
            public double LimitPrecisionPcv {
                get {
                    return this.limitPrecisionPcvField;
                }
                set {
                    this.limitPrecisionPcvField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public LimitPrecisionPcvSource LimitPrecisionPcvSource {
                get {
                    return this.limitPrecisionPcvSourceField;
                }
                set {
                    this.limitPrecisionPcvSourceField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool LimitPrecisionPcvSourceSpecified {
                get {
                    return this.limitPrecisionPcvSourceFieldSpecified;
                }
                set {
                    this.limitPrecisionPcvSourceFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public ErrorBarsType ErrorBars {
                get {
                    return this.errorBarsField;
                }
                set {
                    this.errorBarsField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ErrorBarsSpecified {
                get {
                    return this.errorBarsFieldSpecified;
                }
                set {
                    this.errorBarsFieldSpecified = value;
                }
            }
            
            private PlotCalibrators plotCalibratorsField;
            
            private bool plotCalibratorsFieldSpecified;
            
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public PlotCalibrators PlotCalibrators {
                get {
                    return this.plotCalibratorsField;
                }
                set {
                    this.plotCalibratorsField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool PlotCalibratorsSpecified {
                get {
                    return this.plotCalibratorsFieldSpecified;
                }
                set {
                    this.plotCalibratorsFieldSpecified = value;
                }
            }
        }
    }

    #pragma warning restore 1591
