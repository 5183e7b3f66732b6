using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis", AnonymousType = true)]
    public class TransformSettingsClusterAnalysis : object, System.ComponentModel.INotifyPropertyChanged, IChartSettings, IChartAxisTypeSettings {
        
        private ChartCustomization chartCustomizationField;
        
        private ChartAxisType xAxisTypeField;
        
        private bool xAxisTypeFieldSpecified;
        
        private ChartAxisType yAxisTypeField;
        
        private bool yAxisTypeFieldSpecified;
        
        private string xAxisTitleField;
        
        private string yAxisTitleField;
        
        private string xAxisLogBaseField;
        
        private string yAxisLogBaseField;
        
        private string clusterCountField;
        
        private string chartTitleField;
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType XAxisType {
            get {
                return this.xAxisTypeField;
            }
            set {
                this.xAxisTypeField = value;
                this.RaisePropertyChanged("XAxisType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTypeSpecified {
            get {
                return this.xAxisTypeFieldSpecified;
            }
            set {
                this.xAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("XAxisTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType YAxisType {
            get {
                return this.yAxisTypeField;
            }
            set {
                this.yAxisTypeField = value;
                this.RaisePropertyChanged("YAxisType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisTypeSpecified {
            get {
                return this.yAxisTypeFieldSpecified;
            }
            set {
                this.yAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("YAxisTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisTitle {
            get {
                return this.xAxisTitleField;
            }
            set {
                this.xAxisTitleField = value;
                this.RaisePropertyChanged("XAxisTitle");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisTitle {
            get {
                return this.yAxisTitleField;
            }
            set {
                this.yAxisTitleField = value;
                this.RaisePropertyChanged("YAxisTitle");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisLogBase {
            get {
                return this.xAxisLogBaseField;
            }
            set {
                this.xAxisLogBaseField = value;
                this.RaisePropertyChanged("XAxisLogBase");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisLogBase {
            get {
                return this.yAxisLogBaseField;
            }
            set {
                this.yAxisLogBaseField = value;
                this.RaisePropertyChanged("YAxisLogBase");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ClusterCount {
            get {
                return this.clusterCountField;
            }
            set {
                this.clusterCountField = value;
                this.RaisePropertyChanged("ClusterCount");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ChartTitle {
            get {
                return this.chartTitleField;
            }
            set {
                this.chartTitleField = value;
                this.RaisePropertyChanged("ChartTitle");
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
