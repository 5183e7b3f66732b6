using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml;
using NormeRex.Data.Roslyn;
namespace NormeRex.Data.Xml
{
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class ReportChartSeries : object, INotifyPropertyChanged, ICloneable<ReportChartSeries>
    {
        private ReportChartSeriesAppearance appearanceField;

        private ReportChartSeriesPoint[] pointField;

        private string nameField;

        private ReportChartSeriesTarget targetField;

        private bool targetFieldSpecified;

        private ReportChartSeriesType typeField;

        private string colourField;

        private bool showLegendField;

        private bool showLegendFieldSpecified;

        private ReportChartSeriesOrientation orientationField;

        private bool orientationFieldSpecified;

        private bool hiddenField;

        private bool hiddenFieldSpecified;

        private bool floatField;

        private bool floatFieldSpecified;
        
        public ReportChartSeriesAppearance Appearance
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
        
        [XmlElementAttribute("Point")]
        public ReportChartSeriesPoint[] Point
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
        
        [XmlAttributeAttribute()]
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
        
        [XmlAttributeAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public ReportChartSeriesTarget Target
        {
            get
            {
                return this.targetField;
            }
            set
            {
                this.targetField = value;
                this.RaisePropertyChanged("Target");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool TargetSpecified
        {
            get
            {
                return this.targetFieldSpecified;
            }
            set
            {
                this.targetFieldSpecified = value;
                this.RaisePropertyChanged("TargetSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public ReportChartSeriesType Type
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
        
        [XmlAttributeAttribute()]
        public string Colour
        {
            get
            {
                return this.colourField;
            }
            set
            {
                this.colourField = value;
                this.RaisePropertyChanged("Colour");
            }
        }
        
        [XmlAttributeAttribute()]
        public bool ShowLegend
        {
            get
            {
                return this.showLegendField;
            }
            set
            {
                this.showLegendField = value;
                this.RaisePropertyChanged("ShowLegend");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ShowLegendSpecified
        {
            get
            {
                return this.showLegendFieldSpecified;
            }
            set
            {
                this.showLegendFieldSpecified = value;
                this.RaisePropertyChanged("ShowLegendSpecified");
            }
        }
        
        [XmlAttributeAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public ReportChartSeriesOrientation Orientation
        {
            get
            {
                return this.orientationField;
            }
            set
            {
                this.orientationField = value;
                this.RaisePropertyChanged("Orientation");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool OrientationSpecified
        {
            get
            {
                return this.orientationFieldSpecified;
            }
            set
            {
                this.orientationFieldSpecified = value;
                this.RaisePropertyChanged("OrientationSpecified");
            }
        }
        
        [XmlAttributeAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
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
        
        [XmlIgnoreAttribute()]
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
        
        [XmlAttributeAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public bool Float
        {
            get
            {
                return this.floatField;
            }
            set
            {
                this.floatField = value;
                this.RaisePropertyChanged("Float");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool FloatSpecified
        {
            get
            {
                return this.floatFieldSpecified;
            }
            set
            {
                this.floatFieldSpecified = value;
                this.RaisePropertyChanged("FloatSpecified");
            }
        }

	    public ReportChartSeries ()
	    {}

	    public event PropertyChangedEventHandler PropertyChanged;

	    protected void RaisePropertyChanged (string propertyName)
	    {
		    PropertyChangedEventHandler handler = this.PropertyChanged;
		
		    if (null != handler) 
			    handler (this, new PropertyChangedEventArgs (propertyName));
		    }

	    public ReportChartSeries Clone ()
	    {
		    return (ReportChartSeries) this.MemberwiseClone ();
	    }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class ReportChartSeriesAppearance : object, INotifyPropertyChanged
    {
        
        private ReportChartSeriesAppearanceMarker markerField;
        
        private bool markerFieldSpecified;
        
        private StockImageType stockImageIconField;
        
        private bool stockImageIconFieldSpecified;
        
        private uint markerSizeField;
        
        private bool markerSizeFieldSpecified;
        
        private string markerColourField;
        
        private bool lineShowField;
        
        private bool lineShowFieldSpecified;
        
        private string lineColourField;
        
        private double lineWidthField;
        
        private bool lineWidthFieldSpecified;
        
        private ReportChartSeriesAppearanceLineDashType lineDashTypeField;
        
        private bool lineDashTypeFieldSpecified;
        
        private string errorBarColorField;
        
        [XmlAttributeAttribute()]
        public ReportChartSeriesAppearanceMarker Marker
        {
            get
            {
                return this.markerField;
            }
            set
            {
                this.markerField = value;
                this.RaisePropertyChanged("Marker");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool MarkerSpecified
        {
            get
            {
                return this.markerFieldSpecified;
            }
            set
            {
                this.markerFieldSpecified = value;
                this.RaisePropertyChanged("MarkerSpecified");
            }
        }

        [XmlAttributeAttribute()]
        public StockImageType StockImageIcon
        {
            get
            {
                return this.stockImageIconField;
            }
            set
            {
                this.stockImageIconField = value;
                this.RaisePropertyChanged("StockImageIcon");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool StockImageIconSpecified
        {
            get
            {
                return this.stockImageIconFieldSpecified;
            }
            set
            {
                this.stockImageIconFieldSpecified = value;
                this.RaisePropertyChanged("StockImageIconSpecified");
            }
        }

        [XmlAttributeAttribute()]
        public uint MarkerSize
        {
            get
            {
                return this.markerSizeField;
            }
            set
            {
                this.markerSizeField = value;
                this.RaisePropertyChanged("MarkerSize");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool MarkerSizeSpecified
        {
            get
            {
                return this.markerSizeFieldSpecified;
            }
            set
            {
                this.markerSizeFieldSpecified = value;
                this.RaisePropertyChanged("MarkerSizeSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public string MarkerColour
        {
            get
            {
                return this.markerColourField;
            }
            set
            {
                this.markerColourField = value;
                this.RaisePropertyChanged("MarkerColour");
            }
        }
        
        [XmlAttributeAttribute()]
        public bool LineShow
        {
            get
            {
                return this.lineShowField;
            }
            set
            {
                this.lineShowField = value;
                this.RaisePropertyChanged("LineShow");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LineShowSpecified
        {
            get
            {
                return this.lineShowFieldSpecified;
            }
            set
            {
                this.lineShowFieldSpecified = value;
                this.RaisePropertyChanged("LineShowSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public string LineColour
        {
            get
            {
                return this.lineColourField;
            }
            set
            {
                this.lineColourField = value;
                this.RaisePropertyChanged("LineColour");
            }
        }
        
        [XmlAttributeAttribute()]
        public double LineWidth
        {
            get
            {
                return this.lineWidthField;
            }
            set
            {
                this.lineWidthField = value;
                this.RaisePropertyChanged("LineWidth");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LineWidthSpecified
        {
            get
            {
                return this.lineWidthFieldSpecified;
            }
            set
            {
                this.lineWidthFieldSpecified = value;
                this.RaisePropertyChanged("LineWidthSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public ReportChartSeriesAppearanceLineDashType LineDashType
        {
            get
            {
                return this.lineDashTypeField;
            }
            set
            {
                this.lineDashTypeField = value;
                this.RaisePropertyChanged("LineDashType");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LineDashTypeSpecified
        {
            get
            {
                return this.lineDashTypeFieldSpecified;
            }
            set
            {
                this.lineDashTypeFieldSpecified = value;
                this.RaisePropertyChanged("LineDashTypeSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public string ErrorBarColor
        {
            get
            {
                return this.errorBarColorField;
            }
            set
            {
                this.errorBarColorField = value;
                this.RaisePropertyChanged("ErrorBarColor");
            }
        }

	    public ReportChartSeriesAppearance ()
	    {}

	    public event PropertyChangedEventHandler PropertyChanged;

	    protected void RaisePropertyChanged (string propertyName)
	    {
		    PropertyChangedEventHandler handler = this.PropertyChanged;
		
		    if (null != handler) 
			    handler (this, new PropertyChangedEventArgs (propertyName));
		    }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class ReportChartSeriesPoint : object, INotifyPropertyChanged
    {
        
        private string xField;
        
        private double yField;
        
        private double zField;
        
        private bool zFieldSpecified;
        
        private string colourField;
        
        private double errorBothField;
        
        private bool errorBothFieldSpecified;
        
        private double errorPlusField;
        
        private bool errorPlusFieldSpecified;
        
        private double errorMinusField;
        
        private bool errorMinusFieldSpecified;
        
        [XmlAttributeAttribute()]
        public string X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
                this.RaisePropertyChanged("X");
            }
        }
        
        [XmlAttributeAttribute()]
        public double Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
                this.RaisePropertyChanged("Y");
            }
        }
        
        [XmlAttributeAttribute()]
        public double Z
        {
            get
            {
                return this.zField;
            }
            set
            {
                this.zField = value;
                this.RaisePropertyChanged("Z");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ZSpecified
        {
            get
            {
                return this.zFieldSpecified;
            }
            set
            {
                this.zFieldSpecified = value;
                this.RaisePropertyChanged("ZSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public string Colour
        {
            get
            {
                return this.colourField;
            }
            set
            {
                this.colourField = value;
                this.RaisePropertyChanged("Colour");
            }
        }
        
        [XmlAttributeAttribute()]
        public double ErrorBoth
        {
            get
            {
                return this.errorBothField;
            }
            set
            {
                this.errorBothField = value;
                this.RaisePropertyChanged("ErrorBoth");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ErrorBothSpecified
        {
            get
            {
                return this.errorBothFieldSpecified;
            }
            set
            {
                this.errorBothFieldSpecified = value;
                this.RaisePropertyChanged("ErrorBothSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public double ErrorPlus
        {
            get
            {
                return this.errorPlusField;
            }
            set
            {
                this.errorPlusField = value;
                this.RaisePropertyChanged("ErrorPlus");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ErrorPlusSpecified
        {
            get
            {
                return this.errorPlusFieldSpecified;
            }
            set
            {
                this.errorPlusFieldSpecified = value;
                this.RaisePropertyChanged("ErrorPlusSpecified");
            }
        }
        
        [XmlAttributeAttribute()]
        public double ErrorMinus
        {
            get
            {
                return this.errorMinusField;
            }
            set
            {
                this.errorMinusField = value;
                this.RaisePropertyChanged("ErrorMinus");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ErrorMinusSpecified
        {
            get
            {
                return this.errorMinusFieldSpecified;
            }
            set
            {
                this.errorMinusFieldSpecified = value;
                this.RaisePropertyChanged("ErrorMinusSpecified");
            }
        }

	    public ReportChartSeriesPoint ()
	    {}

	    public event PropertyChangedEventHandler PropertyChanged;

	    protected void RaisePropertyChanged (string propertyName)
	    {
		    PropertyChangedEventHandler handler = this.PropertyChanged;
		
		    if (null != handler) 
			    handler (this, new PropertyChangedEventArgs (propertyName));
		    }
    }
}
