/*
 * Draws a rack layout as a grid of sample positions and returns it as a bitmap or writes it to a
 * PNG or EMF file. SetSize only records the requested size; every output path then calls
 * CalculateSize, which derives the cell side, font sizes, final image size, centring offsets and
 * legend scale into shared fields. DrawToGraphics reads those fields to draw optional row and
 * column headers, each position, a gray border and an optional legend. Colors, labels and dynamic
 * flags come from the RackLayout through virtual hooks that a subclass can override. CalculateSize
 * must run before any drawing, because the drawing code reads only the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Persistence.RCI
{
    public class RackLayoutRenderer : ILayoutRenderer
    {
        /// <summary>
        /// Not read by any code in this class.
        /// </summary>
        private const float _borderThinknessReductionScale = 0.5f;
        
        private readonly RackLayout _layoutDetails;
        /// <summary>
        /// Fills positions whose sample reports IsDynamic, drawn before the sample's own color so
        /// the color is painted over it.
        /// </summary>
        private readonly Brush _flaggedBrush = Brushes.Yellow;

        /// <summary>
        /// Side length in pixels of one square cell; header cells use the same side.
        /// </summary>
        private float _positionWidth;
        /// <summary>
        /// Offsets that centre the trimmed content inside a larger untrimmed image; both are 0 when
        /// ShouldTrimImage is set.
        /// </summary>
        private float _leftCoordinate;
        private float _topCoordinate;
        /// <summary>
        /// Requested size from SetSize; it takes effect only at the next CalculateSize.
        /// </summary>
        private float _width;
        private float _height;
        /// <summary>
        /// Y position of the legend's top edge in image coordinates, so the legend ends
        /// _topCoordinate pixels above the image bottom.
        /// </summary>
        private float _legendTopCoordinate;
        private float _legendHeight;
        /// <summary>
        /// Content size including the border margin, used as the image size when trimming and as
        /// the gray border's extent.
        /// </summary>
        private float _trimmedImageWidth;
        private float _trimmedImageHeight;
        /// <summary>
        /// Pixel font sizes: the group size is half the cell side, and the factor size is 1 unless
        /// MinPixelFontSize forced the cell wider.
        /// </summary>
        private float _groupFontScale;
        private float _factorFontScale;
        
        /// <summary>
        /// Backing delegate for SizeChanged; CalculateSize raises it after every recalculation.
        /// </summary>
        private Action _sizeChanged;

        public RackLayoutRenderer(RackLayout layoutDetails)
        {
            _layoutDetails = layoutDetails;
            // Default canvas of 800 by 500 pixels, used until SetSize or a sized overload changes
            // it.
            SetSize(800f, 500f);
        }

        public FactorDisplay FactorDisplay { get; set; } = FactorDisplay.BracketedRatio;
        public string FontName { get; set; } = "Tahoma";
        public float LayoutBorderThickness { get; set; } = 5f;
        /// <summary>
        /// Minimum pixels per character of group text; CalculateSize widens cells when the longest
        /// label would not fit at this size.
        /// </summary>
        public float MinPixelFontSize { get; set; } = 1f;
        public virtual PositionType PositionType { get; set; } = PositionType.Circle;
        public bool ShouldDrawLegend { get; set; }
        public bool ShouldTrimImage { get; set; }
        public bool TransparentBackground { get; set; } = true;
        public bool UsePositionHeaders { get; set; } = true;

        /// <summary>
        /// Stores the size and renders at once; the new size persists for later calls without a
        /// size.
        /// </summary>
        public Bitmap GenerateBitmap(float width, float height)
        {
            SetSize(width, height);
            return GenerateBitmap();
        }

        /// <summary>
        /// The caller owns the returned bitmap and must dispose it; the fractional image size is
        /// truncated to whole pixels.
        /// </summary>
        public Bitmap GenerateBitmap()
        {
            CalculateSize();
            
            var bitmap = new Bitmap((int) ImageWidth, (int) ImageHeight);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                DrawToGraphics(graphics);
            }

            return bitmap;
        }

        public void SaveAsPng(string fileName, float width, float height)
        {
            SetSize(width, height);
            SaveAsPng(fileName);
        }

        public void SaveAsPng(string fileName)
        {
            using (Bitmap bitmap = GenerateBitmap())
            {
                bitmap.Save(fileName, ImageFormat.Png);
            }
        }

        public void SaveAsEmf(string fileName, float width, float height)
        {
            SetSize(width, height);
            SaveAsEmf(fileName);
        }

        /// <summary>
        /// The metafile is made against a reference device context taken from a Graphics for a zero
        /// window handle; the HDC is released only after the metafile and its Graphics are
        /// disposed, so recording finishes while the context is still valid. EmfPlusDual writes
        /// both EMF+ and plain EMF records, and the frame is given in pixels.
        /// </summary>
        public void SaveAsEmf(string fileName)
        {
            CalculateSize();
            using (Graphics g = Graphics.FromHwndInternal(IntPtr.Zero))
            {
                using (var mf = new Metafile(fileName, g.GetHdc(), new Rectangle(0, 0, (int)ImageWidth, (int)ImageHeight), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual))
                {
                    using (Graphics graphics = Graphics.FromImage(mf))
                    {
                        DrawToGraphics(graphics);
                    }
                }
                g.ReleaseHdc();
            }
        }

        /// <summary>
        /// Only stores the values; nothing is recalculated until the next render or save.
        /// </summary>
        public void SetSize(float width, float height)
        {
            _width = width;
            _height = height;
        }
        
        /// <summary>
        /// These values are valid only after CalculateSize has run, and subclasses read them while
        /// drawing.
        /// </summary>
        protected float CoreImageWidth { get; private set; }
        protected float ImageWidth { get; private set; }
        protected float ImageHeight { get; private set; }
        protected RackLayout LayoutDetails => _layoutDetails;
        protected float LegendScale { get; private set; }
        protected float PositionSide => _positionWidth;

        /// <summary>
        /// Worked example for a 12 by 8 rack with headers, an 800 by 500 canvas and a border of 5:
        /// the cell side is min(795/13, 492.5/9) = 54.72, the group font is 27.36, the core width
        /// is 54.72 × 13 = 711.4, the trimmed width is 716.4, and an untrimmed image is centred
        /// with a left offset of (800 − 716.4) / 2 = 41.8.
        /// </summary>
        protected virtual void CalculateSize()
        {
            // The height loses 1.5 borders but the width loses only 1; calculatePositionWidth
            // throws when either result is negative.
            _positionWidth = calculatePositionWidth(_layoutDetails, _width - LayoutBorderThickness, _height - LayoutBorderThickness * 1.5f, UsePositionHeaders);

            _factorFontScale = 1;
            // A layout with no positions makes this call throw, because Last is applied to an
            // empty sequence.
            int longestGroupTextLength = GetLongestGroupTextLength();
            if (longestGroupTextLength > 0)
            {
                // With a longest label of 3 characters and a minimum of 1 pixel each, the minimum
                // is 3, so cells grow only when the fitted side is below 3 pixels.
                float minFontSize = longestGroupTextLength * MinPixelFontSize;

                if (minFontSize > _positionWidth)
                {
                    _positionWidth = minFontSize;
                    _factorFontScale = MinPixelFontSize;
                }
            }

            _groupFontScale = _positionWidth * 0.5f;

            if (_factorFontScale <= 0)
            {
                throw new ArithmeticException("Factor font size must be greater than zero.");
            }

            if (_groupFontScale <= 0)
            {
                throw new ArithmeticException("Group font size must be greater than zero.");
            }

            // One extra row and column is reserved for the letter and number headers when they are
            // enabled.
            var horizontalPositionCount = _layoutDetails.Width + (UsePositionHeaders ? 1 : 0);
            var verticalPositionCount = _layoutDetails.Height + (UsePositionHeaders ? 1 : 0);

            CoreImageWidth = _positionWidth * horizontalPositionCount;

            var legendWidth = GetLegendWidth(CoreImageWidth);
            // A legend wider than the grid is scaled down to fit it; for example, 900 against
            // 711.4 gives a scale of about 0.79, and the legend height shrinks by the same factor.
            LegendScale = legendWidth > CoreImageWidth ? CoreImageWidth / legendWidth : 1f;
            _legendHeight = GetLegendHeight() * LegendScale;

            var coreImageHeight = _positionWidth * verticalPositionCount + (ShouldDrawLegend ? _legendHeight : 0);

            _trimmedImageWidth = CoreImageWidth + LayoutBorderThickness;
            _trimmedImageHeight = coreImageHeight + LayoutBorderThickness;

            // Untrimmed output keeps the requested size and centres the content, so any excess
            // becomes margin and a too-small request crops it.
            ImageWidth = ShouldTrimImage ? _trimmedImageWidth : _width;
            ImageHeight = ShouldTrimImage ? _trimmedImageHeight : _height;

            _leftCoordinate = ShouldTrimImage ? 0 : (ImageWidth - _trimmedImageWidth) / 2.0f;
            _topCoordinate = ShouldTrimImage ? 0 : (ImageHeight - _trimmedImageHeight) / 2.0f;
            _legendTopCoordinate = ImageHeight - _legendHeight - _topCoordinate;

            _sizeChanged?.Invoke();
        }

        /// <summary>
        /// The add and remove accessors swap the delegate with Interlocked.CompareExchange and
        /// retry whenever another thread changed it between the read and the swap, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        protected event Action SizeChanged
        {
            add
            {
                var prevHandler = _sizeChanged;
                Action newHandler;
                do
                {
                    newHandler = prevHandler;
                    var newHandler2 = Delegate.Combine(newHandler, value) as Action;
                    prevHandler = Interlocked.CompareExchange(ref _sizeChanged, newHandler2, newHandler);
                } while (prevHandler != newHandler);
            }
            remove
            {
                var prevHandler = _sizeChanged;
                Action newHandler;
                do
                {
                    newHandler = prevHandler;
                    var newHandler2 = Delegate.Remove(newHandler, value) as Action;
                    prevHandler = Interlocked.CompareExchange(ref _sizeChanged, newHandler2, newHandler);
                } while (prevHandler != newHandler);
            }
        }

        protected virtual void DrawToGraphics(Graphics graphics)
        {
            // When the image is no larger than the border margin, nothing is drawn at all, not
            // even the background clear.
            if (ImageWidth <= LayoutBorderThickness || ImageHeight <= LayoutBorderThickness * 1.5f)
            {
                return;
            }

            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            graphics.Clear(TransparentBackground ? Color.Transparent : Color.White);
            // All later drawing uses content coordinates relative to this translation, which
            // centres an untrimmed image.
            graphics.TranslateTransform(_leftCoordinate, _topCoordinate);

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            using (var groupLabelFont = new Font(FontName, _groupFontScale, FontStyle.Regular, GraphicsUnit.Pixel))
            using (var factorLabelFont = new Font(FontName, _factorFontScale, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // Positions are placed at column × side with columns starting at 1. Without
                // headers, shifting back by one cell puts the first position at the half-border
                // inset, the same place the header column would otherwise start.
                var offsetX = UsePositionHeaders ? LayoutBorderThickness / 2f : LayoutBorderThickness / 2 - PositionSide;
                var offsetY = offsetX;

                // Loops run from 0 to Height and Width inclusive; row 0 and column 0 are the
                // header row and column and never draw a position.
                for (int row = 0; row <= _layoutDetails.Height; row++)
                {
                    for (int col = 0; col <= _layoutDetails.Width; col++)
                    {
                        if (UsePositionHeaders && row == 0 && col > 0)
                        {
                            DrawColumnNumber(col, _positionWidth, groupLabelFont, graphics, offsetX, offsetY);
                        }
                        if (UsePositionHeaders && col == 0 && row > 0)
                        {
                            DrawRowLetter(row, this.PositionSide , groupLabelFont, graphics, offsetX, offsetY);
                        }

                        if (row > 0 && col > 0)
                        {
                            DrawLayoutPosition(graphics, row, col, groupLabelFont, factorLabelFont, offsetX, offsetY);
                        }
                    }
                }
            }

            // The pen width is truncated to whole pixels; the rectangle covers the grid only,
            // leaving the legend band outside it.
            using (var pen = new Pen(Brushes.Gray))
            {
                pen.Width = (int) LayoutBorderThickness;
                graphics.DrawRectangle(pen, 0, 0, _trimmedImageWidth, _trimmedImageHeight - (ShouldDrawLegend ? _legendHeight : 0));
            }

            if (ShouldDrawLegend)
            {
                // The translation is relative to the earlier top offset, so the legend's origin
                // ends up at _legendTopCoordinate; scaling applies only to the legend, which is
                // drawn last.
                graphics.TranslateTransform(0f, _legendTopCoordinate - _topCoordinate);
                graphics.ScaleTransform(LegendScale, LegendScale);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                DrawLegend(graphics);
            }
        }

        /// <summary>
        /// Row and column are 1-based grid indices, while the sample lookups take 0-based ones; the
        /// graphics transform is restored after text and flags are drawn.
        /// </summary>
        protected virtual void DrawLayoutPosition(Graphics graphics, int row, int column, Font groupLabelFont, Font factorLabelFont, float horizontalOffset, float verticalOffset)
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
            
            // Column 1 begins one cell from the origin, leaving cell 0 for the header column.
            var rect = new RectangleF(column * _positionWidth, row * _positionWidth, _positionWidth, _positionWidth);

            var original = graphics.Transform;
            graphics.TranslateTransform(horizontalOffset, verticalOffset);

            bool isDynamic = GetIsDynamic(row - 1, column - 1);

            using (var pen = new Pen(Color.Black))
            {
                Color color = GetColor(row - 1, column - 1);

                using (var brush = new SolidBrush(color))
                {
                    // Rack Graphics
                    switch (PositionType)
                    {
                        case PositionType.Circle:
                            // Any position not on both an outer row and an outer column gets a
                            // full square outline; only the four corner cells take the else
                            // branch.
                            if((row > 1 && row < _layoutDetails.Height) || (column > 1 && column < _layoutDetails.Width))
                            {
                                if (isDynamic)
                                {
                                    graphics.FillRectangle(_flaggedBrush, rect);
                                }

                                graphics.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
                            }
                            else
                            {
                                // Corner cells draw both inner edges in full and only the half of
                                // each outer edge nearest the grid, leaving the outer corner open;
                                // the yellow flag fills two overlapping halves in an L shape that
                                // skips that corner quarter. For a rack with a single row or
                                // column, more than one corner branch runs on the same cell.
                                if (row == 1 && column == 1)
                                {
                                    if (isDynamic)
                                    {
                                        graphics.FillRectangle(_flaggedBrush, ((column + 0.5f) * _positionWidth), rect.Top, rect.Width / 2f, rect.Height);
                                        graphics.FillRectangle(_flaggedBrush, rect.Left, ((row + 0.5f) * _positionWidth), rect.Width, rect.Height / 2f);
                                    }
                                    graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                                    graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                                    graphics.DrawLine(pen, (column + 0.5f) * _positionWidth, rect.Top, rect.Right, rect.Top);
                                    graphics.DrawLine(pen, rect.Left, (row + 0.5f) * _positionWidth, rect.Left, rect.Bottom);

                                }
                                if (row == _layoutDetails.Height && column == 1)
                                {
                                    if (isDynamic)
                                    {
                                        graphics.FillRectangle(_flaggedBrush, rect.Left, rect.Top, rect.Width, rect.Height / 2f);
                                        graphics.FillRectangle(_flaggedBrush, ((column + 0.5f) * _positionWidth), rect.Top, rect.Width / 2f, rect.Height);
                                    }
                                    graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
                                    graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                                    graphics.DrawLine(pen, (column + 0.5f) * _positionWidth, rect.Bottom, rect.Right, rect.Bottom);
                                    graphics.DrawLine(pen, rect.Left, (row + 0.5f) * _positionWidth, rect.Left, rect.Top);

                                }

                                if (row == 1)
                                {
                                    if(column == _layoutDetails.Width)
                                    {
                                        if (isDynamic)
                                        {
                                            graphics.FillRectangle(_flaggedBrush, rect.Left, rect.Top, rect.Width / 2f, rect.Height);
                                            graphics.FillRectangle(_flaggedBrush, rect.Left, ((row + 0.5f) * _positionWidth), rect.Width, rect.Height / 2f);
                                        }
                                        graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, (row + 1) * _positionWidth);
                                        graphics.DrawLine(pen, column * _positionWidth, rect.Top, column * _positionWidth, (row + 1) * _positionWidth);
                                        graphics.DrawLine(pen, (column + 0.5f) * _positionWidth, rect.Top, column * _positionWidth, row * _positionWidth);
                                        graphics.DrawLine(pen, rect.Right, (row + 0.5f) * _positionWidth, rect.Right, (row + 1) * _positionWidth);
                                    }
                                }

                                if (row == _layoutDetails.Height)
                                {
                                    if (column == _layoutDetails.Width)
                                    {
                                        if (isDynamic)
                                        {
                                            graphics.FillRectangle(_flaggedBrush, rect.Left, rect.Top, rect.Width / 2f, rect.Height);
                                            graphics.FillRectangle(_flaggedBrush, rect.Left, rect.Top, rect.Width, rect.Height / 2f);
                                        }
                                        graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
                                        graphics.DrawLine(pen, rect.Left, rect.Top, column * _positionWidth, rect.Bottom);
                                        graphics.DrawLine(pen, (column + 0.5f) * _positionWidth, rect.Bottom, rect.Left, rect.Bottom);
                                        graphics.DrawLine(pen, rect.Right, (row + 0.5f) * _positionWidth, rect.Right, rect.Top);
                                    }

                                }
                            }

                            // With Color.Empty, no circle is drawn and only the cell outline
                            // remains; in the base class GetColor gives white, not Empty, when the
                            // sample has no color.
                            if (color != System.Drawing.Color.Empty)
                            {
                                graphics.FillEllipse(brush, rect);
                                graphics.DrawEllipse(pen, rect);
                            }
                            break;
                        case PositionType.Square:
                            // The flag fill is hidden whenever a sample color is present, because
                            // the color fill covers the whole square.
                            if (isDynamic)
                            {
                                graphics.FillRectangle(_flaggedBrush, rect);
                            }

                            if (color != System.Drawing.Color.Empty)
                            {
                                graphics.FillRectangle(brush, rect);
                            }

                            graphics.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
                            break;
                    }

                    DrawText(graphics, rect, row, column, groupLabelFont, factorLabelFont);
                    DrawFlagged(graphics, rect, row, column);
                    graphics.Transform = original;
                }
            }
        }

        /// <summary>
        /// Centres the group label in the cell by halving the difference between the cell side and
        /// the measured string size.
        /// </summary>
        protected virtual void DrawText(Graphics graphics, RectangleF rect, int row, int column, Font groupLabelFont, Font factorLabelFont)
        {
            string groupText = GetGroupText(row - 1, column - 1);
            SizeF size = graphics.MeasureString(groupText, groupLabelFont);
            float xoffset = (_positionWidth - size.Width) / 2f;
            float yoffset = (_positionWidth - size.Height) / 2f;

            using (var textBrush = new SolidBrush(Color.Black))
            {
                graphics.DrawString(groupText, groupLabelFont, textBrush, new PointF(rect.Left + xoffset, rect.Top + yoffset));
            }
        }

        /// <summary>
        /// Empty hook called after the text for every position, so subclasses can add flag marks on
        /// top.
        /// </summary>
        protected virtual void DrawFlagged(Graphics graphics, RectangleF rect, int row, int column)
        {
        }

        /// <summary>
        /// Fits cells to the more limiting axis; for example, 795 wide across 13 columns gives
        /// 61.15 and 492.5 high across 9 rows gives 54.72, so the result is 54.72.
        /// </summary>
        private static float calculatePositionWidth(RackLayout layoutDetails, float imageWidth, float imageHeight, bool usePositionHeaders)
        {
            if (imageWidth < 0) throw new ArgumentOutOfRangeException(nameof(imageWidth), "Image width argument must be non-negative.");
            if (imageHeight < 0) throw new ArgumentOutOfRangeException(nameof(imageHeight), "Image height argument must be non-negative.");

            float horizontalSize = imageWidth / (layoutDetails.Width + (usePositionHeaders ? 1 : 0));
            float verticalSize = imageHeight / (layoutDetails.Height + (usePositionHeaders ? 1 : 0));

            return Math.Min(horizontalSize, verticalSize);
        }

        private static void DrawRowLetter(int row, float positionSide, Font font, Graphics graphics, float offsetX, float offsetY)
        {
            if (row <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(row), row, "Positive non-zero argument expected.");
            }

            if (positionSide <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(positionSide), positionSide, "Positive non-zero argument expected.");
            }

            if (font == null)
            {
                throw new ArgumentNullException(nameof(font));
            }

            if (graphics == null)
            {
                throw new ArgumentNullException(nameof(graphics));
            }

            var transform = graphics.Transform;
            graphics.TranslateTransform(offsetX, offsetY);
            var builder = new StringBuilder(string.Empty);
            // Builds base-26 letters without a zero digit: row 1 gives 0, which is 'A', and stops
            // at −1; row 27 gives 26, which is 'A', then 26/26 − 1 = 0 prepends another 'A' to
            // make "AA".
            for (var i = row - 1; i >= 0; i = i / 26 - 1)
            {
                builder.Insert(0, ((char) (i % 26 + 65)).ToString(System.Globalization.CultureInfo.CurrentCulture));
            }

            using (var linePen = new Pen(Color.Black))
            using (var textBrush = new SolidBrush(linePen.Color))
            {
                // The size is measured on the text before ToUpper; the generated letters are
                // already upper case, so the measured width matches what is drawn.
                var size = graphics.MeasureString(builder.ToString(), font);
                var xOffset = (positionSide - size.Width) / 2f;
                var yOffset = (positionSide - size.Height) / 2f;

                graphics.DrawString(builder.ToString().ToUpper(), font, textBrush, new PointF(xOffset, row * positionSide + yOffset));
                // The first row has no separator because the outer border already bounds it.
                if (row > 1)
                {
                    // draw a line above the row index header
                    graphics.DrawLine(linePen, 0, row * positionSide, positionSide, row * positionSide);
                }
            }

            graphics.Transform = transform;
        }

        private static void DrawColumnNumber(int column, float positionSide, Font font, Graphics graphics, float offsetX, float offsetY)
        {
            if (column <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(column), column, "Positive non-zero argument expected.");
            }

            if (positionSide <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(positionSide), positionSide, "Positive non-zero argument expected.");
            }

            if (font == null)
            {
                throw new ArgumentNullException(nameof(font));
            }

            if (graphics == null)
            {
                throw new ArgumentNullException(nameof(graphics));
            }

            var transform = graphics.Transform;
            graphics.TranslateTransform(offsetX, offsetY);
            using (var linePen = new Pen(Color.Black))
            using (var textBrush = new SolidBrush(linePen.Color))
            {
                var size = graphics.MeasureString(column.ToString(), font);
                var xOffset = (positionSide - size.Width) / 2f;
                var yOffset = (positionSide - size.Height) / 2f;

                graphics.DrawString(column.ToString(System.Globalization.CultureInfo.CurrentCulture), font, textBrush, new PointF(column * positionSide + xOffset, yOffset));
                // Vertical separators begin at column 2 for the same reason row separators start
                // at row 2.
                if (column > 1)
                {
                    // draw a line at the left of the column index header
                    graphics.DrawLine(linePen, column * positionSide, 0, column * positionSide, positionSide);
                }
            }
            graphics.Transform = transform;
        }

        /// <summary>
        /// Samples with TypeId 1 get no label; every other type shows its Group formatted with the
        /// current culture.
        /// </summary>
        private static string GetGroupText(RackSampleInfo sample)
        {
            if (sample.TypeId != 1)
            {
                var group = sample.Group;
                return group.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            return string.Empty;
        }

        /// <summary>
        /// zRow and zCol are 0-based, since DrawLayoutPosition passes row − 1 and column − 1.
        /// </summary>
        protected virtual Color GetColor(int zRow, int zCol)
        {
            return GetColor( _layoutDetails.GetSampleAt(zRow, zCol));
        }

        /// <summary>
        /// An empty string from the layout means white; any other string is parsed by
        /// ColorConverter, which accepts named colors and hex forms such as "#RRGGBB" and throws on
        /// text it cannot parse.
        /// </summary>
        protected Color GetColor(RackSampleInfo sample)
        {
            string hex = _layoutDetails.GetSampleColor(sample);

            if (hex != string.Empty)
                return (Color)new ColorConverter().ConvertFromString(hex);

            return Color.White;
        }

        protected virtual string GetGroupText(int zRow, int zCol)
        {
            return GetGroupText(_layoutDetails.GetSampleAt(zRow, zCol));
        }

        protected virtual bool GetIsDynamic(int zRow, int zCol)
        {
            return _layoutDetails.GetSampleAt(zRow, zCol).IsDynamic;
        }

        protected virtual int GetLongestGroupTextLength()
        {
            // Sorts the label lengths and takes the last one, which is the maximum; an empty
            // Positions sequence throws InvalidOperationException.
            return _layoutDetails.Positions.Select(sample => GetGroupText(sample).Length).OrderBy(len => len).Last();
        }

        protected virtual void DrawLegend(Graphics graphics)
        {
            // Drawn in the already translated and scaled legend coordinates set up by
            // DrawToGraphics.
            SampleTypesLegendRenderer.DrawSampleTypes(graphics, LayoutDetails.SampleTypes, FontName);
        }

        /// <summary>
        /// Returns 0 when no legend is shown, which leaves LegendScale at 1 and the legend height
        /// at 0.
        /// </summary>
        protected virtual float GetLegendWidth(float coreImageWidth)
        {
            if (ShouldDrawLegend)
            {
                return SampleTypesLegendRenderer.GetLegendSampleTypesTotalWidth(LayoutDetails.SampleTypes, FontName);
            }

            return 0;
        }

        /// <summary>
        /// The unscaled legend height; CalculateSize multiplies it by LegendScale.
        /// </summary>
        protected virtual float GetLegendHeight()
        {
            if (ShouldDrawLegend)
            {
                return SampleTypesLegendRenderer.HEIGHT;
            }

            return 0;
        }
    }
}
