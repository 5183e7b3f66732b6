using NormeRex.Data.Roslyn;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class ChartTypeDataSeries : INotifyPropertyChanged, ICloneable<ChartTypeDataSeries>
    {

        private ChartTypeDataSeriesAppearance appearanceField;

        private ChartTypeDataSeriesEquation equationField;

        private ChartTypeDataSeriesPoint[] pointField;

        private ChartTypeDataSeriesErrorBars[] errorBarsField;

        private string nameField;

        private ChartTypeDataSeriesType typeField;

        private bool hiddenField;

        private bool hiddenFieldSpecified;

        private string tagsField;

        private bool allowFlaggingField;

        private bool allowFlaggingFieldSpecified;

        private string legendGroupField;

        private bool isInputFieldField;

        private int matrixIndexField;

        private bool matrixIndexFieldSpecified;

        private int containerIndexField;

        private bool containerIndexFieldSpecified;

        public ChartTypeDataSeries()
        {
            this.typeField = ChartTypeDataSeriesType.General;
            this.isInputFieldField = false;
        }

        /// <remarks/>
        public ChartTypeDataSeriesAppearance Appearance
        {
            get
            {
                return this.appearanceField;
            }
            set
            {
                this.appearanceField = value;
                this.RaisePropertyChanged("Appearance");
            }
        }

        /// <remarks/>
        public ChartTypeDataSeriesEquation Equation
        {
            get
            {
                return this.equationField;
            }
            set
            {
                this.equationField = value;
                this.RaisePropertyChanged("Equation");
            }
        }

        /// <remarks/>
        [XmlElement("Point")]
        public ChartTypeDataSeriesPoint[] Point
        {
            get
            {
                return this.pointField;
            }
            set
            {
                this.pointField = value;
                this.RaisePropertyChanged("Point");
            }
        }

        /// <remarks/>
        [XmlElement("ErrorBars")]
        public ChartTypeDataSeriesErrorBars[] ErrorBars
        {
            get
            {
                return this.errorBarsField;
            }
            set
            {
                this.errorBarsField = value;
                this.RaisePropertyChanged("ErrorBars");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(ChartTypeDataSeriesType.General)]
        public ChartTypeDataSeriesType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public bool Hidden
        {
            get
            {
                return this.hiddenField;
            }
            set
            {
                this.hiddenField = value;
                this.RaisePropertyChanged("Hidden");
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool HiddenSpecified
        {
            get
            {
                return this.hiddenFieldSpecified;
            }
            set
            {
                this.hiddenFieldSpecified = value;
                this.RaisePropertyChanged("HiddenSpecified");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string Tags
        {
            get
            {
                return this.tagsField;
            }
            set
            {
                this.tagsField = value;
                this.RaisePropertyChanged("Tags");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public bool AllowFlagging
        {
            get
            {
                return this.allowFlaggingField;
            }
            set
            {
                this.allowFlaggingField = value;
                this.RaisePropertyChanged("AllowFlagging");
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool AllowFlaggingSpecified
        {
            get
            {
                return this.allowFlaggingFieldSpecified;
            }
            set
            {
                this.allowFlaggingFieldSpecified = value;
                this.RaisePropertyChanged("AllowFlaggingSpecified");
            }
        }

        [XmlAttribute()]
        public string LegendGroup
        {
            get
            {
                return this.legendGroupField;
            }
            set
            {
                this.legendGroupField = value;
                this.RaisePropertyChanged("LegendGroup");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsInputField
        {
            get
            {
                return this.isInputFieldField;
            }
            set
            {
                this.isInputFieldField = value;
                this.RaisePropertyChanged("IsInputField");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public int MatrixIndex
        {
            get
            {
                return this.matrixIndexField;
            }
            set
            {
                this.matrixIndexField = value;
                this.RaisePropertyChanged("MatrixIndex");
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool MatrixIndexSpecified
        {
            get
            {
                return this.matrixIndexFieldSpecified;
            }
            set
            {
                this.matrixIndexFieldSpecified = value;
                this.RaisePropertyChanged("MatrixIndexSpecified");
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public int ContainerIndex
        {
            get
            {
                return this.containerIndexField;
            }
            set
            {
                this.containerIndexField = value;
                this.RaisePropertyChanged("ContainerIndex");
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool ContainerIndexSpecified
        {
            get
            {
                return this.containerIndexFieldSpecified;
            }
            set
            {
                this.containerIndexFieldSpecified = value;
                this.RaisePropertyChanged("ContainerIndexSpecified");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ChartTypeDataSeries Clone()
        {
            ChartTypeDataSeries clone = (ChartTypeDataSeries)this.MemberwiseClone();
            clone.PropertyChanged = null;
            clone.appearanceField = ModelExtensions.CopyReflectionObject(this.appearanceField);
            if (this.pointField != null)
            {
                clone.pointField = Array.ConvertAll(this.pointField, p => ModelExtensions.CopyReflectionObject(p));
            }
            if (this.errorBarsField != null)
            {
                clone.errorBarsField = Array.ConvertAll(this.errorBarsField, e => ModelExtensions.CopyReflectionObject(e));
            }
            return clone;
        }

        /// <summary>The area the series fills (any text turns the fill on; the chart control draws no fill of its own).</summary>
        [XmlAttribute()]
        public string SeriesFillArea { get; set; }
    }
}
