// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells.Charts
{
    public enum ChartType
    {
        Column,
        Line,
        Scatter,
        ScatterConnectedByCurvesWithDataMarker,
        ScatterConnectedByCurvesWithoutDataMarker,
        ScatterConnectedByCurvesWithoutMarkers,
        ScatterConnectedByLines,
        ScatterConnectedByLinesWithoutDataMarker,
    }

    /// <summary>Marker of a series' points.</summary>
    public enum ChartMarkerType
    {
        Automatic,
        None,
        Circle,
        Diamond,
        Square,
        Triangle,
        Picture,
    }

    public enum LegendPositionType
    {
        Bottom,
        Corner,
        Left,
        Right,
        Top,
    }

    public enum BackgroundMode
    {
        Automatic,
        Transparent,
    }

    public enum ErrorBarType
    {
        Custom,
    }

    public enum ErrorBarDisplayType
    {
        Both,
    }

    public enum TickMarkType
    {
        None,
        Inside,
        Outside,
    }

    public enum TickLabelPositionType
    {
        NextToAxis,
        None,
    }

    /// <summary>Where the other axis crosses an axis.</summary>
    public enum CrossType
    {
        Automatic,
        Custom,
        Maximum,
    }
}
