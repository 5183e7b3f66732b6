/*
 * Draws a grid of positions from a layout, for the container chosen by ContainerIndex, into a
 * Bitmap, a PNG file or an EMF metafile. SetSize stores a requested size, converted to pixels from
 * points, inches or centimetres using the screen DPI. Before drawing, each output method runs
 * CalculateSize, which derives the square cell side, both font sizes, the legend scale and the
 * centering offsets into shared fields. DrawToGraphics reads those fields to draw optional
 * lettered and numbered headers, then each cell with fill, outline and text, a gray frame and an
 * optional legend strip. Subclasses can replace the size calculation, the drawing hooks and the
 * text and color lookups, and can listen to SizeChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence.Helpers;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.RCI
{
    /// <summary>
    /// Holds state between calls: the requested size survives across outputs, while the derived
    /// sizes are rebuilt by CalculateSize each time an image or file is produced.
    /// </summary>
    public class LayoutRenderer : ILayoutRenderer
    {
        #region Fields

        /// <summary>
        /// Used only to turn point sizes into inches before multiplying by the DPI.
        /// </summary>
        private const float MsPointsPerInch = 72f;
        private const float CentimetersPerInch = 2.54f;

        /// <summary>
        /// Requested output size in pixels as stored by SetSize; the final bitmap size is
        /// ImageWidth/ImageHeight, which differs when trimming.
        /// </summary>
        private float _imageWidth;
        private float _imageHeight;

        /// <summary>
        /// Offsets that center the layout inside the requested image; both are zero when the image
        /// is trimmed, and negative when the layout is larger than the request.
        /// </summary>
        private float _imageShiftX;
        private float _imageShiftY;  

        /// <summary>
        /// Grid size plus the border, with the legend height included in the height.
        /// </summary>
        private float _layoutWidth;
        private float _layoutHeight;

        private float _positionSide;

        /// <summary>
        /// Pixel size of the font used for headers and group labels, set to half the cell side.
        /// </summary>
        private float _greatImageWidth;
        /// <summary>
        /// Pixel size of the factor label font; it stays 1 when no position has factor text.
        /// </summary>
        private float _imageScale;

        private float _legendHeight;
        private float _legendScale;
        /// <summary>
        /// Y coordinate of the legend strip, measured from the top of the untranslated image.
        /// </summary>
        private float _legendOffsetTop;

        private FactorDisplay _factorDisplay = FactorDisplay.BracketedRatio;
        private string _fontName = "Tahoma";
        private float _layoutBorderThickness = 5f;
        /// <summary>
        /// Smallest allowed pixel size per character; CalculateSize multiplies it by a character
        /// count to estimate text width.
        /// </summary>
        private float _minPixelFontSize = 1f;

        private PositionType _positionType = PositionType.Circle;

        private int _containerIndex;
        private bool _shouldDrawLegend;
        private bool _shouldTrimImage;
        private bool _transparentBackground = true;
        private bool _usePositionHeaders = true;

        #endregion

        #region Filters (Options)

        public int ContainerIndex
        {
            get { return _containerIndex; }
            set { _containerIndex = value; }
        }

        public FactorDisplay FactorDisplay
        {
            get { return _factorDisplay; }
            set { _factorDisplay = value; }
        }

        public string FontName
        {
            get { return _fontName; }
            set { _fontName = value; }
        }

        public float LayoutBorderThickness
        {
            get { return _layoutBorderThickness; }
            set { _layoutBorderThickness = value; }
        }

        public float MinPixelFontSize
        {
            get { return _minPixelFontSize; }
            set { _minPixelFontSize = value; }
        }

        public virtual PositionType PositionType
        {
            get { return _positionType; }
            set { _positionType = value; }
        }

        public bool ShouldDrawLegend
        {
            get { return _shouldDrawLegend; }
            set { _shouldDrawLegend = value; }
        }

        public bool ShouldTrimImage
        {
            get { return _shouldTrimImage; }
            set { _shouldTrimImage = value; }
        }

        public bool TransparentBackground
        {
            get { return _transparentBackground; }
            set { _transparentBackground = value; }
        }

        public bool UsePositionHeaders
        {
            get { return _usePositionHeaders; }
            set { _usePositionHeaders = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The default request of 800 by 500 is treated as pixels, so no DPI conversion takes place
        /// until SetSize is called with other units.
        /// </summary>
        public LayoutRenderer(Data.Layout.LayoutDetails.Layout layoutDetails, int zContainerIndex)
        {
            LayoutDetails = layoutDetails;
            ContainerIndex = zContainerIndex;
            SetSize(800, 500);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The new size is kept, so later calls without a size reuse it.
        /// </summary>
        public Bitmap GenerateBitmap(float width, float height)
        {
            SetSize(width, height);
            return GenerateBitmap();
        }

        public Bitmap GenerateBitmap()
        {
            CalculateSize();

            // Sizes are truncated to whole pixels; a width or height below one pixel makes the
            // Bitmap constructor throw. The caller owns the returned bitmap and must dispose it.
            Bitmap image = new Bitmap((int)ImageWidth, (int)ImageHeight);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                DrawToGraphics(graphics);
            }

            return image;
        }

        public void SaveAsPng(string fileName, float width, float height)
        {
            SetSize(width, height);
            SaveAsPng(fileName);
        }

        public void SaveAsPng(string fileName)
        {
            // The bitmap exists only for the save and is disposed right after.
            using (Bitmap image = GenerateBitmap())
            {
                image.Save(fileName, ImageFormat.Png);
            }
        }
     
        public void SaveAsEmf(string fileName, float width, float height)
        {
            SetSize(width, height);
            SaveAsEmf(fileName);
        }

        public void SaveAsEmf(string fileName)
        {
            CalculateSize();


            // The metafile frame is the pixel size divided by this factor, so a factor of 1.5 with
            // an 1200 by 750 image gives a frame of 800 by 500.
            float scFactor = DpiHelper.GetScreenScalingFactor();

            // A screen-based Graphics supplies the reference device context the metafile is
            // recorded against.
            using (Graphics hdcGraphics = Graphics.FromHwndInternal(IntPtr.Zero))
            {
                // EmfPlusDual writes both EMF and EMF+ records into the file at fileName.
                using (Metafile metaFile = new Metafile(
                    fileName, hdcGraphics.GetHdc(),
                    new Rectangle(0, 0, (int)(ImageWidth / scFactor), (int)(ImageHeight / scFactor)), 
                    MetafileFrameUnit.Pixel,
                    EmfType.EmfPlusDual))
                {
                    using (Graphics emfGraphics = Graphics.FromImage(metaFile))
                    {
                        DrawToGraphics(emfGraphics);
                    }
                }
                // The device context taken by GetHdc is released only after the metafile is
                // disposed, and before the reference Graphics is disposed.
                hdcGraphics.ReleaseHdc();
            }
        }

     

        public void SetSize(float width, float height)
        {
            SetSize(width, height, SizeUnits.px);
        }
        /// <summary>
        /// Only stores the size; nothing is recalculated until the next output call.
        /// </summary>
        public void SetSize(float width, float height, SizeUnits sizeCustomUnits)
        {
            ConvertToPixels(width, height, sizeCustomUnits, out _imageWidth, out _imageHeight);
        }

        /// <summary>
        /// Traced at 96 DPI: 36 pt gives 36 / 72 * 96 = 48 px, 2 inches gives 192 px, 5 cm gives 5
        /// * 96 / 2.54 ≈ 189 px; px and any other unit pass through unchanged.
        /// </summary>
        public void ConvertToPixels(float width, float height, SizeUnits sizeUnits, out float pixelsWidth, out float pixelsHeight)
        {
            using (Graphics hdcGraphics = Graphics.FromHwndInternal(IntPtr.Zero))
            { 
                switch (sizeUnits)
                {
                    case SizeUnits.pt:
                        // DPI X and Y can be not equal (X usually 96, Y usually 95).
                        // So, need to divide by 72 points to produce inches first and then multiply by Graphics object DpiY.
                        pixelsWidth = width / MsPointsPerInch * hdcGraphics.DpiX; 
                        pixelsHeight = height / MsPointsPerInch * hdcGraphics.DpiY;
                        break;
                    case SizeUnits.inch:
                        pixelsWidth = width * hdcGraphics.DpiX;
                        pixelsHeight = height * hdcGraphics.DpiY;
                        break;
                    case SizeUnits.cm:
                        pixelsWidth = width * hdcGraphics.DpiX / CentimetersPerInch;
                        pixelsHeight = height * hdcGraphics.DpiY / CentimetersPerInch;
                        break;
                    default:
                        pixelsWidth = width;
                        pixelsHeight = height;
                        break;
                }
            }
        }

        #endregion

        #region Protected Methods & Properties

        protected int PlateIndex { get; set; }

        /// <summary>
        /// Width of the grid including the header column, without the border; set by CalculateSize.
        /// </summary>
        protected float CoreImageWidth { get; private set; }

        /// <summary>
        /// Final output size: the trimmed layout size when ShouldTrimImage is set, otherwise the
        /// requested size.
        /// </summary>
        protected float ImageWidth { get; private set; }

        protected float ImageHeight { get; private set; }

        /// <summary>
        /// Set once by the constructor and read by every size and drawing step.
        /// </summary>
        protected Data.Layout.LayoutDetails.Layout LayoutDetails { get; }

        protected float LegendScale
        {
            get { return _legendScale; }
            private set { _legendScale = value; }
        }

        protected float PositionSide
        {
            get { return _positionSide; }
            private set { _positionSide = value; }
        }

        /// <summary>
        /// Example with an 800 by 500 request, border 5, a 12 by 8 layout and headers: side =
        /// min(795 / 13, 492.5 / 9) ≈ 54.72; a longest text of 6 characters gives a factor font of
        /// 9.12 px and a group font of 27.36 px; the layout is 716.4 by 497.5, so shiftX ≈ 41.8 and
        /// shiftY = 1.25.
        /// </summary>
        protected virtual void CalculateSize()
        {
            // One border width is taken off the width and one and a half off the height; if either
            // result is negative, the helper throws.
            PositionSide = GetImageSquareSideFromSize(LayoutDetails, 
                _imageWidth - LayoutBorderThickness, _imageHeight - LayoutBorderThickness*1.5f, UsePositionHeaders);

            _imageScale = 1f;

            // Text lengths are taken over the positions of every container, so the font sizes do
            // not depend on which container is drawn.
            var longestFactorTextLength = GetLongestFactorTextLengthOrDefault(0);
            // Unlike the factor lookup, the group lookup has no default, so Max throws
            // InvalidOperationException when there are no positions at all.
            var longestTextLength = Math.Max(longestFactorTextLength, GetLongestGroupTextLength());
            
            if (longestTextLength > 0)
            {
                var longestTextWidth = longestTextLength*MinPixelFontSize;

                // When the text fits, the factor font is sized so that the longest text, factor or
                // group, spans the cell at one pixel per character. This happens only if some
                // factor text exists.
                if (longestTextWidth <= PositionSide)
                {
                    if (longestFactorTextLength > 0)
                    {
                        _imageScale = PositionSide / longestTextLength;
                    }
                }
                else
                {
                    // When even the minimum font does not fit, the cell is enlarged: 20 characters
                    // at a minimum of 4 px gives an 80 px cell, even if the request allows only
                    // 50, so the layout can exceed the requested image.
                    PositionSide = longestTextWidth;
                    _imageScale = MinPixelFontSize;
                }
            }

            _greatImageWidth = PositionSide*0.5f;

            if (_imageScale <= 0)
            {
                throw new ArithmeticException("Factor font size must be greater than zero.");
            }

            if (_greatImageWidth <= 0)
            {
                throw new ArithmeticException("Group font size must be greater than zero.");
            }

            // Headers add one extra row and one extra column to the grid.
            var rowsCount = LayoutDetails.Height + (UsePositionHeaders ? 1 : 0);
            var colsCount = LayoutDetails.Width + (UsePositionHeaders ? 1 : 0);

            CoreImageWidth = PositionSide * colsCount;
            var legendValidWidth = GetLegendWidth(CoreImageWidth);
            // The legend is shrunk only when it is wider than the grid: a 900 px legend over a
            // 711.4 px grid gives a scale of about 0.79, while a narrower one keeps 1.
            _legendScale = legendValidWidth > CoreImageWidth ? CoreImageWidth / legendValidWidth : 1f;

            // The legend height is scaled by the same factor, so the legend keeps its proportions.
            _legendHeight = GetLegendHeight() * _legendScale;
            
            var layoutHeight = PositionSide * rowsCount + (ShouldDrawLegend ? _legendHeight : 0);

            _layoutWidth = CoreImageWidth + LayoutBorderThickness;
            _layoutHeight = layoutHeight + LayoutBorderThickness;

            // Trimming makes the output exactly the layout size; otherwise the requested size is
            // kept and the layout is centered in it.
            ImageWidth = ShouldTrimImage ? _layoutWidth : _imageWidth;
            ImageHeight = ShouldTrimImage ? _layoutHeight : _imageHeight;


            _imageShiftX = ShouldTrimImage ? 0 : ((ImageWidth - _layoutWidth) / 2);
            _imageShiftY = ShouldTrimImage ? 0 : ((ImageHeight - _layoutHeight) / 2);

            // Worked through the translations in DrawToGraphics, this puts the top of the legend
            // at the layout's bottom edge minus the legend height, so the legend fills the bottom
            // strip of the layout in both trimmed and untrimmed modes.
            _legendOffsetTop = ImageHeight - _legendHeight - _imageShiftY;

            // Raised after every field is updated, so handlers see the final sizes.
            SizeChanged?.Invoke();
        }

        protected event Action SizeChanged;

        protected virtual void DrawToGraphics(Graphics graphics)
        {
            // When the image is no bigger than the borders, the method returns before clearing, so
            // the target keeps whatever it held.
            if (ImageWidth <= LayoutBorderThickness || ImageHeight <= LayoutBorderThickness*1.5f) return;




            // Text is drawn without anti-aliasing, snapped to the pixel grid.
            graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            // The clear runs before the translation, so it covers the whole surface and not only
            // the layout area.
            graphics.Clear(TransparentBackground ? Color.Transparent : Color.White);
            graphics.TranslateTransform(_imageShiftX, _imageShiftY);
            graphics.SmoothingMode = SmoothingMode.HighQuality;

   
            


            // Pixel units keep the computed font sizes independent of the target's DPI; both fonts
            // are disposed once the grid is drawn.
            using (var grFont = new Font(FontName, _greatImageWidth, FontStyle.Regular, GraphicsUnit.Pixel))
            using (var factorFont = new Font(FontName, _imageScale, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // Cells and headers are drawn at index times side, so with headers the offset is
                // half the border. Without headers one cell is subtracted: with border 5 and side
                // 50 the offset is -47.5, and cell column 1 starts at 2.5.
                var scaleFactorX = UsePositionHeaders ? LayoutBorderThickness / 2 : LayoutBorderThickness / 2 - PositionSide;
                var scaleFactorY = scaleFactorX;

                // Both loops include index 0, which is the header row and column; cells use
                // indices starting at 1.
                for (var rowIndex = 0; rowIndex <= LayoutDetails.Height; rowIndex++)
                {
                    for (var colIndex = 0; colIndex <= LayoutDetails.Width; colIndex++)
                    {
                        // The top-left corner (0,0) matches neither header branch and stays empty.
                        if (UsePositionHeaders && rowIndex == 0 && colIndex > 0)
                        {
                            DrawHeaderPosition(colIndex, PositionSide, grFont, graphics, scaleFactorX, scaleFactorY);
                        }

                        if (UsePositionHeaders && colIndex == 0 && rowIndex > 0)
                        {
                            DrawSideHeaderPosition(rowIndex, PositionSide, grFont, graphics, scaleFactorX, scaleFactorY);
                        }

                        if (rowIndex > 0 && colIndex > 0)
                        {
                            DrawLayoutPosition(graphics, rowIndex, colIndex, grFont, factorFont, scaleFactorX, scaleFactorY);
                        }
                    }
                }
            }

            // The pen width is truncated to a whole number, so a thickness of 5.5 draws as 5.
            using (var borderPen = new Pen(Brushes.Gray) {Width = (int) LayoutBorderThickness})
            {
                // The frame stops above the legend strip, so the legend lies outside it.
                graphics.DrawRectangle(borderPen, 0, 0, _layoutWidth, _layoutHeight - (ShouldDrawLegend ? _legendHeight : 0));
            }


            if (ShouldDrawLegend)
            {
                // The earlier centering shift is still active, so it is subtracted here to land on
                // the legend top computed in CalculateSize.
                graphics.TranslateTransform(0, _legendOffsetTop - _imageShiftY);
                // Scaling applies to everything DrawLegend draws; the transform is not restored
                // because nothing is drawn afterwards.
                graphics.ScaleTransform(LegendScale, LegendScale);
                graphics.SmoothingMode = SmoothingMode.HighQuality;
         

                DrawLegend(graphics);
             

            }


        }

        /// <summary>
        /// Row and column count from 1 and are turned into zero-based indices for the sample
        /// lookups. The rectangle sits at index times side, one cell past the header row and
        /// column.
        /// </summary>
        protected virtual void DrawLayoutPosition(Graphics graphics, int row, int column, Font groupLabelFont, Font factorLabelFont,
            float horizontalOffset, float verticalOffset)
        {
            if (row <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(row), row, "Positive non-zero argument expected.");
            }

            if (column <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(column), column, "Positive non-zero argument expected.");
            }

            if (graphics == null)
            {
                throw new ArgumentNullException(nameof(graphics));
            }

            var rect = new RectangleF(column * PositionSide, row * PositionSide, PositionSide, PositionSide);
            // The transform is saved and restored at the end, so the per-cell offset does not pile
            // up across cells.
            var translate = graphics.Transform;
            graphics.TranslateTransform(horizontalOffset, verticalOffset);


            using (var borderPen = new Pen(Color.Black))
            {
                // The base lookup falls back to white, never to Color.Empty, so the empty checks
                // below matter only for overrides.
                var positionColor = GetColor(row - 1, column - 1);

                using (var fillBrush = new SolidBrush(positionColor))
                {
                    switch (PositionType)
                    {
                        case PositionType.Circle:

                            if (positionColor != Color.Empty)
                            {
                                graphics.FillEllipse(fillBrush, rect);
                                graphics.DrawEllipse(borderPen, rect);
                            }


                            // The condition is false only for the four corner cells, where row is
                            // 1 or Height and column is 1 or Width. Every other cell gets a full
                            // square outline.
                            if ((row > 1 && row < LayoutDetails.Height) || (column > 1 && column < LayoutDetails.Width))
                            {
                                graphics.DrawRectangle(borderPen, rect.Left, rect.Top, rect.Width, rect.Height);
                            }
                            else
                            {

                                // The top-left cell gets full bottom and right edges, but only the
                                // right half of its top edge and the lower half of its left edge,
                                // so the outer corner stays open around the circle.
                                if (row == 1 && column == 1)
                                {
                                    graphics.DrawLine(borderPen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                                    graphics.DrawLine(borderPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                                    graphics.DrawLine(borderPen, (column + .5f) * PositionSide, rect.Top, rect.Right, rect.Top);
                                    graphics.DrawLine(borderPen, rect.Left, (row + .5f) * PositionSide, rect.Left, rect.Bottom);
                                }

                                if (row == LayoutDetails.Height && column == 1)
                                {
                                    graphics.DrawLine(borderPen, rect.Left, rect.Top, rect.Right, rect.Top);
                                    graphics.DrawLine(borderPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                                    graphics.DrawLine(borderPen, (column + .5f) * PositionSide, rect.Bottom, rect.Right, rect.Bottom);
                                    graphics.DrawLine(borderPen, rect.Left, (row + .5f) * PositionSide, rect.Left, rect.Top);
                                }

                                if (row == 1)
                                {
                                    if (column == LayoutDetails.Width)
                                    {
                                        graphics.DrawLine(borderPen, rect.Left, rect.Bottom, rect.Right, (row + 1) * PositionSide);
                                        graphics.DrawLine(borderPen, column * PositionSide, rect.Top, column * PositionSide, (row + 1) * PositionSide);
                                        graphics.DrawLine(borderPen, (column + .5f) * PositionSide, rect.Top, column * PositionSide, row * PositionSide);
                                        graphics.DrawLine(borderPen, rect.Right, (row + .5f) * PositionSide, rect.Right, (row + 1) * PositionSide);
                                    }
                                }

                                if (row == LayoutDetails.Height && column == LayoutDetails.Width)
                                {
                                    graphics.DrawLine(borderPen, rect.Left, rect.Top, rect.Right, rect.Top);
                                    graphics.DrawLine(borderPen, rect.Left, rect.Top, column * PositionSide, rect.Bottom);
                                    graphics.DrawLine(borderPen, (column + .5f) * PositionSide, rect.Bottom, rect.Left, rect.Bottom);
                                    graphics.DrawLine(borderPen, rect.Right, (row + .5f) * PositionSide, rect.Right, rect.Top);
                                }

                            }

                            break;
                        case PositionType.Square:

                            if (positionColor != Color.Empty)
                            {
                                graphics.FillRectangle(fillBrush, rect);
                            }

                            // In square mode every cell gets a full outline, whether it is filled
                            // or not.
                            graphics.DrawRectangle(borderPen, rect.Left, rect.Top, rect.Width, rect.Height);


                            break;
                    }
                }
                // Text and flags are drawn after the fill, so they appear on top of it.
                DrawText(graphics, rect, row, column, groupLabelFont, factorLabelFont);
                // Hook that does nothing in the base class, so subclasses can mark cells.
                DrawFlagged(graphics, rect, row, column);

                graphics.Transform = translate;
            }
        }

        /// <summary>
        /// Both labels are centered horizontally. The group label is placed so that both labels
        /// together are centered vertically, while the factor label sits at a fixed 1 / 1.75 of the
        /// side: with a side of 54.72, factorY ≈ 31.27, and heights of 33 and 11 give groupY ≈
        /// 5.36.
        /// </summary>
        protected virtual void DrawText(Graphics graphics, RectangleF rect, int row, int column, Font groupLabelFont, Font factorLabelFont)
        {
            var groupText = GetGroupText(row - 1, column - 1);
            var factorText = GetFactorText(row - 1, column - 1);

            var groupSize = graphics.MeasureString(groupText, groupLabelFont);
            var factorSize = graphics.MeasureString(factorText, factorLabelFont);

            var groupX = (PositionSide - groupSize.Width) / 2;
            var groupY = (PositionSide - (groupSize.Height + factorSize.Height)) / 2;
            var factorX = (PositionSide - factorSize.Width) / 2;
            var factorY = PositionSide / 1.75f;

            using (var textBrush = new SolidBrush(Color.Black))
            {
               graphics.DrawString(groupText, groupLabelFont, textBrush, new PointF(rect.Left + groupX, rect.Top + groupY));
               graphics.DrawString(factorText, factorLabelFont, textBrush, new PointF(rect.Left + factorX, rect.Top + factorY));
            }
        }

        protected virtual void DrawFlagged(Graphics graphics, RectangleF rect, int row, int column) { }

        /// <summary>
        /// Looks up the sample at zero-based coordinates in the container chosen by ContainerIndex.
        /// </summary>
        protected virtual Color GetColor(int zRow, int zCol)
        {
             var sample = LayoutDetails.GetSampleAt(ContainerIndex, zRow, zCol);
             return GetColor(sample);
        }

        /// <summary>
        /// The color string comes from the layout and is parsed by ColorConverter, which accepts
        /// forms such as known color names and "#RRGGBB". An empty string gives white.
        /// </summary>
        protected Color GetColor(SampleInfo sample)
        {
             var rgb = LayoutDetails.GetSampleColor(sample);
             if (rgb != string.Empty)
             {
                 var color = new ColorConverter().ConvertFromString(rgb);
                 return (Color)color;
             }

              return Color.White;
        }

        protected virtual string GetGroupText(int zRow, int zCol)
        {

            var sample = LayoutDetails.GetSampleAt(ContainerIndex, zRow, zCol);
            return GetGroupText(sample);
        }

        protected virtual string GetFactorText(int zRow, int zCol)
        {
            var sample = LayoutDetails.GetSampleAt(ContainerIndex, zRow, zCol);
            return GetFactorText(sample, FactorDisplay);
        }

        /// <summary>
        /// DefaultIfEmpty returns defaultLength when no container has positions, so Max does not
        /// throw.
        /// </summary>
        protected virtual int GetLongestFactorTextLengthOrDefault(int defaultLength = 0)
        {
            return LayoutDetails.Containers.SelectMany(container => container.Positions)
                                                .Select(size => GetFactorText(size, FactorDisplay).Length)
                                                .DefaultIfEmpty(defaultLength)
                                                .Max();
        }

        protected virtual int GetLongestGroupTextLength()
        {
            return LayoutDetails.Containers.SelectMany(container => container.Positions)
                .Select(size => GetGroupText(size).Length).Max();
        }

        /// <summary>
        /// The legend lists only the sample types used by the selected container, while its width
        /// is computed from all sample types in the layout, so the scale follows the full list.
        /// </summary>
        protected virtual void DrawLegend(Graphics graphics)
        {
            SampleTypesLegendRenderer.DrawSampleTypes(graphics, LayoutDetails.GetUsedSampleTypes(ContainerIndex), FontName);
        }

        protected virtual float GetLegendWidth(float coreImageWidth)
        {
            return ShouldDrawLegend ? SampleTypesLegendRenderer.GetLegendSampleTypesTotalWidth(LayoutDetails.SampleTypes, FontName) : 0;
        }

        /// <summary>
        /// Returns the unscaled height; CalculateSize applies the legend scale.
        /// </summary>
        protected virtual float GetLegendHeight()
        {
            return ShouldDrawLegend ? SampleTypesLegendRenderer.HEIGHT : 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Width and height arrive with the border already removed, so a negative value means the
        /// request was smaller than the border; zero passes this check.
        /// </summary>
        private float GetImageSquareSideFromSize(Data.Layout.LayoutDetails.Layout layoutDetails, float width, float height,  bool hasPositionHeaders)
        {
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException("width", $"Minimum allowed image width is \"{LayoutBorderThickness}\" pixels");
            }

            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("height", $"Minimum allowed image height is \"{LayoutBorderThickness * 1.5f}\" pixels");
            }

            // The smaller of the two candidate sides keeps cells square and makes the grid fit
            // both dimensions.
            var side1 = width / (layoutDetails.Width + (hasPositionHeaders ? 1 : 0));
            var side2 = height / (layoutDetails.Height + (hasPositionHeaders ? 1 : 0));
           
            return Math.Min(side1, side2);
        }

        /// <summary>
        /// Labels the header column with letters in spreadsheet style: rows 1 to 26 become A to Z,
        /// and 27 becomes AA.
        /// </summary>
        private static void DrawSideHeaderPosition(int row, float positionSide, Font font, Graphics graphics, float scaleFactorX, float scaleFactorY)
        {
            if (row <= 0)
            {
                throw new ArgumentOutOfRangeException("row", row, "Positive non-zero argument expected.");
            }

            if (positionSide <= 0)
            {
                throw new ArgumentOutOfRangeException("positionSide", positionSide, "Positive non-zero argument expected.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            var translate = graphics.Transform;
            graphics.TranslateTransform(scaleFactorX, scaleFactorY);

            var charIndex = row - 1;
            var result = new StringBuilder(string.Empty);
            // Each pass prepends one letter and moves to the next higher digit. For row 28,
            // charIndex 27 gives B, then 27 / 26 - 1 = 0 gives A, and -1 ends the loop, giving AB.
            for (; charIndex >= 0; charIndex = charIndex / 26 - 1)
            {
                result.Insert(0, ((char)((charIndex % 26) + 65)).ToString(CultureInfo.CurrentCulture));
            }

            using (Pen borderPen = new Pen(Color.Black))
            using (SolidBrush textBrush = new SolidBrush(borderPen.Color))
            {
              
                var size = graphics.MeasureString(result.ToString(), font);
                var offsetX = (positionSide - size.Width) / 2;
                var offsetY = (positionSide - size.Height) / 2;

                // The label is centered in column 0 at row times side, shifted by the offset
                // passed in from DrawToGraphics.
                graphics.DrawString(result.ToString().ToUpper(), font, textBrush, new PointF(offsetX, row * positionSide + offsetY));

                // A horizontal separator is drawn above every row label except the first, whose
                // top edge is already there.
                if (row > 1)
                {
                    graphics.DrawLine(borderPen, 0, row * positionSide, positionSide, row * positionSide);
                }
            }

            graphics.Transform = translate;
        }

        /// <summary>
        /// Labels the header row with column numbers starting at 1, centered in each header cell.
        /// </summary>
        private static void DrawHeaderPosition(int column, float positionSide, Font font, Graphics graphics, 
            float scaleFactorX, float scaleFactorY)
        {
            if (column <= 0)
            {
                throw new ArgumentOutOfRangeException("column", column, "Positive non-zero argument expected.");
            }

            if (positionSide <= 0)
            {
                throw new ArgumentOutOfRangeException("positionSide", positionSide, "Positive non-zero argument expected.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            var translate = graphics.Transform;
            graphics.TranslateTransform(scaleFactorX, scaleFactorY);


            using (Pen borderPen = new Pen(Color.Black))
            using (SolidBrush textBrush = new SolidBrush(borderPen.Color))
            {
               
                var size = graphics.MeasureString(column.ToString(), font);
                var offsetX = (positionSide - size.Width) / 2;
                var offsetY = (positionSide - size.Height) / 2;
               
                graphics.DrawString(column.ToString(CultureInfo.CurrentCulture), font, textBrush, new PointF(column * positionSide + offsetX, offsetY));

                // A vertical separator is drawn left of every column label except the first.
                if (column > 1)
                {
                    graphics.DrawLine(borderPen, column * positionSide, 0, column * positionSide, positionSide);
                }
            }

            graphics.Transform = translate;
        }

        /// <summary>
        /// Samples with TypeId equal to 1 get no group label; all others show their Group formatted
        /// with the current culture.
        /// </summary>
        private static string GetGroupText(SampleInfo size)
        {
            return size.TypeId != 1 ? size.Group.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        /// <summary>
        /// Factor 10 gives "(1:10)" as a bracketed ratio or "1:10" as a plain ratio. An unspecified
        /// factor or any other display value gives an empty string.
        /// </summary>
        private static string GetFactorText(SampleInfo size, FactorDisplay format)
        {
            var result = string.Empty;
            
            if (size.FactorSpecified)
            {
                switch (format)
                {
                    case FactorDisplay.BracketedRatio:
                        result = "(1:" + size.Factor + ")";
                        break;
                    case FactorDisplay.Ratio:
                        result = "1:" + size.Factor;
                        break;
                }
            }

            return result;
        }
        #endregion
    }
}
