// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aspose.Slides.Charts;
using DocumentFormat.OpenXml;

namespace Aspose.Slides
{
    /// <summary>A shape on a slide; positions and sizes are in points.</summary>
    public abstract class Shape : IShape
    {
        private readonly FillFormat fill = new FillFormat();
        private readonly LineFormat line = new LineFormat();

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public IFillFormat FillFormat
        {
            get { return this.fill; }
        }

        public ILineFormat LineFormat
        {
            get { return this.line; }
        }

        public abstract IBaseShapeLock ShapeLock { get; }

        internal FillFormat Fill
        {
            get { return this.fill; }
        }

        internal LineFormat Line
        {
            get { return this.line; }
        }

        internal string Name { get; set; }

        /// <summary>The slide the shape is on.</summary>
        internal Slide Slide { get; set; }

        /// <summary>The element of a file that was read; saving keeps what the stand-in does not model.</summary>
        internal OpenXmlElement Source { get; set; }

        /// <summary>Hyperlink followed when the shape is clicked.</summary>
        internal string ClickUrl { get; set; }
    }

    /// <summary>A geometric shape with text.</summary>
    public class AutoShape : Shape, IAutoShape
    {
        private readonly AutoShapeLock shapeLock = new AutoShapeLock();

        internal AutoShape(ShapeType shapeType)
        {
            this.ShapeType = shapeType;
            this.Frame = new TextFrame();
        }

        internal ShapeType ShapeType { get; private set; }

        internal TextFrame Frame { get; set; }

        public ITextFrame TextFrame
        {
            get { return this.Frame; }
        }

        public IHyperlinkManager HyperlinkManager
        {
            get { return new HyperlinkManager(this); }
        }

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        IAutoShapeLock IAutoShape.ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal AutoShapeLock Locks
        {
            get { return this.shapeLock; }
        }
    }

    /// <summary>A picture on a slide.</summary>
    internal sealed class PictureFrame : Shape, IPictureFrame
    {
        private readonly PictureFrameLock shapeLock = new PictureFrameLock();
        private float scaleWidth = 1;
        private float scaleHeight = 1;

        internal PictureFrame(PPImage image)
        {
            this.Image = image;
        }

        internal PPImage Image { get; private set; }

        /// <summary>Width relative to the picture's own size (in pixels taken as points); setting it resizes the frame.</summary>
        public float RelativeScaleWidth
        {
            get { return this.scaleWidth; }
            set
            {
                this.scaleWidth = value;
                if (this.Image != null)
                    this.Width = this.Image.Width * value;
            }
        }

        public float RelativeScaleHeight
        {
            get { return this.scaleHeight; }
            set
            {
                this.scaleHeight = value;
                if (this.Image != null)
                    this.Height = this.Image.Height * value;
            }
        }

        public IHyperlinkManager HyperlinkManager
        {
            get { return new HyperlinkManager(this); }
        }

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        IPictureFrameLock IPictureFrame.ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal PictureFrameLock Locks
        {
            get { return this.shapeLock; }
        }
    }

    /// <summary>A group of shapes read from a file (kept as it is).</summary>
    internal sealed class GroupShape : Shape, IGroupShape
    {
        private readonly GroupShapeLock shapeLock = new GroupShapeLock();

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        IGroupShapeLock IGroupShape.ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal GroupShapeLock Locks
        {
            get { return this.shapeLock; }
        }
    }

    /// <summary>A connector read from a file (kept as it is).</summary>
    internal sealed class Connector : Shape, IConnector
    {
        private readonly ConnectorLock shapeLock = new ConnectorLock();

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        IConnectorLock IConnector.ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal ConnectorLock Locks
        {
            get { return this.shapeLock; }
        }
    }

    /// <summary>Another graphic frame read from a file (a table, chart or object of the template), kept as it is.</summary>
    internal sealed class GraphicFrame : Shape
    {
        private readonly GraphicalObjectLock shapeLock = new GraphicalObjectLock();

        public override IBaseShapeLock ShapeLock
        {
            get { return this.shapeLock; }
        }

        internal GraphicalObjectLock Locks
        {
            get { return this.shapeLock; }
        }
    }

    internal sealed class AutoShapeLock : IAutoShapeLock
    {
        public bool PositionLocked { get; set; }

        public bool SelectLocked { get; set; }

        public bool SizeLocked { get; set; }
    }

    internal sealed class PictureFrameLock : IPictureFrameLock
    {
        public bool PositionLocked { get; set; }

        public bool RotationLocked { get; set; }

        public bool SelectLocked { get; set; }

        public bool SizeLocked { get; set; }
    }

    internal sealed class GroupShapeLock : IGroupShapeLock
    {
        public bool GroupingLocked { get; set; }

        public bool PositionLocked { get; set; }

        public bool SelectLocked { get; set; }

        public bool SizeLocked { get; set; }
    }

    internal sealed class ConnectorLock : IConnectorLock
    {
        public bool PositionMove { get; set; }

        public bool SelectLocked { get; set; }

        public bool SizeLocked { get; set; }
    }

    /// <summary>The locks of a chart or table frame.</summary>
    public class GraphicalObjectLock : IBaseShapeLock
    {
        public bool AspectRatioLocked { get; set; }

        public bool DrilldownLocked { get; set; }

        public bool GroupingLocked { get; set; }

        public bool PositionLocked { get; set; }

        public bool SelectLocked { get; set; }

        public bool SizeLocked { get; set; }
    }

    internal sealed class HyperlinkManager : IHyperlinkManager
    {
        private readonly Shape shape;

        internal HyperlinkManager(Shape shape)
        {
            this.shape = shape;
        }

        public IHyperlink SetExternalHyperlinkClick(string url)
        {
            this.shape.ClickUrl = url;
            return new Hyperlink(url);
        }
    }

    internal sealed class Hyperlink : IHyperlink
    {
        internal Hyperlink(string url)
        {
            this.ExternalUrl = url;
        }

        public string ExternalUrl { get; private set; }
    }

    /// <summary>
    /// The shapes of a slide (or drawn over a chart), in drawing order. A new auto shape has no
    /// fill or line until they are set (it is saved without the theme's shape style).
    /// </summary>
    internal sealed class ShapeCollection : IShapeCollection
    {
        private readonly Slide slide;

        internal ShapeCollection(Slide slide)
        {
            this.slide = slide;
        }

        internal List<Shape> List { get; } = new List<Shape>();

        public int Count
        {
            get { return this.List.Count; }
        }

        public IShape this[int index]
        {
            get { return this.List[index]; }
        }

        public void RemoveAt(int index)
        {
            this.List.RemoveAt(index);
        }

        public void Remove(IShape shape)
        {
            this.List.Remove((Shape)shape);
        }

        public IAutoShape AddAutoShape(ShapeType shapeType, float x, float y, float width, float height)
        {
            return this.Add(new AutoShape(shapeType), x, y, width, height);
        }

        /// <summary>Adds a chart with no series or categories yet.</summary>
        public IChart AddChart(ChartType type, float x, float y, float width, float height)
        {
            return this.Add(new Chart(type), x, y, width, height);
        }

        /// <summary>Adds a table with the given column widths and row heights (points).</summary>
        public ITable AddTable(float x, float y, double[] columnWidths, double[] rowHeights)
        {
            if (columnWidths == null || columnWidths.Length == 0)
                throw new ArgumentException("A table needs at least one column.", nameof(columnWidths));
            if (rowHeights == null || rowHeights.Length == 0)
                throw new ArgumentException("A table needs at least one row.", nameof(rowHeights));
            var table = new Table(columnWidths, rowHeights);
            return this.Add(table, x, y, (float)columnWidths.Sum(), (float)rowHeights.Sum());
        }

        public IPictureFrame AddPictureFrame(ShapeType shapeType, float x, float y, float width, float height, IPPImage image)
        {
            return this.Add(new PictureFrame((PPImage)image), x, y, width, height);
        }

        public IEnumerator<IShape> GetEnumerator()
        {
            return this.List.Cast<IShape>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal T Add<T>(T shape, float x, float y, float width, float height) where T : Shape
        {
            shape.X = x;
            shape.Y = y;
            shape.Width = width;
            shape.Height = height;
            shape.Slide = this.slide;
            this.List.Add(shape);
            return shape;
        }
    }
}
