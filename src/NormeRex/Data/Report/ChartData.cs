/*
 * Holds the settings and data series for one report chart on top of TableDataBase: axis types,
 * bounds, log bases, titles, chart type, size, spacing and customization. Each property only reads
 * or writes its backing field and nothing is derived or checked. Any agreement between members,
 * such as a bound and its Specified flag, is up to the code that fills the object.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class ChartData : TableDataBase
    {
        private ChartAxisType _xAxisType;

        private ChartAxisType _yAxisType;

        /// <summary>
        /// Each axis bound is paired with a separate Specified flag. Setting a bound never changes
        /// its flag, so a caller must set both.
        /// </summary>
        private double _xMin;

        /// <summary>
        /// Defaults to 0 until it is assigned. Nothing here checks it against the axis type.
        /// </summary>
        private double _xAxisLogBase;

        private double _yAxisLogBase;

        private double _xMax;

        private double _yMin;

        /// <summary>
        /// The Y bound flags start false, unlike the X flags below.
        /// </summary>
        private bool _yMinSpecified;

        private double _yMax;

        private bool _yMaxSpecified;

        private string _xAxisTitle;

        private string _yAxisTitle;

        /// <summary>
        /// Null means no spacing value was given. Zero is a real value, distinct from null.
        /// </summary>
        private int? _rowSpaceAfter;

        private ReportChartType _type;

        /// <summary>
        /// Null means no size was chosen.
        /// </summary>
        private ReportChartSize? _size;

        private CustomizableChartType _customizableChartType;

        private string _chartTitle;

        /// <summary>
        /// Null until it is assigned, unlike the customization below. A reader of a new object must
        /// allow for a null list.
        /// </summary>
        private List<ReportChartSeries> _chartSeries;

        /// <summary>
        /// Created up front, so a new chart returns an instance here unless a caller sets it to
        /// null.
        /// </summary>
        private ChartCustomization _chartCustomization = new ChartCustomization();

        /// <summary>
        /// Both X flags start true while XMin and XMax start at 0. A new chart therefore reports an
        /// X range of 0 to 0 as specified until those values are set.
        /// </summary>
        private bool _xMinSpecified = true;

        private bool _xMaxSpecified = true;

        public ChartData()
        {
        }

        public ChartAxisType XAxisType
        {
            get => _xAxisType;
            set => _xAxisType = value;
        }

        public ChartAxisType YAxisType
        {
            get => _yAxisType;
            set => _yAxisType = value;
        }

        public double XMin
        {
            get => _xMin;
            set => _xMin = value;
        }

        public bool XMinSpecified
        {
            get => _xMinSpecified;
            set => _xMinSpecified = value;
        }

        public double XAxisLogBase
        {
            get => _xAxisLogBase;
            set => _xAxisLogBase = value;
        }

        public double YAxisLogBase
        {
            get => _yAxisLogBase;
            set => _yAxisLogBase = value;
        }

        public double XMax
        {
            get => _xMax;
            set => _xMax = value;
        }

        public bool XMaxSpecified
        {
            get => _xMaxSpecified;
            set => _xMaxSpecified = value;
        }

        public double YMin
        {
            get => _yMin;
            set => _yMin = value;
        }

        public bool YMinSpecified
        {
            get => _yMinSpecified;
            set => _yMinSpecified = value;
        }

        public double YMax
        {
            get => _yMax;
            set => _yMax = value;
        }

        public bool YMaxSpecified
        {
            get => _yMaxSpecified;
            set => _yMaxSpecified = value;
        }

        public string XAxisTitle
        {
            get => _xAxisTitle;
            set => _xAxisTitle = value;
        }

        public string YAxisTitle
        {
            get => _yAxisTitle;
            set => _yAxisTitle = value;
        }

        public int? RowSpaceAfter
        {
            get => _rowSpaceAfter;
            set => _rowSpaceAfter = value;
        }

        public ReportChartType Type
        {
            get => _type;
            set => _type = value;
        }

        public ReportChartSize? Size
        {
            get => _size;
            set => _size = value;
        }

        public CustomizableChartType CustomizableChartType
        {
            get => _customizableChartType;
            set => _customizableChartType = value;
        }

        public string ChartTitle
        {
            get => _chartTitle;
            set => _chartTitle = value;
        }

        public List<ReportChartSeries> ChartSeries
        {
            get => _chartSeries;
            set => _chartSeries = value;
        }

        public ChartCustomization ChartCustomization
        {
            get => _chartCustomization;
            set => _chartCustomization = value;
        }
    }
}
