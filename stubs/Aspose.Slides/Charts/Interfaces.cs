// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Slides.Charts
{
    public interface IChart : IShape
    {
        ChartType Type { get; set; }

        IChartData ChartData { get; }

        bool HasTitle { get; set; }

        IChartTitle ChartTitle { get; }

        bool HasLegend { get; set; }

        ILegend Legend { get; }

        IAxesManager Axes { get; }

        /// <summary>Shapes drawn over the chart, placed relative to it.</summary>
        IChartUserShapes UserShapes { get; }
    }

    public interface IChartUserShapes
    {
        IShapeCollection Shapes { get; }
    }

    public interface IChartData
    {
        IChartDataWorkbook ChartDataWorkbook { get; }

        IChartSeriesCollection Series { get; }

        IChartCategoryCollection Categories { get; }
    }

    /// <summary>The cells holding a chart's data.</summary>
    public interface IChartDataWorkbook
    {
        IChartDataCell GetCell(int worksheetIndex, int row, int column, object value);
    }

    public interface IChartDataCell
    {
        object Value { get; set; }
    }

    public interface IChartSeriesCollection
    {
        int Count { get; }

        IChartSeries this[int index] { get; }

        IChartSeries Add(IChartDataCell cellWithSeriesName, ChartType type);

        void Clear();
    }

    public interface IChartCategoryCollection
    {
        int Count { get; }

        IChartCategory Add(object value);

        void Clear();
    }

    public interface IChartCategory
    {
        object Value { get; }
    }

    public interface IChartSeries
    {
        ChartType Type { get; set; }

        IChartDataPointCollection DataPoints { get; }

        IFormat Format { get; }

        IMarker Marker { get; }
    }

    public interface IChartDataPointCollection
    {
        int Count { get; }

        IChartDataPoint AddDataPointForBarSeries(IChartDataCell value);

        IChartDataPoint AddDataPointForScatterSeries(IChartDataCell xValue, IChartDataCell yValue);
    }

    public interface IChartDataPoint
    {
    }

    public interface IFormat
    {
        IFillFormat Fill { get; }

        ILineFormat Line { get; }
    }

    public interface IMarker
    {
        MarkerStyleType Symbol { get; set; }

        int Size { get; set; }

        IFormat Format { get; }
    }

    public interface IChartTitle
    {
        ITextFrame AddTextFrameForOverriding(string text);

        ITextFrame TextFrameForOverriding { get; }

        float Height { get; set; }

        bool Overlay { get; set; }

        IChartTextFormat TextFormat { get; }
    }

    public interface IChartTextFormat
    {
        IChartPortionFormat PortionFormat { get; }
    }

    public interface IChartPortionFormat : IBasePortionFormat
    {
    }

    public interface ILegend
    {
        LegendPositionType Position { get; set; }

        ILegendEntryCollection Entries { get; }

        IChartTextFormat TextFormat { get; }
    }

    public interface ILegendEntryCollection
    {
        ILegendEntryProperties this[int index] { get; }
    }

    public interface ILegendEntryProperties
    {
        bool Hide { get; set; }
    }

    public interface IAxesManager
    {
        IAxis HorizontalAxis { get; }

        IAxis VerticalAxis { get; }
    }

    public interface IAxis
    {
        double MinValue { get; set; }

        double MaxValue { get; set; }

        bool IsAutomaticMinValue { get; set; }

        bool IsAutomaticMaxValue { get; set; }

        bool IsLogarithmic { get; set; }

        CrossesType CrossType { get; set; }

        double CrossAt { get; set; }

        bool HasTitle { get; set; }

        IChartTitle Title { get; }

        IChartTextFormat TextFormat { get; }
    }

    public enum ChartType
    {
        ClusteredColumn,
        ScatterWithMarkers,
        ScatterWithSmoothLines,
        ScatterWithSmoothLinesAndMarkers,
        ScatterWithStraightLines,
    }

    public enum LegendPositionType
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public enum MarkerStyleType
    {
        None,
        Circle,
        Square,
        Diamond,
        Triangle,
    }

    public enum CrossesType
    {
        AxisCrossesAtZero,
        Maximum,
        Custom,
    }
}
