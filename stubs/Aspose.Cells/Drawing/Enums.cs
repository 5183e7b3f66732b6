// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells.Drawing
{
    public enum FillType
    {
        NotDefined,
        None,
        NoFill,
        Solid,
        Gradient,
        Pattern,
        Picture,
    }

    /// <summary>How a drawing object follows the cells under it.</summary>
    public enum PlacementType
    {
        MoveAndSize,
        Move,
        FreeFloating,
    }

    /// <summary>Outline of an auto shape.</summary>
    public enum AutoShapeType
    {
        Rectangle = 1,
        Oval = 9,
        Line = 2072,

        // The report's shape icon types, which the exporter takes by name.
        None = 0,
        Circle = 3,
        Ellipse = 4,
        TickCrossBox = 5,
    }

    public enum MsoPresetTextEffect
    {
        TextEffect1,
        TextEffect2,
    }

    public enum LineCapType
    {
        Flat,
        Round,
        Square,
    }
}

namespace Aspose.Cells.Drawing
{
    /// <summary>Dash style of a line.</summary>
    public enum LineType
    {
        Solid,
        Dash,
        Dot,
        DashDot,
    }
}
