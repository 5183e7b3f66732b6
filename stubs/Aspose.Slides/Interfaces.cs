// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Aspose.Slides.Charts;

namespace Aspose.Slides
{
    public interface IPresentation
    {
        IImageCollection Images { get; }
    }

    public interface ISlideCollection : IEnumerable<ISlide>
    {
        int Count { get; }

        ISlide this[int index] { get; }

        void RemoveAt(int index);

        ISlide AddEmptySlide(ILayoutSlide layout);
    }

    public interface ILayoutSlideCollection
    {
        int Count { get; }

        ILayoutSlide this[int index] { get; }
    }

    public interface ILayoutSlide
    {
        SlideLayoutType LayoutType { get; }
    }

    public interface ISlide
    {
        IShapeCollection Shapes { get; }

        ILayoutSlide LayoutSlide { get; set; }

        IPresentation Presentation { get; }
    }

    public interface ISlideSize
    {
        SizeF Size { get; }
    }

    public interface IProtectionManager
    {
        void SetWriteProtection(string password);
    }

    public interface IImageCollection
    {
        IPPImage AddImage(Stream stream);

        IPPImage AddImage(Image image);
    }

    /// <summary>A picture held by the presentation; its size is in pixels.</summary>
    public interface IPPImage
    {
        int Width { get; }

        int Height { get; }
    }

    public interface IShapeCollection : IEnumerable<IShape>
    {
        int Count { get; }

        IShape this[int index] { get; }

        void RemoveAt(int index);

        void Remove(IShape shape);

        IAutoShape AddAutoShape(ShapeType shapeType, float x, float y, float width, float height);

        IChart AddChart(ChartType type, float x, float y, float width, float height);

        ITable AddTable(float x, float y, double[] columnWidths, double[] rowHeights);

        IPictureFrame AddPictureFrame(ShapeType shapeType, float x, float y, float width, float height, IPPImage image);
    }

    public interface IShape
    {
        float X { get; set; }

        float Y { get; set; }

        float Width { get; set; }

        float Height { get; set; }

        IFillFormat FillFormat { get; }

        ILineFormat LineFormat { get; }

        IBaseShapeLock ShapeLock { get; }
    }

    /// <summary>The locks of a shape; the kind depends on the shape.</summary>
    public interface IBaseShapeLock
    {
    }

    public interface IAutoShape : IShape
    {
        ITextFrame TextFrame { get; }

        IHyperlinkManager HyperlinkManager { get; }

        new IAutoShapeLock ShapeLock { get; }
    }

    public interface IAutoShapeLock : IBaseShapeLock
    {
        bool PositionLocked { get; set; }

        bool SelectLocked { get; set; }

        bool SizeLocked { get; set; }
    }

    public interface IGroupShape : IShape
    {
        new IGroupShapeLock ShapeLock { get; }
    }

    public interface IGroupShapeLock : IBaseShapeLock
    {
        bool GroupingLocked { get; set; }

        bool PositionLocked { get; set; }

        bool SelectLocked { get; set; }

        bool SizeLocked { get; set; }
    }

    public interface IConnector : IShape
    {
        new IConnectorLock ShapeLock { get; }
    }

    public interface IConnectorLock : IBaseShapeLock
    {
        bool PositionMove { get; set; }

        bool SelectLocked { get; set; }

        bool SizeLocked { get; set; }
    }

    public interface IPictureFrame : IShape
    {
        float RelativeScaleHeight { get; set; }

        float RelativeScaleWidth { get; set; }

        IHyperlinkManager HyperlinkManager { get; }

        new IPictureFrameLock ShapeLock { get; }
    }

    public interface IPictureFrameLock : IBaseShapeLock
    {
        bool PositionLocked { get; set; }

        bool RotationLocked { get; set; }

        bool SelectLocked { get; set; }

        bool SizeLocked { get; set; }
    }

    public interface IHyperlinkManager
    {
        IHyperlink SetExternalHyperlinkClick(string url);
    }

    public interface IHyperlink
    {
        string ExternalUrl { get; }
    }

    public interface ITable : IShape
    {
        bool FirstRow { get; set; }

        IRowCollection Rows { get; }

        IColumnCollection Columns { get; }

        ICell this[int columnIndex, int rowIndex] { get; }

        ICell MergeCells(ICell cell1, ICell cell2, bool allowSplitting);
    }

    public interface IRowCollection
    {
        int Count { get; }

        IRow this[int index] { get; }
    }

    public interface IColumnCollection
    {
        int Count { get; }

        IColumn this[int index] { get; }
    }

    public interface IRow
    {
        double Height { get; }

        double MinimalHeight { get; set; }
    }

    public interface IColumn
    {
        double Width { get; set; }
    }

    public interface ICell
    {
        ITextFrame TextFrame { get; }

        TextAnchorType TextAnchorType { get; set; }

        ICellFormat CellFormat { get; }

        ISlide Slide { get; }

        ITable Table { get; }

        int FirstColumnIndex { get; }

        int FirstRowIndex { get; }
    }

    public interface ICellFormat
    {
        IFillFormat FillFormat { get; }

        ILineFormat BorderTop { get; }

        ILineFormat BorderBottom { get; }

        ILineFormat BorderLeft { get; }

        ILineFormat BorderRight { get; }
    }

    public interface ITextFrame
    {
        string Text { get; set; }

        IParagraphCollection Paragraphs { get; }

        ITextFrameFormat TextFrameFormat { get; }
    }

    public interface ITextFrameFormat
    {
        NullableBool WrapText { get; set; }

        NullableBool CenterText { get; set; }
    }

    public interface IParagraphCollection : IEnumerable<IParagraph>
    {
        int Count { get; }

        IParagraph this[int index] { get; }
    }

    public interface IParagraph
    {
        IPortionCollection Portions { get; }

        IParagraphFormat ParagraphFormat { get; }
    }

    public interface IParagraphFormat
    {
        TextAlignment Alignment { get; set; }
    }

    public interface IPortionCollection : IEnumerable<IPortion>
    {
        int Count { get; }

        IPortion this[int index] { get; }
    }

    public interface IPortion
    {
        string Text { get; set; }

        IPortionFormat PortionFormat { get; }
    }

    /// <summary>Character formatting; FontHeight is NaN while not set (the default then applies).</summary>
    public interface IBasePortionFormat
    {
        float FontHeight { get; set; }

        NullableBool FontBold { get; set; }

        IFontData LatinFont { get; set; }

        IFontData EastAsianFont { get; set; }

        IFontData ComplexScriptFont { get; set; }

        IFontData SymbolFont { get; set; }

        IFillFormat FillFormat { get; }
    }

    public interface IPortionFormat : IBasePortionFormat
    {
        TextStrikethroughType StrikethroughType { get; set; }
    }

    public interface IFontData
    {
        string FontName { get; }
    }

    public interface IFillFormat
    {
        FillType FillType { get; set; }

        IColorFormat SolidFillColor { get; }

        IPictureFillFormat PictureFillFormat { get; }

        IPatternFormat PatternFormat { get; }

        IGradientFormat GradientFormat { get; }
    }

    public interface IColorFormat
    {
        Color Color { get; set; }
    }

    public interface IPictureFillFormat
    {
        ISlidesPicture Picture { get; }
    }

    public interface ISlidesPicture
    {
        IPPImage Image { get; set; }
    }

    public interface IPatternFormat
    {
        PatternStyle PatternStyle { get; set; }

        IColorFormat BackColor { get; }

        IColorFormat ForeColor { get; }
    }

    public interface IGradientFormat
    {
        GradientDirection GradientDirection { get; set; }

        GradientShape GradientShape { get; set; }

        float LinearGradientAngle { get; set; }

        NullableBool LinearGradientScaled { get; set; }

        TileFlip TileFlip { get; set; }

        IGradientStopCollection GradientStops { get; }
    }

    public interface IGradientStopCollection : IEnumerable<IGradientStop>
    {
        void Clear();

        IGradientStop Add(float position, Color color);
    }

    public interface IGradientStop
    {
        float Position { get; }

        IColorFormat Color { get; }
    }

    public interface ILineFormat
    {
        IFillFormat FillFormat { get; }

        double Width { get; set; }

        LineDashStyle DashStyle { get; set; }

        LineCapStyle CapStyle { get; set; }

        LineJoinStyle JoinStyle { get; set; }
    }
}
