// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Slides
{
    /// <summary>Kinds of slide layout; a layout of a kind not named here reads as Custom.</summary>
    public enum SlideLayoutType
    {
        Custom,
        Title,
        Blank,
    }

    public enum ShapeType
    {
        Rectangle,
        Ellipse,
        Line,
    }

    public enum NullableBool
    {
        NotDefined,
        True,
        False,
    }

    public enum FillType
    {
        NotDefined,
        NoFill,
        Solid,
        Gradient,
        Pattern,
        Picture,
    }

    public enum TextAnchorType
    {
        Top,
    }

    public enum TextAlignment
    {
        NotDefined,
        Left,
        Center,
        Right,
    }

    public enum TextStrikethroughType
    {
        None,
        Single,
    }

    public enum LineDashStyle
    {
        NotDefined,
        Solid,
        Dash,
        Dot,
        DashDot,
        SystemDashDotDot,
    }

    /// <summary>Line ends; the stand-in keeps the value but writes the default end.</summary>
    public enum LineCapStyle
    {
        NotDefined,
    }

    /// <summary>Line joins; the stand-in keeps the value but writes the default join.</summary>
    public enum LineJoinStyle
    {
        NotDefined,
    }

    /// <summary>Fill patterns; the stand-in keeps the value, a pattern fill is written with its fore and back colours.</summary>
    public enum PatternStyle
    {
        NotDefined,
    }

    /// <summary>Gradient direction; the stand-in writes gradients as linear ones at their angle.</summary>
    public enum GradientDirection
    {
        NotDefined,
    }

    public enum GradientShape
    {
        NotDefined,
    }

    public enum TileFlip
    {
        NotDefined,
    }
}
