namespace NormeRex.Desktop.PlateControl.Control2D
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Enumerations;
    using Points;

    /// <summary>
    /// One well of the 2D table: an outer border (the well's outline colour) holding an inner
    /// border (the well's fill) with the well's text, or its XY / XYZ chart for list data.
    /// The settings shared by all wells (selection and highlight colours, relative chart ranges,
    /// the well under the mouse) are static.
    /// </summary>
    internal abstract class Basic2DPlate : UserControl
    {
        #region Shared settings

        internal static int HoverTextInterval;
        internal static double SelectedPointSize = 1;
        internal static Color SelectedColour = SystemColors.MenuHighlightColor;
        internal static Color HighlightedColour = Colors.Yellow;
        internal static int PosOuterSize;
        internal static SelectingMode ModeOfSelecting;
        internal static string SelectedToolTipText;

        internal static double RelativeXMin;
        internal static double RelativeXMax;
        internal static double RelativeYMin;
        internal static double RelativeYMax;

        private static bool isRelative;
        private static bool isRelativeByPoints;
        private static int idUnderMouse;

        /// <summary>
        /// Charts of all wells are drawn against the shared ranges (RelativeXMin .. RelativeYMax).
        /// </summary>
        internal static void SetRelative(bool relative)
        {
            isRelative = relative;
        }

        /// <summary>
        /// XYZ charts are shaded against the largest Z of the plate instead of their own.
        /// </summary>
        internal static void SetRelativeByPoints(bool relative)
        {
            isRelativeByPoints = relative;
        }

        /// <summary>
        /// ID of the well under the mouse; 0 when the mouse is over no well.
        /// </summary>
        internal static int CurrentIDUnderMouse()
        {
            return idUnderMouse;
        }

        #endregion

        #region Parts

        protected Border OuterBorder;
        protected Border InnerBorder;
        private Grid innerGrid;
        private TextBlock textBlock;
        private Canvas graphicGrid;
        private Line crossLine1;
        private Line crossLine2;
        private Polygon flag;
        private DispatcherTimer flashTimer;

        protected double _controlSize;
        protected double _innerSize;
        protected PlateControlPosShape _posShape;
        protected bool isXYList;
        protected bool isXYZList;

        private Color outerColour = Colors.Transparent;
        private Color innerColour = Colors.White;
        private Color textColour = Colors.Black;
        private bool isSelected;
        private bool isHighlighted;
        private bool isFlagged;
        private bool isCrossed;
        private bool isFlashing;
        private bool flashOn;

        private readonly List<Point2D> pointsXY = new List<Point2D>();
        private readonly List<Points.Point3D> pointsXYZ = new List<Points.Point3D>();

        #endregion

        internal int ID { get; set; }

        internal abstract void SetDefaults();

        internal abstract double ControlSize { get; set; }

        internal int Xmax { get; set; }

        internal int Ymax { get; set; }

        /// <summary>
        /// The well's value as stored; ControlText is what is shown (it may be formatted).
        /// </summary>
        internal string InnerValue { get; private set; }

        #region Construction

        /// <summary>
        /// Sets the list flags for the chart data types; the plain types (numeric, textual, ids)
        /// show text.
        /// </summary>
        protected void checkIsNotSimpleType(PlateControlDataType plateControlDataType)
        {
            isXYList = plateControlDataType == PlateControlDataType.XYList;
            isXYZList = plateControlDataType == PlateControlDataType.XYZList;
        }

        protected void InitializeControl()
        {
            textBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Foreground = new SolidColorBrush(textColour)
            };
            graphicGrid = new Canvas { ClipToBounds = true };
            innerGrid = new Grid();
            innerGrid.Children.Add(graphicGrid);
            innerGrid.Children.Add(textBlock);

            InnerBorder = new Border
            {
                BorderBrush = Brushes.Black,
                Background = new SolidColorBrush(innerColour),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = innerGrid
            };
            OuterBorder = new Border
            {
                Background = new SolidColorBrush(outerColour),
                Child = InnerBorder
            };
            Content = OuterBorder;

            graphicGrid.Visibility = isXYList || isXYZList ? Visibility.Visible : Visibility.Collapsed;
        }

        protected void addEvents()
        {
            MouseEnter += onMouseEnter;
            MouseLeave += onMouseLeave;
        }

        private void onMouseEnter(object sender, MouseEventArgs e)
        {
            idUnderMouse = ID;
            if (HoverTextInterval > 0)
            {
                ToolTipService.SetInitialShowDelay(this, HoverTextInterval);
            }
        }

        private void onMouseLeave(object sender, MouseEventArgs e)
        {
            if (idUnderMouse == ID)
            {
                idUnderMouse = 0;
            }
        }

        /// <summary>
        /// The inner border's line; the cells of XYZ lists keep theirs at none (as their squares
        /// are built).
        /// </summary>
        internal void SetThickness(double left, double top, double right, double bottom)
        {
            InnerBorder.BorderThickness = isXYZList ? new Thickness(0) : new Thickness(left, top, right, bottom);
        }

        #endregion

        #region Colours and text

        internal Color OuterColour
        {
            get => outerColour;
            set
            {
                outerColour = value;
                CheckColours();
            }
        }

        internal Color InnerColour
        {
            get => innerColour;
            set
            {
                innerColour = value;
                CheckColours();
            }
        }

        internal Color TextColour
        {
            get => textColour;
            set
            {
                textColour = value;
                textBlock.Foreground = new SolidColorBrush(value);
            }
        }

        internal string ControlText
        {
            get => textBlock.Text;
            set => textBlock.Text = value;
        }

        internal string ToolTipText
        {
            get => ToolTip as string;
            set => ToolTip = string.IsNullOrEmpty(value) ? null : value;
        }

        internal double TextSize
        {
            get => textBlock.FontSize;
            set
            {
                if (value > 0)
                {
                    textBlock.FontSize = value;
                }
            }
        }

        internal void SetInnerValue(string value)
        {
            InnerValue = value;
            ControlText = value;
        }

        internal void SetTextVisibility(bool isVisible)
        {
            textBlock.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        internal void SetGraphicGridVisibility(bool isVisible)
        {
            graphicGrid.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Paints the well from its state: a flashing well in its flash phase takes the highlight
        /// colour, a selected well the selection colour, a highlighted well the highlight colour;
        /// otherwise its own inner colour. The outer colour is always its own.
        /// </summary>
        internal void CheckColours()
        {
            if (OuterBorder == null)
            {
                return;
            }

            OuterBorder.Background = new SolidColorBrush(outerColour);

            Color fill;
            if (isFlashing && flashOn)
            {
                fill = HighlightedColour;
            }
            else if (isSelected)
            {
                fill = SelectedColour;
            }
            else if (isHighlighted)
            {
                fill = HighlightedColour;
            }
            else
            {
                fill = innerColour;
            }

            InnerBorder.Background = new SolidColorBrush(fill);
        }

        #endregion

        #region States

        internal bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                CheckColours();
            }
        }

        internal void Select()
        {
            IsSelected = true;
        }

        internal void Deselect()
        {
            IsSelected = false;
        }

        internal bool IsHighlighted
        {
            get => isHighlighted;
            set
            {
                isHighlighted = value;
                CheckColours();
            }
        }

        internal void MakeHighlight()
        {
            IsHighlighted = true;
        }

        internal bool IsFlagged
        {
            get => isFlagged;
            set
            {
                isFlagged = value;
                if (flag != null)
                {
                    flag.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Draws a small red flag in the well's top left corner.
        /// </summary>
        internal void SetFlag()
        {
            if (flag == null)
            {
                var size = Math.Max(_innerSize / 4, 4);
                flag = new Polygon
                {
                    Fill = Brushes.Red,
                    Points = new PointCollection { new Point(0, 0), new Point(size, 0), new Point(0, size) },
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    IsHitTestVisible = false
                };
                innerGrid.Children.Add(flag);
            }

            flag.Visibility = isFlagged ? Visibility.Visible : Visibility.Collapsed;
        }

        internal bool IsCrossed
        {
            get => isCrossed;
            set
            {
                isCrossed = value;
                if (crossLine1 != null)
                {
                    var visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    crossLine1.Visibility = visibility;
                    crossLine2.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Draws a cross over the well from corner to corner.
        /// </summary>
        internal void DrawCross()
        {
            if (crossLine1 == null)
            {
                crossLine1 = new Line { Stroke = Brushes.Red, StrokeThickness = 1, Stretch = Stretch.Fill, X1 = 0, Y1 = 0, X2 = 1, Y2 = 1, IsHitTestVisible = false };
                crossLine2 = new Line { Stroke = Brushes.Red, StrokeThickness = 1, Stretch = Stretch.Fill, X1 = 0, Y1 = 1, X2 = 1, Y2 = 0, IsHitTestVisible = false };
                innerGrid.Children.Add(crossLine1);
                innerGrid.Children.Add(crossLine2);
            }

            IsCrossed = isCrossed;
        }

        internal bool IsFlashing
        {
            get => isFlashing;
            set
            {
                if (value)
                {
                    MakeFlashing();
                }
                else
                {
                    stopFlashing();
                }
            }
        }

        /// <summary>
        /// Starts the well blinking between its own fill and the highlight colour.
        /// </summary>
        internal void MakeFlashing()
        {
            isFlashing = true;
            if (flashTimer == null)
            {
                flashTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                flashTimer.Tick += (s, e) =>
                {
                    flashOn = !flashOn;
                    CheckColours();
                };
            }

            flashTimer.Start();
        }

        private void stopFlashing()
        {
            isFlashing = false;
            flashOn = false;
            flashTimer?.Stop();
            CheckColours();
        }

        #endregion

        #region Charts

        internal void ClearPoints()
        {
            pointsXY.Clear();
            pointsXYZ.Clear();
            graphicGrid.Children.Clear();
        }

        internal void SetPointsXY(List<Point2D> points)
        {
            pointsXY.Clear();
            if (points != null)
            {
                pointsXY.AddRange(points);
            }
        }

        internal void SetPointsXYZ(List<Points.Point3D> points)
        {
            pointsXYZ.Clear();
            if (points != null)
            {
                pointsXYZ.AddRange(points);
            }
        }

        /// <summary>
        /// Draws the XY points as a line over the well, scaled to the plate's shared ranges in
        /// relative mode, else to the well's own ranges.
        /// </summary>
        internal void DrawXYListGraphics()
        {
            graphicGrid.Children.Clear();
            if (pointsXY.Count == 0)
            {
                return;
            }

            double minX, maxX, minY, maxY;
            if (isRelative)
            {
                minX = RelativeXMin;
                maxX = RelativeXMax;
                minY = RelativeYMin;
                maxY = RelativeYMax;
            }
            else
            {
                minX = pointsXY.Min(p => p.X);
                maxX = pointsXY.Max(p => p.X);
                minY = pointsXY.Min(p => p.Y);
                maxY = pointsXY.Max(p => p.Y);
            }

            var size = _innerSize > 0 ? _innerSize : _controlSize;
            var line = new Polyline { Stroke = new SolidColorBrush(textColour), StrokeThickness = 1 };
            foreach (var point in pointsXY.OrderBy(p => p.X))
            {
                line.Points.Add(new Point(scale(point.X, minX, maxX, size), size - scale(point.Y, minY, maxY, size)));
                if (point.IsSelected || point.IsHighlighted)
                {
                    addMarker(point, minX, maxX, minY, maxY, size);
                }
            }

            graphicGrid.Children.Add(line);
        }

        private void addMarker(Point2D point, double minX, double maxX, double minY, double maxY, double size)
        {
            var marker = new Ellipse
            {
                Width = SelectedPointSize * 2,
                Height = SelectedPointSize * 2,
                Fill = new SolidColorBrush(point.IsSelected ? SelectedColour : HighlightedColour)
            };
            Canvas.SetLeft(marker, scale(point.X, minX, maxX, size) - SelectedPointSize);
            Canvas.SetTop(marker, size - scale(point.Y, minY, maxY, size) - SelectedPointSize);
            graphicGrid.Children.Add(marker);
        }

        private static double scale(double value, double min, double max, double size)
        {
            return max > min ? (value - min) / (max - min) * size : size / 2;
        }

        internal void DrawXYZListGraphics()
        {
            DrawXYZListGraphics(pointsXYZ.Count == 0 ? 0 : pointsXYZ.Max(p => p.Z));
        }

        /// <summary>
        /// Draws the XYZ points as an Xmax by Ymax grid of cells, each shaded by its Z against
        /// maxZ (the plate's largest Z in relative mode, else the well's own).
        /// </summary>
        internal void DrawXYZListGraphics(double maxZ)
        {
            graphicGrid.Children.Clear();
            if (pointsXYZ.Count == 0 || Xmax <= 0 || Ymax <= 0)
            {
                return;
            }

            if (!isRelativeByPoints)
            {
                maxZ = pointsXYZ.Max(p => p.Z);
            }

            var size = _innerSize > 0 ? _innerSize : _controlSize;
            var cellWidth = size / Xmax;
            var cellHeight = size / Ymax;
            foreach (var point in pointsXYZ)
            {
                var share = maxZ > 0 ? Math.Max(0, Math.Min(1, point.Z / maxZ)) : 0;
                var cell = new Rectangle
                {
                    Width = cellWidth,
                    Height = cellHeight,
                    Fill = new SolidColorBrush(Color.FromArgb((byte)(share * 255), textColour.R, textColour.G, textColour.B))
                };
                Canvas.SetLeft(cell, (point.X - 1) * cellWidth);
                Canvas.SetTop(cell, (point.Y - 1) * cellHeight);
                graphicGrid.Children.Add(cell);
            }
        }

        /// <summary>
        /// Point mode: the well shows one coordinate (X, Y or Z) of its point number pointNum
        /// instead of the chart.
        /// </summary>
        internal void DrawGraphicsInPointMode(PointDataType pointData, uint pointNum)
        {
            graphicGrid.Children.Clear();
            Point2D point = isXYZList
                ? pointsXYZ.FirstOrDefault(p => p.Num == pointNum)
                : pointsXY.FirstOrDefault(p => p.Num == pointNum);
            if (point == null)
            {
                ControlText = "";
                return;
            }

            double value;
            switch (pointData)
            {
                case PointDataType.X:
                    value = point.X;
                    break;
                case PointDataType.Y:
                    value = point.Y;
                    break;
                default:
                    value = point is Points.Point3D point3D ? point3D.Z : point.Y;
                    break;
            }

            ControlText = value.ToString(CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
