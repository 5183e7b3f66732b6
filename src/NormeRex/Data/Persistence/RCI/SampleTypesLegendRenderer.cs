using System.Drawing;
using System.Drawing.Imaging;

namespace NormeRex.Data.Persistence.RCI
{
    /// <summary>
    /// Provides functionality for rendering RCI sample type legend figures as 2D bitmaps.
    /// </summary>
    public class SampleTypesLegendRenderer : RendererBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleTypesLegendRenderer"/> class.
        /// </summary>
        public SampleTypesLegendRenderer(NormeRex.Data.Xml.SampleType[] sampleTypes)
        {
            // The array is kept by reference, so changes made to it by the caller after
            // construction appear in later renders.
            this.sampleTypes = sampleTypes;
        }

        #endregion

        #region Private Properties

        private readonly NormeRex.Data.Xml.SampleType[] sampleTypes;

        /// <summary>
        /// Only the width can be changed per instance; the height is static and shared because the
        /// static drawing and measuring helpers size their circles from it.
        /// </summary>
        private float WIDTH = 800f;
        internal static float HEIGHT = 45f;

        #endregion

        #region Rendering Methods

        public override void SetWidth(float width)
        {
            WIDTH = width;
        }

        /// <summary>
        /// Draws the sample type legend into the specified graphics component.
        /// </summary>
        /// <param name="graphics">Graphics component.</param>
        protected override void DrawToGraphics(Graphics graphics)
        {
            // Pixel units make the float coordinates below match the pixel width and height
            // reported to the base class.
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.Clear(this.TransparentBackground ? Color.Transparent : Color.White);

            DrawSampleTypes(graphics, this.sampleTypes);
        }

        /// <summary>
        /// Gets the image width.
        /// </summary>
        protected override int GetWidth()
        {
            return (int)WIDTH;
        }

        /// <summary>
        /// Gets the image height.
        /// </summary>
        protected override int GetHeight()
        {
            return (int)HEIGHT;
        }

        internal static void DrawSampleTypes(Graphics graphics, NormeRex.Data.Xml.SampleType[] sampleTypes, string baseSampleTypeFontName = "Tahoma")
        {
            ColorConverter converter = new ColorConverter();

            float currentXCoordinate = 5f;
            float currentYCoordinate = 10f;
            // The circle fills the height minus equal top and bottom margins: with HEIGHT 45 and a
            // top of 10 the diameter is 45 - 2 * 10 = 25.
            float diameter = HEIGHT - 2 * currentYCoordinate;
            float fontMargin = 4f;

            using (Pen ellipseOutline = new Pen(Color.DimGray))
            {
                foreach (NormeRex.Data.Xml.SampleType sampleType in sampleTypes)
                {
                    // draw a filled and outlined ellipse as a legend symbol

                    var color = converter.ConvertFromString(sampleType.Colour);
                    // Null falls back to white; a colour string that cannot be parsed throws from
                    // the converter rather than reaching this check.
                    if (color == null)
                        color = Color.White;

                    using (SolidBrush solidBrush = new SolidBrush((Color)color))
                    {
                        graphics.FillEllipse(solidBrush, currentXCoordinate, currentYCoordinate, diameter, diameter);
                    }
                    // The outline is drawn after the fill so that it stays visible on top of it,
                    // which also keeps white or transparent circles visible.
                    graphics.DrawEllipse(ellipseOutline, currentXCoordinate, currentYCoordinate, diameter, diameter);

                    // Each entry advances by circle, margin, text width, margin;
                    // GetLegendSampleTypesTotalWidth must repeat exactly these steps to predict
                    // the width.
                    currentXCoordinate += diameter + fontMargin;

                    // draw the sample type name

                    using (Font font = new Font(baseSampleTypeFontName, 16f))
                    {
                        using (SolidBrush fontBrush = new SolidBrush(Color.Black))
                        {
                            // The text shares the circle's top edge, and at 16 points it can
                            // extend past the bottom of a 45 pixel image.
                            graphics.DrawString(sampleType.Name, font, fontBrush, currentXCoordinate, currentYCoordinate);
                            currentXCoordinate += graphics.MeasureString(sampleType.Name, font).Width + fontMargin;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the legend output width in pixels for the <see cref="SampleTypesLegendRenderer"/>.
        /// </summary>
        /// <param name="baseSampleTypeFontName">A font name. Font names can be 
        /// found via the <see cref="System.Drawing.FontFamily"/> class.</param>
        internal static float GetLegendSampleTypesTotalWidth(NormeRex.Data.Xml.SampleType[] sampleTypes, string baseSampleTypeFontName = "Tahoma")
        {
            // These constants must stay equal to those in DrawSampleTypes, or the measured width
            // will not match what is drawn.
            float currentXCoordinate = 5f;
            float currentYCoordinate = 10f;
            float diameter = HEIGHT - 2 * currentYCoordinate;
            float fontMargin = 4f;

            // The bitmap exists only to supply a Graphics object for MeasureString; its size has
            // no effect on the result.
            using (Bitmap blankBitmap = new Bitmap(10, 10))
            {
                using (Graphics graphics = Graphics.FromImage(blankBitmap))
                {
                    using (Font font = new Font(baseSampleTypeFontName, 16f))
                    {
                        graphics.PageUnit = GraphicsUnit.Pixel;

                        foreach (NormeRex.Data.Xml.SampleType sampleType in sampleTypes)
                        {
                            currentXCoordinate += diameter + fontMargin;
                            currentXCoordinate += graphics.MeasureString(sampleType.Name, font).Width + fontMargin;
                        }
                    }
                }
            }
            // The result starts at the 5 pixel left margin and adds no right margin; an empty
            // array gives 5.
            return currentXCoordinate;
        }

        #endregion

    }
}
