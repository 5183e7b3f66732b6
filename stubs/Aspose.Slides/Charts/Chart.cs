// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Slides.Charts
{
    /// <summary>
    /// A chart: series with their data points, categories, title, legend and two axes. It is saved
    /// as a chart part whose data are written into it (no embedded workbook), and drawn in a PDF.
    /// </summary>
    public class Chart : Shape, IChart
    {
        private readonly GraphicalObjectLock shapeLock = new GraphicalObjectLock();

        internal Chart(ChartType type)
        {
            this.Type = type;
            this.Data = new ChartData();
            this.Title = new ChartTitle();
            this.LegendData = new Legend();
            this.AxesData = new AxesManager();
            this.User = new ChartUserShapes();
            this.HasLegend = true;
        }

        public ChartType Type { get; set; }

        internal ChartData Data { get; private set; }

        internal ChartTitle Title { get; private set; }

        internal Legend LegendData { get; private set; }

        internal AxesManager AxesData { get; private set; }

        internal ChartUserShapes User { get; private set; }

        public IChartData ChartData => this.Data;

        public bool HasTitle { get; set; }

        public IChartTitle ChartTitle => this.Title;

        public bool HasLegend { get; set; }

        public ILegend Legend => this.LegendData;

        public IAxesManager Axes => this.AxesData;

        public IChartUserShapes UserShapes => this.User;

        public override IBaseShapeLock ShapeLock => this.shapeLock;

        internal GraphicalObjectLock Locks => this.shapeLock;

        internal bool IsScatter => this.Type != ChartType.ClusteredColumn;
    }

    internal sealed class ChartUserShapes : IChartUserShapes
    {
        internal ShapeCollection List { get; } = new ShapeCollection(null);

        public IShapeCollection Shapes => this.List;
    }

    internal sealed class ChartData : IChartData
    {
        internal ChartDataWorkbook Workbook { get; } = new ChartDataWorkbook();

        internal SeriesCollection SeriesList { get; } = new SeriesCollection();

        internal CategoryCollection CategoryList { get; } = new CategoryCollection();

        public IChartDataWorkbook ChartDataWorkbook => this.Workbook;

        public IChartSeriesCollection Series => this.SeriesList;

        public IChartCategoryCollection Categories => this.CategoryList;
    }

    /// <summary>The cells of a chart's data; a cell keeps the value last written to it.</summary>
    internal sealed class ChartDataWorkbook : IChartDataWorkbook
    {
        private readonly Dictionary<(int, int, int), ChartDataCell> cells = new Dictionary<(int, int, int), ChartDataCell>();

        public IChartDataCell GetCell(int worksheetIndex, int row, int column, object value)
        {
            var key = (worksheetIndex, row, column);
            if (!this.cells.TryGetValue(key, out var cell))
            {
                cell = new ChartDataCell();
                this.cells[key] = cell;
            }

            cell.Value = value;
            return cell;
        }
    }

    internal sealed class ChartDataCell : IChartDataCell
    {
        public object Value { get; set; }
    }

    internal sealed class SeriesCollection : IChartSeriesCollection
    {
        internal List<ChartSeries> List { get; } = new List<ChartSeries>();

        public int Count => this.List.Count;

        public IChartSeries this[int index] => this.List[index];

        public IChartSeries Add(IChartDataCell cellWithSeriesName, ChartType type)
        {
            var series = new ChartSeries((ChartDataCell)cellWithSeriesName, type);
            this.List.Add(series);
            return series;
        }

        public void Clear()
        {
            this.List.Clear();
        }
    }

    internal sealed class CategoryCollection : IChartCategoryCollection
    {
        internal List<ChartCategory> List { get; } = new List<ChartCategory>();

        public int Count => this.List.Count;

        /// <summary>Adds a category; the value may be a data cell (its value counts) or a plain value.</summary>
        public IChartCategory Add(object value)
        {
            var category = new ChartCategory(value);
            this.List.Add(category);
            return category;
        }

        public void Clear()
        {
            this.List.Clear();
        }
    }

    internal sealed class ChartCategory : IChartCategory
    {
        private readonly object value;

        internal ChartCategory(object value)
        {
            this.value = value;
        }

        public object Value => this.value is IChartDataCell cell ? cell.Value : this.value;
    }

    internal sealed class ChartSeries : IChartSeries
    {
        internal ChartSeries(ChartDataCell name, ChartType type)
        {
            this.NameCell = name;
            this.Type = type;
        }

        internal ChartDataCell NameCell { get; private set; }

        internal string Name => Convert.ToString(this.NameCell?.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;

        internal DataPointCollection Points { get; } = new DataPointCollection();

        internal FormatData FormatData { get; } = new FormatData();

        internal Marker MarkerData { get; } = new Marker();

        public ChartType Type { get; set; }

        public IChartDataPointCollection DataPoints => this.Points;

        public IFormat Format => this.FormatData;

        public IMarker Marker => this.MarkerData;
    }

    internal sealed class DataPointCollection : IChartDataPointCollection
    {
        internal List<ChartDataPoint> List { get; } = new List<ChartDataPoint>();

        public int Count => this.List.Count;

        public IChartDataPoint AddDataPointForBarSeries(IChartDataCell value)
        {
            var point = new ChartDataPoint(null, (ChartDataCell)value);
            this.List.Add(point);
            return point;
        }

        public IChartDataPoint AddDataPointForScatterSeries(IChartDataCell xValue, IChartDataCell yValue)
        {
            var point = new ChartDataPoint((ChartDataCell)xValue, (ChartDataCell)yValue);
            this.List.Add(point);
            return point;
        }
    }

    internal sealed class ChartDataPoint : IChartDataPoint
    {
        internal ChartDataPoint(ChartDataCell x, ChartDataCell y)
        {
            this.XCell = x;
            this.YCell = y;
        }

        internal ChartDataCell XCell { get; private set; }

        internal ChartDataCell YCell { get; private set; }

        internal double? X => ToDouble(this.XCell?.Value);

        internal double? Y => ToDouble(this.YCell?.Value);

        internal static double? ToDouble(object value)
        {
            if (value == null)
                return null;
            try
            {
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
            {
                return null;
            }
        }
    }

    internal sealed class FormatData : IFormat
    {
        internal FillFormat FillData { get; } = new FillFormat();

        internal LineFormat LineData { get; } = new LineFormat();

        public IFillFormat Fill => this.FillData;

        public ILineFormat Line => this.LineData;
    }

    internal sealed class Marker : IMarker
    {
        internal FormatData FormatData { get; } = new FormatData();

        public MarkerStyleType Symbol { get; set; } = MarkerStyleType.Circle;

        public int Size { get; set; } = 7;

        public IFormat Format => this.FormatData;
    }

    internal sealed class ChartTitle : IChartTitle
    {
        internal TextFrame Frame { get; private set; }

        internal ChartTextFormat TextFormatData { get; } = new ChartTextFormat();

        public ITextFrame AddTextFrameForOverriding(string text)
        {
            this.Frame = new TextFrame(text ?? string.Empty);
            return this.Frame;
        }

        public ITextFrame TextFrameForOverriding => this.Frame;

        public float Height { get; set; }

        public bool Overlay { get; set; }

        public IChartTextFormat TextFormat => this.TextFormatData;
    }

    internal sealed class ChartTextFormat : IChartTextFormat
    {
        internal PortionFormat Format { get; } = new PortionFormat();

        public IChartPortionFormat PortionFormat => this.Format;
    }

    internal sealed class Legend : ILegend
    {
        internal LegendEntries EntryList { get; } = new LegendEntries();

        internal ChartTextFormat TextFormatData { get; } = new ChartTextFormat();

        public LegendPositionType Position { get; set; } = LegendPositionType.Right;

        public ILegendEntryCollection Entries => this.EntryList;

        public IChartTextFormat TextFormat => this.TextFormatData;
    }

    /// <summary>Legend entries by series index (made when first asked for).</summary>
    internal sealed class LegendEntries : ILegendEntryCollection
    {
        internal Dictionary<int, LegendEntry> Map { get; } = new Dictionary<int, LegendEntry>();

        public ILegendEntryProperties this[int index]
        {
            get
            {
                if (index < 0)
                    throw new ArgumentOutOfRangeException(nameof(index));
                if (!this.Map.TryGetValue(index, out var entry))
                {
                    entry = new LegendEntry();
                    this.Map[index] = entry;
                }

                return entry;
            }
        }
    }

    internal sealed class LegendEntry : ILegendEntryProperties
    {
        public bool Hide { get; set; }
    }

    internal sealed class AxesManager : IAxesManager
    {
        internal Axis Horizontal { get; } = new Axis();

        internal Axis Vertical { get; } = new Axis();

        public IAxis HorizontalAxis => this.Horizontal;

        public IAxis VerticalAxis => this.Vertical;
    }

    internal sealed class Axis : IAxis
    {
        internal ChartTitle TitleData { get; } = new ChartTitle();

        internal ChartTextFormat TextFormatData { get; } = new ChartTextFormat();

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public bool IsAutomaticMinValue { get; set; } = true;

        public bool IsAutomaticMaxValue { get; set; } = true;

        public bool IsLogarithmic { get; set; }

        public CrossesType CrossType { get; set; }

        public double CrossAt { get; set; }

        public bool HasTitle { get; set; }

        public IChartTitle Title => this.TitleData;

        public IChartTextFormat TextFormat => this.TextFormatData;
    }
}
