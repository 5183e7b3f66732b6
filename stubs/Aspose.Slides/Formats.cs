// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Aspose.Slides
{
    /// <summary>A fill: none, solid, gradient, pattern or picture.</summary>
    public class FillFormat : IFillFormat
    {
        private readonly ColorFormat solid = new ColorFormat();
        private readonly PictureFillFormat picture = new PictureFillFormat();
        private readonly PatternFormat pattern = new PatternFormat();
        private readonly GradientFormat gradient = new GradientFormat();

        public FillType FillType { get; set; }

        public IColorFormat SolidFillColor
        {
            get { return this.solid; }
        }

        public IPictureFillFormat PictureFillFormat
        {
            get { return this.picture; }
        }

        public IPatternFormat PatternFormat
        {
            get { return this.pattern; }
        }

        public IGradientFormat GradientFormat
        {
            get { return this.gradient; }
        }
    }

    public class ColorFormat : IColorFormat
    {
        public Color Color { get; set; } = Color.Black;
    }

    public class PictureFillFormat : IPictureFillFormat
    {
        private readonly SlidesPicture picture = new SlidesPicture();

        public ISlidesPicture Picture
        {
            get { return this.picture; }
        }
    }

    public class SlidesPicture : ISlidesPicture
    {
        public IPPImage Image { get; set; }
    }

    public class PatternFormat : IPatternFormat
    {
        private readonly ColorFormat back = new ColorFormat { Color = Color.White };
        private readonly ColorFormat fore = new ColorFormat();

        public PatternStyle PatternStyle { get; set; }

        public IColorFormat BackColor
        {
            get { return this.back; }
        }

        public IColorFormat ForeColor
        {
            get { return this.fore; }
        }
    }

    public class GradientFormat : IGradientFormat
    {
        private readonly GradientStopCollection stops = new GradientStopCollection();

        public GradientDirection GradientDirection { get; set; }

        public GradientShape GradientShape { get; set; }

        /// <summary>Angle of a linear gradient, in degrees.</summary>
        public float LinearGradientAngle { get; set; }

        public NullableBool LinearGradientScaled { get; set; }

        public TileFlip TileFlip { get; set; }

        public IGradientStopCollection GradientStops
        {
            get { return this.stops; }
        }
    }

    public class GradientStopCollection : IGradientStopCollection
    {
        private readonly List<IGradientStop> stops = new List<IGradientStop>();

        public void Clear()
        {
            this.stops.Clear();
        }

        /// <summary>Adds a stop at position (0 to 1) with the colour.</summary>
        public IGradientStop Add(float position, Color color)
        {
            var stop = new GradientStop(position, color);
            this.stops.Add(stop);
            return stop;
        }

        public IEnumerator<IGradientStop> GetEnumerator()
        {
            return this.stops.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class GradientStop : IGradientStop
    {
        internal GradientStop(float position, Color color)
        {
            this.Position = position;
            this.Color = new ColorFormat { Color = color };
        }

        public float Position { get; private set; }

        public IColorFormat Color { get; private set; }
    }

    /// <summary>A line: its fill, width in points and dash.</summary>
    public class LineFormat : ILineFormat
    {
        private readonly FillFormat fill = new FillFormat();

        public IFillFormat FillFormat
        {
            get { return this.fill; }
        }

        /// <summary>Width in points; NaN while not set.</summary>
        public double Width { get; set; } = double.NaN;

        public LineDashStyle DashStyle { get; set; }

        public LineCapStyle CapStyle { get; set; }

        public LineJoinStyle JoinStyle { get; set; }
    }

    /// <summary>A font by name.</summary>
    public class FontData : IFontData
    {
        public FontData(string fontName)
        {
            this.FontName = fontName;
        }

        public string FontName { get; private set; }
    }
}
