/*
 * Draws a grid of cells from a LayoutSnapshot onto the Canvas supplied by the control template,
 * and turns mouse input on that grid into cell-level routed events. Setting Layout or applying the
 * template calls RebuildUI. When the dimensions change it builds every child from scratch:
 * headers, a border, ellipse and text per cell, grid lines and the MainRect path. When they are
 * unchanged it only refreshes cells whose SampleInfo differs from the cached one. Mouse events on
 * MainRect feed a DoubleClickDetector, whose callbacks map canvas points to zero-based cell
 * indices and raise routed events carrying that cell's cached SampleInfo. Children are found again
 * by a Name built from a shape-type prefix and the cell index, which highlighting, dialog
 * placement, arrow removal and mouse capture rely on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Windows.Shapes;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Common;
using Path = System.Windows.Shapes.Path;

namespace App.Interop
{
    /// <summary>
    /// The template must contain a Canvas named RootCanvas; OnApplyTemplate looks it up by that
    /// name, and without it RebuildUI returns without drawing anything.
    /// </summary>
    [TemplatePart(Name = "RootCanvas", Type = typeof(Canvas))]
    class LayoutCanvasControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Side length of every cell in canvas units. Row 0 and column 0 are header cells of the
        /// same size, so cell content starts at (100, 100) and the canvas is (Width + 1) * 100 by
        /// (Height + 1) * 100.
        /// </summary>
        private const int CellSize = 100;
        /// <summary>
        /// Name prefixes for canvas children. Per-cell elements get the prefix plus an underscore
        /// and the zero-based cell index, e.g. LAYOUT_14, so FindElementByName can locate them
        /// later.
        /// </summary>
        private const string ShapeTypeHeaders = "HEADERS";
        private const string ShapeTypeGrid = "GRID";
        private const string ShapeTypeCellLayout = "LAYOUT";
        private const string ShapeTypeCellText = "TEXT";
        private const string ShapeTypeCellRectanglContent = "RECT_CONTENT";
        /// <summary>
        /// Name given to every arrow; each RemoveArrow call removes only the first child found with
        /// this name.
        /// </summary>
        private const string ShapeTypeArrow = "LINE";
        /// <summary>
        /// Name of the rounded outline path, the hit-testable element that receives the mouse input
        /// for the grid and can capture the mouse.
        /// </summary>
        private const string MainRect = "MAIN_RECT";

        /// <summary>
        /// Fill used for a highlighted cell's ellipse and border. Unhighlighting replaces it with
        /// the sample colour or with white.
        /// </summary>
        private readonly SolidColorBrush _fillColorGroupFull = Brushes.Blue;

        /// <summary>
        /// Recreated on each OnApplyTemplate. It receives the MainRect mouse events and calls back
        /// for single clicks, double clicks, moves, releases and expired clicks.
        /// </summary>
        private DoubleClickDetector _layoutCanvasClickBehavior;

        /// <summary>
        /// Set from the template in OnApplyTemplate and null until then, which makes RebuildUI and
        /// FindElementByName do nothing.
        /// </summary>
        private Canvas _rootCanvas;
        /// <summary>
        /// Column and row counts including the header, as last built. RebuildUI compares them with
        /// the new layout to choose between a full rebuild and a per-cell update.
        /// </summary>
        private int _layoutWidth;
        private int _layoutHeight;

        /// <summary>
        /// Maps each zero-based cell index to the SampleInfo last drawn for that cell. BuildUi
        /// fills it, UpdateUi keeps it current, and every mouse event reads it to pass the cell's
        /// info to handlers. It is null before the first build, which forces a full rebuild.
        /// </summary>
        private Dictionary<int, SampleInfo> _previousCellIdToGroupAndOtherInformationMap;

        /// <summary>
        /// Cell index reported by the last move event. It starts at 0 and is not reset on rebuild,
        /// so a first move onto cell 0 raises no move event.
        /// </summary>
        private int _previousMouseCellPosition;

        /// <summary>
        /// Indexed [row, column] with one-based drawing coordinates; row 0 and column 0 stay null
        /// because those are header positions. UpdateCell reaches cell visuals through these arrays
        /// instead of by name.
        /// </summary>
        private Ellipse[,] _htmlEllipseViewElements;
        private TextBlock[,] _htmlCellTextViewElements;

        /// <summary>
        /// Maps each sample type id to a brush parsed from its colour string. It is rebuilt on
        /// every RebuildUI, so UpdateCell and unhighlighting use current colours.
        /// </summary>
        private Dictionary<int, SolidColorBrush> _sampleColourMap;

        /// <summary>
        /// Draws an arrow from the centre of one cell to the centre of another cell
        /// </summary>
        /// <param name="canvasEllipsePosition"></param>
        /// <param name="newPosition"></param>
        public void AddArrow(int canvasEllipsePosition, int newPosition)
        {
            int row;
            int col;

            // ConvertIndexToRowAndColumn returns row first, then column, so here col receives the
            // zero-based row and row receives the zero-based column.
            this.ConvertIndexToRowAndColumn(canvasEllipsePosition, out col, out row);
            // Turns the zero-based column into the X of the cell centre by adding half a cell plus
            // the header cell. With Width 12, index 13 is column 1, so X is 1 * 100 + 50 + 100 =
            // 250; the next line does the same for Y.
            row = row * CellSize + CellSize / 2 + CellSize;
            col = col * CellSize + CellSize / 2 + CellSize;

            int row2;
            int col2;

            // Same conversion for the target cell, giving the end point of the arrow.
            this.ConvertIndexToRowAndColumn(newPosition, out col2, out row2);
            row2 = row2 * CellSize + CellSize / 2 + CellSize;
            col2 = col2 * CellSize + CellSize / 2 + CellSize;

            // The arrow runs from the source cell centre to the target centre, and its Name lets
            // RemoveArrow find it. A full rebuild in RebuildUI clears it along with every other
            // child.
            var line = new GridCell
                           {
                               Stroke = Brushes.Black,
                               StrokeThickness = 5,
                               X1 = row,
                               Y1 = col,
                               X2 = row2,
                               Y2 = col2,
                               ArrowLength = 24,
                               Name = ShapeTypeArrow
                           };

            var x = this._rootCanvas.Children.Add(line);
        }
        #region Public Properties

        /// <summary>
        /// Backed by LayoutProperty so it can be bound; each change goes through
        /// OnLayoutPropertyChaged.
        /// </summary>
        public LayoutSnapshot Layout
        {
            get { return (LayoutSnapshot)this.GetValue(LayoutProperty); }
            set { this.SetValue(LayoutProperty, value); }
        }

        #endregion

        /// <summary>
        /// Identifies the <see cref="Layout"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register("Layout", typeof(LayoutSnapshot), typeof(LayoutCanvasControl)
            , new PropertyMetadata(null, OnLayoutPropertyChaged));


        /// <summary>
        /// <see cref="Layout"/> dependency property changed event handler
        /// </summary>
        /// <param name="dependencyObject"><see cref="DependencyObject"/></param>
        /// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
        static void OnLayoutPropertyChaged(DependencyObject dependencyObject, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var layoutEditorControl = (LayoutCanvasControl)dependencyObject;
            // A null layout is ignored, so clearing the property leaves the last drawing on the
            // canvas.
            if (e.NewValue != null)
            {
                // RebuildUI returns early if the template has not been applied yet;
                // OnApplyTemplate calls it again once the canvas exists.
                layoutEditorControl.RebuildUI();
            }
        }

        static LayoutCanvasControl()
        {
            // Makes WPF look up a default style keyed by this type, which supplies the template
            // containing RootCanvas.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LayoutCanvasControl),
                new FrameworkPropertyMetadata(typeof(LayoutCanvasControl)));
        }

        #region Events
        /// <summary>
        /// Direct routing means these events are raised only on this control and do not bubble to
        /// parents. Each one is raised only for pointer positions that resolve to a cell, never for
        /// the header areas alone.
        /// </summary>
        public static readonly RoutedEvent CanvasMouseClickStartEvent =
                EventManager.RegisterRoutedEvent("CanvasMouseClickStart", RoutingStrategy.Direct,
                    typeof(EventHandler<CanvasMouseActionEventArgs>), typeof(LayoutCanvasControl));

        public static readonly RoutedEvent CanvasMouseClickEvent =
                EventManager.RegisterRoutedEvent("CanvasMouseClick", RoutingStrategy.Direct,
                    typeof(EventHandler<CanvasMouseActionEventArgs>), typeof(LayoutCanvasControl));

        public static readonly RoutedEvent CanvasMouseDoubleClickEvent =
                EventManager.RegisterRoutedEvent("CanvasMouseDoubleClick", RoutingStrategy.Direct,
                    typeof(EventHandler<CanvasMouseActionEventArgs>), typeof(LayoutCanvasControl));

        public static readonly RoutedEvent CanvasMouseUpEvent =
                EventManager.RegisterRoutedEvent("CanvasMouseUp", RoutingStrategy.Direct,
                    typeof(EventHandler<CanvasMouseActionEventArgs>), typeof(LayoutCanvasControl));

        /// <summary>
        /// Uses CanvasMouseMoveEventArgs, which also carries the previously reported cell.
        /// </summary>
        public static readonly RoutedEvent CanvasMouseMoveEvent =
                EventManager.RegisterRoutedEvent("CanvasMouseMove", RoutingStrategy.Direct,
                    typeof(EventHandler<CanvasMouseMoveEventArgs>), typeof(LayoutCanvasControl));



        /// <summary>
        /// CLR wrappers over the routed events, so handlers can be attached with normal event
        /// syntax or in XAML.
        /// </summary>
        public event EventHandler<CanvasMouseActionEventArgs> CanvasMouseClickStart
        {
            add { this.AddHandler(CanvasMouseClickStartEvent, value); }
            remove { this.RemoveHandler(CanvasMouseClickStartEvent, value); }
        }
        public event EventHandler<CanvasMouseActionEventArgs> CanvasMouseClick
        {
            add { this.AddHandler(CanvasMouseClickEvent, value); }
            remove { this.RemoveHandler(CanvasMouseClickEvent, value); }
        }
        public event EventHandler<CanvasMouseActionEventArgs> CanvasMouseDoubleClick
        {
            add { this.AddHandler(CanvasMouseDoubleClickEvent, value); }
            remove { this.RemoveHandler(CanvasMouseDoubleClickEvent, value); }
        }
        public event EventHandler<CanvasMouseActionEventArgs> CanvasMouseUp
        {
            add { this.AddHandler(CanvasMouseUpEvent, value); }
            remove { this.RemoveHandler(CanvasMouseUpEvent, value); }
        }
        public event EventHandler<CanvasMouseMoveEventArgs> CanvasMouseMove
        {
            add { this.AddHandler(CanvasMouseMoveEvent, value); }
            remove { this.RemoveHandler(CanvasMouseMoveEvent, value); }
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A cast rather than as: a missing part leaves the field null, while a part of another
            // type throws here.
            this._rootCanvas = (Canvas)this.GetTemplateChild("RootCanvas");
            // Each detector callback has its own handler below that raises the matching routed
            // event. SingleClick raises CanvasMouseClickStart and ClickExpired raises
            // CanvasMouseClick.
            this._layoutCanvasClickBehavior = new DoubleClickDetector();
            this._layoutCanvasClickBehavior.SingleClick += this.ClickBehaviourOnMouseClickStart;
            this._layoutCanvasClickBehavior.DoubleClick += this.ClickBehaviourOnMouseDoubleClick;
            this._layoutCanvasClickBehavior.MouseMove += this.ClickBehaviourOnMouseMove;
            this._layoutCanvasClickBehavior.MouseUp += this.ClickBehaviourOnMouseUp;
            this._layoutCanvasClickBehavior.ClickExpired += this.ClickBehaviourOnMouseClick;

            if (this._rootCanvas != null)
            {
                this._rootCanvas.Background = Brushes.White;
            }

            // Covers a Layout that was set before the template was applied, when the change
            // handler could not draw.
            if (this.Layout != null)
            {
                this.RebuildUI();
            }
        }

        private void ClickBehaviourOnMouseClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point postionOnCanvas = mouseButtonEventArgs.GetPosition(this._rootCanvas);
            StepKind mouseClickPosition;
            int newMouseCellPosition;
            // Resolves the pointer to a StepKind region and, for the cell area, to a zero-based
            // cell index.
            this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);

            // Clicks on the header row or column are dropped. In the cell area the index is
            // clamped to the layout, so the map lookup below finds an entry once the grid is
            // built.
            if (mouseClickPosition == StepKind.First)
            {
                var canvasClickEvent = new CanvasMouseActionEventArgs(
                        newMouseCellPosition
                        , this._previousCellIdToGroupAndOtherInformationMap[newMouseCellPosition]
                        , mouseClickPosition)
                        {
                            RoutedEvent = LayoutCanvasControl.CanvasMouseClickEvent
                        };
                this.RaiseEvent(canvasClickEvent);
            }
        }

        private void ClickBehaviourOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point postionOnCanvas = mouseButtonEventArgs.GetPosition(this._rootCanvas);
            StepKind mouseClickPosition;
            int newMouseCellPosition;
            this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);

            //move reference point
            if (mouseClickPosition == StepKind.Third)
            {
                // A release over the header column is projected onto the first cell column by
                // moving X just past the header. For example, (40, 350) becomes (101, 350), which
                // resolves to zero-based row 2, column 0, index 2 * Width.
                postionOnCanvas.X = LayoutCanvasControl.CellSize + 1;
                this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);
            }
            // This is a separate if, not an else-if, so a release in the top-left header corner is
            // projected twice: first to the header row (Second), then down into cell 0.
            if (mouseClickPosition == StepKind.Second)
            {
                // Moving Y just below the header row maps a release above the grid onto the first
                // cell row. Negative coordinates from a captured mouse are handled the same way.
                postionOnCanvas.Y = LayoutCanvasControl.CellSize + 1;
                this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);
            }

            if (mouseClickPosition == StepKind.First)
            {
                var canvasClickEvent = new CanvasMouseActionEventArgs(
                        newMouseCellPosition
                        , this._previousCellIdToGroupAndOtherInformationMap[newMouseCellPosition]
                        , mouseClickPosition)
                        {
                            RoutedEvent = LayoutCanvasControl.CanvasMouseUpEvent
                        };
                this.RaiseEvent(canvasClickEvent);
            }
        }

        private void ClickBehaviourOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            Point postionOnCanvas = mouseEventArgs.GetPosition(this._rootCanvas);
            StepKind mouseClickPosition;
            int newMouseCellPosition;
            this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);

            //move reference point
            if (mouseClickPosition == StepKind.Third)
            {
                // Same projection as on mouse up, so dragging past the left edge keeps reporting
                // the first column.
                postionOnCanvas.X = LayoutCanvasControl.CellSize + 1;
                this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);
            }
            else if (mouseClickPosition == StepKind.Second)
            {
                // Unlike the mouse-up handler this is an else-if, so a move in the top-left corner
                // stays Second with index -1 and raises nothing.
                postionOnCanvas.Y = LayoutCanvasControl.CellSize + 1;
                this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);
            }

            // Fires only when the pointer enters a different cell. Moves within one cell, or in
            // the unprojected corner, are ignored.
            if (newMouseCellPosition != -1 && this._previousMouseCellPosition != newMouseCellPosition)
            {
                //mouse has moved in this._previousMouseCellPosition cell and is moving to newMouseCellPosition cell.
                //raise our move event to allow consumer to react to the move
                var canvasMouseMoveEventArgs = new CanvasMouseMoveEventArgs(
                    newMouseCellPosition
                    , this._previousCellIdToGroupAndOtherInformationMap[newMouseCellPosition]
                    , mouseClickPosition
                    , this._previousMouseCellPosition)
                    {
                        RoutedEvent = LayoutCanvasControl.CanvasMouseMoveEvent
                    };
                this.RaiseEvent(canvasMouseMoveEventArgs);

                //placed here so that this._previousMouseCellPosition is not refered to by consumer
                this._previousMouseCellPosition = newMouseCellPosition;
            }
        }

        private void ClickBehaviourOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point postionOnCanvas = mouseButtonEventArgs.GetPosition(this._rootCanvas);
            StepKind mouseClickPosition;
            int newMouseCellPosition;
            this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);

            // Double clicks outside the cell area are ignored, as with single clicks.
            if (mouseClickPosition == StepKind.First)
            {
                var canvasClickEvent = new CanvasMouseActionEventArgs(
                        newMouseCellPosition
                        , this._previousCellIdToGroupAndOtherInformationMap[newMouseCellPosition]
                        , mouseClickPosition)
                        {
                            RoutedEvent = LayoutCanvasControl.CanvasMouseDoubleClickEvent
                        };
                this.RaiseEvent(canvasClickEvent);
            }
        }


        private void ClickBehaviourOnMouseClickStart(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point postionOnCanvas = mouseButtonEventArgs.GetPosition(this._rootCanvas);
            StepKind mouseClickPosition;
            int newMouseCellPosition;
            this.TranslateMouseClickCanvasPoint(postionOnCanvas, out mouseClickPosition, out newMouseCellPosition);

            // Raises CanvasMouseClickStart for the detector's SingleClick callback, only inside
            // the cell area.
            if (mouseClickPosition == StepKind.First)
            {
                var canvasClickEvent = new CanvasMouseActionEventArgs(
                        newMouseCellPosition
                        , this._previousCellIdToGroupAndOtherInformationMap[newMouseCellPosition]
                        , mouseClickPosition)
                {
                    RoutedEvent = LayoutCanvasControl.CanvasMouseClickStartEvent
                };
                this.RaiseEvent(canvasClickEvent);
            }
        }

        /// <summary>
        /// Marks the cell as selected
        /// </summary>
        /// <param name="cellId"></param>
        public void HighlightCell(int cellId)
        {
            // cellId is the zero-based index used both in element names and as the key of the
            // SampleInfo map.
            this.SetSelectedCellHelper(cellId, true);
        }

        /// <summary>
        /// Removes the selection mark from the cell
        /// </summary>
        /// <param name="cellId"></param>
        public void UnhighlightCell(int cellId)
        {
            // Restores the cell's sample colour, so cellId must be in the SampleInfo map whenever
            // its ellipse exists.
            this.SetSelectedCellHelper(cellId, false);
        }

        /// <summary>
        /// Captures the mouse on the path with name MainRect.
        /// This allows us to capture mouse events outside of the canvas
        /// </summary>
        public void CaptureMainRectMouse()
        {
            // The path is looked up by name and used directly, so call this only after the grid
            // has been built. While captured, moves outside the canvas still reach the detector
            // and are clamped to edge cells by TranslateMouseClickCanvasPoint.
            var path = (Path) FindElementByName<Path>(MainRect);
            bool captured = path.CaptureMouse();
        }

        public void ReleaseMainRectMouse()
        {
            // The MainRect path must exist here as well, so call this only after the grid has been
            // built.
            var path = (Path)FindElementByName<Path>(MainRect);
            path.ReleaseMouseCapture();
        }

        public void SetMainRectCursor(Cursor cursor)
        {
            // Does nothing if the grid has not been built yet.
            Path path = (Path)FindElementByName<Path>(MainRect);
            if (path != null)
            {
                path.Cursor = cursor;
            }
        }

        public void RemoveArrow()
        {
          // Each call removes one arrow, the first one found by name.
          GridCell line = FindElementByName<GridCell>(ShapeTypeArrow);
          if (line != null)
          {
            _rootCanvas.Children.Remove(line);
          }
        }

        /// <summary>
        /// Finds a screen position for a dialog of the given size that does not cover the cells between the two positions
        /// </summary>
        /// <param name="firstPosition">index of the first cell</param>
        /// <param name="secondPosition">index of the second cell</param>
        /// <param name="dialogWidth">width of the dialog</param>
        /// <param name="dialogHeight">height of the dialog</param>
        /// <returns>top left point of the dialog on the screen</returns>
        public Point GetDialogPosition(int firstPosition, int secondPosition, double dialogWidth, double dialogHeight)
        {
            // All positions here are in device-independent screen units. PointToScreen results
            // pass through ToDeviceIndependentPoint so they can be compared with
            // SystemParameters.PrimaryScreenWidth and Height, which WPF reports in those units.
            Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: screen resolution {0}x{1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight));
            Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: layout dimension {0}x{1}", this.Layout.LayoutDimensions.Width, this.Layout.LayoutDimensions.Height));
            Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: first position {0}, second position {1}", firstPosition, secondPosition));

            int firstRow;
            int firstColumn;
            // The zero-based row and column of each cell only decide which cell supplies which
            // corner of the bounding rectangle.
            this.ConvertIndexToRowAndColumn(firstPosition, out firstRow, out firstColumn);

            int secondRow;
            int secondColumn;
            this.ConvertIndexToRowAndColumn(secondPosition, out secondRow, out secondColumn);

            // Screen corners of the whole canvas, used by the fallback placements beside the
            // canvas.
            Point canvasStart = this.ToDeviceIndependentPoint(this._rootCanvas.PointToScreen(new Point(0, 0)));
            Point canvasEnd = this.ToDeviceIndependentPoint(this._rootCanvas.PointToScreen(new Point(this._rootCanvas.Width, this._rootCanvas.Height)));
            Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: canvas start point {0}, end point {1}", canvasStart, canvasEnd));

            var screenSize = new Point(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            Point topLeft;
            Point topRight;
            Point bottomLeft;
            Point bottomRight;

            // Builds the screen rectangle spanning both cells. If the first cell is left of and
            // above the second, it gives the top-left corner and the second cell the bottom-right.
            // If it is left of but not above, it gives the bottom-left and the second the
            // top-right. The else branches mirror this with the cells swapped, and a single cell
            // supplies both corners.
            if (firstColumn < secondColumn)
            {
                if (firstRow < secondRow)
                {
                    topLeft = this.GetCellCornerOnScreen(firstPosition, CornerPosition.TopLeft);
                    bottomRight = this.GetCellCornerOnScreen(secondPosition, CornerPosition.BottomRight);
                    bottomLeft = new Point(topLeft.X, bottomRight.Y);
                    topRight = new Point(bottomRight.X, topLeft.Y);
                }
                else
                {
                    bottomLeft = this.GetCellCornerOnScreen(firstPosition, CornerPosition.BottomLeft);
                    topRight = this.GetCellCornerOnScreen(secondPosition, CornerPosition.TopRight);
                    topLeft = new Point(bottomLeft.X, topRight.Y);
                    bottomRight = new Point(topRight.X, bottomLeft.Y);
                }
            }
            else if (firstRow < secondRow)
            {
                bottomLeft = this.GetCellCornerOnScreen(secondPosition, CornerPosition.BottomLeft);
                topRight = this.GetCellCornerOnScreen(firstPosition, CornerPosition.TopRight);
                topLeft = new Point(bottomLeft.X, topRight.Y);
                bottomRight = new Point(topRight.X, bottomLeft.Y);
            }
            else
            {
                topLeft = this.GetCellCornerOnScreen(secondPosition, CornerPosition.TopLeft);
                bottomRight = this.GetCellCornerOnScreen(firstPosition, CornerPosition.BottomRight);
                bottomLeft = new Point(topLeft.X, bottomRight.Y);
                topRight = new Point(bottomRight.X, topLeft.Y);
            }

            Logger.Write.Debug(string.Format(
                "Fill Dialog Position algorithm: Points, Top Left {0}, Top Right {1}, Bottom Left {2}, Top Right {3}",
                topLeft, topRight, bottomLeft, topRight));

            // Room left on each side of the rectangle after placing the dialog there; a negative
            // value means it would not fit. Example: on a 1920 by 1080 screen, with a 400 by 300
            // dialog and a rectangle from (500, 400) to (900, 700), left is 100, right 620, top
            // 100 and bottom 80.
            double spaceLeft = bottomLeft.X - dialogWidth;
            double spaceRight = screenSize.X - (topRight.X + dialogWidth);
            double spaceTop = topLeft.Y - dialogHeight;
            double spaceBottom = screenSize.Y - (bottomRight.Y + dialogHeight);

            // Picks the corner whose horizontal and vertical sides both have more room than their
            // opposites and still fit. The example above fails this test and passes the next one.
            // Exact ties between opposite sides match none of the four tests and fall through to
            // the canvas-based placements.
            if (spaceLeft > spaceRight && spaceTop > spaceBottom && spaceTop > 0 && spaceLeft > 0)
            {
                Point point = OffsetForDialog(topLeft, dialogWidth, dialogHeight, CornerPosition.TopLeft);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Top Left {0}, Real Point {1}", topLeft, point));
                return point;
            }

            if (spaceLeft < spaceRight && spaceTop > spaceBottom && spaceTop > 0 && spaceRight > 0)
            {
                // For the example, (900, 400) moved up by 300 gives (900, 100). The dialog then
                // sits above and to the right of the cells, with its bottom-left corner on the
                // rectangle's top-right.
                Point point = OffsetForDialog(topRight, dialogWidth, dialogHeight, CornerPosition.TopRight);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Top Right {0}, Real Point {1}", topRight, point));
                return point;
            }

            if (spaceLeft > spaceRight && spaceTop < spaceBottom && spaceBottom > 0 && spaceLeft > 0)
            {
                Point point = OffsetForDialog(bottomLeft, dialogWidth, dialogHeight, CornerPosition.BottomLeft);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Bottom Left {0}, Real Point {1}", bottomLeft, point));
                return point;
            }

            if (spaceLeft < spaceRight && spaceTop < spaceBottom && spaceBottom > 0 && spaceRight > 0)
            {
                Point point = OffsetForDialog(bottomRight, dialogWidth, dialogHeight, CornerPosition.BottomRight);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Bottom Right {0}, Real Point {1}", bottomRight, point));
                return point;
            }

            // Fallback when no corner has room: place the dialog beside the whole canvas, trying
            // left, right, top and bottom in that order, centred on the screen along the other
            // axis.
            double canvasToLeft = canvasStart.X;
            double canvasToRight = screenSize.X - canvasEnd.X;
            double canvasToTop = canvasStart.Y;
            double canvasToBottom = screenSize.Y - canvasEnd.Y;

            Logger.Write.Debug(string.Format(
                "Fill Dialog Position algorithm: From canvas, to left {0}, to right {1}, to top {2}, to bottom {3}",
                canvasToLeft, canvasToRight, canvasToTop, canvasToBottom));

            if (canvasStart.X > 0 && canvasToLeft > dialogWidth && screenSize.Y > dialogHeight)
            {
                var point = new Point(canvasStart.X - dialogWidth, screenSize.Y / 2 - dialogHeight / 2);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Left, Real Point {0}", point));
                return point;
            }

            if (canvasEnd.X < screenSize.X && canvasToRight > dialogWidth && screenSize.Y > dialogHeight)
            {
                var point = new Point(canvasEnd.X, screenSize.Y / 2 - dialogHeight / 2);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Right, Real Point {0}", point));
                return point;
            }

            if (canvasStart.Y > 0 && canvasToTop > dialogHeight && screenSize.X > dialogWidth)
            {
                var point = new Point(screenSize.X / 2 - dialogWidth / 2, canvasStart.Y - dialogHeight);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Top, Real Point {0}", point));
                return point;
            }

            if (canvasStart.Y < screenSize.Y && canvasToBottom > dialogHeight && screenSize.X > dialogWidth)
            {
                var point = new Point(screenSize.X / 2 - dialogWidth / 2, canvasEnd.Y);
                Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Bottom, Real Point {0}", point));
                return point;
            }

            // Last resort: subtract half the dialog size from the canvas midpoint in canvas
            // coordinates, then convert that point to screen units, roughly centring the dialog
            // over the canvas.
            Point center = this.ToDeviceIndependentPoint(this._rootCanvas.PointToScreen(new Point(
                this._rootCanvas.Width / 2 - dialogWidth / 2,
                this._rootCanvas.Height / 2 - dialogHeight / 2)));
            Logger.Write.Debug(string.Format("Fill Dialog Position algorithm: Get Center, Real Point {0}", center));
            return center;
        }
        #region Private Helper Methods

        /// <summary>
        /// Moves the given corner point so that a dialog of the given size ends at that corner
        /// </summary>
        private static Point OffsetForDialog(Point point, double dialogWidth, double dialogHeight, CornerPosition corner)
        {
            // Returns the top-left of a dialog that touches the rectangle at the given corner from
            // outside: above-left, above-right, below-left or below-right. Point is a struct, so
            // the caller's value is not changed.
            switch (corner)
            {
                case CornerPosition.TopLeft:
                    point.Offset(-dialogWidth, -dialogHeight);
                    break;
                case CornerPosition.TopRight:
                    point.Offset(0, -dialogHeight);
                    break;
                case CornerPosition.BottomLeft:
                    point.Offset(-dialogWidth, 0);
                    break;
                case CornerPosition.BottomRight:
                    point.Offset(0, 0);
                    break;
            }

            return point;
        }

        /// <summary>
        /// Gets the screen position of the given corner of a cell
        /// </summary>
        private Point GetCellCornerOnScreen(int cellIndex, CornerPosition corner)
        {
            int row;
            int column;
            // Converts the zero-based position to the one-based drawing position. BuildSubPathName
            // turns it back into the same index, so the name is RECT_CONTENT_ plus cellIndex.
            this.ConvertIndexToRowAndColumn(cellIndex, out row, out column);
            row++;
            column++;

            string name = this.BuildSubPathName(ShapeTypeCellRectanglContent, row, column);
            // The border for this cell must already exist on the canvas for the corner lookups
            // below.
            var border = this.FindElementByName<Border>(name);
            var point = new Point(0, 0);

            // Corners use the border's own Width and Height, which BuildCell sets to CellSize, so
            // the rectangle covers the whole cell.
            switch (corner)
            {
                case CornerPosition.TopLeft:
                    point = this.ToDeviceIndependentPoint(border.PointToScreen(new Point(0, 0)));
                    break;
                case CornerPosition.TopRight:
                    point = this.ToDeviceIndependentPoint(border.PointToScreen(new Point(border.Width, 0)));
                    break;
                case CornerPosition.BottomLeft:
                    point = this.ToDeviceIndependentPoint(border.PointToScreen(new Point(0, border.Height)));
                    break;
                case CornerPosition.BottomRight:
                    point = this.ToDeviceIndependentPoint(border.PointToScreen(new Point(border.Width, border.Height)));
                    break;
            }

            return point;
        }

        /// <summary>
        /// Converts a point in device pixels to device independent units
        /// </summary>
        private Point ToDeviceIndependentPoint(Point point)
        {
            return new Point(
                DPIHelper.AdjustPixelWidthFromDevice(this, point.X),
                DPIHelper.AdjustPixelHeightFromDevice(this, point.Y));
        }

        /// <summary>
        /// Rebuilds the canvas when the layout dimensions change, otherwise updates the existing cells
        /// </summary>
        private void RebuildUI()
        {
            // Both the layout and the template canvas are needed; whichever arrives last triggers
            // the draw.
            if (this.Layout == null || this._rootCanvas == null)
            {
                return;
            }

            // Counts include the header row and column. A layout 12 wide and 8 high gives
            // maxColumn 13 and maxRow 9, a canvas of 1300 by 900.
            int maxColumn = this.Layout.LayoutDimensions.Width + 1;
            int maxRow = this.Layout.LayoutDimensions.Height + 1;

            // Refreshed before either branch so that UpdateCell and unhighlighting see the current
            // sample colours.
            this.BuildSampleColourMap();

            // A dimension change, or the first build, needs a fresh set of children; otherwise the
            // existing cell elements are reused.
            if (this._layoutHeight != maxRow || this._layoutWidth != maxColumn || this._previousCellIdToGroupAndOtherInformationMap == null)
            {
                this._previousCellIdToGroupAndOtherInformationMap = new Dictionary<int, SampleInfo>();
                // Unhooks the detector from the old MainRect before Clear removes it, because the
                // path can be found only while it is still a child.
                this.RemovePreviousClickBehaviour();
                this._rootCanvas.Children.Clear();
                this._rootCanvas.Width = maxColumn * CellSize;
                this._rootCanvas.Height = maxRow * CellSize;
                // Order matters: headers first, then the cell visuals (which also fill the new
                // SampleInfo map), then the grid lines and MainRect above them. Only after that
                // can AddClickBehaviour run, because it needs MainRect. Adding MainRect after the
                // non-hit-testable cells keeps its transparent fill on top, so it receives the
                // clicks.
                this.BuildCanvas(maxColumn, maxRow);
                this.BuildUi();
                this.BuildGridLines(maxColumn, maxRow);
                this.AddClickBehaviour();
                this._layoutHeight = maxRow;
                this._layoutWidth = maxColumn;
                return;
            }

            this.UpdateUi();
        }

        /// <summary>
        /// Maps each sample type id to the brush of its colour
        /// </summary>
        private void BuildSampleColourMap()
        {
            this._sampleColourMap = new Dictionary<int, SolidColorBrush>();
            // Duplicate sample type ids make Add throw, since each id becomes one key.
            foreach (var sampleType in this.Layout.SampleTypes)
            {
                var color = this.Layout.SampleTypes.First(candidate => candidate.Id == sampleType.Id).Colour;
                // A conversion result of null falls back to white; strings the converter cannot
                // parse throw instead.
                var convertFromString = ColorConverter.ConvertFromString(color);
                var newColor = convertFromString != null ? (Color)convertFromString : Colors.White;
                this._sampleColourMap.Add(sampleType.Id, new SolidColorBrush(newColor));
            }
        }

        /// <summary>
        /// Sets the cell to match if it's selected
        /// </summary>
        /// <param name="cellId"></param>
        /// <param name="selected"></param>
        private void SetSelectedCellHelper(int cellId, bool selected)
        {
            // The prefix plus cellId matches the names BuildCell gives, since those also end in
            // the zero-based index.
            var gridElement = FindElementByName<Ellipse>(ShapeTypeCellLayout + "_" + cellId);
            if (gridElement != null)
            {
                if (selected)
                {
                    gridElement.Fill = this._fillColorGroupFull;
                }
                else
                {
                    // Unselecting looks up the cell's sample type in the SampleInfo map and copies
                    // its colour into a new brush rather than sharing the map's brush.
                    gridElement.Fill = new SolidColorBrush(
                        this._sampleColourMap[this._previousCellIdToGroupAndOtherInformationMap[cellId].TypeId].Color);
                }
            }

            // The border behind the ellipse shows only around the circle, so selection also tints
            // the cell's corners.
            var annotationElement = FindElementByName<Border>(ShapeTypeCellRectanglContent + "_" + cellId);
            if (annotationElement != null)
            {
                annotationElement.Background = selected
                    ? this._fillColorGroupFull
                    : Brushes.White;
            }
        }


        /// <summary>
        /// Finds the element (shape) in the canvas with the specified name
        /// </summary>
        /// <typeparam name="T">Type of the element</typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        private T FindElementByName<T>(string name) where T : FrameworkElement
        {
            if (this._rootCanvas == null)
            {
                return default(T);
            }

            // Searches only direct children of the canvas, by exact name, taking the first match.
            // The text blocks inside the ContentControls are therefore not found here and are
            // reached through _htmlCellTextViewElements instead.
            var candidateExperimentView = (from childrens in this._rootCanvas.Children.OfType<T>()
                                           where childrens.Name.Equals(name)
                                           select childrens).FirstOrDefault();
            return candidateExperimentView;
        }

        /// <summary>
        /// Builds the UI Viewer
        /// This method is being called when the layout property is set and when the OnApplyTemplate occurs
        /// </summary>
        private void BuildUi()
        {
            if (this.Layout == null || this._rootCanvas == null)
            {
                return;
            }

            {
                const int offset = 1;
                // The arrays get one extra row and column so the one-based drawing coordinates can
                // index them directly.
                this._htmlCellTextViewElements = new TextBlock[this.Layout.LayoutDimensions.Height + offset, this.Layout.LayoutDimensions.Width + offset];
                this._htmlEllipseViewElements = new Ellipse[this.Layout.LayoutDimensions.Height + offset, this.Layout.LayoutDimensions.Width + offset];
                // Walks every cell in row-major order. LayoutPositions must hold at least Width *
                // Height entries, indexed by the zero-based index from GetElementIndex; with Width
                // 12, drawing row 2, column 3 reads LayoutPositions[14].
                for (int row = offset; row < this.Layout.LayoutDimensions.Height + offset; row++)
                {
                    for (int column = offset; column < this.Layout.LayoutDimensions.Width + offset; column++)
                    {
                        var index = this.GetElementIndex(row, column);
                        var sampleTypeId = this.Layout.LayoutPositions[index].TypeId;
                        var group = this.Layout.LayoutPositions[index].Group;
                        var sampleInfo = new SampleInfo(
                            sampleTypeId
                            , group
                            , null);
                        // Add needs a fresh map; RebuildUI creates one just before this runs, so
                        // no index is added twice.
                        this._previousCellIdToGroupAndOtherInformationMap.Add(index, sampleInfo);

                        this.BuildCell(row, column, sampleInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the UI
        /// This method is called when the layout dimensions are unchanged
        /// </summary>
        private void UpdateUi()
        {
            // BeginInit and EndInit bracket the batch of cell changes on the canvas.
            this._rootCanvas.BeginInit();

            const int offset = 1;
            for (int row = offset;
                 row < this.Layout.LayoutDimensions.Height + offset;
                 row++)
            {
                for (int column = offset;
                     column < this.Layout.LayoutDimensions.Width + offset;
                     column++)
                {
                    var index = this.GetElementIndex(row, column);
                    var sampleInfo = new SampleInfo(
                            this.Layout.LayoutPositions[index].TypeId
                            , this.Layout.LayoutPositions[index].Group
                            , null);

                    // Cells whose cached SampleInfo Equals the new one keep their visuals
                    // untouched.
                    if (this._previousCellIdToGroupAndOtherInformationMap[index].Equals(sampleInfo))
                    {
                        continue;
                    }

                    //the cell has changed
                    this._previousCellIdToGroupAndOtherInformationMap[index] = sampleInfo;
                    // Relies on the arrays from the last full build. They have the same
                    // dimensions, because RebuildUI only comes here when the dimensions are
                    // unchanged.
                    this.UpdateCell(row, column, sampleInfo);
                }
            }
            this._rootCanvas.EndInit();
        }

        /// <summary>
        /// Adds all of the click behaviour
        /// </summary>
        private void AddClickBehaviour()
        {
            // MainRect is the mouse target for the grid, since every cell visual is created with
            // hit testing off. Its three mouse events are the detector's input.
            Path path = (Path)FindElementByName<Path>(MainRect);
            if (path != null)
            {
                path.MouseLeftButtonDown +=
                    this._layoutCanvasClickBehavior.OnCanvasMouseDown;
                path.MouseMove +=
                    this._layoutCanvasClickBehavior.OnCanvasMouseMove;
                path.MouseLeftButtonUp +=
                    this._layoutCanvasClickBehavior.OnCanvasMouseUp;
            }
        }


        /// <summary>
        /// Remove previous click behaviour
        /// </summary>
        private void RemovePreviousClickBehaviour()
        {

            // Uses the current detector, and must run while the old path is still in the canvas.
            Path path = (Path)FindElementByName<Path>(MainRect);
            if (path != null)
            {
                path.MouseLeftButtonDown -=
                    this._layoutCanvasClickBehavior.OnCanvasMouseDown;
                path.MouseMove -=
                    this._layoutCanvasClickBehavior.OnCanvasMouseMove;
                path.MouseLeftButtonUp -=
                    this._layoutCanvasClickBehavior.OnCanvasMouseUp;
            }
        }

       

        private void BuildCanvas(int maxColumn, int maxRow)
        {
            var cellGrid = new GeometryGroup();

            // Column headers sit in row 0 and are numbered from 1, each centred in its header
            // cell.
            for (int column = 1; column < maxColumn; column++)
            {
                Geometry label = this.CreateFormattedText(column.ToString(CultureInfo.InvariantCulture), 0, column, "Segoe UI", 30);

                cellGrid.Children.Add(label);
            }

            // Row headers sit in column 0, each labelled by PositionHelpers from its one-based
            // row.
            for (int row = 1; row < maxRow; row++)
            {
                string rowchar = NormeRex.Data.PositionHelpers.GetRowStringRepresentation(row);
                Geometry label = this.CreateFormattedText(rowchar.ToString(CultureInfo.InvariantCulture), row, 0, "Segoe UI", 30);

                cellGrid.Children.Add(label);
            }
            // All labels are merged into one GeometryGroup, so the headers form a single Path
            // child named HEADERS.
            var addHeaderCellResult = this._rootCanvas.Children
                .Add(this.BuildAndDecoratePath(cellGrid, LayoutCanvasControl.ShapeTypeHeaders));
        }

        /// <summary>
        /// Draws the rounded outline of the plate and the lines between the cells
        /// </summary>
        /// <param name="maxColumn">column count including the header column</param>
        /// <param name="maxRow">row count including the header row</param>
        private void BuildGridLines(int maxColumn, int maxRow)
        {
            const int offset = 1;
            // Rounded outline around all cells, starting at (100, 100) with size Width * 100 by
            // Height * 100. Its corner radius of 50 matches the rounded corner cells in BuildCell.
            var mainRectGeometry = new RectangleGeometry
                                       {
                                           Rect = new Rect(
                                               new Point(offset * CellSize, offset * CellSize),
                                               new Size((maxColumn - offset) * CellSize, (maxRow - offset) * CellSize)),
                                           RadiusX = 50,
                                           RadiusY = 50
                                       };

            // A transparent fill, unlike no fill, makes the whole interior hit-testable, so mouse
            // events anywhere over the cells reach this path.
            var mainRect = new Path
                               {
                                   Fill = Brushes.Transparent,
                                   Stroke = Brushes.Black,
                                   StrokeThickness = 1,
                                   Data = mainRectGeometry,
                                   Name = MainRect
                               };

            var mainRectResult = this._rootCanvas.Children.Add(mainRect);

            // Inner vertical lines only, running from the top of the header row to the bottom.
            // With 12 columns they are drawn at x = 200 to 1200, eleven lines; the outer edges
            // come from the outline.
            for (int column = 2; column < maxColumn; column++)
            {
                int x = column * CellSize;
                int bottom = maxRow * CellSize;
                // Vertical names use the index of the cell right of the line in row 1, and
                // horizontal names the cell below it in column 1. Vertical names therefore run 1
                // to Width - 1 and horizontal ones Width, 2 * Width and so on, so they do not
                // clash.
                var lineResult = this._rootCanvas.Children.Add(this.BuildAndDecoratePath(
                    Geometry.Parse(string.Format("M{0},0 L{1},{2}", x, x, bottom)),
                    this.BuildSubPathName(ShapeTypeGrid, 1, column)));
            }

            // Inner horizontal lines, drawn from the left edge of the header column across the
            // grid.
            for (int row = 2; row < maxRow; row++)
            {
                int y = row * CellSize;
                int right = maxColumn * CellSize;
                var lineResult = this._rootCanvas.Children.Add(this.BuildAndDecoratePath(
                    Geometry.Parse(string.Format("M0,{0} L{1},{2}", y, right, y)),
                    this.BuildSubPathName(ShapeTypeGrid, row, 1)));
            }
        }

        /// <summary>
        /// Updates the color/brush of a cell based off the sampleInfo
        /// </summary>
        /// <param name="row">row index within start of the canvas</param>
        /// <param name="column">column index with the start of the canvas</param>
        /// <param name="sampleInfo">Info to update cell information</param>
        private void UpdateCell(int row, int column, SampleInfo sampleInfo)
        {
            // Shows the group number with no decimals only for used cells; unused cells show
            // nothing.
            this._htmlCellTextViewElements[row, column].Text = sampleInfo.IsUsed
                                                                   ? sampleInfo.Group.ToString("f0",
                                                                                               CultureInfo.CurrentCulture)
                                                                   : string.Empty;

            // The clone keeps the cell's fill from sharing the brush stored in the colour map.
            this._htmlEllipseViewElements[row, column].Fill = (SolidColorBrush)this._sampleColourMap[sampleInfo.TypeId].Clone();
        }

        private void BuildCell(int row, int column, SampleInfo sampleInfo)
        {
            // Three children per cell, added in this order so they stack: a border as background,
            // the coloured ellipse over it, and the text on top.
            var annotation = new Border
                                 {
                                     Width = LayoutCanvasControl.CellSize,
                                     Height = LayoutCanvasControl.CellSize,
                                     BorderThickness = new Thickness(1)
                                 };

            annotation.BorderBrush = Brushes.Black;
            annotation.Background = Brushes.White;

            annotation.Name = this.BuildSubPathName(LayoutCanvasControl.ShapeTypeCellRectanglContent, row, column);



            // CornerRadius takes top-left, top-right, bottom-right, bottom-left. Only the four
            // outer cells get a radius of 50, matching the rounded outline; row and column are
            // one-based here.
            annotation.CornerRadius = new CornerRadius((row == 1 && column == 1) ? 50 : 0,
                                   (row == 1 && column == this.Layout.LayoutDimensions.Width) ? 50 : 0,
                                   (row == this.Layout.LayoutDimensions.Height && column == this.Layout.LayoutDimensions.Width) ? 50 : 0,
                                   (row == this.Layout.LayoutDimensions.Height && column == 1) ? 50 : 0);
            // Hit testing is off on every cell element so clicks fall through to MainRect.
            annotation.IsHitTestVisible = false;
            var annotationResult = this._rootCanvas.Children.Add(annotation);

            // The centring term is zero because the border is exactly CellSize, so the cell sits
            // at column * 100, row * 100.
            Canvas.SetLeft(annotation, column * LayoutCanvasControl.CellSize + ((LayoutCanvasControl.CellSize - annotation.Width) * 0.5));
            Canvas.SetTop(annotation, row * LayoutCanvasControl.CellSize + ((LayoutCanvasControl.CellSize - annotation.Height) * 0.5));

            // The colour is parsed directly from SampleTypes rather than taken from the brush map.
            // First throws if no sample type matches the cell's TypeId.
            var color = this.Layout.SampleTypes.First(sampleType => sampleType.Id
                == sampleInfo.TypeId).Colour;
            var convertFromString = ColorConverter.ConvertFromString(color);
            var newColor = convertFromString != null ? (Color)convertFromString : Colors.White;

            var fillColor = new SolidColorBrush(newColor);
            var elementName = this.BuildSubPathName(LayoutCanvasControl.ShapeTypeCellLayout, row, column);
            var gridElement = new Ellipse
                                  {
                                      Width = CellSize,
                                      Height = CellSize,
                                      StrokeThickness = 1,
                                      Stroke = Brushes.Black,
                                      IsHitTestVisible = false,
                                      Name = elementName,
                                      Fill = fillColor
                                  };

            var addGridElementResult = this._rootCanvas.Children
                .Add(gridElement);

            Canvas.SetLeft(gridElement, column * LayoutCanvasControl.CellSize + ((LayoutCanvasControl.CellSize - gridElement.Width) * 0.5));
            Canvas.SetTop(gridElement, row * LayoutCanvasControl.CellSize + ((LayoutCanvasControl.CellSize - gridElement.Height) * 0.5));

            var textElement = new TextBlock
                                  {
                                      FontSize = 50,
                                      IsHitTestVisible = false,
                                      Name = this.BuildSubPathName(LayoutCanvasControl.ShapeTypeCellText, row, column),
                                      FontFamily = new FontFamily("Calibri"),
                                      VerticalAlignment = VerticalAlignment.Center,
                                      HorizontalAlignment = HorizontalAlignment.Center,
                                      Foreground = Brushes.Black
                                  };

            // The ContentControl fills the cell, so the centred TextBlock sits in its middle.
            var cell = new ContentControl
                           {
                               IsHitTestVisible = false,
                               Width = LayoutCanvasControl.CellSize,
                               Height = LayoutCanvasControl.CellSize,
                               Content = textElement
                           };

            var cellResult = this._rootCanvas.Children.Add(cell);

            // Unused cells keep an empty text block, which UpdateCell can fill later.
            if (sampleInfo.IsUsed)
            {
                textElement.Text = sampleInfo.Group.ToString("f0",
                                                             CultureInfo.CurrentCulture);
            }

            Canvas.SetLeft(cell, column * LayoutCanvasControl.CellSize);
            Canvas.SetTop(cell, row * LayoutCanvasControl.CellSize);

            // Stored for UpdateCell, which reaches these elements by position instead of by name.
            this._htmlCellTextViewElements[row, column] = textElement;
            this._htmlEllipseViewElements[row, column] = gridElement;
        }

        private Geometry CreateFormattedText(string word, int row, int column, string fontFamily = null, int fontSize = 24)
        {
            if (fontFamily == null)
            {
                fontFamily = "Calibri";
            }

            var typeface = new Typeface(new FontFamily(fontFamily),
                                        FontStyles.Normal, FontWeights.Light, FontStretches.Normal);

            var formattedText = new FormattedText(word,
                                                  CultureInfo.CurrentCulture,
                                                  FlowDirection.LeftToRight,
                                                  typeface, fontSize, Brushes.Black);

            // The geometry is built at the origin and moved afterwards, so its bounds can be
            // measured first.
            Geometry geometry = formattedText.BuildGeometry(new Point(0.0, 0.0));

            // Offsets that centre the glyph bounds within a cell. Bounds 34 wide starting at x 2
            // give (100 - 34) / 2 - 2 = 31, so in column 3 the text spans 333 to 367 around the
            // centre at 350.
            double centerX = (CellSize - geometry.Bounds.Width) / 2.0 - geometry.Bounds.Left;
            double centerY = (CellSize - geometry.Bounds.Height) / 2.0 - geometry.Bounds.Top;

            // Row and column are cell positions, where 0 is the header row or column.
            geometry.Transform = new TranslateTransform((CellSize * column) + centerX, (CellSize * row) + centerY);


            return geometry;
        }

        private string BuildSubPathName(string typeOfPath, int row, int column)
        {
            // Converts the one-based drawing position to the zero-based index, so names match
            // those built directly from an index.
            int p = GetElementIndex(row, column);
            return this.BuildSubPathName(typeOfPath, p);
        }

        private string BuildSubPathName(string typeOfPath, int p)
        {
            // Names have the form PREFIX_index, e.g. TEXT_14.
            return string.Format(@"{0}_{1}", typeOfPath, p);
        }

        /// <summary>
        /// Gets the index in the element based of the element's row and row count
        /// zero based
        /// </summary>
        /// <param name="row">row of the element</param>
        /// <param name="column">column of the element</param>
        /// <returns></returns>
        private int GetElementIndex(int row, int column)
        {
            // Row-major, one-based in and zero-based out: with Width 12, row 2 and column 3 give 1
            // * 12 + 2 = 14.
            int index = (row - 1) * this.Layout.LayoutDimensions.Width + (column - 1);
            return index;
        }

        /// <summary>
        /// Converts the given index representation to a row,column representation based off the current <see cref="Layout">Layout</see> given
        /// </summary>
        /// <param name="index">index to be given based off the current <see cref="Layout">Layout</see></param>
        /// <param name="row">row from the index (zero based)</param>
        /// <param name="column">column from the index (zero based)</param>
        private void ConvertIndexToRowAndColumn(int index, out int row, out int column)
        {
            // Inverse of GetElementIndex, without the one-based shift: with Width 12, index 14
            // gives row 1 and column 2. Width must be positive, since integer division by zero
            // throws.
            row = index / this.Layout.LayoutDimensions.Width;
            column = index - (row * this.Layout.LayoutDimensions.Width);
        }

        /// <summary>
        /// Converts the given path to a path shape based off the parser
        /// </summary>
        /// <param name="path">path to be converted</param>
        /// <param name="shapeMetaData">meta data to be used to signify the shape</param>
        /// <returns></returns>
        private Path BuildAndDecoratePath(Geometry path, string shapeMetaData)
        {
            // Filled and stroked black so header text geometry renders solid, with hit testing off
            // like the other decoration.
            return new Path
            {
                StrokeThickness = 1,
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Data = path,
                IsHitTestVisible = false,
                Name = shapeMetaData,
            };
        }

        /// <summary>
        /// Translates the current mouse point to potential relevant enumerations of StepKind or of a specfic matching cell
        /// </summary>
        /// <param name="mouseClickCanvasPostition">X and Y point from one top left of the canvas</param>
        /// <param name="mouseCanvasPosition">Enumeration of specfic matching mouse position</param>
        /// <param name="matchingCell">Potential cell that hit</param>
        private void TranslateMouseClickCanvasPoint(Point mouseClickCanvasPostition, out StepKind mouseCanvasPosition, out int matchingCell)
        {
            // Defaults for a missing layout: Unset, with no cell.
            mouseCanvasPosition = StepKind.Unset;
            matchingCell = -1;

            if (this.Layout == null)
            {
                return;
            }

            // The boundaries are exclusive, so a point exactly on x = 100 still counts as the
            // header column.
            if (mouseClickCanvasPostition.X > LayoutCanvasControl.CellSize)
            {
                //No headers need to be processed
                if (mouseClickCanvasPostition.Y > CellSize)
                {
                    mouseCanvasPosition = StepKind.First;
                    // Floor gives the drawing row and column, minus one makes them zero-based, and
                    // Math.Min clamps points beyond the last cell onto it. With Width 12 and
                    // Height 8, (351, 249) gives row 1, column 2, index 14, while (351, 950) gives
                    // row min(8, 7) = 7. The checks above keep both values at zero or more.
                    var currentRow = (int)Math.Min(Math.Floor(mouseClickCanvasPostition.Y / CellSize) - 1, this.Layout.LayoutDimensions.Height - 1);
                    var currentColumn = (int)Math.Min(Math.Floor(mouseClickCanvasPostition.X / CellSize) - 1, this.Layout.LayoutDimensions.Width - 1);
                    matchingCell = currentRow * this.Layout.LayoutDimensions.Width + currentColumn;
                }
                //Top boarder for canvas
                else
                {
                    // Header row above the cells, for any X past the header column.
                    mouseCanvasPosition = StepKind.Second;
                }
            }
            else //Left boarder for canvas
            {
                // Header column, including the top-left corner where both headers meet.
                mouseCanvasPosition = StepKind.Third;
            }
        }

        #endregion

        /// <summary>
        /// Names a corner of a cell, or of the rectangle spanning two cells, for dialog placement.
        /// </summary>
        private enum CornerPosition
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3,
        }
    }
}
