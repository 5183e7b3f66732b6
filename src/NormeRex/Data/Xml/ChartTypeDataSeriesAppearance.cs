using System;
using System.Xml.Schema;

namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ChartTypeDataSeriesAppearance : object, System.ComponentModel.INotifyPropertyChanged {
        
        private Marker markerField;
        
        private bool markerFieldSpecified;
        
        private uint markerSizeField;
        
        private bool markerSizeFieldSpecified;
        
        private string markerColourField;
        
        private bool lineShowField;
        
        private bool lineShowFieldSpecified;
        
        private string lineColourField;
        
        private double lineWidthField;
        
        private bool lineWidthFieldSpecified;
        
        private DashTypes lineDashTypeField;
        
        private bool lineDashTypeFieldSpecified;
        
        public ChartTypeDataSeriesAppearance() {}
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Marker Marker {
            get {
                return this.markerField;
            }
            set {
                this.markerField = value;
                this.RaisePropertyChanged("Marker");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkerSpecified {
            get {
                return this.markerFieldSpecified;
            }
            set {
                this.markerFieldSpecified = value;
                this.RaisePropertyChanged("MarkerSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MarkerSize {
            get {
                return this.markerSizeField;
            }
            set {
                this.markerSizeField = value;
                this.RaisePropertyChanged("MarkerSize");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkerSizeSpecified {
            get {
                return this.markerSizeFieldSpecified;
            }
            set {
                this.markerSizeFieldSpecified = value;
                this.RaisePropertyChanged("MarkerSizeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MarkerColour {
            get {
                return this.markerColourField;
            }
            set {
                this.markerColourField = value;
                this.RaisePropertyChanged("MarkerColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool LineShow {
            get {
                return this.lineShowField;
            }
            set {
                this.lineShowField = value;
                this.RaisePropertyChanged("LineShow");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineShowSpecified {
            get {
                return this.lineShowFieldSpecified;
            }
            set {
                this.lineShowFieldSpecified = value;
                this.RaisePropertyChanged("LineShowSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineColour {
            get {
                return this.lineColourField;
            }
            set {
                this.lineColourField = value;
                this.RaisePropertyChanged("LineColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double LineWidth {
            get {
                return this.lineWidthField;
            }
            set {
                this.lineWidthField = value;
                this.RaisePropertyChanged("LineWidth");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineWidthSpecified {
            get {
                return this.lineWidthFieldSpecified;
            }
            set {
                this.lineWidthFieldSpecified = value;
                this.RaisePropertyChanged("LineWidthSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DashTypes LineDashType {
            get {
                return this.lineDashTypeField;
            }
            set {
                this.lineDashTypeField = value;
                this.RaisePropertyChanged("LineDashType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineDashTypeSpecified {
            get {
                return this.lineDashTypeFieldSpecified;
            }
            set {
                this.lineDashTypeFieldSpecified = value;
                this.RaisePropertyChanged("LineDashTypeSpecified");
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
