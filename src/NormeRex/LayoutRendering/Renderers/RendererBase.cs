/*
 * Renders a grid layout of sample positions as a bitmap, a PNG stream or an EMF+ metafile. Every
 * output path first lets the subclass adjust the settings, then ComputeLayoutMetrics turns the
 * requested size into pixels, derives one square cell size and the font sizes, and packs them into
 * a LayoutMetrics. DrawOnGraphics paints the cells, the border and an optional scaled legend from
 * those metrics. Each cell passes through DrawPosition, which picks an outline and fill style by
 * PositionType and then calls the subclass hooks for cell content and overlay. Subclasses supply
 * the settings preparation, the dynamic-sample test and the cell content, and may override colors,
 * labels, legend sizing and the minimum label width.
 */
namespace NormeRex.LayoutRendering.Renderers
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using App.Heatmap;
    using Data.Layout;
    using static Data.Layout.LayoutDetails;
    using Data.Xml;
    using PlugIns.LayoutRendering;

    /// <summary>
    /// Base renderer that holds all geometry and drawing. The derived class plugs in through the
    /// abstract and virtual members below. All sizes are in pixels once CalculateImageSize has
    /// converted them.
    /// </summary>
    [Serializable]
    internal abstract class RendererBase : ILayoutRenderer
    {
        /// <summary>
        /// Standard units used to convert point, inch and centimeter sizes into pixels through the
        /// screen DPI.
        /// </summary>
        private const float PointsPerInch    = 72f;
        private const float CmPerInch        = 2.54f;
        /// <summary>
        /// Fraction of a cell's side used as the pixel size of the header (group) font. At a
        /// 40-pixel cell the header font is 20 pixels.
        /// </summary>
        private const float CoreImageSizePct = 0.50f; //Group/Factor
        /// <summary>
        /// Result of ComputeLayoutMetrics, shared by every drawing step of one render. ImageWidth
        /// and ImageHeight are the canvas size: the requested size, or the drawn size when
        /// trimming. TrimmedImageWidth and TrimmedImageHeight are always the drawn grid plus border
        /// plus legend size. The offsets center that drawn block on the canvas.
        /// </summary>
        protected class LayoutMetrics
        {
            public LayoutMetrics(float coreImageOffsetHorizontal,
                                 float coreImageOffsetVertical,
                                 float coreImageWidth,
                                 float legendOffsetVertical,
                                 float legendHeight,
                                 float legendScale,
                                 float trimmedImageWidth,
                                 float trimmedImageHeight,
                                 float groupFontSize,
                                 float factorFontSize,
                                 float imageWidth,
                                 float imageHeight,
                                 float positionSize)
            {
                CoreImageOffsetHorizontal = coreImageOffsetHorizontal;
                CoreImageOffsetVertical   = coreImageOffsetVertical;
                CoreImageWidth            = coreImageWidth;
                LegendOffsetVertical      = legendOffsetVertical;
                LegendHeight              = legendHeight;
                LegendScale               = legendScale;
                TrimmedImageWidth         = trimmedImageWidth;
                TrimmedImageHeight        = trimmedImageHeight;
                GroupFontSize             = groupFontSize;
                FactorFontSize            = factorFontSize;
                ImageWidth                = imageWidth;
                ImageHeight               = imageHeight;
                PositionSize              = positionSize;
            }


            public float CoreImageOffsetHorizontal{ get; set; }

            public float CoreImageOffsetVertical { get; set; }

            /// <summary>
            /// Width of the cell grid including the header column, without border or legend.
            /// </summary>
            public float CoreImageWidth { get; }

            public float LegendOffsetVertical { get; set; }

            public float LegendHeight { get; set; }

            public float LegendScale { get; set; }

            /// <summary>
            /// Drawn block width (grid plus border). DrawBorders uses it for the outer rectangle,
            /// whatever the trim setting.
            /// </summary>
            public float TrimmedImageWidth { get; set; }

            public float TrimmedImageHeight { get; set; }

            public float GroupFontSize { get; set; }

            public float FactorFontSize { get; set; }

            /// <summary>
            /// Canvas width. GenerateBitmap truncates it to an int for the bitmap size, and
            /// WriteAsEmf uses it for the frame.
            /// </summary>
            public float ImageWidth { get; set; }

            public float ImageHeight { get; set; }

            /// <summary>
            /// Side length of one square cell. Header cells use the same size.
            /// </summary>
            public float PositionSize { get; }

        }

        /// <summary>
        /// Returns a new bitmap that the caller owns and must dispose. Fractional metric sizes are
        /// truncated, so a 376.4-pixel width gives a 376-pixel bitmap.
        /// </summary>
        public Bitmap GenerateBitmap(RenderSettings renderSettings)
        {
            PrepareRenderSettings(renderSettings);
            var setting = ComputeLayoutMetrics(renderSettings);
            // PrepareRenderSettings must run before ComputeLayoutMetrics, because the metrics read
            // the settings that the subclass may change.
            var bmp = new Bitmap((int)setting.ImageWidth,
                                 (int)setting.ImageHeight);

            // The Graphics is disposed before the bitmap is returned, so every drawing call
            // completes inside this block.
            using (var graphics = Graphics.FromImage(bmp))
            {
                DrawOnGraphics(setting, graphics, renderSettings);
            }

            return bmp;
        }

        /// <summary>
        /// Encodes the same bitmap that GenerateBitmap produces as PNG. The bitmap is disposed
        /// here. The stream is written to but not closed, so the caller keeps it.
        /// </summary>
        public void WriteAsPng(System.IO.Stream stream, RenderSettings renderSettings)
        {
            using (var bmp = GenerateBitmap(renderSettings))
            {
                bmp.Save(stream, ImageFormat.Png);
            }
        }


        /// <summary>
        /// Records the drawing as an EMF+ metafile with the same metrics and the same
        /// DrawOnGraphics path as the bitmap output.
        /// </summary>
        public void WriteAsEmf(System.IO.Stream stream, RenderSettings renderSettings)
        {
            PrepareRenderSettings(renderSettings);
            var setting = ComputeLayoutMetrics(renderSettings);
            // The frame rectangle is divided by the screen scaling factor. At a factor of 1.5, a
            // 400-pixel-wide layout gets a 266-pixel frame.
            var screenScaleFactor = DpiHelper.GetScreenScalingFactor();

                // The desktop Graphics only provides the reference device context that the
                // metafile needs. EmfPlusDual records both EMF+ and plain EMF records.
                using (var graphics = Graphics.FromHwndInternal(IntPtr.Zero))
                using (var bitmap = new Metafile(stream, graphics.GetHdc(),
                                                 new Rectangle(0, 0,
                                                               (int)(setting.ImageWidth/screenScaleFactor),
                                                               (int)(setting.ImageHeight/screenScaleFactor)),
                                                 MetafileFrameUnit.Pixel,
                                                 EmfType.EmfPlusDual))
                {
                    // Drawing goes to a Graphics created from the metafile. Disposing it ends the
                    // recording before the device context is released.
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        DrawOnGraphics(setting, g, renderSettings);
                    }

                    // Pairs the GetHdc call above. It runs before the metafile and the reference
                    // Graphics are disposed.
                    graphics.ReleaseHdc();
                }
        
        }

        /// <summary>
        /// Called first by both output paths, before any metrics are computed.
        /// </summary>
        protected abstract void PrepareRenderSettings(RenderSettings renderSettings);

        /// <summary>
        /// Receives zero-based row and column. A true result makes the cell shape get the yellow
        /// dynamic fill.
        /// </summary>
        protected abstract bool HasSampleAt(RenderSettings renderSettings, int row, int column);

        /// <summary>
        /// Called for every grid cell after its shape and before its overlay. The graphics is
        /// already shifted by the border/header translation, and imageBox is in one-based cell
        /// coordinates.
        /// </summary>
        protected abstract void DrawCellContent(LayoutMetrics set, RenderSettings renderSettings, Graphics graphics, RectangleF imageBox, int positionRow, int positionColumn, Font positionFont, Font sampleFont);

        /// <summary>
        /// Derives the cell size, the two font sizes, the canvas and drawn sizes, and the legend
        /// scale and position. Example: a 400×300 px request, border 10, 8 columns × 6 rows,
        /// headers on and no legend gives a cell of 40.71, a header font of 20.36, a grid of
        /// 366.4×285, a drawn block of 376.4×295, and, untrimmed, offsets of 11.8 and 2.5.
        /// </summary>
        protected LayoutMetrics ComputeLayoutMetrics(RenderSettings renderSettings)
        {
            const float factorFontSizePctReduction = 1f;

            //compute the position size
            var imageSize = CalculateImageSize(renderSettings);

            // Largest square cell that fits the canvas after the border. In the example this is
            // min(390/9, 285/7) = 40.71.
            var positionSize = CalculatePhysicalSpaceSize(renderSettings, imageSize);

            float factorFontSizePct;
            // The base GetMinimumPositionCount returns 0, because it is called without a container
            // index.
            var minimumPositionCount = GetMinimumPositionCount(renderSettings);
            // Widest cell label in characters, but never below the minimum count. A zero here
            // means every label is empty.
            var maxTextBoxWidth = Math.Max(minimumPositionCount, GetMaxPositionCount(renderSettings));

            // Both branches below can only grow the cell, never shrink it.
            if (maxTextBoxWidth > 0)
            {
                // Pixels needed if each label character gets MinPixelFontSize pixels. For example,
                // 2 characters at 8 pixels need 16 pixels.
                var proposedTextBoxWidth = maxTextBoxWidth * renderSettings.Style.MinPixelFontSize;
                if (proposedTextBoxWidth <= positionSize)
                {
                    // When the labels fit, the factor font is the cell size spread over the label
                    // characters. With no minimum count it falls back to 1, which is the base
                    // class behavior.
                    factorFontSizePct = minimumPositionCount > 0
                                            ? positionSize / maxTextBoxWidth
                                            : factorFontSizePctReduction;
                }
                else
                {
                    // When the labels do not fit, the cell is enlarged to hold them and the font
                    // uses the configured minimum. This can make the grid larger than the
                    // requested canvas.
                    positionSize = proposedTextBoxWidth;
                    factorFontSizePct = renderSettings.Style.MinPixelFontSize;
                }
            }
            else
            {
                factorFontSizePct = factorFontSizePctReduction;
            }

            // The header font scales with the final cell size, so it also grows when the cell was
            // enlarged above.
            var groupFontSize = positionSize * CoreImageSizePct;

            // A zero or negative size here means the style or the requested size left no room.
            // Font creation in DrawPositions needs positive sizes.
            if (factorFontSizePct <= 0) { throw new ArithmeticException("Factor font size must be greater than zero."); }
            if (groupFontSize <= 0) { throw new ArithmeticException("Group font size must be greater than zero."); }


            // The header row and header column each take one extra cell slot.
            var layoutWidth = renderSettings.LayoutDetails.Width +
                              (renderSettings.Style.UsePositionHeaders ? 1 : 0);
            var layoutHeight = renderSettings.LayoutDetails.Height +
                               (renderSettings.Style.UsePositionHeaders ? 1 : 0);

            //Compute legend scaling
            var coreImageWidth = positionSize*layoutWidth;
            // When the legend is wider than the grid, it is scaled down to the grid width. For
            // example, a 500-pixel legend over a 366.4-pixel grid gets a scale of 0.733, and its
            // height shrinks by the same factor.
            var coreImageMaxWidth = GetLegendWidth(renderSettings, coreImageWidth);
            var legendScale = coreImageMaxWidth > coreImageWidth ? coreImageWidth/coreImageMaxWidth : 1.0f;
            // Vertical room reserved under the grid for the legend. It is zero when the legend is
            // off.
            var legendVerticalSize = GetLegendPadding(renderSettings.Style.ShouldDrawLegend)*legendScale;

            var coreImageHeight = positionSize*layoutHeight;
            // The border thickness is added once per axis, half on each side, which matches the
            // half-border translation of the cells.
            var imageWidth = coreImageWidth + renderSettings.Style.LayoutBorderThickness;
            var imageHeight = coreImageHeight +
                              (renderSettings.Style.ShouldDrawLegend ? legendVerticalSize : 0f) +
                              renderSettings.Style.LayoutBorderThickness;

            // When trimming, the canvas shrinks to the drawn block. Otherwise it keeps the
            // requested pixel size and the block is centered by half the leftover space, which is
            // negative if the block outgrew the canvas.
            var trimmedImageWidth = renderSettings.Style.ShouldTrimImage ? imageWidth : imageSize.Width;
            var trimmedImageHeight = renderSettings.Style.ShouldTrimImage ? imageHeight : imageSize.Height;
            var imageOffsetHorizontal =
                renderSettings.Style.ShouldTrimImage ? 0.0f : (trimmedImageWidth - imageWidth)/2;
            var imageOffsetVertical = renderSettings.Style.ShouldTrimImage ? 0.0f : (trimmedImageHeight- imageHeight)/2;
            // Legend top sits one legend height above the canvas bottom, lifted by the vertical
            // centering offset. This gives the legend the same bottom margin as the grid's top
            // margin. DrawOnGraphics applies this value as an absolute y position.
            var legendOffsetVertical = (trimmedImageHeight - legendVerticalSize) - imageOffsetVertical;
            return new LayoutMetrics(
                coreImageOffsetHorizontal: imageOffsetHorizontal,
                coreImageOffsetVertical: imageOffsetVertical,
                coreImageWidth: coreImageWidth,
                legendOffsetVertical: legendOffsetVertical,
                legendHeight: legendVerticalSize,
                legendScale: legendScale,
                trimmedImageWidth: imageWidth,
                trimmedImageHeight: imageHeight,
                groupFontSize: groupFontSize,
                factorFontSize: factorFontSizePct,
                imageWidth: trimmedImageWidth,
                imageHeight: trimmedImageHeight,
                positionSize: positionSize
                );
        }
        /// <summary>
        /// An empty color string from the layout details maps to white. Any other string is parsed
        /// by ColorConverter, which throws on text it cannot read.
        /// </summary>
        protected Color GetSampleColor(RenderSettings renderSettings, ISampleInfo sampleInfo)
        {
            var color = renderSettings.LayoutDetails.GetSampleColor(sampleInfo);
            return color != string.Empty ?
                       (Color)new ColorConverter().ConvertFromString(color) :
                   System.Drawing.Color.White;            
        }

        /// <summary>
        /// Hook drawn last for each cell, on top of the shape and the content. The base version
        /// draws nothing.
        /// </summary>
        protected virtual void DrawCellOverlay(LayoutMetrics set, RenderSettings renderSettings, Graphics graphics, RectangleF imageBox, int positionRow, int positionColumn)
        {
        }

        /// <summary>
        /// Lower bound on the label width in characters used by ComputeLayoutMetrics. A positive
        /// value also switches the factor font to the cell-size-based size.
        /// </summary>
        protected virtual int GetMinimumPositionCount(RenderSettings renderSettings, int containerIndex = 0)
        {
            return containerIndex;
        }

        /// <summary>
        /// Legend width drives legendScale. Returning 0 keeps the scale at 1. The width is measured
        /// over all sample types.
        /// </summary>
        protected virtual float GetLegendWidth(RenderSettings renderSettings,  float coreWidth)
        {
            return renderSettings.Style.ShouldDrawLegend ?
                   LegendPainter.MeasureLegendWidth(renderSettings.LayoutDetails.SampleTypes, renderSettings.Style.FontName) :
                   0.0f;
        }
        /// <summary>
        /// Unscaled legend height that ComputeLayoutMetrics multiplies by legendScale.
        /// </summary>
        protected virtual float GetLegendPadding(bool drawLegend) { return drawLegend ? LegendPainter.LegendItemHeight : 0.0f; }

        /// <summary>
        /// Looks up the sample at zero-based row and column in the current container. An override
        /// may return Color.Empty to skip the color fill.
        /// </summary>
        protected virtual Color GetCellColor(RenderSettings renderSettings, int row, int column)
        {
            return GetSampleColor(renderSettings, renderSettings.LayoutDetails.GetSampleAt(renderSettings.ContainerIndex, row, column));
        }

        /// <summary>
        /// Draws only the sample types used in the current container, at the origin and scale set
        /// up by DrawOnGraphics.
        /// </summary>
        protected virtual void DrawLegend(LayoutMetrics set, RenderSettings renderSettings, Graphics graphics)
        {
            LegendPainter.DrawLegend(graphics, renderSettings.LayoutDetails.GetUsedSampleTypes(renderSettings.ContainerIndex), renderSettings.Style.FontName);
        }

        protected virtual int GetMaxPositionCount(RenderSettings renderSettings)
        {
            // Longest label over all positions. On a layout with no positions, Max throws
            // InvalidOperationException.
            return renderSettings.LayoutDetails.GetPositions().Select(sample => GetCellLabel(sample).Length).Max();
        }

        /// <summary>
        /// Row and column are zero-based here, matching the layout lookup.
        /// </summary>
        protected virtual string GetCellLabel(RenderSettings renderSettings, int row, int column)
        {
            return GetCellLabel(renderSettings.LayoutDetails.GetSampleAt(renderSettings.ContainerIndex, row, column));
        }
        
        /// <summary>
        /// Draws everything into the given Graphics using coordinates relative to the drawn block.
        /// Order matters: cells first, then the border over their outer edges, then the legend with
        /// its own transform.
        /// </summary>
        private void DrawOnGraphics(LayoutMetrics set, Graphics graphics, RenderSettings renderSettings)
        {
            // These thresholds match the checks in CalculatePhysicalSpaceSize: no drawing happens
            // when the canvas is no wider than the border or no taller than 1.5 borders.
            if (set.ImageWidth <= renderSettings.Style.LayoutBorderThickness) { return; }
            if (set.ImageHeight <= renderSettings.Style.LayoutBorderThickness * 1.5f) { return; }

            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode   = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.SmoothingMode     = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Without a transparent background the canvas is white, including the margins around a
            // centered block.
            graphics.Clear(renderSettings.Style.TransparentBackground ? System.Drawing.Color.Transparent : System.Drawing.Color.White);
            // Moves the origin to the top-left of the centered drawn block. All later coordinates
            // are relative to it.
            graphics.TranslateTransform(set.CoreImageOffsetHorizontal, set.CoreImageOffsetVertical);

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            DrawPositions(set, renderSettings, graphics);
            DrawBorders(set, renderSettings, graphics);

            if (!renderSettings.Style.ShouldDrawLegend)
                return;

            // Adds the difference to the already-applied core offset, so the legend origin ends up
            // at LegendOffsetVertical from the canvas top, horizontally aligned with the grid.
            graphics.TranslateTransform(0, set.LegendOffsetVertical-set.CoreImageOffsetVertical);
            // Scales the legend uniformly so its measured width fits the grid width.
            graphics.ScaleTransform(set.LegendScale,set.LegendScale);

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            DrawLegend(set, renderSettings, graphics);
        }

        /// <summary>
        /// Creates the two pixel-sized fonts once and reuses them for every header and cell. Header
        /// labels use the group font, and cell content receives both fonts.
        /// </summary>
        private void DrawPositions(LayoutMetrics set, RenderSettings renderSettings, Graphics graphics)
        {
            using (var positionFont = new Font(renderSettings.Style.FontName, set.GroupFontSize, FontStyle.Regular,
                                               GraphicsUnit.Pixel))
            using (
                var sampleFont = new Font(renderSettings.Style.FontName, set.FactorFontSize, FontStyle.Regular,
                                          GraphicsUnit.Pixel))
            {
                float graphicsTranslateX;
                float graphicsTranslateY;
                // The translation is computed once and handed to every cell and header, which each
                // apply and then undo it.
                ComputeGraphicsTranslation(renderSettings, set, out graphicsTranslateX, out graphicsTranslateY);


                // Both loops include index 0 and the last index. Slot 0 is the header row or
                // column, and grid cells are 1 through Height and 1 through Width.
                for (var row = 0; row <= renderSettings.LayoutDetails.Height; row++)
                {
                    for (var column = 0; column <= renderSettings.LayoutDetails.Width; column++)
                    {
                        // Header slots are only drawn when headers are on. The corner slot (0,0)
                        // is never drawn.
                        if (renderSettings.Style.UsePositionHeaders &&
                            (row == 0 && column > 0))
                        {
                            DrawPositionColumn(column, set.PositionSize, positionFont, graphics, graphicsTranslateX,
                                               graphicsTranslateY);
                        }

                        if (renderSettings.Style.UsePositionHeaders &&
                            (column == 0 && row > 0))
                        {
                            DrawPositionRow(row, set.PositionSize, positionFont, graphics, graphicsTranslateX,
                                            graphicsTranslateY);
                        }

                        // Grid cells use one-based indices so that cell (r,c) lands at (c·size,
                        // r·size) next to the headers.
                        if ((column > 0 && row > 0))
                        {
                            DrawPosition(set, renderSettings, graphics, row, column, positionFont, sampleFont,
                                         graphicsTranslateX, graphicsTranslateY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts drawing inward by half the border so cells sit inside the border stroke, which is
        /// centered on the rectangle's edge. Without headers it also shifts back one cell, so cell
        /// 1 starts at the border instead of leaving an empty header slot.
        /// </summary>
        private static void ComputeGraphicsTranslation(RenderSettings renderSettings, LayoutMetrics set,
                                                       out float graphicsTranslateX, out float graphicsTranslateY)
        {
            // With border 10 and a 40.71 cell, the shift is 5 with headers and 5 − 40.71 = −35.71
            // without. The same value is used for both axes.
            graphicsTranslateX = renderSettings.Style.UsePositionHeaders
                                     ? renderSettings.Style.LayoutBorderThickness / 2f
                                     : renderSettings.Style.LayoutBorderThickness / 2f - set.PositionSize;
            graphicsTranslateY = graphicsTranslateX;
        }

        private static void DrawBorders(LayoutMetrics set, RenderSettings renderSettings, Graphics graphics)
        {
            // The pen width is truncated to an int, so a 2.7 border draws a 2-pixel stroke.
            using (var borderPen = new Pen(Brushes.Gray) { Width = (int)renderSettings.Style.LayoutBorderThickness })
            {
                // The rectangle spans the grid plus border, with the legend height taken off so
                // the border stops above the legend area.
                graphics.DrawRectangle(borderPen,
                                       0,
                                       0,
                                       set.TrimmedImageWidth,
                                       set.TrimmedImageHeight -
                                       (renderSettings.Style.ShouldDrawLegend ? set.LegendHeight : 0.0f));
            }
        }

        /// <summary>
        /// Draws one grid cell. It fills and outlines the shape, then calls DrawCellContent, then
        /// DrawCellOverlay, all under the cell translation, and restores the previous transform at
        /// the end.
        /// </summary>
        private void DrawPosition(LayoutMetrics set,
                                  RenderSettings renderSettings,
                                  Graphics graphics,
                                  int positionRow,
                                  int positionColumn,
                                  System.Drawing.Font positionFont,
                                  System.Drawing.Font sampleFont,
                                  float graphicsTranslateX,
                                  float graphicsTranslateY)
        {
            // Indices are one-based here, so 0 or negative values are rejected.
            if (positionRow <= 0) { throw new ArgumentOutOfRangeException("row", positionRow, "Positive non-zero argument expected."); }
            if (positionColumn <= 0) { throw new ArgumentOutOfRangeException("column", positionColumn, "Positive non-zero argument expected."); }
            if (graphics == null) { throw new ArgumentNullException(nameof(graphics)); }

            var positionSize = set.PositionSize;
            // The cell box is in one-based grid coordinates. Cell (1,1) starts one cell size right
            // and down, where the header slots take the first row and column.
            var imageBox = new RectangleF(positionColumn * positionSize,
                                          positionRow * positionSize,
                                          positionSize,
                                          positionSize);

            // The saved transform is put back at the end so that translations do not accumulate
            // from cell to cell.
            var matrixState = graphics.Transform;

            graphics.TranslateTransform(graphicsTranslateX, graphicsTranslateY);
            using (var drawPen = new Pen(Color.Black))
            {
                // The layout lookups use zero-based indices, hence the −1.
                var isDynamicSample = HasSampleAt(renderSettings, positionRow - 1, positionColumn - 1);

                var sampleColor = GetCellColor(renderSettings, positionRow - 1, positionColumn - 1);

                using (var brush = new SolidBrush(sampleColor))
                {
                    // Circle draws a frame with rounded-off corners plus a filled ellipse, and
                    // Square draws a filled box. Any other value draws no shape, but content and
                    // overlay are still drawn.
                    switch (renderSettings.Style.PositionType)
                    {
                        case PositionType.Circle:
                            DrawRectanglePosition(renderSettings, graphics, positionRow, positionColumn,
                                                  isDynamicSample, imageBox, drawPen, positionSize, sampleColor, brush);
                            break;
                        case PositionType.Square:
                            DrawGridPosition(graphics, isDynamicSample, imageBox, sampleColor, brush, drawPen);
                            break;
                    }
                }

                // Runs after the shape so content appears on top of the fill.
                DrawCellContent(set, renderSettings, graphics, imageBox, positionRow, positionColumn, positionFont,
                                sampleFont);

                DrawCellOverlay(set: set, renderSettings: renderSettings, graphics: graphics, imageBox: imageBox, positionRow: positionRow, positionColumn: positionColumn);
                // Restoring the transform here also undoes any transform changes the content and
                // overlay hooks made.
                graphics.Transform = matrixState;
            }
        }

        /// <summary>
        /// Paints the yellow dynamic fill first, then the sample color over the same box, then the
        /// black outline. An opaque sample color therefore hides the yellow.
        /// </summary>
        private void DrawGridPosition(Graphics graphics, bool isDynamicSample, RectangleF imageBox, System.Drawing.Color sampleColor, SolidBrush brush, Pen drawPen)
        {
            if (isDynamicSample)
                graphics.FillRectangle(_dynamicBrush, imageBox);

            // Only Color.Empty skips the fill. GetSampleColor itself returns white for an empty
            // color string.
            if (sampleColor != System.Drawing.Color.Empty)
                graphics.FillRectangle(brush, imageBox);

            graphics.DrawRectangle(drawPen, imageBox.Left, imageBox.Top,
                                   imageBox.Width, imageBox.Height);
        }

        /// <summary>
        /// Draws the cell frame for circle layouts, then the filled ellipse. Cells in the frame's
        /// interior or on its non-corner edges get a full square. The four corner cells get an
        /// outline with the outer quarter left open, which rounds the grid's corners.
        /// </summary>
        private void DrawRectanglePosition(RenderSettings renderSettings, Graphics graphics, int positionRow, int positionColumn, bool isDynamicSample, RectangleF imageBox, Pen drawPen, float positionSize, System.Drawing.Color sampleColor, SolidBrush brush)
        {
            // Any row strictly between the first and last, or any column strictly between, counts
            // as non-corner. For 6 rows × 8 columns, cell (1,3) gets a full square and only (1,1),
            // (6,1), (1,8) and (6,8) reach the corner cases.
            if ((positionRow > 1 && positionRow < renderSettings.LayoutDetails.Height) ||
                (positionColumn > 1 && positionColumn < renderSettings.LayoutDetails.Width))
            {
                DrawFullRectangle(graphics, isDynamicSample, imageBox, drawPen);
            }
            else if (positionRow == 1 && positionColumn == 1)
            {
                // Checked before the other corners, so in a single-row or single-column layout the
                // shared cell uses the top-left shape.
                DrawFrontTopLeft(graphics, positionRow, positionColumn, isDynamicSample, imageBox, drawPen,
                                 positionSize);
            }
            else if (positionRow == renderSettings.LayoutDetails.Height && positionColumn == 1)
            {
                DrawFrontBottomLeft(graphics, positionRow, positionColumn, isDynamicSample, imageBox, drawPen,
                                    positionSize);
            }
            else if (positionRow == 1 && positionColumn == renderSettings.LayoutDetails.Width)
            {
                DrawFrontTopRight(graphics, positionRow, positionColumn, isDynamicSample, imageBox, drawPen,
                                  positionSize);
            }
            else if ((positionRow == renderSettings.LayoutDetails.Height) && (positionColumn == renderSettings.LayoutDetails.Width))
            {
                DrawFrontBottomRight(graphics, positionRow, positionColumn, isDynamicSample, imageBox,
                                     drawPen, positionSize);
            }

            // The ellipse is filled and outlined on top of the frame, inscribed in the same box.
            if (sampleColor != System.Drawing.Color.Empty)
            {
                graphics.FillEllipse(brush, imageBox);
                graphics.DrawEllipse(drawPen, imageBox);
            }
        }

        /// <summary>
        /// Bottom-right corner cell. It outlines the full top and left edges, the left half of the
        /// bottom edge and the upper half of the right edge, leaving the outer quarter open.
        /// </summary>
        private void DrawFrontBottomRight(Graphics graphics, int positionRow, int positionColumn,
                                          bool isDynamicSample, RectangleF imageBox, Pen drawPen,
                                          float positionSize)
        {
            // The two half fills form an L covering every quarter except the bottom-right.
            if (isDynamicSample)
            {
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, imageBox.Top, imageBox.Width / 2,
                                       imageBox.Height);
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, imageBox.Top, imageBox.Width,
                                       imageBox.Height / 2);
            }

            // Box left is column·size and box top is row·size, so the (index + 0.5)·size terms
            // below are the cell's center lines.
            graphics.DrawLine(drawPen, imageBox.Left, imageBox.Top, imageBox.Right, imageBox.Top);
            graphics.DrawLine(drawPen, imageBox.Left, imageBox.Top, positionColumn * positionSize,
                              imageBox.Bottom);

            graphics.DrawLine(drawPen, (positionColumn + 0.5f) * positionSize, imageBox.Bottom, imageBox.Left,
                              imageBox.Bottom);
            graphics.DrawLine(drawPen, imageBox.Right, (positionRow + 0.5f) * positionSize, imageBox.Right,
                              imageBox.Top);
        }

        /// <summary>
        /// Top-right corner cell. It outlines the full bottom and left edges, the left half of the
        /// top edge and the lower half of the right edge.
        /// </summary>
        private void DrawFrontTopRight(Graphics graphics, int positionRow, int positionColumn,
                                       bool isDynamicSample, RectangleF imageBox, Pen drawPen,
                                       float positionSize)
        {
            // The fills cover the left half and the bottom half, leaving the top-right quarter
            // unfilled.
            if (isDynamicSample)
            {
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, imageBox.Top, imageBox.Width / 2,
                                       imageBox.Height);
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, (positionRow + 0.5f) * positionSize,
                                       imageBox.Width,
                                       imageBox.Height / 2);
            }

            graphics.DrawLine(drawPen, imageBox.Left, imageBox.Bottom, imageBox.Right,
                              (positionRow + 1) * positionSize);
            graphics.DrawLine(drawPen, positionColumn * positionSize, imageBox.Top, positionColumn * positionSize,
                              (positionRow + 1) * positionSize);

            graphics.DrawLine(drawPen, (positionColumn + 0.5f) * positionSize, imageBox.Top,
                              positionColumn * positionSize, positionRow * positionSize);
            graphics.DrawLine(drawPen, imageBox.Right, (positionRow + 0.5f) * positionSize, imageBox.Right,
                              (positionRow + 1) * positionSize);
        }

        /// <summary>
        /// Bottom-left corner cell. It outlines the full top and right edges, the right half of the
        /// bottom edge and the upper half of the left edge.
        /// </summary>
        private void DrawFrontBottomLeft(Graphics graphics, int positionRow, int positionColumn,
                                         bool isDynamicSample, RectangleF imageBox, Pen drawPen,
                                         float positionSize)
        {
            // The fills cover the top half and the right half, leaving the bottom-left quarter
            // unfilled.
            if (isDynamicSample)
            {
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, imageBox.Top, imageBox.Width,
                                       imageBox.Height / 2);
                graphics.FillRectangle(_dynamicBrush, (positionColumn + 0.5f) * positionSize, imageBox.Top,
                                       imageBox.Width / 2,
                                       imageBox.Height);
            }

            graphics.DrawLine(drawPen, imageBox.Left, imageBox.Top, imageBox.Right, imageBox.Top);
            graphics.DrawLine(drawPen, imageBox.Right, imageBox.Top, imageBox.Right, imageBox.Bottom);
            graphics.DrawLine(drawPen, (positionColumn + 0.5f) * positionSize, imageBox.Bottom, imageBox.Right,
                              imageBox.Bottom);
            graphics.DrawLine(drawPen, imageBox.Left, (positionRow + 0.5f) * positionSize, imageBox.Left,
                              imageBox.Top);
        }

        /// <summary>
        /// Top-left corner cell. It outlines the full bottom and right edges, the right half of the
        /// top edge and the lower half of the left edge.
        /// </summary>
        private void DrawFrontTopLeft(Graphics graphics, int positionRow, int positionColumn,
                                      bool isDynamicSample, RectangleF imageBox, Pen drawPen, float positionSize)
        {
            if (isDynamicSample)
            {
                // The fills cover the right half and the bottom half, leaving the top-left quarter
                // unfilled.
                graphics.FillRectangle(_dynamicBrush, (positionColumn + 0.5f) * positionSize, imageBox.Top,
                                       imageBox.Width / 2,
                                       imageBox.Height);
                graphics.FillRectangle(_dynamicBrush, imageBox.Left, (positionRow + 0.5f) * positionSize,
                                       imageBox.Width,
                                       imageBox.Height / 2);
            }

            graphics.DrawLine(drawPen, imageBox.Left, imageBox.Bottom, imageBox.Right, imageBox.Bottom);
            graphics.DrawLine(drawPen, imageBox.Right, imageBox.Top, imageBox.Right, imageBox.Bottom);
            graphics.DrawLine(drawPen, (positionColumn + 0.5f) * positionSize, imageBox.Top, imageBox.Right,
                              imageBox.Top);

            graphics.DrawLine(drawPen, imageBox.Left, (positionRow + 0.5f) * positionSize, imageBox.Left,
                              imageBox.Bottom);
        }


        /// <summary>
        /// Square frame used for non-corner cells of circle layouts. It has no sample-color fill,
        /// because the ellipse supplies it.
        /// </summary>
        private void DrawFullRectangle(Graphics graphics, bool isDynamicSample, RectangleF imageBox, Pen drawPen)
        {
            if (isDynamicSample)
                graphics.FillRectangle(_dynamicBrush, imageBox);

            graphics.DrawRectangle(drawPen, imageBox.Left, imageBox.Top,
                                   imageBox.Width, imageBox.Height);
        }
        /// <summary>
        /// Samples with TypeId 1 get no label. Any other sample shows its group number in the
        /// current culture.
        /// </summary>
        private string GetCellLabel(ISampleInfo sample)
        {
            return sample.TypeId == 1
                       ? string.Empty
                       : sample.Group.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Draws one row header in the header column. The label is centered in the cell, and a
        /// short separator marks the row's top edge.
        /// </summary>
        private void DrawPositionRow(int rowNumber, float positionSize, System.Drawing.Font font,
                                     System.Drawing.Graphics graphics, float graphicsTranslateX,
                                     float graphicsTranslateY)
        {
            // Only validates the arguments: it throws on a non-positive row or size and on a null
            // font or graphics.
            MeasureTextLocation(rowNumber, positionSize, font, graphics);

            var matrixState = graphics.Transform;
            graphics.TranslateTransform(graphicsTranslateX, graphicsTranslateY);

            // Rows are labelled with letters, not numbers.
            var stringBuilder = CalculateRowNumber(rowNumber);

            using (var drawPen = new Pen(System.Drawing.Color.Black))
            using (var drawBrush = new SolidBrush(drawPen.Color))
            {
                float xOffset;
                float yOffset;

                // Centering offsets are computed from the measured text so the label sits in the
                // middle of the header cell.
                MeasureTextOffset(stringBuilder.ToString(), positionSize, font, graphics, out xOffset, out yOffset);

                graphics.DrawString(stringBuilder.ToString().ToUpper(),
                                    font,
                                    drawBrush,
                                    new PointF(xOffset, rowNumber * positionSize + yOffset));
                // No separator above the first row. Later rows get a line across the header column
                // at their top edge.
                if (rowNumber > 1)
                {
                    graphics.DrawLine(drawPen,
                                      0,
                                      rowNumber * positionSize,
                                      positionSize,
                                      rowNumber * positionSize);
                }
            }

            graphics.Transform = matrixState;
        }

        /// <summary>
        /// Converts a one-based row number to spreadsheet-style letters. For example, 1 gives A, 26
        /// gives Z, 27 gives AA and 28 gives AB.
        /// </summary>
        private static StringBuilder CalculateRowNumber(int rowNumber)
        {
            var stringBuilder = new StringBuilder(string.Empty);
            // Each pass takes the lowest letter, 65 being the code of 'A', and continues with the
            // quotient minus one. For 27: the dividend 26 gives 'A', then 26/26−1 = 0 gives
            // another 'A', then −1 ends the loop.
            for (var dividend = rowNumber - 1; dividend >= 0; dividend = dividend / 26 - 1)
            {
                stringBuilder.Insert(0, ((char)(dividend % 26 + 65)).ToString(CultureInfo.CurrentCulture));
            }

            return stringBuilder;
        }

        /// <summary>
        /// Returns the x and y offsets that center the text in a square of the given size. Text
        /// larger than the cell gives negative offsets.
        /// </summary>
        private static void MeasureTextOffset(string text,
                                              float positionSize,
                                              System.Drawing.Font font,
                                              System.Drawing.Graphics graphics,
                                              out float initial,
                                              out float final)
        {
            var textSize = graphics.MeasureString(text, font);
            initial = (positionSize - textSize.Width) / 2;
            final = (positionSize - textSize.Height) / 2;
        }

        /// <summary>
        /// Performs only argument checks and measures nothing. It is shared by both header drawers.
        /// </summary>
        private static void MeasureTextLocation(int index,
                                                float positionSize,
                                                System.Drawing.Font font,
                                                System.Drawing.Graphics graphics)
        {
            if (index <= 0) { throw new ArgumentOutOfRangeException(nameof(index), index, "Positive non-zero argument expected."); }
            if (positionSize <= 0f) { throw new ArgumentOutOfRangeException("positionSide", positionSize, "Positive non-zero argument expected."); }
            if (font == null) { throw new ArgumentNullException(nameof(font)); }
            if (graphics == null) { throw new ArgumentNullException(nameof(graphics)); }
        }

        /// <summary>
        /// Draws one column header in the header row as a centered one-based number, plus a
        /// separator at the column's left edge.
        /// </summary>
        private void DrawPositionColumn(int colNumber, float positionSize, System.Drawing.Font font,
                                        System.Drawing.Graphics graphics, float graphicsTranslateX,
                                        float graphicsTranslateY)
        {
            MeasureTextLocation(colNumber, positionSize, font, graphics);

            var matrixState = graphics.Transform;
            graphics.TranslateTransform(graphicsTranslateX, graphicsTranslateY);
            using (var drawPen = new Pen(System.Drawing.Color.Black))
            using (var drawBrush = new SolidBrush(drawPen.Color))
            {
                float xOffset;
                float yOffset;
                // Both measuring and drawing format the number in the current culture, so the
                // measured width matches the drawn text.
                MeasureTextOffset(colNumber.ToString(), positionSize, font, graphics, out xOffset, out yOffset);

                graphics.DrawString(colNumber.ToString(CultureInfo.CurrentCulture),
                                    font,
                                    drawBrush,
                                    new PointF(colNumber * positionSize + xOffset, yOffset));
                // No separator before the first column. Later columns get a vertical line across
                // the header row.
                if (colNumber > 1)
                {
                    graphics.DrawLine(drawPen, colNumber * positionSize, 0, colNumber * positionSize, positionSize);
                }
            }

            graphics.Transform = matrixState;
        }

        /// <summary>
        /// Returns the largest square cell side that fits the pixel canvas after subtracting the
        /// border. The header slot counts as an extra cell on each axis.
        /// </summary>
        private float CalculatePhysicalSpaceSize(RenderSettings renderSettings, ImageSize imageSize)
        {
            //check if the size is larger than the header and border
            var imageOffsetWidth = imageSize.Width - renderSettings.Style.LayoutBorderThickness;
            // Height reserves 1.5 border widths and width reserves one. For example, a 300-pixel
            // height with border 10 leaves 285.
            var imageOffsetHeight = imageSize.Height - renderSettings.Style.LayoutBorderThickness * 1.5f;

            // A canvas smaller than the border reserve is rejected, because a negative space would
            // give a negative cell size.
            if (imageOffsetWidth < 0) 
                throw new ArgumentOutOfRangeException("imageWidth", $"Minimum allowed image width is \"{renderSettings.Style.LayoutBorderThickness}\" pixels");
            
            if (imageOffsetHeight < 0)
                throw new ArgumentOutOfRangeException("imageHeight", $"Minimum allowed image height is \"{renderSettings.Style.LayoutBorderThickness * 1.5f}\" pixels");


            //get the minimum size each position on the grid should be.
            var positionSideByWidth = imageOffsetWidth /
                                      (renderSettings.LayoutDetails.Width +
                                       (renderSettings.Style.UsePositionHeaders ? 1 : 0));
            var positionSideByHeight = imageOffsetHeight /
                                       (renderSettings.LayoutDetails.Height +
                                        (renderSettings.Style.UsePositionHeaders ? 1 : 0));
            // The smaller side wins so the whole grid fits both axes. For example, min(390/9,
            // 285/7) = 40.71.
            return Math.Min(positionSideByWidth, positionSideByHeight);
        }

        /// <summary>
        /// Converts the style's size to pixels using the DPI of a desktop Graphics. Pixel sizes and
        /// any other units are returned unchanged.
        /// </summary>
        private ImageSize CalculateImageSize(RenderSettings renderSettings)
        {
            // Only the DPI is read from this Graphics, and it is disposed right after.
            using (Graphics getGraphics = Graphics.FromHwndInternal(IntPtr.Zero))
            {
                switch (renderSettings.Style.Size.SizeUnits)
                {
                    case SizeUnits.pt:
                        return ComputeImageSizeForPoints(renderSettings.Style.Size, getGraphics.DpiX, getGraphics.DpiY);
                    case SizeUnits.inch:
                        return ComputeImageSizeForInches(renderSettings.Style.Size, getGraphics.DpiX, getGraphics.DpiY);
                    case SizeUnits.cm:
                        return ComputeImageSizeForCentimeters(renderSettings.Style.Size, getGraphics.DpiX, getGraphics.DpiY);
                    default:
                        return renderSettings.Style.Size;
                }
            }
        }

        /// <summary>
        /// For example, 288 pt at 96 dpi gives 288 / 72 × 96 = 384 px.
        /// </summary>
        private ImageSize ComputeImageSizeForPoints(ImageSize size, float graphicsDpiX, float graphicsDpiY)
        {
            return new ImageSize(
                size.Width / PointsPerInch * graphicsDpiX,
                size.Height / PointsPerInch * graphicsDpiY,
                SizeUnits.px);
        }

        /// <summary>
        /// For example, 4 in at 96 dpi gives 384 px.
        /// </summary>
        private ImageSize ComputeImageSizeForInches(ImageSize size, float graphicsDpiX, float graphicsDpiY)
        {
            return new ImageSize(size.Width * graphicsDpiX, size.Height * graphicsDpiY, SizeUnits.px);
        }

        /// <summary>
        /// For example, 10.16 cm at 96 dpi gives 10.16 × 96 / 2.54 = 384 px.
        /// </summary>
        private ImageSize ComputeImageSizeForCentimeters(ImageSize size, float graphicsDpiX, float graphicsDpiY)
        {
            return new ImageSize(size.Width * graphicsDpiX / CmPerInch, size.Height * graphicsDpiY / CmPerInch, SizeUnits.px);
        }

        /// <summary>
        /// Fill used to mark cells where HasSampleAt is true. It is the shared system yellow brush,
        /// so this class never creates or disposes it.
        /// </summary>
        private readonly Brush _dynamicBrush = Brushes.Yellow;
    }
}
