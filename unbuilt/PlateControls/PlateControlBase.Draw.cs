/*
 * Renders a plate of data points as coloured cells on a WPF canvas. The constructor fixes a square
 * cell size from the control width and the larger of the row and column counts. DrawPoints sorts
 * each point's Z value into one of nine colour bands relative to a maximum. It then draws a cell
 * rectangle at the point's 1-based X and Y position, and overlays a selection square or a
 * highlight circle on points marked that way. Colour components are hex strings parsed through the
 * format provider that DrawPoints stores, so brushes are only built after DrawPoints has set it.
 * Drawn shapes, points and the maximum stay in fields across calls.
 */
namespace PlateControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using WPFPlateControl.Enumerations;
    using WPFPlateControl.PlateControlData;
    using WPFPlateControl.Points;

    /// <summary>
    /// The plate view.
    /// </summary>
    internal class PlateView : UserControl
    {
        /// <summary>
        /// Number of rows.
        /// </summary>
        private double rowCount;

        /// <summary>
        /// Number of columns.
        /// </summary>
        private double columnCount;

        /// <summary>
        /// point size.
        /// </summary>
        private double pointSize;

        /// <summary>
        /// max value.
        /// </summary>
        private double maxValue;

        /// <summary>
        /// The number format.
        /// </summary>
        private IFormatProvider numberFormat;

        /// <summary>
        /// The points drawn.
        /// </summary>
        private List<Point3D> points = new List<Point3D>();

        /// <summary>
        /// The canvas.
        /// </summary>
        private Canvas canvas = new Canvas();

        /// <summary>
        /// The shapes.
        /// </summary>
        private List<Shape> shapes = new List<Shape>();

        /// <summary>
        /// The grid.
        /// </summary>
        private Grid grid = new Grid();

        /// <summary>
        /// Initializes a new instance of the <see cref="PlateView"/> class.
        /// </summary>
        /// <param name="width">Width of the dWidth.</param>
        /// <param name="rows">nRows nRows.</param>
        /// <param name="columns">nCols nCols.</param>
        internal PlateView(double width, double rows, double columns)
        {
            // The grid hosts the canvas, and every shape is placed on the canvas through
            // Canvas.Left and Canvas.Top in device-independent units.
            this.Content = this.grid;
            this.rowCount = rows;
            this.columnCount = columns;
            this.grid.Children.Add(this.canvas);
            // Dividing by the larger dimension keeps every cell within width in both directions:
            // width 240 with 8 rows and 12 columns gives pointSize 20, so the plate is 240 wide
            // and 160 tall.
            if (this.rowCount >= this.columnCount)
            {
                // fix the height:
                this.pointSize = width / this.rowCount;
            }
            else
            {
                // fix the width:
                this.pointSize = width / this.columnCount;
            }
        }

        /// <summary>
        /// Draws the points.
        /// </summary>
        /// <param name="data">Data is the data.</param>
        /// <param name="maximumValue">Maximum value.</param>
        /// <param name="formatProvider">Num format.</param>
        internal void DrawPoints(List<Point3D> data, double maximumValue, IFormatProvider formatProvider)
        {
            // Stored before any brush is built, because ParseHexByte reads it for every colour
            // component.
            this.numberFormat = formatProvider;
            // Points accumulate across calls; nothing in this class clears the list.
            this.points.AddRange(data);
            // A nonzero maximum from the caller is used as given; zero means the maximum is
            // derived from the data.
            if (maximumValue != 0.0d)
            {
                this.maxValue = maximumValue;
            }
            else
            {
                // The scan starts from the maxValue already held, initially 0. A derived maximum
                // therefore never falls below an earlier call's maximum, and it stays 0 when every
                // Z is zero or negative.
                for (int index = 0; index < data.Count; ++index)
                {
                    if (data[index].Z > this.maxValue)
                    {
                        this.maxValue = data[index].Z;
                    }
                }
            }

            // Splits 0 to max into nine bands: with max 90 the interval is 10, so a Z of 35
            // truncates to band 3.
            var interval = this.maxValue / 9.0;

            // Only the points passed in this call are drawn, and shapes from earlier calls stay on
            // the canvas beneath the new ones.
            for (int index = 0; index < data.Count; ++index)
            {
                Brush brush = null;
                // Flagged points skip banding and are always drawn black.
                if (data[index].IsFlagged)
                {
                    var col = Colors.Black;
                    brush = new SolidColorBrush(col);
                }
                else
                {
                    // z contains a number between 0 & 9
                    int i = (int)(data[index].Z / interval);

                    // The band number is turned into text and looked up in the shared map, which
                    // holds only the keys 0 to 8.
                    var drawColour = i.ToString(this.numberFormat);
                    if (drawColour != null)
                    {
                        // The map is static and built on first use, so every PlateView shares one
                        // instance.
                        if (ColourIndexes.ColourIndexMap == null)
                        {
                            ColourIndexes.ColourIndexMap = new Dictionary<string, int>(9)
                            {
                                {
                                    "0", 0
                                }, 
                                {
                                    "1", 1
                                }, 
                                {
                                    "2", 2
                                }, 
                                {
                                    "3", 3
                                }, 
                                {
                                    "4", 4
                                }, 
                                {
                                    "5", 5
                                }, 
                                {
                                    "6", 6
                                }, 
                                {
                                    "7", 7
                                }, 
                                {
                                    "8", 8
                                }
                            };
                        }

                        // A hit overwrites i with the mapped integer, which equals the band. A
                        // miss leaves brush null. Band 9, reached when Z equals the maximum (90 /
                        // 10 = 9), is one such miss, and so is a negative band.
                        if (ColourIndexes.ColourIndexMap.TryGetValue(drawColour, out i))
                        {
                            // Each case passes hex RGB strings to CreateBrush. Band 3, for
                            // example, gives FF, FF and 66, which parse to 255, 255 and 102.
                            switch (i)
                            {
                                case 0:
                                    {
                                        var red = "FF"; // R
                                        var green = "00"; // G
                                        const string blue = "00"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 1:
                                    {
                                        const string red = "FF"; // R
                                        const string green = "7f"; // G
                                        const string blue = "00"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 2:
                                    {
                                        const string red = "ff"; // R
                                        const string green = "ff"; // G
                                        const string blue = "00"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 3:
                                    {
                                        const string red = "FF"; // R
                                        const string green = "ff"; // G
                                        const string blue = "66"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 4:
                                    {
                                        const string red = "00"; // R
                                        const string green = "ff"; // G
                                        const string blue = "00"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 5:
                                    {
                                        const string red = "00"; // R
                                        const string green = "ff"; // G
                                        const string blue = "33"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 6:
                                    {
                                        const string red = "00"; // R
                                        const string green = "33"; // G
                                        const string blue = "FF"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 7:
                                    {
                                        const string red = "FF"; // R
                                        const string green = "00"; // G
                                        const string blue = "FF"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }

                                case 8:
                                    {
                                        const string red = "FF"; // R
                                        const string green = "00"; // G
                                        const string blue = "00"; // B
                                        var colourBrush = this.CreateBrush(red, green, blue);
                                        brush = colourBrush;
                                        break;
                                    }
                            }
                        }
                    }

                    // Bands outside 0 to 8 fall back to FF, 00, 00, the same colour as band 8, so
                    // a point at exactly the maximum looks like the top band.
                    if (brush == null)
                    {
                        const string red = "FF"; // R
                        const string green = "00"; // G
                        const string blue = "00"; // B
                        var colourBrush = this.CreateBrush(red, green, blue);
                        brush = colourBrush;
                    }
                }

                // The band brush is applied as the stroke, with a thickness of pointSize; no
                // Width, Height or Fill is set on this rectangle. X and Y are 1-based, so X = 1
                // gives Left 0, and X = 3 with pointSize 20 gives Left 40.
                this.shapes.Add(new Rectangle());
                this.shapes.Last().Stroke = brush;
                this.shapes.Last().StrokeThickness = this.pointSize;
                this.shapes.Last().SetValue(Canvas.LeftProperty, (data[index].X - 1) * this.pointSize);
                this.shapes.Last().SetValue(Canvas.TopProperty, (data[index].Y - 1) * this.pointSize);
                this.canvas.Children.Add(this.shapes.Last());

                // The marks are added after the cell rectangle, so as later canvas children they
                // render above it.
                if (data[index].IsSelected == true)
                {
                    // draw the marks...
                    this.DrawSelectionMark(data, index);
                }

                if (data[index].IsHighlighted == true)
                {
                    // draw the circle...
                    this.DrawHighlight(data, index);
                }
            }
        }

        /// <summary>
        /// Draws the selection mark.
        /// </summary>
        /// <param name="data">Data is the data.</param>
        /// <param name="index">Index of the point.</param>
        private void DrawSelectionMark(List<Point3D> data, int index)
        {
            // Adds a square of PlateSettings.SelectedPointSize filled with SelectedColour. It is
            // centred in the cell, then shifted one unit up and one unit left.
            this.shapes.Add(new Rectangle());

            this.shapes.Last().Height = PlateSettings.SelectedPointSize;
            this.shapes.Last().Width = PlateSettings.SelectedPointSize;
            this.shapes.Last().Fill = new SolidColorBrush(PlateSettings.SelectedColour);

            // With pointSize 20, SelectedPointSize 8 and X = 3, Left is (3 - 1) * 20 - 1 + (20 -
            // 8) / 2 = 40 - 1 + 6 = 45. When the mark is larger than the cell, the half-difference
            // is negative and the mark spills past the cell's edge.
            this.shapes.Last().SetValue(
                Canvas.LeftProperty, 
                ((data[index].X - 1) * this.pointSize) - 1
                + ((this.pointSize - PlateSettings.SelectedPointSize) / 2));

            this.shapes.Last().SetValue(
                Canvas.TopProperty, 
                ((data[index].Y - 1) * this.pointSize) - 1
                + ((this.pointSize - PlateSettings.SelectedPointSize) / 2));

            this.canvas.Children.Add(this.shapes.Last());
        }

        /// <summary>
        /// Draws the highlight.
        /// </summary>
        /// <param name="data">Data is the data.</param>
        /// <param name="index">Index of the point.</param>
        private void DrawHighlight(List<Point3D> data, int index)
        {
            // Uses the same size and centring arithmetic as DrawSelectionMark, but with an ellipse
            // filled with HighlightedColour. A point that is both selected and highlighted gets
            // the circle drawn over the square.
            this.shapes.Add(new Ellipse());

            this.shapes.Last().Height = PlateSettings.SelectedPointSize;
            this.shapes.Last().Width = PlateSettings.SelectedPointSize;
            this.shapes.Last().Fill = new SolidColorBrush(PlateSettings.HighlightedColour);

            this.shapes.Last().SetValue(
                Canvas.LeftProperty, 
                ((data[index].X - 1) * this.pointSize) - 1
                + ((this.pointSize - PlateSettings.SelectedPointSize) / 2));

            this.shapes.Last().SetValue(
                Canvas.TopProperty, 
                ((data[index].Y - 1) * this.pointSize) - 1
                + ((this.pointSize - PlateSettings.SelectedPointSize) / 2));

            this.canvas.Children.Add(this.shapes.Last());
        }

        /// <summary>
        /// byte.
        /// </summary>
        /// <param name="hex">Parameter p.</param>
        /// <returns>The <see cref="byte"/>.</returns>
        private byte ParseHexByte(string hex)
        {
            // Parses a two-digit hex string such as 7f to 127, accepting either letter case. Text
            // that is not hex throws FormatException, and a value above FF throws
            // OverflowException.
            return byte.Parse(hex, System.Globalization.NumberStyles.HexNumber, this.numberFormat);
        }

        /// <summary>
        /// brush.
        /// </summary>
        /// <param name="red">Parameter r.</param>
        /// <param name="green">Parameter g.</param>
        /// <param name="blue">Parameter b.</param>
        /// <returns>The <see cref="Brush"/>.</returns>
        private Brush CreateBrush(string red, string green, string blue)
        {
            // Each call builds a new brush from the three parsed bytes, so every drawn point gets
            // its own SolidColorBrush and none are reused.
            return new SolidColorBrush(Color.FromRgb(this.ParseHexByte(red), this.ParseHexByte(green), this.ParseHexByte(blue)));
        }
    }
}
