/*
 * Draws a plate layout on a WPF canvas as a grid of 100-unit cells, with one header row and one
 * header column, and turns mouse input into events about cell positions. Setting Layout calls
 * UpdateCanvasLayout. It either redraws everything (headers, each cell's border, ellipse and text,
 * the outer rounded rectangle and the grid lines) or, when the size is unchanged and a cache
 * exists, refreshes only the cells whose type or group changed. Mouse input reaches only the
 * transparent outer rectangle. Its handlers feed a ClickGestureDetector, whose callbacks map
 * points to 0-based row-major positions and raise this control's events. Shapes are found again by
 * name, a prefix joined to the position index; each cell's text block and ellipse are also kept in
 * arrays indexed by 1-based row and column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FillSettingsEditorHost;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl.ControlEventArgs;
using NormeRex.Desktop.LayoutEditor.Control.Properties;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns.Logging;
using Path = System.Windows.Shapes.Path;

namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl
{
    public partial class PlateCanvas : DiUserControl
    {
        #region Constant

        /// <summary>
        /// Side of one cell in canvas units. The header row and header column are one cell thick
        /// too, so the wells start at (100, 100).
        /// </summary>
        private const int CellSize = 100;
        /// <summary>
        /// Name prefixes for canvas children. GenerateName joins a prefix to a 0-based lineal index
        /// as "PREFIX_index", and GetShape finds children by that full name.
        /// </summary>
        private const string ShapeTypeHeaders = "HEADERS";
        private const string ShapeTypeGrid = "GRID";
        private const string ShapeTypeCellLayout = "LAYOUT";
        private const string ShapeTypeCellText = "TEXT";
        private const string ShapeTypeCellRectanglContent = "RECT_CONTENT";
        private const string ShapeTypeArrow = "LINE";
        /// <summary>
        /// Name of the outer rounded rectangle. It is the only hit-testable shape, so all mouse
        /// handlers, mouse capture and the plate cursor are attached to it.
        /// </summary>
        private const string MainRect = "MAIN_RECT";

        #endregion

        #region Fields

        private ClickGestureDetector _plateMouseMachine;
        /// <summary>
        /// Layout size of the last full draw, including the header row and column. If a new layout
        /// has different values, a full redraw happens.
        /// </summary>
        private Int32 _currentLayoutWidth = 0;
        private Int32 _currentLayoutHeight = 0;
        /// <summary>
        /// Type and group of each position at the last draw, keyed by 0-based lineal index. Null
        /// forces the next update to redraw everything.
        /// </summary>
        private Dictionary<int, SampleInfo> _oldPositions;
        /// <summary>
        /// Last cell index reported through CanvasMouseMove. It starts at 0, so a first move over
        /// position 0 raises no event.
        /// </summary>
        private Int32 _mouseOverCellIndex = 0;
        /// <summary>
        /// Sized [Height+1, Width+1] so that 1-based row and column index them directly; row 0 and
        /// column 0 stay empty.
        /// </summary>
        private Ellipse[,] _typeEllipseArray;
        private TextBlock[,] _layoutTextBlockArray;
        /// <summary>
        /// Fill brush per sample type id. It is rebuilt from Layout.SampleTypes on every layout
        /// update.
        /// </summary>
        private Dictionary<Int32, SolidColorBrush> _cellBackgroundBrushes;
        private readonly SolidColorBrush _selectedCellBackgroundBrush = Brushes.Blue;

        #endregion
        public PlateCanvas()
        {
            InitializeComponent();
        }

        private ILog Logger
        {
            // Resolved from the container on every access; no instance is kept.
            get { return Container.Resolve<ILog>(); }
        }

        #region DependencyProperties

        #region PlateCursor

        public static readonly DependencyProperty PlateCursorProperty = DependencyProperty.Register(
            "PlateCursor", typeof(Cursor), typeof(PlateCanvas), new PropertyMetadata(null, OnPlateCursorPropertyChanged));

        /// <summary>
        /// A null new value is ignored, so clearing PlateCursor leaves the old cursor on the outer
        /// rectangle. If the rectangle is not drawn yet, StorePlateCursor does nothing and
        /// UpdateCanvasLayout applies the cursor later.
        /// </summary>
        private static void OnPlateCursorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas plateCanvasToUpdate = (PlateCanvas)d;
            if (e.NewValue is Cursor newPlateCursor)
                plateCanvasToUpdate.StorePlateCursor(newPlateCursor);

        }

        public Cursor PlateCursor
        {
            get { return (Cursor)GetValue(PlateCursorProperty); }
            set { SetValue(PlateCursorProperty, value); }
        }

        #endregion

        #region Behavior

        public static readonly DependencyProperty BehaviorProperty = DependencyProperty.Register(
            "Behavior", typeof (ICanvasBehavior), typeof (PlateCanvas), new PropertyMetadata(null, OnBehaviorPropertyChanged));

        /// <summary>
        /// The old behavior is unregistered before the new one registers, so the two are never
        /// attached at the same time.
        /// </summary>
        private static void OnBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var plateCanvas = (PlateCanvas) d;
            var behavior = (ICanvasBehavior) e.NewValue;
            var oldBehavior = (ICanvasBehavior) e.OldValue;
            if (oldBehavior != null)
                oldBehavior.UnRegister();
            if (behavior != null)
                behavior.Register(plateCanvas);
        }

        public ICanvasBehavior Behavior
        {
            get { return (ICanvasBehavior) GetValue(BehaviorProperty); }
            set { SetValue(BehaviorProperty, value); }
        }

        #endregion

        #region Layout Properties
        
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            "Layout", typeof (InnerLayout), typeof (PlateCanvas), new PropertyMetadata(null, OnLayoutPropertyChaged));

        /// <summary>
        /// Only a non-null layout triggers a redraw, so setting null leaves the current drawing in
        /// place. WPF does not call this callback when the same instance is set again, so changes
        /// made inside the current layout object are not drawn by this path.
        /// </summary>
        private static void OnLayoutPropertyChaged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var plateCanvas = (PlateCanvas) dependencyObject;
            if (e.NewValue is InnerLayout)
                plateCanvas.UpdateCanvasLayout();
        }

        public InnerLayout Layout
        {
            get { return (InnerLayout) GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        #endregion

        #endregion

        #region Events

        public event Action<CanvasMouseActionEventArgs> CanvasMouseClickStart;
        private void OnCanvasMouseClickStart(CanvasMouseActionEventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            Action<CanvasMouseActionEventArgs> handler = CanvasMouseClickStart;
            if (handler != null) handler(e);
        }

        public event Action<CanvasMouseActionEventArgs> CanvasMouseDoubleClick;
        private void OnCanvasMouseDoubleClick(CanvasMouseActionEventArgs e)
        {
            Action<CanvasMouseActionEventArgs> handler = CanvasMouseDoubleClick;
            if (handler != null) handler(e);
        }

        public event Action<CanvasMouseActionEventArgs> CanvasMouseUp;
        private void OnCanvasMouseUp(CanvasMouseActionEventArgs e)
        {
            Action<CanvasMouseActionEventArgs> handler = CanvasMouseUp;
            if (handler != null) handler(e);
        }

        public event Action<CanvasMouseMoveEventArgs> CanvasMouseMove;
        private void OnCanvasMouseMove(CanvasMouseMoveEventArgs e)
        {
            Action<CanvasMouseMoveEventArgs> handler = CanvasMouseMove;
            if (handler != null) handler(e);
        }

        #endregion

        #region Behavior Processing

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each template application makes a new detector and wires its four events to the
            // handlers below. The mouse events of the outer rectangle are routed into this
            // detector by AddLayoutMouseEventHandler.
            _plateMouseMachine = new ClickGestureDetector();
            _plateMouseMachine.ClickConfirmed += ClickBehaviourOnMouseClickStart;
            _plateMouseMachine.DoubleClicked += ClickBehaviourOnMouseDoubleClick;
            _plateMouseMachine.MouseMoved += ClickBehaviourOnMouseMove;
            _plateMouseMachine.ClickReleased += ClickBehaviourOnMouseUp;
            // mainCanvas comes from the XAML part of this partial class.
            mainCanvas.Background = Brushes.White;

            if (Layout != null)
            {
                // A layout drawn before the click detector existed has no mouse handlers, so it is
                // drawn again in full.
                _oldPositions = null;
                UpdateCanvasLayout();
            }
        }

        /// <summary>
        /// A release over a header maps to the first well of that row or column, so a drag that
        /// ends on a header still reports a cell. In the top-left corner both coordinates are at
        /// most 100. The first call returns RowHeader, and after X becomes 101 the second call
        /// returns ColHeader, so the event is raised with position -1.
        /// </summary>
        private void ClickBehaviourOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point mousePosition = mouseButtonEventArgs.GetPosition(mainCanvas);

            GetMousePositionInfo(mousePosition, out LocationType actionOn, out Int32 actionOnPosition);
            //checking whether the mouse is over header
            if (actionOn == LocationType.RowHeader)
            {
                mousePosition.X = 101; //setting 1 pixel after end of row header
                GetMousePositionInfo(mousePosition, out actionOn, out actionOnPosition);
            }
            else if (actionOn == LocationType.ColHeader)
            {
                mousePosition.Y = 101; //setting 1 pixel after end of col header
                GetMousePositionInfo(mousePosition, out actionOn, out actionOnPosition);
            }
            
            CanvasMouseActionEventArgs eventArgs = new CanvasMouseActionEventArgs(actionOnPosition);
            OnCanvasMouseUp(eventArgs);
        }

        /// <summary>
        /// Over a header, the point is moved just inside the wells, as in ClickBehaviourOnMouseUp.
        /// The event fires only when the cell changes, and it carries both the new index and the
        /// previous one. Corner positions (-1) are ignored and do not update the stored index.
        /// </summary>
        private void ClickBehaviourOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            Point mousePosition = mouseEventArgs.GetPosition(mainCanvas);

            GetMousePositionInfo(mousePosition, out LocationType movedOn, out Int32 movedOnPosition);
            //checking whether the mouse is over header
            if (movedOn == LocationType.RowHeader)
            {
                mousePosition.X = 101; //setting 1 pixel after end of row header
                GetMousePositionInfo(mousePosition, out movedOn, out movedOnPosition);
            }
            else if (movedOn == LocationType.ColHeader)
            {
                mousePosition.Y = 101; //setting 1 pixel after end of col header
                GetMousePositionInfo(mousePosition, out movedOn, out movedOnPosition);
            }
            if (movedOnPosition != -1)
            {
                if (_mouseOverCellIndex != movedOnPosition)
                {
                    CanvasMouseMoveEventArgs eventArgs = new CanvasMouseMoveEventArgs(movedOnPosition, _mouseOverCellIndex);
                    OnCanvasMouseMove(eventArgs);
                    
                    _mouseOverCellIndex = movedOnPosition;
                }
            }
        }

        /// <summary>
        /// Double clicks on headers or outside the plate raise nothing.
        /// </summary>
        private void ClickBehaviourOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point mousePosition = mouseButtonEventArgs.GetPosition(mainCanvas);

            GetMousePositionInfo(mousePosition, out LocationType actionOn, out Int32 actionOnPosition);

            if (actionOn == LocationType.Position)
            {
                CanvasMouseActionEventArgs eventArgs = new CanvasMouseActionEventArgs(actionOnPosition);
                OnCanvasMouseDoubleClick(eventArgs);
            }
        }

        /// <summary>
        /// Unlike a release, a click start over a header is not moved onto a well and raises no
        /// event.
        /// </summary>
        private void ClickBehaviourOnMouseClickStart(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            //get the mouse position
            Point mousePosition = mouseButtonEventArgs.GetPosition(mainCanvas);

            GetMousePositionInfo(mousePosition, out LocationType actionOn, out Int32 actionOnPosition);

            if (actionOn == LocationType.Position)
            {
                CanvasMouseActionEventArgs eventArgs = new CanvasMouseActionEventArgs(actionOnPosition);
                OnCanvasMouseClickStart(eventArgs);
            }
        }

        /// <summary>
        /// Highlights the ellipse and border named for the given 0-based position; see
        /// ProcessLayoutPosition.
        /// </summary>
        public void SelectSample(Int32 position)
        {
            ProcessLayoutPosition(position, true);
        }

        public void UnSelectSample(Int32 position)
        {
            ProcessLayoutPosition(position, false);
        }

        /// <summary>
        /// Capture goes to the outer rectangle, because its handlers feed the gesture detector.
        /// Moves and the release then reach the detector even after the pointer leaves the plate.
        /// </summary>
        public void CanvasCaptureMouse()
        {
            bool res = GetShape<Path>(MainRect).CaptureMouse();
        }

        public void CanvasReleaseMouse()
        {
            GetShape<Path>(MainRect).ReleaseMouseCapture();
        }

        private void StorePlateCursor(Cursor plateCursor)
        {
            Path mainRect = GetShape<Path>(MainRect);
            if (mainRect != null)
            {
                mainRect.Cursor = plateCursor;
            }
        }

        /// <summary>
        /// Removes only the first child named LINE. After several DrawNewLine calls, each
        /// DeleteLine call removes one line.
        /// </summary>
        public void DeleteLine()
        {
            BackupTarget line = GetShape<BackupTarget>(ShapeTypeArrow);
            if (line != null)
            {
                mainCanvas.Children.Remove(line);
            }
        }

        /// <summary>
        /// Each position becomes the pixel centre of its cell: index * 100 + 50, plus 100 for the
        /// header. Example with width 12: position 14 is row 1, column 2, so the point is X = 350,
        /// Y = 250.
        /// </summary>
        public void DrawNewLine(Int32 startPosition, Int32 endPosition)
        {
            //parsing the startPosition
            GetRowAndColFromPosition(startPosition, out Int32 startPositionRowIndex, out Int32 startPositionColIndex);
            startPositionColIndex = startPositionColIndex * CellSize + CellSize / 2 + CellSize; //CentreOfTheCell + shiftFromTheHeader
            startPositionRowIndex = startPositionRowIndex * CellSize + CellSize / 2 + CellSize;

            //parsing the endPosition
            GetRowAndColFromPosition(endPosition, out Int32 endPositionRowIndex, out Int32 endPositionColIndex);
            endPositionRowIndex = endPositionRowIndex * CellSize + CellSize / 2 + CellSize;
            endPositionColIndex = endPositionColIndex * CellSize + CellSize / 2 + CellSize;

            //drawing the line
            BackupTarget newLine = new BackupTarget
            {
                Stroke = Brushes.Black,
                StrokeThickness = 5,
                X1 = startPositionColIndex,
                Y1 = startPositionRowIndex,
                X2 = endPositionColIndex,
                Y2 = endPositionRowIndex,
                HeadWidth = 24,
                Name = ShapeTypeArrow
            };
            // Added last, so the line is drawn above every cell shape.
            Int32 linesCount = mainCanvas.Children.Add(newLine);
        }

        /// <summary>
        /// Returns, in logical screen units, a rectangle from the outer corners of the lower
        /// position's cell to those of the higher one. Example with width 12: positions 2 and 13
        /// give min column 2 and max column 1. The else branch pairs the bottom-left corner of 13
        /// with the top-right corner of 2; Rect normalises the two points into one rectangle.
        /// </summary>
        public Rect GetSelectedArea (int firstPosition, int secondPosition)
        {
            Logger.Debug(string.Format("Fill Dialog Position algorithm: screen resolution {0}x{1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight));
            Logger.Debug(string.Format("Fill Dialog Position algorithm: layout dimension {0}x{1}", Layout.LayoutDimensions.Width, Layout.LayoutDimensions.Height));
            Logger.Debug(string.Format("Fill Dialog Position algorithm: first position {0}, second position {1}", firstPosition, secondPosition));

            int[] lineCoord = {firstPosition,secondPosition};
            int min = lineCoord.Min ();
            int max = lineCoord.Max ();
            GetRowAndColFromPosition(min, out int minRow, out int minCol);
            GetRowAndColFromPosition(max, out int maxRow, out int maxCol);
            if (minCol< maxCol)
            {
                Point topLeft = GetClosestPoint (min, Corner.TopLeft);
                Point bottomRight = GetClosestPoint (max, Corner.BottomRight);
                return new Rect(topLeft, bottomRight);
            }
            else
            {
                Point bottomLeft =  GetClosestPoint (max, Corner.BottomLeft);
                Point topRight = GetClosestPoint (min, Corner.TopRight);
                return new Rect(bottomLeft, topRight);
            }
        }
        /// <summary>
        /// Row and column are shifted to 1-based because cell names are built from 1-based indexes;
        /// GenerateName with (row+1, col+1) gives back the same lineal position. PointToScreen
        /// returns device pixels and needs the control to be connected to a presentation source, so
        /// this only works while the plate is shown.
        /// </summary>
        private Point GetClosestPoint(int position, Corner corner)
        {
            GetRowAndColFromPosition(position, out Int32 rowIndex, out Int32 colIndex);

            rowIndex = rowIndex + 1;
            colIndex = colIndex + 1;

            string shapeTypeCellRectanglContent = GenerateName(ShapeTypeCellRectanglContent, rowIndex, colIndex);
            Border cell = GetShape<Border>(shapeTypeCellRectanglContent);

            Point point = new Point(0,0);

            switch (corner)
            {
                case Corner.TopLeft:
                    point = ConvertDevicePositionToLogicalPosition(cell.PointToScreen(new Point(0, 0)));
                    break;

                case Corner.TopRight:
                    point = ConvertDevicePositionToLogicalPosition(cell.PointToScreen(new Point(cell.Width, 0)));
                    break;

                case Corner.BottomLeft:
                    point = ConvertDevicePositionToLogicalPosition(cell.PointToScreen(new Point(0, cell.Height)));
                    break;

                case Corner.BottomRight:
                    point = ConvertDevicePositionToLogicalPosition(cell.PointToScreen(new Point(cell.Width, cell.Height)));
                    break;
            }

            return point;
        }

        /// <summary>
        /// Converts device pixels back to device-independent units through DPIHelper, so the
        /// rectangle matches WPF window coordinates on scaled displays.
        /// </summary>
        private Point ConvertDevicePositionToLogicalPosition(Point positionToConvert)
        {
            return new Point
                       {
                           X = DPIHelper.AdjustPixelWidthFromDevice(this, positionToConvert.X),
                           Y = DPIHelper.AdjustPixelHeightFromDevice(this, positionToConvert.Y)
                       };
        }

        #endregion

        #region Control processing
        
        /// <summary>
        /// Layout size here counts the header row and column. Example: a 12x8 layout gives 13x9
        /// cells and a 1300x900 canvas.
        /// </summary>
        private void UpdateCanvasLayout()
        {
            if (Layout == null || mainCanvas == null) return;

            var layoutWidth = Layout.LayoutDimensions.Width + 1; //adding for the header
            var layoutHeight = Layout.LayoutDimensions.Height + 1; //adding for the header

            // Create a mapping colour map for quick access
            CreateSiteTypeMapping();

            // The order matters. Handlers are detached before Clear, because the outer rectangle
            // is found by name on the canvas. _oldPositions is replaced before DrawLayoutPositions
            // adds every key. The handlers are attached only after DrawCellLayout has created the
            // rectangle.
            if (_currentLayoutHeight != layoutHeight || _currentLayoutWidth != layoutWidth || _oldPositions == null)
            {
                //completely new layout - draw all
                _oldPositions = new Dictionary<Int32, SampleInfo>();
                RemoveMouseEventHandlers();
                mainCanvas.Children.Clear();

                mainCanvas.Width = layoutWidth * CellSize;
                mainCanvas.Height = layoutHeight * CellSize;

                DrawHeaders(layoutWidth, layoutHeight);
                DrawLayoutPositions();
                DrawCellLayout(layoutWidth, layoutHeight);
                AddLayoutMouseEventHandler();

                _currentLayoutHeight = layoutHeight;
                _currentLayoutWidth = layoutWidth;
            }
            else
            {
                //just update all position
                SoftUpdateSiteLayout();
            }
            // A full redraw creates a new outer rectangle, so the cursor is applied again.
            if (PlateCursor != null)
                StorePlateCursor(PlateCursor);
        }

        /// <summary>
        /// Throws on a duplicate type id, because Dictionary.Add rejects repeated keys. A colour
        /// string that does not convert to a Color gives White.
        /// </summary>
        private void CreateSiteTypeMapping()
        {
            _cellBackgroundBrushes = new Dictionary<int, SolidColorBrush>();

            foreach (SampleType sampleType in Layout.SampleTypes)
            {
                SampleType local = sampleType;
                _cellBackgroundBrushes.Add(local.Id, 
                                           new SolidColorBrush((System.Windows.Media.ColorConverter.ConvertFromString(Layout.SampleTypes.First(a => a.Id == local.Id).Colour) as Color?) ?? Colors.White));
            }
        }

        /// <summary>
        /// The outer rectangle spans only the wells: it starts at (100, 100) and its size is
        /// (width-1) x (height-1) cells, with 50-unit rounded corners that match the corner cells'
        /// borders. It has a transparent, non-null fill, so its whole area takes hits, not just its
        /// outline.
        /// </summary>
        private void DrawCellLayout(Int32 width, Int32 height)
        {
            Int32 baseCoefficient = 1;
            RectangleGeometry mainRect = new RectangleGeometry
            {
                Rect = new Rect(new Point(baseCoefficient * CellSize, baseCoefficient * CellSize),
                                new Size((width - baseCoefficient) * CellSize, (height - baseCoefficient) * CellSize)),
                RadiusX = 50,
                RadiusY = 50
            };
            Path path = new Path
            {
                Fill = Brushes.Transparent,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                Data = mainRect,
                Name = MainRect            
            };
            Int32 mainRectIndex = mainCanvas.Children.Add(path);

            // Vertical separators at x = 200 through (width-1)*100 run the full canvas height,
            // through the header. Example with width 13: 11 lines between 12 columns.
            for (Int32 i = 2; i < width; i++)
            {
                Int32 shift = i * CellSize;
                Int32 endShift = height * CellSize;

                Int32 childIndex = mainCanvas.Children.Add(CreateVisualizableObject(Geometry.Parse($"M{shift},0 L{shift},{endShift}"),
                                                                                     GenerateName(ShapeTypeGrid, 1, i)));
            }

            // Horizontal separators are built the same way, at y = 200 through (height-1)*100,
            // across the full canvas width.
            for (Int32 j = 2; j < height; j++)
            {
                Int32 shift = j * CellSize;
                Int32 endShift = width * CellSize;
                Int32 childIndex =
                    mainCanvas.Children.Add(CreateVisualizableObject(
                                                 Geometry.Parse($"M0,{shift} L{endShift},{shift}"),
                                                 GenerateName(ShapeTypeGrid, j, 1)));
            }
        }

        /// <summary>
        /// Does nothing before OnApplyTemplate has created the detector; OnApplyTemplate redraws in
        /// that case.
        /// </summary>
        private void AddLayoutMouseEventHandler()
        {
            Path mainRect = GetShape<Path>(MainRect);
            if (mainRect != null)
            {
                if (_plateMouseMachine != null)
                {
                    mainRect.MouseLeftButtonDown += _plateMouseMachine.HandleMouseDown;
                    mainRect.MouseMove += _plateMouseMachine.HandleMouseMove;
                    mainRect.MouseLeftButtonUp += _plateMouseMachine.HandleMouseUp;
                }
            }
        }

        private void RemoveMouseEventHandlers()
        {
            Path mainRect = GetShape<Path>(MainRect);
            if (mainRect != null)
            {
                mainRect.MouseLeftButtonDown -= _plateMouseMachine.HandleMouseDown;
                mainRect.MouseMove -= _plateMouseMachine.HandleMouseMove;
                mainRect.MouseLeftButtonUp -= _plateMouseMachine.HandleMouseUp;
                bool bRes = Mouse.Capture(mainRect);
            }
        }

        /// <summary>
        /// All header texts are merged into one geometry group, so the headers are a single
        /// hit-transparent Path. Columns are numbered 1..Width at row 0. Rows use
        /// PositionHelpers.GetRowStringRepresentation at column 0.
        /// </summary>
        private void DrawHeaders(Int32 width, Int32 height)
        {
            GeometryGroup headerGroup = new GeometryGroup();

            //headers for the columns
            for (Int32 col = 1; col < width; col++)
            {
                Geometry colHeader = CreateTextGeometry(col.ToString(CultureInfo.InvariantCulture), 0, col, "Segoe UI", 30);
                headerGroup.Children.Add(colHeader);
            }
            //headers for the rows
            for (Int32 row = 1; row < height; row++)
            {
                string alphabetRowReference = PositionHelpers.GetRowStringRepresentation(row);
                Geometry rowHeader = CreateTextGeometry(alphabetRowReference.ToString(CultureInfo.InvariantCulture), row, 0, "Segoe UI", 30);
                headerGroup.Children.Add(rowHeader);
            }
            Int32 headerIndex = mainCanvas.Children.Add(CreateVisualizableObject(headerGroup, ShapeTypeHeaders));
        }

        private void DrawLayoutPositions()
        {
            if (Layout == null || mainCanvas == null) return;

            // One extra row and column, so 1-based indexes can be used without shifting.
            _layoutTextBlockArray = new TextBlock[Layout.LayoutDimensions.Height + 1, Layout.LayoutDimensions.Width + 1];
            _typeEllipseArray = new Ellipse[Layout.LayoutDimensions.Height + 1, Layout.LayoutDimensions.Width + 1];

            for (Int32 row = 1; row < Layout.LayoutDimensions.Height + 1; row++)
            {
                for (Int32 col = 1; col < Layout.LayoutDimensions.Width + 1; col++)
                {
                    // Layout.LayoutPositions is indexed by the same 0-based row-major index that
                    // is used for shape names and the cache.
                    Int32 identifier = GetLinealIndex(row, col);
                    var sampleInfo = new SampleInfo(Layout.LayoutPositions[identifier].TypeId, Layout.LayoutPositions[identifier].Group, null);
                    _oldPositions.Add(identifier, sampleInfo);
                    UpdateLayoutAssay(row, col, sampleInfo);
                }
            }
        }
        
        /// <summary>
        /// Compares each position's new type and group with the cached SampleInfo and redraws text
        /// and ellipse fill only for positions that differ. The borders, and so any selection
        /// highlight on them, are left untouched. BeginInit/EndInit batch the changes.
        /// </summary>
        private void SoftUpdateSiteLayout()
        {
            //update the layout only
            mainCanvas.BeginInit();
            for (Int32 row = 1; row < Layout.LayoutDimensions.Height + 1; row++)
            {
                for (Int32 col = 1; col < Layout.LayoutDimensions.Width + 1; col++)
                {
                    //start processing
                    Int32 identifier = GetLinealIndex(row, col);
                    Int32 newGroupId = Layout.LayoutPositions[identifier].Group;
                    var newSampleInfo = new SampleInfo(Layout.LayoutPositions[identifier].TypeId, newGroupId, null);

                    if (_oldPositions[identifier].Equals(newSampleInfo) == false)
                    {
                        _oldPositions[identifier] = newSampleInfo;
                        ShowCellText(row, col, newSampleInfo);
                    }
                    
                }
            }
            mainCanvas.EndInit();
        }

        /// <summary>
        /// On select, the ellipse and border of the position turn blue. On unselect, the ellipse
        /// gets the colour of the type cached in _oldPositions, which is the type at the last
        /// update, and the border goes back to white.
        /// </summary>
        private void ProcessLayoutPosition(Int32 actionOnPosition, Boolean select)
        {
            //constructing layout shape name
            string childLayoutShapeName = GenerateName(ShapeTypeCellLayout, actionOnPosition);
            string childRectContentShapeName = GenerateName(ShapeTypeCellRectanglContent, actionOnPosition);

            Ellipse foundEllipse = GetShape<Ellipse>(childLayoutShapeName);
            if (foundEllipse != null)
            {
                if (select)
                {
                    foundEllipse.Fill = _selectedCellBackgroundBrush;
                }
                else
                {
                    // A cached type id missing from Layout.SampleTypes gets the default colour, as in
                    // a full draw.
                    var color = (System.Windows.Media.ColorConverter.ConvertFromString(Layout.SampleTypes.FirstOrDefault(a => a.Id == _oldPositions[actionOnPosition].TypeId)?.Colour ?? Settings.Default.LayoutDefaultColour) as Color?);
                    foundEllipse.Fill = new SolidColorBrush(color ?? Colors.White);
                }
            }

            Border foundRect = GetShape<Border>(childRectContentShapeName);
            if (foundRect != null)
            {
                foundRect.Background = select ? _selectedCellBackgroundBrush : Brushes.White;
            }
        }

        /// <summary>
        /// Linear search over all canvas children, returning the first element of type T with that
        /// exact name, or null when none matches or the canvas does not exist yet.
        /// </summary>
        private T GetShape<T>(string name) where T: FrameworkElement
        {
            return mainCanvas?.Children.OfType<T>().FirstOrDefault(item => item.Name.Equals(name));
        }

        #endregion

        #region Additional service methodsmethods
        
        /// <summary>
        /// A type id with no entry in the brush map gets the default colour, as in a full draw. The
        /// brush is cloned so that each well can later be recoloured on its own.
        /// </summary>
        private void ShowCellText(Int32 indexRow, Int32 indexCol, SampleInfo info)
        {
            // The arrays are filled only by UpdateLayoutAssay, so this works only after a full
            // draw.
            TextBlock foundTextBlock = _layoutTextBlockArray[indexRow, indexCol];
            // The group number is shown only when IsUsed is true; otherwise the text is cleared.
            foundTextBlock.Text = info.IsUsed ? info.Group.ToString("f0", CultureInfo.CurrentCulture) : string.Empty;

            SolidColorBrush typeBrush;
            Brush backgroundColor = _cellBackgroundBrushes.TryGetValue(info.TypeId, out typeBrush) ? typeBrush.Clone() : new SolidColorBrush((System.Windows.Media.ColorConverter.ConvertFromString(Settings.Default.LayoutDefaultColour) as Color?) ?? Colors.White);
            Ellipse ellipse = _typeEllipseArray[indexRow, indexCol];
            ellipse.Fill = backgroundColor;
        }

        /// <summary>
        /// Builds one well from three children added in z-order: a white border, the type-coloured
        /// ellipse, and a cell-sized content control holding the centred group text. All three are
        /// hit-transparent. The text block and ellipse are stored in the arrays for later soft
        /// updates.
        /// </summary>
        private void UpdateLayoutAssay(Int32 indexRow, Int32 indexCol, SampleInfo info)
        {
            Border border = new Border {Width = CellSize, Height = CellSize, BorderThickness = new Thickness(1)};
            border.BorderBrush = Brushes.Black;
            border.Background = Brushes.White;
            border.Name = GenerateName(ShapeTypeCellRectanglContent, indexRow, indexCol);
            // Only the four corner wells get a 50-unit radius, on their outer corner, to follow
            // the outer rectangle's rounded corners.
            border.CornerRadius = new CornerRadius(indexRow == 1 && indexCol == 1 ? 50 : 0,
                                                   indexRow == 1 && indexCol == Layout.LayoutDimensions.Width ? 50 : 0,
                                                   indexRow == Layout.LayoutDimensions.Height && indexCol == Layout.LayoutDimensions.Width ? 50 : 0,
                                                   indexRow == Layout.LayoutDimensions.Height && indexCol == 1 ? 50 : 0);
            border.IsHitTestVisible = false;
            Int32 borderIndex = mainCanvas.Children.Add(border);

            // The centring offset (CellSize - Width) / 2 is 0 while the border is cell-sized, so
            // the border's top-left is (col*100, row*100).
            Canvas.SetLeft(border, (indexCol * CellSize) + ((CellSize - border.Width) * 0.5));
            Canvas.SetTop(border, (indexRow * CellSize) + ((CellSize - border.Height) * 0.5));

            //find sampleType object
            SampleType sampleTypeObject = Layout.SampleTypes.FirstOrDefault(st => st.Id == info.TypeId);
            // A type id missing from Layout.SampleTypes uses the configured default colour. An
            // unconvertible colour string falls back to White.
            SolidColorBrush backgroundColor = new SolidColorBrush((System.Windows.Media.ColorConverter.ConvertFromString(sampleTypeObject == null ? Settings.Default.LayoutDefaultColour : sampleTypeObject.Colour) as Color?) ?? Colors.White);

            //draw ellipse
            string childLayoutShapeName = GenerateName(ShapeTypeCellLayout, indexRow, indexCol);
            Ellipse sampleTypeShape = new Ellipse
                {
                    Width = CellSize,
                    Height = CellSize,
                    StrokeThickness = 1,
                    Stroke = Brushes.Black,
                    IsHitTestVisible = false,
                    Name = childLayoutShapeName,
                    Fill = backgroundColor               
                };
            Int32 ellipseIndex = mainCanvas.Children.Add(sampleTypeShape);

            Canvas.SetLeft(sampleTypeShape, (indexCol * CellSize) + ((CellSize - sampleTypeShape.Width) * 0.5));
            Canvas.SetTop(sampleTypeShape, (indexRow * CellSize) + ((CellSize - sampleTypeShape.Height) * 0.5));

            //Add group number to layout cell
            TextBlock textBlock = new TextBlock
                {
                    FontSize = 50,
                    IsHitTestVisible = false,
                    Name = GenerateName(ShapeTypeCellText, indexRow, indexCol),
                    FontFamily = new FontFamily("Calibri"),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Foreground = Brushes.Black
                };
            if (info.IsUsed)
            {
                textBlock.Text = info.Group.ToString("f0", CultureInfo.CurrentCulture); 
            }

            ContentControl contentControl = new ContentControl{IsHitTestVisible = false, Width = CellSize, Height = CellSize, Content = textBlock};
            Int32 textBlockIndex = mainCanvas.Children.Add(contentControl);

            Canvas.SetLeft(contentControl, indexCol * CellSize);
            Canvas.SetTop(contentControl, indexRow*CellSize);

            _layoutTextBlockArray[indexRow, indexCol] = textBlock;
            _typeEllipseArray[indexRow, indexCol] = sampleTypeShape;
        }
        
        /// <summary>
        /// Text geometry is built at the origin and then moved so that its ink bounds sit centred
        /// in cell (indexRow, indexCol). Example: bounds width 20, left 2 in column 3 gives
        /// xCoefficient = 40 - 2 = 38 and an X shift of 338, so the glyphs span 340..360 around the
        /// cell centre 350.
        /// </summary>
        private Geometry CreateTextGeometry(string text, int indexRow, int indexCol, string fontFamily = null, int fontSize = 24)
        {
            Typeface typeface = new Typeface(new FontFamily(fontFamily??"Calibri"), FontStyles.Normal, FontWeights.Light, FontStretches.Normal);

            FormattedText headerText = new FormattedText(text,
                                                         CultureInfo.CurrentCulture,
                                                         FlowDirection.LeftToRight, typeface,
                                                         fontSize,
                                                         Brushes.Black);
            Geometry textGeometry = headerText.BuildGeometry(new Point(0, 0));

            //calculating coefficients for placing the center
            Double xCoefficient = ((CellSize - textGeometry.Bounds.Width) / 2) - textGeometry.Bounds.Left;
            Double yCoefficient = ((CellSize - textGeometry.Bounds.Height) / 2) - textGeometry.Bounds.Top;
            textGeometry.Transform = new TranslateTransform((CellSize * indexCol) + xCoefficient, (CellSize * indexRow) + yCoefficient);

            return textGeometry;
        }

        private string GenerateName(string shapeType, Int32 indexRow, Int32 indexCol)
        {
            return GenerateName(shapeType, GetLinealIndex(indexRow, indexCol));
        }

        private string GenerateName(string shapeType, Int32 linealIndex)
        {
            return string.Format("{0}_{1}", shapeType, linealIndex);
        }

        /// <summary>
        /// Converts 1-based row and column to a 0-based row-major index, or returns -1 when Layout
        /// or its dimensions are null. Example with width 12: row 2, column 3 gives 1*12 + 2 = 14.
        /// </summary>
        private Int32 GetLinealIndex(Int32 indexRow, Int32 indexCol)
        {
            Int32? positionProductRow = (indexRow - 1) * Layout?.LayoutDimensions?.Width;
            Int32? positionProduct = (positionProductRow + (indexCol - 1));
            return positionProduct != null ? (int) positionProduct : -1;
        }

        /// <summary>
        /// Inverse of GetLinealIndex, but with 0-based results. Example with width 12: position 14
        /// gives row 1, column 2.
        /// </summary>
        private void GetRowAndColFromPosition(Int32 position, out Int32 row, out Int32 col)
        {
            row = position / Layout.LayoutDimensions.Width;
            col = position - (row * Layout.LayoutDimensions.Width);
        }

        /// <summary>
        /// Black, filled and not hit-testable, used for headers and grid lines so that mouse input
        /// passes through to the outer rectangle.
        /// </summary>
        private Path CreateVisualizableObject(Geometry geometry, string shapeName)
        {
            return new Path
            {
                StrokeThickness = 1,
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Data = geometry,
                IsHitTestVisible = false,
                Name = shapeName
            };
        }

        /// <summary>
        /// Points with X at or below 100 count as the row header, including the top-left corner.
        /// Points with only Y at or below 100 count as the column header. Inside the wells, row and
        /// column are floor((coordinate - 100) / 100), clamped to the last index, so points past
        /// the plate's far edges map to the last row or column. Example with width 12: (350, 240)
        /// gives row 1, column 2, position 14.
        /// </summary>
        private void GetMousePositionInfo(Point mousePosition, out LocationType actionOn, out Int32 actionOnPosition)
        {
            actionOn = LocationType.NotOnPlate;
            actionOnPosition = -1;
            if (Layout == null)
                return;

            //checking whether mouse is in editable zone or in header
            if (mousePosition.X > CellSize)
            {
                if (mousePosition.Y > CellSize)
                {
                    actionOn = LocationType.Position; //editable zone
                    Int32 row = Math.Min((Int32) Math.Floor((mousePosition.Y - CellSize) / CellSize),
                                         Layout.LayoutDimensions.Height - 1);
                    Int32 col = Math.Min((Int32) Math.Floor((mousePosition.X - CellSize) / CellSize),
                                         Layout.LayoutDimensions.Width - 1);
                    //parsing valid action position
                    actionOnPosition = (row * Layout.LayoutDimensions.Width) + col; //defines the position of action
                }
                else actionOn = LocationType.ColHeader; //header zone
            }
            else
                actionOn = LocationType.RowHeader; //header zone
        }

        /// <summary>
        /// Selects which corner of a cell GetClosestPoint converts to screen coordinates.
        /// </summary>
        private enum Corner
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3
        }
        
        #endregion
    }
}
