/*
 * Shows a plate of positions as a WPF 3D scene and lets the user tilt, turn, pan and zoom it. Load
 * gives the layout string to an embedded 2D plate control, and DrawContainer then applies the
 * settings, sizes the plate, places the camera, builds the storyboards, rebuilds the scene and
 * adds the shapes; the 2D control is also painted onto the plate surface as a texture. Setters for
 * data and appearance pass the change to the 2D control and, for most kinds of change, to the 3D
 * shape collection; while BatchMode is set they only mark IsDirty. Camera moves and view switches
 * run as storyboards, and their completion handlers copy the final values back into the scene and
 * camera. Mouse and keyboard handlers turn input into rotation, panning, zooming, hover tips and
 * calls to the static location event handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using NormeRex.Desktop.PlateControl.Animation;
using NormeRex.Desktop.PlateControl.ApplicationConfigReader;
using NormeRex.Desktop.PlateControl.Control3D.Elements;
using NormeRex.Desktop.PlateControl.Enumerations;

using NormeRex.Desktop.PlateControl.PlateControlData;
using NormeRex.Desktop.PlateControl.Text3D;


namespace NormeRex.Desktop.PlateControl.Base
{
    using NormeRex.Desktop.PlateControl.Control3D;
    using Cursor = System.Windows.Input.Cursor;
    using LocationType = NormeRex.Desktop.PlateControl.Enumerations.LocationType;
    using PlateArgs = NormeRex.Desktop.PlateControl.LocationType.PlateArgs;
    using LocationMouseOverEventHandler = NormeRex.Desktop.PlateControl.LocationType.LocationMouseOverEventHandler;
    using LocationMouseButtonEventHandler = NormeRex.Desktop.PlateControl.LocationType.LocationMouseButtonEventHandler;

    /// <summary>
    /// Контрол для 3-d вида планшета.
    /// </summary>
    internal class PlateControlBox3D : Viewport3D, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the configured transform times, zoom factor, position size and hover interval,
        /// which are read during loading and again in several camera moves.
        /// </summary>
        private readonly ApplicationConfigReader.ApplicationConfigReader appreader =
            new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.CurrentCulture);

        /// <summary>
        /// Created anew by InitAnimation on every load; it animates the scene transform through the
        /// name "scene".
        /// </summary>
        private AnimationPlate animationPlate;
        private AnimationCamera animationCamera;
        /// <summary>
        /// Flat rectangle that carries the 2D plate as its texture; SetbasicRect replaces it on
        /// every draw.
        /// </summary>
        internal Rectangle3D basicrect;
        /// <summary>
        /// The 2D plate keeps its own headers off, because the 3D scene draws header tiles and
        /// labels itself.
        /// </summary>
        internal PlateControl2D plateControl2D = new PlateControl2D() { DisplayHeaders = false };

        /// <summary>
        /// The same object is assigned to the viewport's Camera in the constructor, so every change
        /// to this field changes what is displayed.
        /// </summary>
        internal PerspectiveCamera camera = new PerspectiveCamera();
        /// <summary>
        /// Container for everything that tilts, turns and pans with the plate; its RotateX, RotateY
        /// and Offset values drive the view.
        /// </summary>
        internal Scene3D scene = new Scene3D();

        /// <summary>
        /// Last pointer position seen; drags work on the change from it, and text hits and hover
        /// tips are hit-tested at it.
        /// </summary>
        private Point mousestartpos;
        /// <summary>
        /// Large transparent cube placed behind the scene by SetBackground.
        /// </summary>
        private readonly CubePlate backgroundPlate = new CubePlate();
        private readonly Shapes3D shapes3D = new Shapes3D();
        private AnimationShape animationShape = new AnimationShape();
        private Plate basicplate = new Plate();

        /// <summary>
        /// Plate corners in scene coordinates; SetParams sets them from the plate centre and
        /// SetBasicPlate sets them again on each draw.
        /// </summary>
        internal Point3D lefttopcorner;
        internal Point3D leftbottomcorner;
        internal Point3D righttopcorner;
        internal Point3D rightbottomcorner;
        /// <summary>
        /// Centre of the plate at height 0; it moves with the scene offset and is the base point
        /// for the edge vectors in GetVectorsToCamera.
        /// </summary>
        private Point3D platecenter;

        /// <summary>
        /// Plate edge vectors after turning by the current angles; the fields ending in 0 hold the
        /// unturned originals set by SetParams.
        /// </summary>
        private Vector3D botleft_topleft;
        private Vector3D botleft_topleft0;
        private Vector3D botright_botleft;
        private Vector3D botright_botleft0;
        /// <summary>
        /// Vectors from the camera to four points built from the turned edges and the plate centre;
        /// GetVectorsToCamera rebuilds them and CheckAxesRotate compares them with the edges.
        /// </summary>
        private Vector3D lefttopvect;
        private Vector3D leftbottomvect;
        private Vector3D righttopvect;
        private Vector3D rightbottomvect;

        private Matrix3D rotatematrixX;
        private Matrix3D rotatematrixY;

        /// <summary>
        /// Tilt of the scene around the X axis in radians, kept in step with scene.RotateX.
        /// </summary>
        private double angleYZ;
        /// <summary>
        /// Turn of the scene around the vertical axis in radians; the AngleXZ setter keeps it
        /// within -π to π.
        /// </summary>
        private double angleXZ;

        /// <summary>
        /// Plate extent along X and Z in scene units, header strip included.
        /// </summary>
        internal double plateWidth;
        internal double plateLenght;

        /// <summary>
        /// Ten times the camera height change of one zoom step.
        /// </summary>
        private double zoomFactor;

        /// <summary>
        /// Position grid size taken from the plate data; all layout maths and position numbering
        /// use these counts.
        /// </summary>
        private int controlRows;
        private int controlColumns;

        /// <summary>
        /// Holds the header tiles; it stays in the scene even when empty so headers can be switched
        /// on later.
        /// </summary>
        private ModelVisual3D headers = new ModelVisual3D();
        /// <summary>
        /// Countdown of timer ticks for the hover tip currently armed.
        /// </summary>
        private byte tempHoverTextCount = 0;

        /// <summary>
        /// Hover tip timer; its Tick handler is attached only for numeric plates.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Throttles hover hit tests in CheckHoverText; it runs from the first test until the timer
        /// stops.
        /// </summary>
        private readonly Stopwatch watch = new Stopwatch();

        private double scopeWidth; //Отступ сверху и справа

        /// <summary>
        /// Milliseconds for view changes and for zoom or jump animations, both read from the
        /// settings on load.
        /// </summary>
        private int viewTime;
        private int viewTimeZoom;

        /// <summary>
        /// Pixel width one position should take in ViewZoomToDefault; 150 until the settings
        /// replace it.
        /// </summary>
        private int positionSize;
        /// <summary>
        /// While set, a draw in 3D mode that is neither loading nor initial plays the rise
        /// animation; DrawPositions sets it to true again after every draw.
        /// </summary>
        internal bool isFirstAnimated;

        /// <summary>
        /// Light added only for XY charts; PlateControlBox3D_PropertyChanged turns its direction
        /// with the view angle.
        /// </summary>
        private DirectionalLight vectorlight = new DirectionalLight(System.Windows.Media.Colors.White,
            new Vector3D(0, 0, -1));

        /// <summary>
        /// Holds the 3D text labels of the row and column headers.
        /// </summary>
        private readonly ModelVisual3D headersText = new ModelVisual3D();

        private bool displayHeaders;

        private bool isRackStyle;

        /// <summary>
        /// Ticks of the previous press for double-click detection; 0 means no earlier press of the
        /// current button.
        /// </summary>
        private long clickTime;
        /// <summary>
        /// Button whose presses are being timed; a press of another button restarts the timing.
        /// </summary>
        private System.Windows.Input.MouseButton buttonClicked;
        /// <summary>
        /// Button of the last press, which the next press must match to count as a double-click.
        /// </summary>
        private System.Windows.Input.MouseButton doubleMouseButton;

        /// <summary>
        /// Gets one rectangle per position through the shape events, with the value and hover text
        /// when these change.
        /// </summary>
        private Rectangles rectangles = new Rectangles();
        /// <summary>
        /// Shape whose hover tip is shown or waiting to show, or null when the pointer is over no
        /// shape.
        /// </summary>
        private ModelVisualBase previousNumericPlate;
        /// <summary>
        /// Axes and value scale drawn around the plate; hidden in flat mode and for XY or XYZ
        /// charts that are not relative.
        /// </summary>
        private Axes axes = new Axes();

        /// <summary>
        /// Like latestLocation, this field is static, so all instances share the last location
        /// reported to MouseOver.
        /// </summary>
        static int latestId = -1;
        private Color headerColor;

        /// <summary>
        /// Subscribing here subscribes to the 2D plate's event directly; the constructor also
        /// attaches this class's own handler to it.
        /// </summary>
        internal event EventHandler FontSizeRecalcRequired
        {
            add => plateControl2D.FontSizeRecalcRequired += value;
            remove => plateControl2D.FontSizeRecalcRequired -= value;
        }

        /// <summary>
        /// Setting it rebuilds header tiles and labels so rows show numbers or letters; in batch
        /// mode it only marks the control dirty.
        /// </summary>
        internal bool IsRackStyle
        {
            get => isRackStyle;
            set
            {
                isRackStyle = value;
                setIsRackStyle();
            }
        }

        /// <summary>
        /// Views chosen by DrawPositions: ViewState3dLoad while IsLoading, otherwise
        /// ViewState3dInit while IsInitial.
        /// </summary>
        internal ViewState3d ViewState3dInit { get; set; }
        internal ViewState3d ViewState3dLoad { get; set; }

        /// <summary>
        /// The constructor sets it to true and nothing in this class sets it back to false.
        /// </summary>
        internal bool IsLoading { get; set; }
        /// <summary>
        /// PlateControlBox3D_SizeChanged clears it when the control first gets a width or height.
        /// </summary>
        internal bool IsInitial { get; set; }

        /// <summary>
        /// While set, most setters skip their work and only set IsDirty.
        /// </summary>
        internal bool BatchMode { get; set; }
        /// <summary>
        /// Set during batch mode and also by SetPointData and SetPointNum outside it; this class
        /// never clears it.
        /// </summary>
        internal bool IsDirty { get; set; }

        internal bool PointMode
        {
            set => SetPointMode(value);
        }

        internal PointDataType PointData
        {
            set => SetPointData(value);
        }

        internal uint PointNum
        {
            set => SetPointNum(value);
        }

        /// <summary>
        /// Показ относительных графиков.
        /// </summary>
        internal bool RelativeCharts
        {
            // Reads back from the shapes, which SetRelativeCharts keeps true for XY and XYZ data
            // whatever value was set.
            private get => shapes3D.RelativeCharts;
            set => SetRelativeCharts(value);
        }

        public bool DisplayHeaders
        {
            get => displayHeaders;
            set
            {
                displayHeaders = value;
                setDisplayHeaders(value);
                axes.ResetPositionAngle();
            }
        }

        /// <summary>
        /// Read from the shapes; writing goes through SetPosShape, which also updates the 2D plate
        /// and the shape size.
        /// </summary>
        internal PlateControlPosShape PosShape
        {
            private get => shapes3D.PosShape;
            set => SetPosShape(value);
        }

        /// <summary>
        /// Read from the 2D plate; writing goes through SetPosOuterSize.
        /// </summary>
        internal int PosOuterSize
        {
            private get => plateControl2D.PosOuterSize;
            set => SetPosOuterSize(value);
        }

        internal double FontSizeTarget
        {
            set => plateControl2D.FontSizeTarget = value;
        }

        /// <summary>
        /// True after a switch to the flat top view; rotating, panning, jumping to a position or
        /// turning 3D back on clears it.
        /// </summary>
        internal bool IsTopWhole => isTopWhole;

        /// <summary>
        /// Индикатор вида монтажа.
        /// <para>Если True - монтаж вида Сцена, если False - Планшет.</para>
        /// </summary>
        internal bool ProjectionMode
        {
            get => shapes3D.ProjectionMode;
            set
            {
                // Both layers get the flag before the 2D plate recalculates, so the recalculation
                // sees the new mode.
                plateControl2D.ProjectionMode = value;
                shapes3D.ProjectionMode = value;
                plateControl2D.MakeRecalc();
            }
        }

        private bool isTopWhole;
        static LocationType latestLocation;
        /// <summary>
        /// Set while either Ctrl key is down; with the middle button held it turns a drag into
        /// zooming.
        /// </summary>
        private bool CtrlPress { get; set; }

        internal int RowsCount
        {
            set => shapes3D.Rows = value;
        }

        internal int ColumnsCount
        {
            set => shapes3D.Columns = value;
        }

        internal PlateControlDataType PlateControlDataType
        {
            private get => shapes3D.PlateControlDataType;
            set => shapes3D.PlateControlDataType = value;
        }

        internal NumericFormat NumericFormat
        {
            set => shapes3D.NumericFormat = value;
        }

        internal int NumericFormatData
        {
            set => plateControl2D.NumericFormatData = value;
        }

        internal FontFamily FontFamily
        {
            set => plateControl2D.FontFamily = value;
        }

        internal Color DataColour
        {
            set => plateControl2D.DataColour = value;
        }

        internal SelectingMode SelectionMode
        {
            set => plateControl2D.SelectionMode = value;
        }

        /// <summary>
        /// Data range of the shapes; it is copied to the axes after every data change.
        /// </summary>
        private double MaxValue => shapes3D.MaxValue;

        private double MinValue => shapes3D.MinValue;

        internal double Opacity
        {
            get => shapes3D.Opacity;
            set => shapes3D.Opacity = value;
        }

        /// <summary>
        /// Outside batch mode only the shapes change; the 2D plate is not told.
        /// </summary>
        internal bool Outline
        {
            set
            {
                if (!BatchMode)
                    shapes3D.Outline = value;
                else
                    IsDirty = true;
            }
        }

        internal bool ZScale
        {
            set
            {
                if (!BatchMode)
                {
                    axes.ZScale = value;
                }
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Point3D is a struct, so each setter builds a whole new position; changing a component of
        /// the returned copy would not move the camera.
        /// </summary>
        internal double CameraPosX
        {
            get => camera.Position.X;
            set => camera.Position = new Point3D(value, camera.Position.Y, camera.Position.Z);
        }

        internal double CameraPosY
        {
            get => camera.Position.Y;
            set => camera.Position = new Point3D(camera.Position.X, value, camera.Position.Z);
        }

        internal double CameraPosZ
        {
            get => camera.Position.Z;
            set => camera.Position = new Point3D(camera.Position.X, camera.Position.Y, value);
        }

        /// <summary>
        /// Same pattern as the position setters: a whole new Vector3D replaces the look direction.
        /// </summary>
        internal double CameraDirectionX
        {
            get => camera.LookDirection.X;
            set => camera.LookDirection = new Vector3D(value, camera.LookDirection.Y, camera.LookDirection.Z);
        }

        internal double CameraDirectionY
        {
            get => camera.LookDirection.Y;
            set => camera.LookDirection = new Vector3D(camera.LookDirection.X, value, camera.LookDirection.Z);
        }

        internal double CameraDirectionZ
        {
            get => camera.LookDirection.Z;
            set => camera.LookDirection = new Vector3D(camera.LookDirection.X, camera.LookDirection.Y, value);
        }

        /// <summary>
        /// Side of the plate the camera is on, as last chosen by CheckAxesRotate.
        /// </summary>
        internal Positions Cameraposition
        {
            get => axes.Position;
            set => axes.Position = value;
        }

        internal AnglePositions AnglePositions
        {
            get => axes.PositionAngle;
            set => axes.PositionAngle = value;
        }

        private double AngleXZ
        {
            get => angleXZ;
            set
            {
                // Wraps the angle back into the range -π to π. For example, 3.3 becomes 3.3 -
                // 6.283 = -2.983. The wrapped value is also pushed to the shapes so they turn with
                // the scene.
                if (value > Math.PI)
                    angleXZ = value - 2 * Math.PI;
                else if (value < (-Math.PI))
                    angleXZ = 2 * Math.PI + value;
                else
                    angleXZ = value;
                shapes3D.AngleXZ = angleXZ;
            }
        }

        private double AngleYZ
        {
            get => angleYZ;
            set
            {
                // Values outside the open range from -3.0916 to 0.05 are dropped without error.
                // The tilt therefore stops at these limits instead of flipping the plate over.
                if (value < (0.05) && value > (-3.0915926535897933))
                    angleYZ = value;
            }
        }

        /// <summary>
        /// The zoom level is the camera height above the plate, not a scale factor.
        /// </summary>
        private double Zoom => CameraPosY;

        private double ZoomFactor
        {
            get => zoomFactor;
            set
            {
                // Only values from 1 up to, but not including, 100 are accepted. Anything else
                // keeps the previous factor.
                if (value < 100 && value >= 1)
                {
                    zoomFactor = value;
                }
            }
        }

        /// <summary>
        /// Height of the tallest bar in scene units; SetParams makes it the longer plate side.
        /// </summary>
        private double MaxShapeHeight
        {
            get => shapes3D.MaxShapeHeight;
            set => shapes3D.MaxShapeHeight = value;
        }

        /// <summary>
        /// Spacing between position centres; the rectangles and the shapes both get the new value.
        /// </summary>
        private double DistanceShape
        {
            get => shapes3D.DistanceShape;
            set
            {
                rectangles.ControlSize = value;
                shapes3D.DistanceShape = value;
            }
        }

        /// <summary>
        /// Size of one shape in scene units; only the shapes get it, not the rectangles.
        /// </summary>
        public double ControlSize
        {
            set => shapes3D.ControlSize = value;
        }

        private Point3D StartPosition
        {
            set
            {
                rectangles.Startposition = value;
                shapes3D.Startposition = value;
            }
        }

        /// <summary>
        /// Only stored; it colours header tiles built after it is set, not tiles that already
        /// exist.
        /// </summary>
        internal Color HeaderColour
        {
            set => headerColor = value;
        }

        internal Color PlateColour
        {
            set => basicplate.SurfaceColor = value;
        }

        /// <summary>
        /// Интервал между срабатываниями таймера.
        /// </summary>
        private int HoverTextInterval { get; set; }

        /// <summary>
        /// Мышиный курсор для позиции.
        /// </summary>
        internal Cursor PosMouseCursor { get; set; }

        /// <summary>
        /// Shorthands for the data type read back from the shapes.
        /// </summary>
        private bool IsXYList => PlateControlDataType == PlateControlDataType.XYList;
        private bool IsXYZList => PlateControlDataType == PlateControlDataType.XYZList;

        #region INotifyPropertyChanged

        /// <summary>
        /// Raised for all six camera values whenever the viewport's Camera property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged

        #region .ctor

        /// <summary>
        /// Sets defaults and wires mouse, key, size, shape and scene events; nothing is drawn until
        /// Load is called.
        /// </summary>
        public PlateControlBox3D()
        {
            ProjectionMode = true;
            BatchMode = false;
            Opacity = 0.5;
            // Makes the camera field the viewport's camera, which every CameraPos and
            // CameraDirection setter relies on.
            Camera = camera;
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            MouseLeftButtonDown += PlateControlBox3D_MouseLeftButtonDown;
            MouseDown += PlateControlBox3D_MouseDown;
            MouseMove += PlateControlBox3D_MouseMove;
            MouseWheel += PlateControlBox3D_MouseWheel;
            MouseUp += PlateControlBox3D_MouseUp;
            MouseLeave += PlateControlBox3D_MouseLeave;
            KeyUp += PlateControlBox3D_KeyUp;
            KeyDown += PlateControlBox3D_KeyDown;
            SizeChanged += PlateControlBox3D_SizeChanged;
            // Focusable lets the control take focus on a left click, so R, Ctrl and the page keys
            // reach its key handlers.
            Focusable = true;
            Height = 200;
            Width = 200;
           
            // New shapes get a registered name and a rectangle, and value changes update the
            // rectangle.
            shapes3D.NewShapeAppeared += PlateControlBox_NewShapeAppeared;
            shapes3D.ShapeValueChanged += PlateControlBox_ChangeShapeValue;
            plateControl2D.FontSizeRecalcRequired += plateControl2D_FontSizeRecalcRequired;
            // Is3DPlate is set on the PlateControl2D type, so it applies to every 2D plate, not
            // only to this one.
            PlateControl2D.Is3DPlate = true;
            // Starting as if the pointer had just left makes the first mouse move raise MouseOver.
            isMouseLeave = true;
            positionSize = 150;
            isFirstAnimated = true;
            // Scene rotations and offsets are watched so the stored angles, plate centre, axes and
            // XY charts follow every move.
            scene.PropertyChanged += PlateControlBox3D_PropertyChanged;
            ViewState3dInit = ViewState3d.ViewTopWhole;
            IsLoading = true;
        }

        #endregion .ctor

        /// <summary>
        /// The string is loaded into the 2D plate before the scene is built, because DrawContainer
        /// paints that plate onto the plate surface.
        /// </summary>
        public void Load(PlateData plateData, string str)
        {
            plateControl2D.Load(str);
            plateControl2D.DisplayHeaders = false;
            DrawContainer(plateData);
        }

        private void DrawContainer(PlateData plateData)
        {
            // The 2D layer is built in batch mode and then recalculated and redrawn once at the
            // end.
            plateControl2D.BatchMode = true;
            // SetFirstParams stores the data type and grid counts that SetParams needs to size the
            // plate, and InitCamera then needs that size.
            SetFirstParams(plateData);
            SetParams(plateData);
            InitCamera();
            // InitAnimation creates the name scope in which DrawPositions registers the shapes,
            // and the view chosen there may start storyboards.
            InitAnimation();
            DrawTable();
            DrawPositions(plateData);
            // The axes get the value range only after the shapes exist, because the range is read
            // from them.
            SetAxesMaximum(MaxValue);
            SetAxesMinimum(MinValue);
            plateControl2D.BatchMode = false;
            plateControl2D.RecalcFontSize();
            plateControl2D.Redraw();
        }

        private void SetFirstParams(PlateData plateData)
        {
            // Batch mode is switched off while the settings are applied, so each setter takes
            // effect at once instead of only marking the control dirty. The caller's mode is
            // restored at the end.
            bool tempBatchMode = BatchMode;
            BatchMode = false;

            ClipToBounds = false;
            // The data type goes first, because the switch below and the type checks further down
            // read it back from the shapes.
            PlateControlDataType = plateData.PlateControlDataType;
            controlRows = plateData.PositionsDown;
            controlColumns = plateData.PositionsAcross;
            rectangles.Columns = plateData.PositionsAcross;
            ColumnsCount = controlColumns;
            RowsCount = controlRows;
            // The header strip is 3 units wide on both axes; plate size, header tiles and labels
            // all depend on this value.
            scopeWidth = 3;
            switch (PlateControlDataType)
            {
                case PlateControlDataType.XYList:
                    // The cast needs the object to match its data type; a plain PlateData marked
                    // as XYList throws InvalidCastException here.
                    PlateDataXY dataXY = (PlateDataXY)plateData;
                    PointMode = dataXY.PointMode;
                    PointData = dataXY.PointData;
                    PointNum = dataXY.PointNum;
                    RelativeCharts = dataXY.RelativeCharts;
                    break;

                case PlateControlDataType.XYZList:
                    PlateDataXYZ dataXYZ = (PlateDataXYZ)plateData;
                    PointMode = dataXYZ.PointMode;
                    PointData = dataXYZ.PointData;
                    PointNum = dataXYZ.PointNum;
                    RelativeCharts = dataXYZ.RelativeCharts;
                    break;
            }
            PosShape = plateData.PosShape;
            NumericFormat = plateData.NumericFormat;
            NumericFormatData = plateData.NumericFormatData;
            PosOuterSize = plateData.PosOuterSize;
            FontFamily = plateData.FontFamily;
            FontSizeTarget = plateData.FontSizeTarget;
            SelectionMode = plateData.SelectionMode;
            HeaderColour = plateData.HeaderColour;
            Outline = plateData.Outline;
            ZScale = plateData.ZScale;
            PosMouseCursor = plateData.PosMouseCursor;
            basicplate.SurfaceColor = plateData.PlateColour;
            // Numeric plates always use relative scaling, whatever the data says.
            if (PlateControlDataType == PlateControlDataType.Numeric)
                RelativeCharts = true;

            // The view and zoom durations, zoom factor and position size are read once per load
            // from the settings.
            viewTime = appreader.ViewTransformTime;
            viewTimeZoom = appreader.ViewTransformTimeZoom;
            ZoomFactor = appreader.ZoomFactor;
            positionSize = appreader.PositionSize;
            // The hover timer handler is attached only for numeric plates, because hover tips are
            // shown only for them. Each load attaches it again.
            if (PlateControlDataType == PlateControlDataType.Numeric)
            {
                timer.Tick += timer_Tick;
                HoverTextInterval = appreader.HoverTextInterval;
            }
            // Text plates are always shown flat, without a Z scale.
            if (PlateControlDataType == PlateControlDataType.Textual)
            {
                ProjectionMode = false;
                ZScale = false;
            }

            BatchMode = tempBatchMode;
        }

        private void SetParams(PlateData plateData)
        {
            bool tempBatchMode = BatchMode;
            BatchMode = false;
            DistanceShape = 4.02;
            // The plate extent is the position spacing times the count, plus the header strip. For
            // example, 12 columns give 12 × 4.02 + 3 = 51.24.
            plateWidth = (controlColumns) * DistanceShape + scopeWidth;
            plateLenght = (controlRows) * DistanceShape + scopeWidth;
            switch (plateData.PlateControlDataType)
            {
                case PlateControlDataType.Numeric:
                    // Circles fill the full spacing of 4. Other shapes shrink by the outer ring
                    // percentage, so an outer size of 20 gives 4 × 0.8 = 3.2.
                    if (PosShape == PlateControlPosShape.Circle)
                        ControlSize = 4;
                    else
                        ControlSize = 4 * (100 - plateData.PosOuterSize) / 100.0;
                    break;

                case PlateControlDataType.XYList:
                    ControlSize = 4 * (100 - plateData.PosOuterSize) / 100.0;
                    break;

                case PlateControlDataType.XYZList:
                    // XYZ grids use a spacing of exactly 4. The plate extent is worked out again
                    // with it.
                    DistanceShape = 4;
                    ControlSize = 4 * (100 - plateData.PosOuterSize) / 100.0;
                    plateWidth = (controlColumns) * DistanceShape + scopeWidth;
                    plateLenght = (controlRows) * DistanceShape + scopeWidth;
                    break;
            }

            // The tallest bar is as high as the longer plate side, so bar heights scale with the
            // plate size.
            if (plateWidth > plateLenght)
                MaxShapeHeight = plateWidth;
            else
                MaxShapeHeight = plateLenght;

            // Applied here with batch mode off, so header tiles are built at once; DrawTable later
            // clears them and builds them again.
            DisplayHeaders = plateData.DisplayHeaders;

            // Centre of the plate at height 0; for 12 by 8 positions the plate is 51.24 by 35.16
            // and the centre is (25.62, 0, 17.58).
            platecenter = new Point3D(
                plateWidth / 2,
                0,
                plateLenght / 2);

            // The scene turns around the plate centre, and its offsets start at 0.
            scene.CenterX = platecenter.X;
            scene.CenterY = platecenter.Y;
            scene.CenterZ = platecenter.Z;
            scene.OffsetX = 0;
            scene.OffsetY = 0;
            scene.OffsetZ = 0;

            lefttopcorner.X =
                platecenter.X - plateWidth / 2;
            lefttopcorner.Y = platecenter.Y;
            lefttopcorner.Z =
                platecenter.Z - plateLenght / 2;
            rightbottomcorner.X =
                platecenter.X + plateWidth / 2;
            rightbottomcorner.Y = platecenter.Y;
            rightbottomcorner.Z =
                platecenter.Z + plateLenght / 2;
            leftbottomcorner.X =
                platecenter.X - plateWidth / 2;
            leftbottomcorner.Y = platecenter.Y;
            leftbottomcorner.Z = platecenter.Z + plateLenght / 2;
            righttopcorner.X =
                platecenter.X + plateWidth / 2;
            righttopcorner.Y = platecenter.Y;
            righttopcorner.Z = platecenter.Z + plateLenght / 2;
            // Unturned edge vectors from the left-bottom corner; for a 51.24 by 35.16 plate they
            // are (0, 0, -35.16) up to the left-top corner and (51.24, 0, 0) across to the
            // right-bottom corner.
            botleft_topleft0 =
                new Vector3D(lefttopcorner.X - leftbottomcorner.X, lefttopcorner.Y - leftbottomcorner.Y,
                             lefttopcorner.Z - leftbottomcorner.Z);
            botright_botleft0 =
                new Vector3D(rightbottomcorner.X - leftbottomcorner.X, rightbottomcorner.Y - leftbottomcorner.Y,
                             rightbottomcorner.Z - leftbottomcorner.Z);
            BatchMode = tempBatchMode;
        }

        /// <summary>
        /// Инициализация основной наиболее удобной позци камеры.
        /// </summary>
        private void InitCamera()
        {
            // Up on screen is the -Z direction, so the first row, near Z = 3, is drawn at the top.
            camera.UpDirection = new Vector3D(0, 0, -1);
            // The stored tilt and the scene tilt both start at -π/4, a 45° view.
            AngleYZ = (-Math.PI / 4);
            AngleXZ = 0;
            // The field of view is 65°; every height formula in this class uses half of it, 32.5°.
            camera.FieldOfView = 65;
            scene.RotateX = (-Math.PI / 4);
            scene.RotateY = 0;
            // The camera starts above the plate centre in X.
            CameraPosX = platecenter.X;

            // This height fits the longer side into the field of view, plus a margin of 4. For a
            // side of 51.24 that is 25.62 / tan 32.5° + 4 ≈ 44.2.
            if (plateWidth > plateLenght)
                CameraPosY =
                    (plateWidth / 2) / Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 4;
            else
                CameraPosY =
                    (plateLenght / 2) / Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 4;
            // The angle is negative here, so this raises the camera by about 0.71 × half the
            // length to make room for the 45° tilt.
            CameraPosY -= plateLenght / 2 * Math.Sin(AngleYZ);

            // In 3D mode the camera is raised by the bar height, and the scene is shifted so the
            // bars stay in view.
            if (ProjectionMode)
            {
                CameraPosY += MaxShapeHeight;
                scene.OffsetZ += MaxShapeHeight / 2 * Math.Cos(AngleYZ); ;
            }

            CameraPosZ = platecenter.Z + 0.01;
            // The look direction points from the camera to the plate centre at height 0, so X is 0
            // and Y is minus the camera height.
            CameraDirectionX = plateWidth / 2 - CameraPosX;
            CameraDirectionY = platecenter.Y - CameraPosY;
            CameraDirectionZ = plateLenght / 2 - CameraPosZ;
            // Setting 10 first gives a valid fallback. If the configured factor is out of range,
            // it is rejected and 10 stays.
            ZoomFactor = 10;
            ZoomFactor = appreader.ZoomFactor;
            // The axes start on the near side of the plate and facing down, which matches the
            // initial angles of 0 and -π/4.
            Cameraposition = Positions.CenterBottom;
            AnglePositions = AnglePositions.Down;
        }

        private void InitAnimation()
        {
            // Storyboards find their targets by name, so a fresh name scope is set on each build.
            // The FindName checks avoid registering the same name twice, which would throw.
            NameScope.SetNameScope(this, new NameScope());
            if (FindName("scene") == null)
                RegisterName("scene", scene);
            if (FindName("camera") == null)
                RegisterName("camera", camera);
            // The storyboards find their targets through the names registered just above.
            animationPlate = new AnimationPlate(scene, "scene");
            animationCamera = new AnimationCamera(camera, "camera");
            // The completion handlers copy the final animated values into the scene, camera and
            // shapes.
            animationPlate.Completed += AnimationPlateCompleted;
            animationCamera.Completed += AnimationCameraCompleted;
            animationShape.Completed += AnimationShapeCompleted;
        }

        /// <summary>
        /// Builds a light group of five white directional lights from several sides, plus the
        /// turning light for XY charts or two more lights for XYZ charts.
        /// </summary>
        private ModelVisual3D SetLight()
        {
            ModelVisual3D markers = new ModelVisual3D();
            AmbientLight ambientlight = new AmbientLight();
            DirectionalLight dirlight = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(1, -1, -6.7));
            DirectionalLight dirlight2 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(-1, -1, 6.7));
            DirectionalLight dirlight3 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(-1, 1, 6.7));
            DirectionalLight dirlight4 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(1, 1, -6.7));
            DirectionalLight dirlight5 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(0, -1, 0));
            Model3DGroup lights = new Model3DGroup();
            ambientlight.Color = System.Windows.Media.Colors.White;
            // XY charts use a light whose direction turns with the view, so the charts stay lit as
            // they rotate.
            if (PlateControlDataType == PlateControlDataType.XYList)
            {
                lights.Children.Add(vectorlight);
            }
            // XYZ grids get two more lights from the +Y side.
            if (PlateControlDataType == PlateControlDataType.XYZList)
            {
                DirectionalLight dirlight6 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(1, 1, 1));
                DirectionalLight dirlight7 = new DirectionalLight(System.Windows.Media.Colors.White,
                                        new Vector3D(-1, 1, 1));
                lights.Children.Add(dirlight6);
                lights.Children.Add(dirlight7);
            }
            lights.Children.Add(dirlight);
            lights.Children.Add(dirlight2);
            lights.Children.Add(dirlight3);
            lights.Children.Add(dirlight4);
            lights.Children.Add(dirlight5);
            markers.Content = lights;
            return markers;
        }

        /// <summary>
        /// Adds one label per column, numbered from 1, in the strip along the top edge of the
        /// plate.
        /// </summary>
        private void SetHeaderHorizontalText3D()
        {
            HeaderText header;
            System.Windows.Point pt;
            IFormatProvider provider = CultureInfo.CurrentCulture;
            // Labels of one digit shift by a third of the spacing and labels of two digits by a
            // quarter, so both stay roughly centred.
            for (int i = controlColumns, j = 0; j < i; j++)
            {
                header = new HeaderText();
                header.locType = LocationType.ColHeader;
                header.Id = j + 1;
                header.IsNegative = false;
                header.Offset = new Point3D(header.Offset.X, header.Offset.Y, 0.3);
                header.Text = (j + 1).ToString(provider);
                header.FontSize = 2;
                header.Depth = 0.1;
                // Column 3 (j = 2) starts at 3 + 2 × 4.02 + 1.34 = 12.38; column 10 (j = 9) starts
                // at 3 + 36.18 + 1.005 = 40.185.
                if (j < 9)
                    pt = new System.Windows.Point(scopeWidth + j * DistanceShape + DistanceShape / 3, 0);
                else
                    pt = new System.Windows.Point(scopeWidth + j * DistanceShape + DistanceShape / 4, 0);
                header.Origin = pt;
                headersText.Children.Add(header);
            }
        }

        /// <summary>
        /// Row labels run A to Z, then AA to AZ, BA and so on, so row 27 is "AA". Rack style uses
        /// plain row numbers instead.
        /// </summary>
        private void SetHeaderVerticalText3D()
        {
            HeaderText header;
            System.Windows.Point pt;
            char symbol = '\0';
            char symbol2 = 'A';
            string symbol_res = null;
            for (int i = controlRows, j = 0; j < i; j++)
            {
                header = new HeaderText();
                header.locType = LocationType.RowHeader;
                header.Id = j + 1;
                header.IsNegative = false;
                // Each label sits a quarter spacing into its row; row 2 (j = 1) is at 3 + 4.02 +
                // 1.005 = 8.025.
                header.Offset = new Point3D(header.Offset.X, header.Offset.Y, scopeWidth + j * DistanceShape + DistanceShape / 4);
                if (symbol != 0)
                {
                    if (IsRackStyle)
                    {
                        symbol_res = (j + 1).ToString(CultureInfo.InvariantCulture);
                        pt = new System.Windows.Point(1, 0);
                    }
                    else
                    {
                        symbol_res = (symbol) + symbol2.ToString(CultureInfo.CurrentCulture);
                        pt = new System.Windows.Point(0.2, 0);
                    }
                }
                else
                {
                    if (IsRackStyle)
                    {
                        symbol_res = (j + 1).ToString(CultureInfo.InvariantCulture);
                        pt = new System.Windows.Point(1, 0);
                    }
                    else
                    {
                        symbol_res = (symbol2).ToString(CultureInfo.CurrentCulture);
                        pt = new System.Windows.Point(0.5, 0);
                    }
                }
                header.Text = symbol_res.ToString(CultureInfo.CurrentCulture);
                header.FontSize = 1.4;
                header.Depth = 0.1;
                header.Origin = pt;
                headersText.Children.Add(header);
                // After Z the second letter goes back to A and the first letter moves on. The
                // first letter starts as empty.
                if (symbol2 == 'Z')
                {
                    if (symbol == 0)
                        symbol = 'A';
                    else
                        symbol++;
                    symbol2 = 'A';
                }
                else
                {
                    symbol2++;
                }
            }
        }

        /// <summary>
        /// Sizes the slab to the plate area past the header strip; it is 0.2 thick from Y = -0.05
        /// to 0.15, so the textured rectangle at Y = 0.15 lies on its top face.
        /// </summary>
        private void SetBasicPlate()
        {
            basicplate.FirstPointX = (scopeWidth - 0.01);
            basicplate.FirstPointY = -0.05;
            basicplate.FirstPointZ = (scopeWidth);
            basicplate.Height = 0.2;
            basicplate.Width = (plateWidth - scopeWidth);
            basicplate.Length = (plateLenght - scopeWidth);
            leftbottomcorner = new Point3D(0, 0, plateLenght);
            lefttopcorner = new Point3D(0, 0, 0);
            rightbottomcorner = new Point3D(plateWidth, 0, 0);
            righttopcorner = new Point3D(plateWidth,
                0, plateLenght);
        }
        /// <summary>
        /// Adds the corner tile where the row and column strips meet, a 3 by 3 square with Id 0 and
        /// type RowCol.
        /// </summary>
        private void SetZeroHeader()
        {
            Header header = new Header();
            header.Height = 0.2;
            header.FirstPointX = 0;
            header.FirstPointY = -0.05;
            header.FirstPointZ = 0;
            header.Length = scopeWidth;
            header.Width = scopeWidth;
            header.SurfaceColor = headerColor;
            header.LocType = LocationType.RowCol;
            headers.Children.Add(header);
            header.Id = 0;
        }

        /// <summary>
        /// Builds the corner tile, one tile per row down the left strip and one per column along
        /// the top strip; Ids start at 1, so a click on a tile reports the row or column number.
        /// </summary>
        private void SetHeaders()
        {
            SetZeroHeader();
            int i = controlRows;
            int j = controlColumns;
            int k = 0;
            Header header;
            for (; k < i; k++)
            {
                // Row k + 1 spans Z from 3 + k × spacing for one spacing; for k = 2 that is 11.04
                // to 15.06.
                header = new Header
                {
                    Height = 0.2,
                    FirstPointX = 0,
                    FirstPointY = -0.05,
                    FirstPointZ = (scopeWidth + k * DistanceShape),
                    Length = DistanceShape,
                    Width = scopeWidth,
                    SurfaceColor = headerColor,
                    Id = (uint)(k + 1),
                    LocType = LocationType.RowHeader
                };
                headers.Children.Add(header);
            }
            k = 0;
            for (; k < j; k++)
            {
                header = new Header
                {
                    Height = 0.2,
                    FirstPointX = scopeWidth + (k) * DistanceShape,
                    FirstPointY = -0.05,
                    FirstPointZ = 0,
                    Length = scopeWidth,
                    Width = DistanceShape,
                    SurfaceColor = headerColor,
                    Id = (uint)(k + 1),
                    LocType = LocationType.ColHeader
                };
                headers.Children.Add(header);
            }
        }

        /// <summary>
        /// The axes span the whole plate, header strip included, and are as tall as the tallest
        /// bar.
        /// </summary>
        private void SetAxes()
        {
            axes.FirstPointX = 0;
            axes.FirstPointY = 0;
            axes.FirstPointZ = 0;
            axes.Width = (plateWidth);
            axes.Length = (plateLenght);
            axes.ScopeWidth = scopeWidth;
            axes.Height = MaxShapeHeight;
            axes.Position = Positions.CenterBottom;
        }

        private void SetBackground()
        {
            // The transparent cube, 2000 units on each side, is centred on the origin and encloses
            // the whole plate scene.
            double size = 2000;
            backgroundPlate.FirstPointX = -(size / 2);
            backgroundPlate.FirstPointY = -(size / 2);
            backgroundPlate.FirstPointZ = -(size / 2);
            backgroundPlate.Height = size;
            backgroundPlate.Width = size;
            backgroundPlate.Length = size;
            backgroundPlate.SurfaceColor = System.Windows.Media.Colors.Transparent;
            // The cube is added to the viewport itself, not to the scene, so it does not turn or
            // move with the plate.
            Children.Add(backgroundPlate);
        }

        /// <summary>
        /// Grows every shape from 0 to its full height. For numeric bars that is the maximum height
        /// times the value scale.
        /// </summary>
        private void FirstAnimation()
        {
            if (ProjectionMode)
            {
                try
                {
                    // Asking for the state of a storyboard that was never begun on this element
                    // throws InvalidOperationException. That exception is ignored because there is
                    // nothing to stop.
                    if (animationShape.GetCurrentState(this)
                        == System.Windows.Media.Animation.ClockState.Active)
                    {
                        animationShape.Stop(this);
                    }
                }
                catch (InvalidOperationException)
                {
                }
                // The storyboard is rebuilt from the current shapes on every call.
                animationShape.Children.Clear();
                // viewTime is only a default; each shape below sets the duration again from the
                // settings.
                animationShape.OneDuration = viewTime;

                for (int i = 0; i < shapes3D.Children.Count; i++)
                {
                    ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                    // Shapes are matched by exact type name, so a subclass of these types would be
                    // skipped.
                    if (model.GetType().Name == "NumericPlate")
                    {
                        NumericPlate npt = (NumericPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        animationShape.DoubleFrom = 0;
                        animationShape.DoubleTo = npt.MaxShapeHeight * npt.Scale;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYPlate")
                    {
                        XYPlate npt = (XYPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        animationShape.DoubleFrom = 0;
                        animationShape.DoubleTo = 1;
                        // XY charts also turn from their present Y rotation back to 0 while they
                        // grow.
                        animationShape.AngleYFrom = npt.RotateY;
                        animationShape.AngleYTo = 0;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYZPlate")
                    {
                        XYZPlate npt = (XYZPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        animationShape.DoubleFrom = 0;
                        animationShape.DoubleTo = 1;
                        animationShape.AddAnimationShape(npt);
                    }
                }

                // Begin with true makes the storyboard controllable, which Stop and
                // GetCurrentState on this element need later.
                animationShape.Begin(this, true);
            }
        }

        /// <summary>
        /// The type of the first shape decides the cast for the whole list, so all shapes are
        /// expected to be of one kind.
        /// </summary>
        private void RegisterNames()
        {
            IFormatProvider provider = CultureInfo.CurrentCulture;
            // With no shapes nothing is registered.
            if (shapes3D.Children.Count > 0)
            {
                if (shapes3D.Children[0] is NumericPlate)
                {
                    for (int i = 0; i < shapes3D.Children.Count; i++)
                    {
                        NumericPlate npt = (NumericPlate)shapes3D.Children[i];
                        // Each shape is registered as its type name followed by its Id, for
                        // example "NumericPlate5". The shape animation targets shapes by these
                        // names.
                        string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                        // FindName guards against a second registration, because RegisterName
                        // throws when the name is already in the scope.
                        if (FindName(plateName) == null)
                            RegisterName(plateName, npt);
                    }
                }
                else if (shapes3D.Children[0] is XYPlate)
                {
                    for (int i = 0; i < shapes3D.Children.Count; i++)
                    {
                        XYPlate npt = (XYPlate)shapes3D.Children[i];
                        string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                        if (FindName(plateName) == null)
                            RegisterName(plateName, npt);
                    }
                }
                else if (shapes3D.Children[0] is XYZPlate)
                {
                    for (int i = 0; i < shapes3D.Children.Count; i++)
                    {
                        XYZPlate npt = (XYZPlate)shapes3D.Children[i];
                        string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                        if (FindName(plateName) == null)
                            RegisterName(plateName, npt);
                    }
                }
            }
        }

        /// <summary>
        /// Registers one newly added shape under its type name and Id, as RegisterNames does; other
        /// types and an empty shape list are skipped.
        /// </summary>
        private void registerOneName(object obj)
        {
            IFormatProvider provider = CultureInfo.CurrentCulture;
            if (shapes3D.Children.Count > 0)
            {
                if (obj.GetType().Name == "NumericPlate")
                {

                    NumericPlate npt = (NumericPlate)obj;
                    string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                    if (FindName(plateName) == null)
                        RegisterName(plateName, npt);
                }
                else if (obj.GetType().Name == "XYPlate")
                {
                    XYPlate npt = (XYPlate)obj;
                    string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                    if (FindName(plateName) == null)
                        RegisterName(plateName, npt);
                }
                else if (obj.GetType().Name == "XYZPlate")
                {
                    XYZPlate npt = (XYZPlate)obj;
                    string plateName = npt.GetType().Name + npt.Id.ToString(provider);
                    if (FindName(plateName) == null)
                        RegisterName(plateName, npt);
                }
            }
        }

        /// <summary>
        /// The shapes get the current view angle before drawing, so they start turned the same way
        /// as the scene.
        /// </summary>
        private void SetShapes3D(PlateData plateData)
        {
            shapes3D.AngleXZ = AngleXZ;
            shapes3D.DrawShapes(plateData);
        }

        /// <summary>
        /// Replaces the textured rectangle, sizing it to the plate area past the header strip and
        /// setting the 2D plate as its texture.
        /// </summary>
        private void SetbasicRect()
        {
            basicrect = new Rectangle3D();
            basicrect.IsBackMaterial = false;
            basicrect.FirstPointY = 0.15;
            // The middle of the plate area past the strip; for a 51.24 wide plate, 3 + 48.24 / 2 =
            // 27.12.
            basicrect.FirstPointX = scopeWidth + (plateWidth - scopeWidth) / 2;
            basicrect.FirstPointZ = plateLenght;
            // Height and width match the slab, so the texture covers exactly the positions.
            basicrect.Height = (plateLenght - scopeWidth);
            basicrect.Width = (plateWidth - scopeWidth);
            basicrect.RotateX = -90;
            plateControl2D.DisplayHeaders = false;
            // The 2D plate is redrawn before it becomes the texture, with its own headers off.
            plateControl2D.Redraw();
            // In 3D mode the XY and XYZ lists on the texture are switched off and the raised
            // shapes show the data; in flat mode the lists are switched on.
            if (ProjectionMode)
                plateControl2D.setXyXyzListsVisibility(false);
            else
                plateControl2D.setXyXyzListsVisibility(true);
            // The 2D plate control is drawn as the texture of a flat rectangle lying on the plate,
            // turned -90° about X.
            basicrect.VisualBackground = plateControl2D;
            scene.Children.Add(basicrect);
        }

        private void DrawPositions(PlateData plateData)
        {
            SetShapes3D(plateData);
            scene.Children.Add(shapes3D);
            // Names are registered after the shapes are added to the scene, because the animations
            // started next look them up by name.
            RegisterNames();
            // The view is chosen in this order: the loading view first, then the initial view, and
            // otherwise the rise animation or the flat top view.
            if (IsLoading)
                setView(ViewState3dLoad);
            else if (IsInitial)
                setView(ViewState3dInit);
            else
            {
                if (ProjectionMode && isFirstAnimated)
                    FirstAnimation();
                if (!ProjectionMode)
                    ViewTopWholeFast();
            }
            isFirstAnimated = true;
        }

        /// <summary>
        /// Text plates always get the flat top view, whatever state is asked for; the animation
        /// state plays the rise only in 3D mode with isFirstAnimated set, and a state not in the
        /// switch leaves the view unchanged.
        /// </summary>
        private void setView(ViewState3d viewState3d)
        {
            if (PlateControlDataType == PlateControlDataType.Textual)
                ViewTopWholeFast();
            else
            {
                switch (viewState3d)
                {
                    case ViewState3d.ViewTopWhole:
                        ViewTopWholeFast();
                        break;

                    case ViewState3d.ViewObliqueProjectionOff:
                        ViewObliqueProjectionOff();
                        break;

                    case ViewState3d.ViewObliqueProjectionAnimation:
                        if (ProjectionMode && isFirstAnimated)
                            FirstAnimation();
                        break;
                }
            }
        }

        private void DrawTable()
        {
            // The whole scene is rebuilt from empty, so a repeated load does not keep stale
            // elements.
            scene.Children.Clear();
            // The viewport's own children go too, which removes the old background cube and scene.
            Children.Clear();
            headersText.Children.Clear();
            headers.Children.Clear();
            SetBasicPlate();
            // Positions start just past the header strip on both axes.
            StartPosition = new Point3D(scopeWidth, 0, scopeWidth);
            scene.Children.Add(axes);
            SetBackground();
            scene.Children.Add(basicplate);
            SetbasicRect();
            // The header container is added even when empty, so setDisplayHeaders can fill it
            // later without changing the scene.
            scene.Children.Add(headers);
            if (DisplayHeaders)
            {
                SetHeaders();
                SetHeaderHorizontalText3D();
                SetHeaderVerticalText3D();
            }
            // Labels get their own container, added after the tiles whether headers show or not.
            scene.Children.Add(headersText);
            SetAxes();
            // XY and XYZ charts show axes only when they are relative and in 3D mode. Other types
            // show axes only in 3D mode.
            if ((PlateControlDataType == PlateControlDataType.XYZList || PlateControlDataType == PlateControlDataType.XYList))
            {
                if (!RelativeCharts || !ProjectionMode)
                    axes.IsHidden = true;
            }
            else
            {
                if (!ProjectionMode)
                    axes.IsHidden = true;
            }
            // The rectangles are added after the axes are set up and before the scene joins the
            // viewport.
            scene.Children.Add(rectangles);
            // The scene joins the viewport only once it holds the plate, headers and axes.
            Children.Add(scene);
            // The lights are added last. Their set depends on the data type.
            scene.Children.Add(SetLight());
        }

        /// <summary>
        /// Adds a rectangle for a position that has no value yet.
        /// </summary>
        private void NewRectangle(uint id)
        {
            rectangles.AddRectangle(id);
        }

        /// <summary>
        /// Gives a position's value and hover text to its rectangle.
        /// </summary>
        private void NewRectangle(uint id, double value, string hoverText)
        {
            rectangles.AddRectangle(id, value, hoverText);
        }

        /// <summary>
        /// Установка цвета внешнего кольца.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="newOuterColour">Цвет.</param>
        public void SetOuterColour(int iPosition, Color newOuterColour)
        {
            // Only the 2D plate has an outer ring colour; the shapes are not changed. The cast
            // turns a negative position into a large number, so -1 becomes 4294967295.
            if (!BatchMode)
            {
                plateControl2D.SetOuterColour((uint)iPosition, newOuterColour);
                // Each 2D change in 3D mode is followed by switching the XY and XYZ lists off, the
                // state SetbasicRect sets for 3D mode.
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Установка внутреннего цвета.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="newInnerColour">Цвет.</param>
        public void SetInnerColour(int iPosition, Color newInnerColour)
        {
            // The inner colour reaches both the 2D plate and the shapes, so bars change colour
            // too.
            if (!BatchMode)
            {
                plateControl2D.SetInnerColour((uint)iPosition, newInnerColour);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetInnerColour((uint)iPosition, newInnerColour);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Установка цвета данных позиции.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="newPosDataColour">Цвет.</param>
        public void SetPosDataColour(int iPosition, Color newPosDataColour)
        {
            if (!BatchMode)
            {
                // Transparent means no specific colour, so the default data colour is used
                // instead.
                if (newPosDataColour != System.Windows.Media.Colors.Transparent)
                    plateControl2D.SetPosDataColour((uint)iPosition, newPosDataColour);
                else
                    plateControl2D.SetPosDataColour((uint)iPosition, plateControl2D.DataColour);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Установка текста всплывающей подсказки позиции.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="newHoverText">Текст подсказки.</param>
        public void SetPosHoverText(int iPosition, string newHoverText)
        {
            if (!BatchMode)
            {
                plateControl2D.SetPosHoverText((uint)iPosition, newHoverText);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                // The shapes take the position as an int, while the 2D plate gets it cast to uint.
                shapes3D.SetPosHoverText(iPosition, newHoverText);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Вычеркнуть позицию.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="isCrossed"><c>true</c>, если вычеркнуть.</param>
        public void SetPosIsCrossed(int iPosition, bool isCrossed)
        {
            // Only the 2D texture shows the cross; the shapes are not told.
            if (!BatchMode)
            {
                plateControl2D.SetPosIsCrossed((uint)iPosition, isCrossed);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Флаг над позицией.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="isFlagged"><c>true</c>, если вывесить флаг.</param>
        public void SetPosIsFlagged(int iPosition, bool isFlagged)
        {
            // Only the 2D texture shows the flag; the shapes are not told.
            if (!BatchMode)
            {
                plateControl2D.SetPosIsFlagged((uint)iPosition, isFlagged);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Выделить позицию.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="isHighlighted"><c>true</c>, если выделить.</param>
        public void SetPosIsHighlighted(int iPosition, bool isHighlighted)
        {
            // Only the 2D texture shows the highlight; the shapes are not told.
            if (!BatchMode)
            {
                plateControl2D.SetPosIsHighlighted((uint)iPosition, isHighlighted);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Выбрать позицию.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="isSelected"><c>true</c>, если выбрать.</param>
        public void SetPosIsSelected(int iPosition, bool isSelected)
        {
            // Only the 2D texture shows the selection; the shapes are not told.
            if (!BatchMode)
            {
                plateControl2D.SetPosIsSelected((uint)iPosition, isSelected);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Мигание позиции.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="isFlashing"><c>true</c>, если мигание активно.</param>
        public void SetPosIsFlashing(int iPosition, bool isFlashing)
        {
            if (!BatchMode)
            {
                // The flashing change is drawn in batch mode, and the font sizes are recalculated
                // once afterwards.
                plateControl2D.BatchMode = true;
                plateControl2D.SetPosIsFlashing((uint)iPosition, isFlashing);
                plateControl2D.Redraw();
                plateControl2D.BatchMode = false;
                plateControl2D.RecalcFontSize();
                shapes3D.SetPosIsFlashing(iPosition, isFlashing);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Вычеркнуть точку.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="num">Номер точки.</param>
        /// <param name="isCrossed"><c>true</c>, если вычеркнуть.</param>
        public void SetPointIsCrossed(int iPosition, int num, bool isCrossed)
        {
            // Point marks reach both the 2D plate and the matching point of the shape, as do the
            // flag, highlight and selection calls below.
            if (!BatchMode)
            {
                plateControl2D.SetPointIsCrossed((uint)iPosition, num, isCrossed);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointIsCrossed(iPosition, num, isCrossed);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Флаг над точкой.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="num">Номер точки.</param>
        /// <param name="isFlagged"><c>true</c>, если вывесить флаг.</param>
        public void SetPointIsFlagged(int iPosition, int num, bool isFlagged)
        {
            if (!BatchMode)
            {
                plateControl2D.SetPointIsFlagged((uint)iPosition, num, isFlagged);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointIsFlagged(iPosition, num, isFlagged);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Выделить точку.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="num">Номер точки.</param>
        /// <param name="isHighlighted"><c>true</c>, если выделить.</param>
        public void SetPointIsHighlighted(int iPosition, int num, bool isHighlighted)
        {
            if (!BatchMode)
            {
                plateControl2D.SetPointIsHighlighted((uint)iPosition, num, isHighlighted);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointIsHighlighted(iPosition, num, isHighlighted);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Выбрать точку.
        /// </summary>
        /// <param name="iPosition">Номер позиции.</param>
        /// <param name="num">Номер точки.</param>
        /// <param name="isSelected"><c>true</c>, если выбрать.</param>
        public void SetPointIsSelected(int iPosition, int num, bool isSelected)
        {
            if (!BatchMode)
            {
                plateControl2D.SetPointIsSelected((uint)iPosition, num, isSelected);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointIsSelected(iPosition, num, isSelected);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Lower camera bounds: five plate sizes to the negative side in X and Z, and 0 in Y; for a
        /// 51.24 by 35.16 plate that is (-256.2, 0, -175.8).
        /// </summary>
        internal Point3D GetMinCameraPosition()
        {
            return new Point3D
            {
                X = -1 * plateWidth * 5,
                Y = 0,
                Z = -1 * plateLenght * 5
            };
        }

        internal Point3D GetMaxCameraPosition()
        {
            Point3D point3d = new Point3D();
            // The upper X and Z bounds mirror the lower ones: five plate sizes to the positive
            // side.
            point3d.X = plateWidth * 5;
            // The maximum height grows with how square the plate is. For 12 by 8 positions, the
            // plate is 51.24 by 35.16. Half the width over tan 32.5° is about 40.2, and the factor
            // is 3 + 5 × 0.686 ≈ 6.43, giving about 259.
            point3d.Y = Math.Max(plateWidth, plateLenght) / 2 /
                Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) *
                (3 + 5 * Math.Min(plateWidth / plateLenght, plateLenght / plateWidth));
            // A plate with no rows and no columns gives 0/0 here. NaN is then replaced by 0.
            if (point3d.Y.Equals(Double.NaN))
                point3d.Y = 0;
            point3d.Z = plateLenght * 5;
            return point3d;
        }

        /// <summary>
        /// Fixed bounds of -100 to 100 for each look direction component, whatever the plate size.
        /// </summary>
        internal Vector3D GetMinCameraDirection()
        {
            return new Vector3D(-100, -100, -100);
        }

        internal Vector3D GetMaxCameraDirection()
        {
            return new Vector3D(100, 100, 100);
        }

        /// <summary>
        /// In batch mode the change is only marked dirty, and the stored flag is still set by the
        /// property.
        /// </summary>
        private void setDisplayHeaders(bool value)
        {
            if (!BatchMode)
            {
                displayHeaders = value;
                axes.DisplayHeaders = value;
                if (value)
                {
                    SetHeaderHorizontalText3D();
                    SetHeaderVerticalText3D();
                    SetHeaders();
                }
                else
                {
                    // Switching headers off empties both containers; they stay in the scene for
                    // later use.
                    headersText.Children.Clear();
                    headers.Children.Clear();
                }
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Keeps the shape size in step with the shape type and outer ring size, with the same
        /// rules as used when loading.
        /// </summary>
        private void setShapeSize()
        {
            switch (PlateControlDataType)
            {
                case PlateControlDataType.Numeric:
                    if (PosShape == PlateControlPosShape.Circle)
                        ControlSize = 4;
                    else
                        ControlSize = 4 * (100 - PosOuterSize) / 100.0;
                    break;

                case PlateControlDataType.XYList:
                    ControlSize = 4 * (100 - PosOuterSize) / 100.0;
                    break;

                case PlateControlDataType.XYZList:
                    // XYZ data forces the spacing back to 4, as SetParams does, before the size is
                    // worked out.
                    DistanceShape = 4;
                    ControlSize = 4 * (100 - PosOuterSize) / 100.0;
                    break;
            }
        }

        /// <summary>
        /// The 2D plate takes the new shape and is laid out before its fonts are recalculated; then
        /// the shapes and their size follow.
        /// </summary>
        private void SetPosShape(PlateControlPosShape value)
        {
            if (!BatchMode)
            {
                plateControl2D.PosShape = value;
                plateControl2D.UpdateLayout();
                plateControl2D.RecalcFontSize();
                shapes3D.PosShape = value;
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                setShapeSize();
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Point mode changes what is shown, so the 2D plate is redrawn, the axes get the new range
        /// and the rise animation plays again.
        /// </summary>
        private void SetPointMode(bool value)
        {
            if (!BatchMode)
            {
                plateControl2D.PointMode = value;
                plateControl2D.UpdateLayout();
                plateControl2D.RecalcFontSize();
                plateControl2D.Redraw();
                shapes3D.PointMode = value;
                SetAxesMaximum(MaxValue);
                SetAxesMinimum(MinValue);
                FirstAnimation();
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Both layers get the new point data and the axes their new range; IsDirty is set even
        /// outside batch mode.
        /// </summary>
        private void SetPointData(PointDataType value)
        {
            if (!BatchMode)
            {
                plateControl2D.PointData = value;
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.PointData = value;
                SetAxesMaximum(MaxValue);
                SetAxesMinimum(MinValue);
                IsDirty = true;
            }
            else
                IsDirty = true;
        }

        private void SetPointNum(uint value)
        {
            if (!BatchMode)
            {
                // The 2D layer counts points one higher than the 3D shapes.
                plateControl2D.PointNum = value + 1;
                plateControl2D.RecalcFontSize();
                shapes3D.PointNum = value;
                FirstAnimation();
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                IsDirty = true;
            }
            else
                IsDirty = true;
        }

        private void SetRelativeCharts(bool value)
        {
            if (!BatchMode)
            {
                plateControl2D.RelativeCharts = value;
                if (ProjectionMode)
                {
                    plateControl2D.setXyXyzListsVisibility(false);
                }
                // XY and XYZ shapes are always relative in 3D, whatever value is passed. Only the
                // 2D layer takes the value as given.
                if (IsXYList || IsXYZList)
                {
                    shapes3D.RelativeCharts = true;
                    SetAxesMaximum(MaxValue);
                    SetAxesMinimum(MinValue);
                    CheckAxesAngle();
                    CheckAxesRotate();
                }
                else
                {
                    // For numeric and other types, the axes show in 3D mode only while charts are
                    // relative.
                    if (ProjectionMode)
                    {
                        if (!value)
                        {
                            axes.IsHidden = true;
                        }
                        else
                        {
                            axes.IsHidden = false;
                            CheckAxesAngle();
                            CheckAxesRotate();
                        }
                    }
                    shapes3D.RelativeCharts = value;
                    SetAxesMaximum(MaxValue);
                    SetAxesMinimum(MinValue);
                    FirstAnimation();
                }
                if (!ProjectionMode)
                    plateControl2D.MakeRecalc();
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// The outer size changes only the 2D plate and then the shape size worked out from it.
        /// </summary>
        private void SetPosOuterSize(int value)
        {
            if (!BatchMode)
            {
                plateControl2D.PosOuterSize = value;
                setShapeSize();
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Rebuilds all header tiles and labels, because the row label style changes.
        /// </summary>
        private void setIsRackStyle()
        {
            if (!BatchMode)
            {
                headersText.Children.Clear();
                headers.Children.Clear();
                SetHeaderHorizontalText3D();
                SetHeaderVerticalText3D();
                SetHeaders();
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Writes a value into the 2D plate and the shape, then gives the axes the new range.
        /// </summary>
        internal void SetPointNumeric(uint uPosition, double dData)
        {
            if ((uPosition < 1) && (uPosition > Height * Width))
                throw new ArgumentOutOfRangeException("uPosition");

            if (!BatchMode)
            {
                plateControl2D.SetPointNumeric(uPosition, dData);
                if (!ProjectionMode)
                    plateControl2D.MakeRecalc();
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointNumeric(uPosition, dData);
                SetAxesMaximum(MaxValue);
                SetAxesMinimum(MinValue);
            }
            else
                IsDirty = true;
        }

        internal void AddPointXY(uint uPosition, double dX, double dY)
        {
            if ((uPosition < 1) && (uPosition > Height * Width))
                throw new ArgumentOutOfRangeException("uPosition");
            if (!BatchMode)
            {
                plateControl2D.AddPointXY(uPosition, dX, dY);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                plateControl2D.RecalcFontSize();
                plateControl2D.MakeRecalc();
                shapes3D.AddPointXY(uPosition, dX, dY);
                SetAxesMaximum(MaxValue);
                SetAxesMinimum(MinValue);
                // New points change the shape contents, so the shapes are reordered by their
                // distance from the camera.
                ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
                if (!ProjectionMode)
                    plateControl2D.MakeRecalc();
            }
            else
            {
                // In batch mode the point is still stored in the 2D layer, using its own batch
                // mode, so no data is lost before the redraw.
                bool temp2DBatchMode = plateControl2D.BatchMode;
                plateControl2D.BatchMode = true;
                plateControl2D.AddPointXY(uPosition, dX, dY);
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                plateControl2D.BatchMode = temp2DBatchMode;
                IsDirty = true;
            }
        }

        /// <summary>
        /// As with the other point setters, the 2D plate and shape get the value first and then the
        /// axes get the new range.
        /// </summary>
        internal void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            if ((uPosition < 1) && (uPosition > Height * Width))
                throw new ArgumentOutOfRangeException("uPosition");
            if (!BatchMode)
            {
                plateControl2D.SetPointXYZ(uPosition, uX, uY, dZ);
                plateControl2D.RecalcFontSize();
                if (ProjectionMode)
                    plateControl2D.setXyXyzListsVisibility(false);
                shapes3D.SetPointXYZ(uPosition, uX, uY, dZ);
                SetAxesMaximum(MaxValue);
                SetAxesMinimum(MinValue);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Text data goes only to the 2D plate; the shapes are not told.
        /// </summary>
        internal void SetPointString(uint uPosition, string sData)
        {
            if (!BatchMode)
            {
                plateControl2D.SetPointString(uPosition, sData);
                plateControl2D.RecalcFontSize();
                // Text plates always show the 2D lists.
                plateControl2D.setXyXyzListsVisibility(true);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Handlers for location events assigned from outside; being static, each one is shared by
        /// every instance of this control.
        /// </summary>
        internal static LocationMouseOverEventHandler _mouseOver;
        internal static LocationMouseButtonEventHandler _mouseButtonDown;
        internal static LocationMouseButtonEventHandler _mouseButtonUp;
        internal static LocationMouseButtonEventHandler _mouseButtonDoubleClick;
        internal static LocationMouseButtonEventHandler _mouseButtonClick;

        internal void ViewZoomIn()
        {
            // One zoom step is a tenth of the zoom factor, so a factor of 10 moves the camera by 1
            // unit. When less than one step of height remains, the step shrinks to the remaining
            // height so the camera never reaches 0 or goes below it.
            double tempfactor = ZoomFactor / 10;
            bool flagtemp;
            if (Zoom - (zoomFactor / 10) >= (zoomFactor / 10))
            {
                if (animationCamera.PositionCameraTo.Y - (zoomFactor / 10) < zoomFactor / 10 &&
                    animationCamera.PositionCameraTo.Y > 0)
                {
                    tempfactor = animationCamera.PositionCameraTo.Y;
                    flagtemp = true;
                }
                else if (animationCamera.PositionCameraTo.Y - (zoomFactor / 10) >= zoomFactor / 10)
                    flagtemp = true;
                else
                    flagtemp = false;
            }
            else if (Zoom - (zoomFactor / 10) < zoomFactor / 10 && Zoom > 0)
            {
                tempfactor = Zoom;
                flagtemp = true;
            }
            else
                flagtemp = false;
            // No zoom-in is started once the pending target is already at or below the plate.
            if (animationCamera.PositionCameraTo.Y <= 0)
                flagtemp = false;
            if (flagtemp)
            {
                CheckHoverText();
                // While a zoom animation is running, the new target is built from the pending
                // target, not from the current position. Fast wheel turns therefore add up instead
                // of restarting from a midway point.
                if (isAnimationZoom)
                {
                    animationCamera.Stop(this);
                    animationCamera.PositionCameraTo = new Point3D(
                        camera.Position.X,
                        animationCamera.PositionCameraTo.Y - tempfactor, camera.Position.Z);
                    animationCamera.DirectionCameraTo = new Vector3D(
                        camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z);
                }
                else
                {
                    animationCamera.PositionCameraTo = new Point3D(
                        camera.Position.X,
                        Zoom - tempfactor, camera.Position.Z);
                    animationCamera.DirectionCameraTo = new Vector3D(
                        camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z);
                }
                animationCamera.Duration = new System.Windows.Duration(
                    TimeSpan.FromMilliseconds(viewTimeZoom));
                // The camera storyboard is prepared from the new target and begun as controllable,
                // so the next step can stop it.
                animationCamera.Zoom();
                animationCamera.Begin(this, true);
                isAnimationZoom = true;
            }
        }

        internal void ViewZoomOut()
        {
            double tempfactor = ZoomFactor / 10;
            bool flagtemp;
            // Zooming out is capped at the maximum camera height. The last step is cut to the
            // remaining distance.
            if (Zoom + (zoomFactor / 10) < GetMaxCameraPosition().Y)
            {
                if (animationCamera.PositionCameraTo.Y + (zoomFactor / 10) > GetMaxCameraPosition().Y &&
                    animationCamera.PositionCameraTo.Y < GetMaxCameraPosition().Y)
                {
                    tempfactor = GetMaxCameraPosition().Y - animationCamera.PositionCameraTo.Y;
                    flagtemp = true;
                }
                else if (animationCamera.PositionCameraTo.Y + (zoomFactor / 10) <= GetMaxCameraPosition().Y)
                    flagtemp = true;
                else
                    flagtemp = false;
            }
            else if (Zoom + (zoomFactor / 10) > GetMaxCameraPosition().Y && Zoom < GetMaxCameraPosition().Y)
            {
                tempfactor = GetMaxCameraPosition().Y - Zoom;
                flagtemp = true;
            }
            else
                flagtemp = false;
            // A pending target already at or above the ceiling blocks any further step out.
            if (animationCamera.PositionCameraTo.Y >= GetMaxCameraPosition().Y)
                flagtemp = false;
            if (flagtemp)
            {
                CheckHoverText();
                // As with zooming in, a running zoom builds on its pending target, so quick steps
                // add up.
                if (isAnimationZoom)
                {
                    animationCamera.Stop(this);
                    animationCamera.PositionCameraTo = new Point3D(
                        camera.Position.X,
                        animationCamera.PositionCameraTo.Y + tempfactor,
                        camera.Position.Z);
                    animationCamera.DirectionCameraTo = new Vector3D(
                        camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z);
                }
                else
                {
                    animationCamera.PositionCameraTo = new Point3D(
                        camera.Position.X, Zoom + tempfactor, camera.Position.Z);
                    animationCamera.DirectionCameraTo = new Vector3D(
                        camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z);
                }
                animationCamera.Duration = new System.Windows.Duration(
                    TimeSpan.FromMilliseconds(viewTimeZoom));
                animationCamera.Zoom();
                animationCamera.Begin(this, true);
                isAnimationZoom = true;
            }
        }

        /// <summary>
        /// Animates the shapes from their current height or factor up to full size, and turns XY
        /// charts toward the current view angle.
        /// </summary>
        private void ShapeUp()
        {
            if (ProjectionMode)
            {
                try
                {
                    if (animationShape.GetCurrentState(this)
                        == System.Windows.Media.Animation.ClockState.Active)
                        animationShape.Stop(this);
                }
                catch (InvalidOperationException)
                {
                }
                animationShape.Children.Clear();
                animationShape.OneDuration = viewTime;
                for (int i = 0; i < shapes3D.Children.Count; i++)
                {
                    ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                    if (model.GetType().Name == "NumericPlate")
                    {
                        NumericPlate npt = (NumericPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        // Bars rise from their present height, not from 0 as in FirstAnimation, so
                        // a bar cut short by another view switch continues from where it stopped.
                        animationShape.DoubleFrom = npt.Height;
                        animationShape.DoubleTo = npt.MaxShapeHeight * npt.Scale;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYPlate")
                    {
                        XYPlate npt = (XYPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        animationShape.DoubleFrom = npt.Factor;
                        animationShape.DoubleTo = 1;
                        animationShape.AngleYFrom = 0;
                        // The target is the scene turn in degrees with the sign flipped; a RotateY
                        // of π/2 gives -90.
                        animationShape.AngleYTo = -(scene.RotateY / Math.PI) * 180;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYZPlate")
                    {
                        XYZPlate npt = (XYZPlate)model;
                        animationShape.OneDuration = appreader.ViewTransformTime;
                        animationShape.DoubleFrom = npt.Factor;
                        animationShape.DoubleTo = 1;
                        animationShape.AddAnimationShape(npt);
                    }
                }
                animationShape.Begin(this, true);
            }
        }
        /// <summary>
        /// Перейти в наклонный вид 3D камеры.
        /// </summary>
        internal void ViewOblique()
        {
            // Turns the 3D shapes back on first, so the camera height below can include the bar
            // height.
            ViewProjectionOn();
            animationPlate.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(viewTime));
            animationCamera.Duration = animationPlate.Duration;
            // The plate animates back to the 45° tilt with no sideways offset.
            animationPlate.RotateXTo = (-Math.PI / 4);
            animationPlate.OffsetXTo = 0;
            double tempy;
            if (plateWidth > plateLenght)
                tempy = (plateWidth / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            else
                tempy = (plateLenght / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            // The sine of -π/4 is negative, so this raises the camera for the 45° tilt.
            tempy -= plateLenght / 2 * Math.Sin(-Math.PI / 4);
            if (ProjectionMode)
            {
                tempy += MaxShapeHeight;
                animationPlate.OffsetZTo = MaxShapeHeight / 2 * Math.Cos(-Math.PI / 4);
            }
            else
                animationPlate.OffsetZTo = 0;
            // The camera sits above the plate centre looking straight down with a -0.01 tilt in Z;
            // the margin here is 2, half of the 4 used by InitCamera.
            animationCamera.PositionCameraTo = new Point3D(plateWidth / 2,
                tempy, plateLenght / 2 + 0.01);
            animationCamera.DirectionCameraTo = new Vector3D(0, -tempy, -0.01);

            animationPlate.MovePlate();
            animationCamera.Zoom();
            animationPlate.Begin(this, true);
            animationCamera.Begin(this, true);
            // XY charts turn to face angle 0, the turn AnimationPlateCompleted leaves the scene
            // at.
            TryRotateXYShapes(animationCamera.Duration, 0);
            if (ProjectionMode)
            {
                if (PlateControlDataType == PlateControlDataType.XYList || PlateControlDataType == PlateControlDataType.XYZList)
                {
                    if (RelativeCharts)
                        axes.IsHidden = false;
                }
                else
                    axes.IsHidden = false;
            }
        }
        
        /// <summary>
        /// Sets the scene and camera to the same oblique view as ViewOblique, at once and without
        /// animation.
        /// </summary>
        private void ViewObliqueFast()
        {
            scene.RotateX = -Math.PI / 4;
            scene.OffsetX = 0;
            double tempy;
            if (plateWidth > plateLenght)
                tempy = (plateWidth / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            else
                tempy = (plateLenght / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            tempy -= plateLenght / 2 * Math.Sin(-Math.PI / 4);
            if (ProjectionMode)
            {
                tempy += MaxShapeHeight;
                scene.OffsetZ = MaxShapeHeight / 2 * Math.Cos(-Math.PI / 4);
            }
            else
            {
                scene.OffsetZ = 0;
            }
            camera.Position = new Point3D(plateWidth / 2, tempy, plateLenght / 2 + 0.01);
            camera.LookDirection = new Vector3D(0, -tempy, -0.01);
        }

        /// <summary>
        /// Only acts in 3D mode. The shapes are animated from their current size down to zero, and
        /// the axes are hidden.
        /// </summary>
        internal void ViewProjectionOff()
        {
            if (ProjectionMode)
            {
                // ProjectionMode is cleared first, so when the shapes reach zero
                // AnimationShapeCompleted takes the flat branch and switches the lists on.
                ProjectionMode = false;
                try
                {
                    if (animationShape.GetCurrentState(this)
                        == System.Windows.Media.Animation.ClockState.Active)
                        animationShape.Stop(this);
                }
                catch (InvalidOperationException)
                {
                }
                if (animationShape.GetCurrentState(this) == System.Windows.Media.Animation.ClockState.Active)
                    animationShape.Stop(this);
                animationShape.Children.Clear();
                animationShape.OneDuration = viewTime;
                for (int i = 0; i < shapes3D.Children.Count; i++)
                {
                    ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                    if (model.GetType().Name == "NumericPlate")
                    {
                        NumericPlate npt = (NumericPlate)model;
                        animationShape.DoubleFrom = npt.Height;
                        animationShape.DoubleTo = 0;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYPlate")
                    {
                        XYPlate npt = (XYPlate)model;
                        animationShape.DoubleFrom = npt.Factor;
                        animationShape.DoubleTo = 0;
                        animationShape.AngleYFrom = npt.RotateY;
                        animationShape.AngleYTo = 0;
                        animationShape.AddAnimationShape(npt);
                    }
                    else if (model.GetType().Name == "XYZPlate")
                    {
                        XYZPlate npt = (XYZPlate)model;
                        animationShape.DoubleFrom = npt.Factor;
                        animationShape.DoubleTo = 0;
                        animationShape.AddAnimationShape(npt);
                    }
                }
                axes.IsHidden = true;
                // HoldEnd keeps the shapes at zero height after the flattening animation until the
                // completion handler runs.
                animationShape.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
                animationShape.Begin(this, true);
                // The shapes are sorted again by their distance from the current camera.
                ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
            }
        }

        internal void ViewProjectionOn()
        {
            if (!ProjectionMode)
            {
                // Shapes are sorted for the current camera before they rise, and the 2D lists are
                // switched off.
                ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
                plateControl2D.setXyXyzListsVisibility(false);
                animationShape.Children.Clear();
                animationShape.OneDuration = viewTime;
                // ProjectionMode must be set before ShapeUp, because ShapeUp does nothing outside
                // 3D mode.
                ProjectionMode = true;
                // Coming from the flat top view, the camera first animates back to the oblique
                // view, and then the shapes rise.
                if (isTopWhole)
                    ViewOblique();
                isTopWhole = false;
                ShapeUp();
                if (ProjectionMode)
                {
                    if (PlateControlDataType == PlateControlDataType.XYList || PlateControlDataType == PlateControlDataType.XYZList)
                    {
                        if (RelativeCharts)
                            axes.IsHidden = false;
                    }
                    else
                        axes.IsHidden = false;
                }
            }
        }

        /// <summary>
        /// Animates to the flat top view: the shapes flatten, running camera and plate animations
        /// stop, and the camera rises until the whole plate fits.
        /// </summary>
        internal void ViewTopWhole()
        {
            ViewProjectionOff();
            try
            {
                if (animationCamera.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationCamera.Stop(this);
                if (animationPlate.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationPlate.Stop(this);
            }
            catch (InvalidOperationException)
            {
            }
            isTopWhole = true;
            animationPlate.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(viewTime));
            animationCamera.Duration = animationPlate.Duration;
            // The top view has no tilt and no sideways offset.
            animationPlate.RotateXTo = 0;
            animationPlate.OffsetXTo = 0;
            double tempy;
            // Without headers only the area past the strip has to fit, so the camera can sit
            // lower.
            if (plateWidth > plateLenght)
            {
                if (DisplayHeaders)
                    tempy = (plateWidth / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
                else
                    tempy = ((plateWidth - scopeWidth) / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            }
            else
            {
                if (DisplayHeaders)
                    tempy = (plateLenght / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
                else
                    tempy = ((plateLenght - scopeWidth) / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            }
            // Raises the camera in steps of 0.5 until the plate fits both the pixel height and the
            // pixel width of the control.
            while (!CheckLenght(tempy))
                tempy += 0.5;
            // Without headers the camera is centred on the area past the strip; for a 51.24 by
            // 35.16 plate that is X = 3 + 24.12 = 27.12 and Z = 3 + 16.08 + 0.01 = 19.09.
            if (DisplayHeaders)
                animationCamera.PositionCameraTo = new Point3D(plateWidth / 2,
                    tempy, plateLenght / 2 + 0.01);
            else
                animationCamera.PositionCameraTo = new Point3D(scopeWidth + (plateWidth - scopeWidth) / 2,
                    tempy, scopeWidth + (plateLenght - scopeWidth) / 2 + 0.01);
            animationCamera.DirectionCameraTo = new Vector3D(0, -tempy, -0.01);
            // The plate is not shifted in Z in the top view.
            animationPlate.OffsetZTo = 0;
            animationPlate.MovePlate();
            animationCamera.Zoom();
            animationPlate.Begin(this, true);
            animationCamera.Begin(this, true);
        }

        /// <summary>
        /// Jumps to the flat top view without animation by setting the scene and camera directly.
        /// </summary>
        internal void ViewTopWholeFast()
        {
            // ViewObliqueProjectionOff flattens the shapes at once and places the oblique camera;
            // the lines below then replace that placement with the top view.
            ViewObliqueProjectionOff();
            plateControl2D.setXyXyzListsVisibility(true);
            axes.IsHidden = true;
            isTopWhole = true;
            scene.RotateX = 0;
            scene.OffsetX = 0;
            scene.OffsetZ = 0;
            double tempy;
            if (plateWidth > plateLenght)
            {
                if (DisplayHeaders)
                    tempy = (plateWidth / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
                else
                    tempy = ((plateWidth - scopeWidth) / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
            }
            else
            {
                if (DisplayHeaders)
                    tempy = (plateLenght / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;
                else
                    tempy = ((plateLenght - scopeWidth) / 2) /
                              Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 2;

            }
            while (!CheckLenght(tempy))
                tempy += 0.5;
            if (DisplayHeaders)
                camera.Position = new Point3D(plateWidth / 2,
                    tempy, plateLenght / 2 + 0.01);
            else
                camera.Position = new Point3D(scopeWidth + (plateWidth - scopeWidth) / 2,
                    tempy, scopeWidth + (plateLenght - scopeWidth) / 2 + 0.01);
            // Only the direction counts: (0, -10, -0.01) points nearly straight down, whatever the
            // camera height.
            camera.LookDirection = new Vector3D(0, -10, -0.01);
        }

        internal void ViewZoomToDefault(int iPosition)
        {
            isTopWhole = false;
            ViewProjectionOff();
            try
            {
                if (animationCamera.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationCamera.Stop(this);
                if (animationPlate.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationPlate.Stop(this);
            }
            catch (InvalidOperationException)
            {
            }
            double positionSizePart;
            double beginPosition;
            // startPos is an offset from the plate centre; moving the plate by it brings the
            // chosen position under the camera, which stays over the plate centre.
            Point3D startPos = GetCoordinateFromPosition(iPosition);
            // The visible width is chosen so one position takes positionSize pixels. With a width
            // of 600 and a size of 150, this is 4.02 × 4 = 16.08 units, which puts the camera at
            // about 12.6.
            if (DisplayHeaders)
                positionSizePart = DistanceShape * ActualWidth / positionSize;
            else
                positionSizePart = DistanceShape * ActualWidth / positionSize;
            // beginPosition is the camera height at which that visible width fills the horizontal
            // field of view.
            beginPosition = positionSizePart / 2
                              / Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
            if (DisplayHeaders)
                animationCamera.PositionCameraTo = new Point3D(plateWidth / 2,
                    beginPosition, plateLenght / 2 + 0.01);
            else
                animationCamera.PositionCameraTo = new Point3D(plateWidth / 2,
                    beginPosition, plateLenght / 2 + 0.01);
            animationCamera.DirectionCameraTo = new Vector3D(0, -beginPosition, -0.01);

            // Jumps use the zoom duration rather than the general view duration.
            animationPlate.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(viewTimeZoom));
            animationCamera.Duration = animationPlate.Duration;

            // Position 0 re-centres the plate. Positions past the last one start no animation.
            if (iPosition <= controlColumns * controlRows && iPosition > 0)
            {
                animationPlate.RotateXTo = 0;
                animationPlate.OffsetXTo = 0 + startPos.X;
                animationPlate.OffsetZTo = 0 + startPos.Z;
                animationPlate.MovePlate();
                animationCamera.Zoom();
                animationCamera.Begin(this, true);
                animationPlate.Begin(this, true);
            }
            else if (iPosition == 0)
            {
                animationPlate.RotateXTo = 0;
                animationPlate.OffsetXTo = 0;
                animationPlate.OffsetZTo = 0;
                animationPlate.MovePlate();
                animationCamera.Zoom();
                animationCamera.Begin(this, true);
                animationPlate.Begin(this, true);
            }
        }

        /// <summary>
        /// Brings the chosen position under the camera and lowers the camera until one position
        /// spacing fills the control.
        /// </summary>
        internal void ViewShiftToPosition(int iPosition)
        {
            isTopWhole = false;
            ViewProjectionOff();
            try
            {
                if (animationCamera.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationCamera.Stop(this);
                if (animationPlate.GetCurrentState(this)
                    == System.Windows.Media.Animation.ClockState.Active)
                    animationPlate.Stop(this);
            }
            catch (InvalidOperationException)
            {
            }
            double beginPosition;
            double tempy;
            Point3D startPos = GetCoordinateFromPosition(iPosition);
            beginPosition = 1;
            if (plateWidth > plateLenght)
                tempy = (plateWidth / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 4;
            else
                tempy = (plateLenght / 2) /
                          Math.Tan((camera.FieldOfView / 2) * Math.PI / 180) + 4;
            // tempy only sets the look direction below; its size does not matter, since the
            // direction is nearly straight down either way.
            tempy -= plateLenght / 2 * Math.Sin(AngleYZ);
            // Starts from height 1 and climbs in steps of 0.1 until one position fills the view.
            while (!CheckLenghtPos(beginPosition))
                beginPosition += 0.1;
            animationCamera.PositionCameraTo = new Point3D(plateWidth / 2,
                beginPosition, plateLenght / 2 + 0.01);
            animationCamera.DirectionCameraTo = new Vector3D(0, -tempy, -0.01);
            // Positions past the last one start no animation.
            if (!(iPosition > controlColumns * controlRows))
            {
                animationPlate.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(viewTimeZoom));
                animationCamera.Duration = animationPlate.Duration;

                animationPlate.RotateXTo = 0;
                animationPlate.OffsetXTo = 0 + startPos.X;
                animationPlate.OffsetZTo = 0 + startPos.Z;
                animationPlate.MovePlate();
                animationPlate.Begin(this, true);
                animationCamera.Zoom();
                animationCamera.Begin(this, true);
            }
        }
        /// <summary>
        /// Отключить 3D сцену и перейти в 2D планшет.
        /// </summary>
        private void ViewObliqueProjectionOff()
        {
            // Flattens every shape at once: bar heights and chart factors are set to 0, and XY
            // chart rotation to 0.
            ProjectionMode = false;
            // The oblique camera is placed at once, with the shapes flattened below and the 2D
            // lists switched on.
            ViewObliqueFast();
            axes.IsHidden = true;
            plateControl2D.setXyXyzListsVisibility(true);
            for (int i = 0; i < shapes3D.Children.Count; i++)
            {
                ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                if (model.GetType().Name == "NumericPlate")
                {
                    NumericPlate npt = (NumericPlate)model;
                    npt.Height = 0;
                }
                else if (model.GetType().Name == "XYPlate")
                {
                    XYPlate npt = (XYPlate)model;
                    npt.Factor = 0;
                    npt.RotateY = 0;
                }
                else if (model.GetType().Name == "XYZPlate")
                {
                    XYZPlate npt = (XYZPlate)model;
                    npt.Factor = 0;
                }
            }
        }

        /// <summary>
        /// Перейти в 3D сцену.
        /// </summary>
        private void ViewObliqueProjectionOn()
        {
            // Raises every shape at once to full size, and turns XY charts toward the current view
            // angle.
            ProjectionMode = true;
            axes.IsHidden = false;
            plateControl2D.setXyXyzListsVisibility(false);
            for (int i = 0; i < shapes3D.Children.Count; i++)
            {
                ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                if (model.GetType().Name == "NumericPlate")
                {
                    NumericPlate npt = (NumericPlate)model;
                    npt.Height = 1;
                }
                else if (model.GetType().Name == "XYPlate")
                {
                    XYPlate npt = (XYPlate)model;
                    npt.Factor = 1;
                    npt.RotateY = -(scene.RotateY / Math.PI) * 180;
                }
                else if (model.GetType().Name == "XYZPlate")
                {
                    XYZPlate npt = (XYZPlate)model;
                    npt.Factor = 1;
                }
            }
        }

        private Point3D GetCoordinateFromPosition(int pos)
        {
            int col, row, modulevar;
            double xpart = 0;
            double ypart = 0;
            // Positions are numbered row by row from 1. With 12 columns, position 13 leaves
            // remainder 1, so it is column 1 of row 2. Position 24 leaves remainder 0, so it is
            // column 12 of row 2, the last column of that row.
            Math.DivRem(pos, controlColumns, out modulevar);
            if (modulevar == 0)
                col = (controlColumns);
            else
                col = (modulevar);
            if (modulevar == 0)
                row = (pos / controlColumns);
            else
                row = (pos / controlColumns) + 1;
            // The half-spacing correction depends on whether the count is even or odd. The result
            // is an offset from the plate centre, not an absolute coordinate, and the callers pass
            // it to the plate offset so the chosen position moves under the camera.
            if ((Math.IEEERemainder((controlColumns), 2) == 0))
                xpart = shapes3D.DistanceShape / 2 - (scopeWidth) / 2;
            else
                xpart = shapes3D.DistanceShape - (scopeWidth) / 2;
            if ((Math.IEEERemainder((controlRows), 2) == 0))
                ypart = shapes3D.DistanceShape / 2 - (scopeWidth) / 2;
            else
                ypart = shapes3D.DistanceShape - (scopeWidth) / 2;
            // With 12 columns and an even count, column 1 gives (6 - 1) × 4.02 + (2.01 - 1.5) =
            // 20.61.
            double posX = ((controlColumns / 2) - col) * shapes3D.DistanceShape + xpart;
            double posZ = ((controlRows / 2) - row) * shapes3D.DistanceShape + ypart;
            // Y is half the maximum shape height. Only X and Z are used by the callers to shift
            // the plate.
            return new Point3D(posX, MaxShapeHeight / 2, posZ);
        }

        /// <summary>
        /// Fixes the shapes at their end state and then stops the storyboard, so the final heights
        /// and factors remain as plain values.
        /// </summary>
        private void EndAnimationShape()
        {
            if (ProjectionMode)
            {
                for (int i = 0; i < shapes3D.Children.Count; i++)
                {
                    ModelVisual3D model = (ModelVisual3D)shapes3D.Children[i];
                    if (model.GetType().Name == "NumericPlate")
                    {
                        NumericPlate npt = (NumericPlate)model;
                        // Numeric bars end at their scaled full height, the value the rise
                        // animation aimed for.
                        npt.Height = npt.MaxShapeHeight * npt.Scale;
                    }
                    else if (model.GetType().Name == "XYPlate")
                    {
                        XYPlate npt = (XYPlate)model;
                        npt.Height = npt.MaxShapeHeight * npt.Scale;
                        npt.RotateY = -(scene.RotateY / Math.PI) * 180;
                        // XY charts end upright at full factor, facing the current view angle.
                        npt.RotateX = 0;
                        npt.Factor = 1;
                    }
                    else if (model.GetType().Name == "XYZPlate")
                    {
                        XYZPlate npt = (XYZPlate)model;
                        npt.Factor = 1;
                    }
                }
                animationShape.Stop(this);
                ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
            }
            else
            {
                plateControl2D.setXyXyzListsVisibility(true);
                // Once the shapes are flattened, the hold-end behaviour is no longer needed. It is
                // switched back to Stop for later animations.
                animationShape.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            }
            if (ProjectionMode)
            {
                CheckAxesRotate();
                CheckAxesAngle();
            }
        }

        /// <summary>
        /// The final animated values are copied into the scene properties before Stop. Stopping a
        /// storyboard removes its animated values, so without this copy the scene would snap back
        /// to where it started.
        /// </summary>
        private void AnimationPlateCompleted(object sender, EventArgs e)
        {
            scene.OffsetX = animationPlate.OffsetXTo;
            scene.OffsetY = animationPlate.OffsetYTo;
            scene.OffsetZ = animationPlate.OffsetZTo;
            scene.RotateX = animationPlate.RotateXTo;
            scene.RotateY = 0;
            scene.RotateZ = 0;
            AngleXZ = 0;
            // The tilt angle is resynchronised from the animation target. The rotation around the
            // vertical axis always ends at 0 after a plate animation.
            AngleYZ = animationPlate.RotateXTo;
            animationPlate.Stop(this);
            platecenter = new Point3D(
                plateWidth / 2,
                0,
                plateLenght / 2);
        }

        /// <summary>
        /// As with the plate, the animated camera values are written back before the storyboard is
        /// stopped.
        /// </summary>
        private void AnimationCameraCompleted(object sender, EventArgs e)
        {
            CameraPosX = animationCamera.PositionCameraTo.X;
            CameraPosY = animationCamera.PositionCameraTo.Y;
            CameraPosZ = animationCamera.PositionCameraTo.Z;
            CameraDirectionX = animationCamera.DirectionCameraTo.X;
            // A target direction with Y equal to 0 is replaced by -1, so the camera keeps looking
            // down at the plate.
            if (animationCamera.DirectionCameraTo.Y == 0)
                CameraDirectionY = -1;
            else CameraDirectionY = animationCamera.DirectionCameraTo.Y;
            CameraDirectionZ = animationCamera.DirectionCameraTo.Z;
            animationCamera.Stop(this);
            // Clearing this flag makes the next zoom step start from the real camera height again.
            isAnimationZoom = false;
        }

        /// <summary>
        /// Every shape storyboard ends through EndAnimationShape, whether shapes rose or flattened.
        /// </summary>
        private void AnimationShapeCompleted(object sender, EventArgs e)
        {
            EndAnimationShape();
        }

        /// <summary>
        /// Tells whether, at camera height posY, the plate fits the control in pixels; the visible
        /// width is 2 × posY × tan 32.5°, about 56.3 units at height 44.2.
        /// </summary>
        private bool CheckLenght(double posY)
        {
            double visiblewidth, visiblewidthpixel;
            // Before the control has a size every height fits, so the raising loops in the top
            // views stop at once.
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return true;
            if (DisplayHeaders)
            {
                visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
                // ActualWidth over the visible width gives pixels per unit, and the plate length
                // at that scale must fit the control height.
                visiblewidthpixel = (ActualWidth / visiblewidth) * (plateLenght);
                if (visiblewidthpixel > ActualHeight)
                    return false;
                visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
                visiblewidthpixel = (ActualHeight / visiblewidth) * (plateWidth);
                if (visiblewidthpixel > (ActualWidth))
                    return false;
            }
            else
            {
                visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
                visiblewidthpixel = (ActualWidth / visiblewidth) * (plateLenght - scopeWidth);
                if (visiblewidthpixel > ActualHeight)
                    return false;
                visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
                visiblewidthpixel = (ActualHeight / visiblewidth) * (plateWidth - scopeWidth);
                if (visiblewidthpixel > (ActualWidth))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same fit test as above, but for a single position spacing plus a margin of 0.1.
        /// </summary>
        private bool CheckLenghtPos(double posY)
        {
            double visiblewidth, visiblewidthpixel;
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return true;
            visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
            visiblewidthpixel = (ActualWidth / visiblewidth) * (DistanceShape + 0.1);
            if (visiblewidthpixel > ActualHeight)
                return false;
            visiblewidth = 2 * (posY) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180);
            visiblewidthpixel = (ActualHeight / visiblewidth) * (DistanceShape + 0.1);
            if (visiblewidthpixel > (ActualWidth))
                return false;

            return true;
        }

        internal void ChangeCamera()
        {
            if (!ProjectionMode)
            {
                // In the flat view the camera height is worked out from the control's aspect
                // ratio, so the plate length fills the height.
                double tempy =
                    (Width * plateLenght) /
                    ((2 * Height) * Math.Tan((camera.FieldOfView / 2) * Math.PI / 180));
                camera.Position = new Point3D(camera.Position.X, tempy, camera.Position.Z);
            }
        }

        private void SetAxesMinimum(double value)
        {
            axes.MinValue = value;
        }

        private void SetAxesMaximum(double value)
        {
            axes.MaxValue = value;
        }

        private void GetVectorsToCamera()
        {
            // Turns the two plate edge vectors by the current view angles. It then builds vectors
            // from the camera to the four edge midpoints, which CheckAxesRotate uses to tell which
            // side the camera is on.
            rotatematrixX = new Matrix3D(
                1, 0, 0, 0,
                0, Math.Cos(AngleYZ), Math.Sin(AngleYZ), 0,
                0, -Math.Sin(AngleYZ), Math.Cos(AngleYZ), 0,
                platecenter.X, 0, platecenter.Z, 1);
            rotatematrixY = new Matrix3D(
                Math.Cos(AngleXZ), 0, -Math.Sin(AngleXZ), 0,
                0, 1, 0, 0,
                Math.Sin(AngleXZ), 0, Math.Cos(AngleXZ), 0,
                platecenter.X, 0, platecenter.Z, 1);
            // Each edge is turned first around the vertical axis and then by the tilt. Multiplying
            // a Vector3D by a Matrix3D ignores the translation row, so the plate centre in these
            // matrices does not move the vectors.
            botleft_topleft = Vector3D.Multiply(botleft_topleft0, rotatematrixY);
            botleft_topleft = Vector3D.Multiply(botleft_topleft, rotatematrixX);
            botright_botleft = Vector3D.Multiply(botright_botleft0, rotatematrixY);
            botright_botleft = Vector3D.Multiply(botright_botleft, rotatematrixX);
            Vector3D temp1;
            Point3D temp3;
            // With both angles 0, centre + (a - b) / 2 is the left-top corner; for the 51.24 by
            // 35.16 plate, (25.62, 0, 17.58) + (-25.62, 0, -17.58) = (0, 0, 0).
            temp1 = Vector3D.Subtract(botleft_topleft, botright_botleft);
            temp1 = Vector3D.Multiply(0.5, temp1);
            temp3 = Vector3D.Add(temp1, platecenter);
            lefttopvect = new Vector3D(temp3.X - CameraPosX, temp3.Y - CameraPosY,
                                  temp3.Z - CameraPosZ);
            // The other three points use the same halves with the signs changed; with angles 0
            // they land on the left-bottom, right-top and right-bottom corners.
            temp1 = Vector3D.Add(botleft_topleft, botright_botleft);
            temp1.Negate();
            temp1 = Vector3D.Multiply(0.5, temp1);
            temp3 = Vector3D.Add(temp1, platecenter);
            leftbottomvect = new Vector3D(temp3.X - CameraPosX, temp3.Y - CameraPosY,
                                  temp3.Z - CameraPosZ);
            temp1 = Vector3D.Add(botleft_topleft, botright_botleft);
            temp1 = Vector3D.Multiply(0.5, temp1);
            temp3 = Vector3D.Add(temp1, platecenter);
            righttopvect = new Vector3D(temp3.X - CameraPosX, temp3.Y - CameraPosY,
                                  temp3.Z - CameraPosZ);
            temp1 = Vector3D.Subtract(botleft_topleft, botright_botleft);
            temp1.Negate();
            temp1 = Vector3D.Multiply(0.5, temp1);
            temp3 = Vector3D.Add(temp1, platecenter);
            rightbottomvect = new Vector3D(temp3.X - CameraPosX, temp3.Y - CameraPosY,
                                  temp3.Z - CameraPosZ);
        }

        /// <summary>
        /// The angle tests between the plate edges and the camera vectors decide whether the camera
        /// is over the plate or beside one of its eight sides or corners. The axes are placed to
        /// match.
        /// </summary>
        private void CheckAxesRotate()
        {
            GetVectorsToCamera();
            if ((Vector3D.AngleBetween(botleft_topleft, leftbottomvect) > 90) &&
                  (Vector3D.AngleBetween(botright_botleft, lefttopvect) > 90) &&
                  (Vector3D.AngleBetween(botleft_topleft, righttopvect) < 90) &&
                  (Vector3D.AngleBetween(botright_botleft, rightbottomvect) < 90))
            {
                // With Positions.None the over-plate flag is left as it was.
                if (!(Cameraposition == Positions.None))
                    axes.IsCameraOverPlate = true;
            }
            else
            {
                axes.IsCameraOverPlate = false;
                if (Vector3D.AngleBetween(botright_botleft, leftbottomvect) < 90)
                {
                    if (Vector3D.AngleBetween(botleft_topleft, leftbottomvect) < 90)
                    {
                        if (!(Cameraposition == Positions.LeftBottom))
                            Cameraposition = Positions.LeftBottom;
                    }
                    else
                    {
                        if (Vector3D.AngleBetween(botleft_topleft, lefttopvect) < 90)
                        {
                            if (!(Cameraposition == Positions.LeftCenter))
                                Cameraposition = Positions.LeftCenter;
                        }
                        else
                        {
                            if (!(Cameraposition == Positions.LeftTop))
                                Cameraposition = Positions.LeftTop;
                        }
                    }
                }
                else
                {
                    if (Vector3D.AngleBetween(botleft_topleft, righttopvect) > 90)
                    {
                        if (Vector3D.AngleBetween(botright_botleft, righttopvect) < 90)
                        {
                            if (!(Cameraposition == Positions.CenterTop))
                                Cameraposition = Positions.CenterTop;
                        }
                        else
                        {
                            if (!(Cameraposition == Positions.RightTop))
                                Cameraposition = Positions.RightTop;
                        }
                    }
                    else
                    {
                        if (Vector3D.AngleBetween(botleft_topleft, rightbottomvect) < 90)
                        {
                            if (Vector3D.AngleBetween(botright_botleft, rightbottomvect) < 90)
                            {
                                if (!(Cameraposition == Positions.CenterBottom))
                                    Cameraposition = Positions.CenterBottom;
                            }
                            else
                            {
                                if (!(Cameraposition == Positions.RightBottom))
                                    Cameraposition = Positions.RightBottom;
                            }
                        }
                        else
                        {
                            if (!(Cameraposition == Positions.RightCenter))
                                Cameraposition = Positions.RightCenter;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the view angle into four quarters around 0, π/2, π and -π/2. Angles exactly on a
        /// ±π/4 or ±3π/4 boundary fall into Right.
        /// </summary>
        private void CheckAxesAngle()
        {
            if (AngleXZ > -Math.PI / 4 && AngleXZ < Math.PI / 4)
            {
                if (!(AnglePositions == AnglePositions.Down))
                {
                    // The shapes get the new angle only when the quarter changes, not on every
                    // move.
                    shapes3D.AngleXZ = AngleXZ;
                    AnglePositions = AnglePositions.Down;
                }
            }
            else if (AngleXZ > (3 * Math.PI) / 4 || AngleXZ < -(3 * Math.PI) / 4)
            {
                if (!(AnglePositions == AnglePositions.Top))
                {
                    shapes3D.AngleXZ = AngleXZ;
                    AnglePositions = AnglePositions.Top;
                }
            }
            else if (AngleXZ > Math.PI / 4 && AngleXZ < (3 * Math.PI) / 4)
            {
                if (!(AnglePositions == AnglePositions.Left))
                {
                    shapes3D.AngleXZ = AngleXZ;
                    AnglePositions = AnglePositions.Left;
                }
            }
            else
            {
                if (!(AnglePositions == AnglePositions.Right))
                {
                    shapes3D.AngleXZ = AngleXZ;
                    AnglePositions = AnglePositions.Right;
                }
            }
        }

        /// <summary>
        /// Maps WPF buttons to the plate's own enum; XButton1 and XButton2 become Other.
        /// </summary>
        private static Enumerations.MouseButton ConvertMouseButton(System.Windows.Input.MouseButton mousebtn)
        {
            switch (mousebtn)
            {
                case System.Windows.Input.MouseButton.Left:
                    return Enumerations.MouseButton.Left;

                case System.Windows.Input.MouseButton.Right:
                    return Enumerations.MouseButton.Right;

                case System.Windows.Input.MouseButton.Middle:
                    return Enumerations.MouseButton.Middle;

                default:
                    return Enumerations.MouseButton.Other;
            }
        }

        /// <summary>
        /// Works out what kind of location the hit visual is and its id, and sets the cursor unless
        /// a middle-button pan is running. Shapes of every type and the textured rectangle report
        /// Position, header tiles report their own type, and anything else reports NotOnPlate with
        /// id 0.
        /// </summary>
        private LocationType GetLocationType(HitTestResult result, out int id)
        {
            LocationType locType;
            if (result.VisualHit is NumericPlate)
            {
                NumericPlate npt = (NumericPlate)result.VisualHit;
                id = (int)npt.Id;
                locType = LocationType.Position;
                if (!isMoving)
                    Cursor = PosMouseCursor;
            }
            else if (result.VisualHit is XYPlate)
            {
                XYPlate npt = (XYPlate)result.VisualHit;
                id = (int)npt.Id;
                locType = LocationType.Position;
                if (!isMoving)
                    Cursor = PosMouseCursor;
            }
            else if (result.VisualHit is XYZPlate)
            {
                XYZPlate npt = (XYZPlate)result.VisualHit;
                id = (int)npt.Id;
                locType = LocationType.Position;
                if (!isMoving)
                    Cursor = PosMouseCursor;
            }
            else if (result.VisualHit is Header)
            {
                Header header = (Header)result.VisualHit;
                id = (int)header.Id;
                locType = header.LocType;
                if (!isMoving)
                    Cursor = Cursors.Arrow;
            }
            else if (result.VisualHit is SolidText)
            {
                // Header text sits on top of the header tiles. The point is hit-tested again so
                // the click can be reported as the header beneath the text.
                isTextHit = true;
                // HitTestResultCallback stores the first header found under the point in
                // hitResult.
                System.Windows.Media.VisualTreeHelper.HitTest(
                    this,
                    null,
                    HitTestResultCallback,
                    new PointHitTestParameters(mousestartpos));
                while (isTextHit && hitResult != null)
                    System.Threading.Thread.Sleep(200);
                if (hitResult is Header)
                {
                    id = (int)(hitResult as Header).Id;
                    locType = (hitResult as Header).LocType;
                    if (!isMoving)
                        Cursor = Cursors.Arrow;
                }
                else
                {
                    id = 0;
                    locType = LocationType.NotOnPlate;
                    if (!isMoving)
                        Cursor = Cursors.Arrow;
                }
                // hitResult is cleared so the next text hit starts from null.
                hitResult = null;
            }
            else if (result.VisualHit is Rectangle3D)
            {
                // A hit on the textured rectangle counts as a position and reports that
                // rectangle's Id.
                Rectangle3D npt = (Rectangle3D)result.VisualHit;
                id = (int)npt.Id;
                locType = LocationType.Position;
                if (!isMoving)   
                    Cursor = PosMouseCursor;
            }
            else
            {
                id = 0;
                locType = LocationType.NotOnPlate;
                if (!isMoving)
                    Cursor = Cursors.Arrow;
            }
            return locType;
        }

        /// <summary>
        /// Передать событие нажатия кнопки мыши.
        /// </summary>
        /// <param name="result">Результат проверки.</param>
        /// <param name="mouseButton">Кнопка мыши.</param>
        private void MouseDownHandler(HitTestResult result, System.Windows.Input.MouseButton mouseButton)
        {
            int posnum;
            LocationType locType = GetLocationType(result, out posnum);  
            if (_mouseButtonDown != null)
                _mouseButtonDown(ConvertMouseButton(mouseButton), locType, posnum);
        }

        /// <summary>
        /// Передать событие отпускания кнопки мыши.
        /// </summary>
        /// <param name="result">Результат проверки.</param>
        /// <param name="mouseButton">Кнопка мыши.</param>
        private void MouseUpHandler(HitTestResult result, System.Windows.Input.MouseButton mouseButton)
        {
            int posnum;
            LocationType locType = GetLocationType(result, out posnum);
            if (_mouseButtonUp != null)
                _mouseButtonUp(ConvertMouseButton(mouseButton), locType, posnum);
        }

        /// <summary>
        /// Проверить, передвигалась ли мышка.
        /// </summary>
        /// <param name="result">Результат проверки.</param>
        private void MouseOverHandler(HitTestResult result)
        {
            int posnum;
            LocationType locType = GetLocationType(result, out posnum);

            // MouseOver is raised only when the location type or position changes, or on the first
            // move after the pointer left. These fields are static, so the last location is shared
            // by every instance.
            if (latestLocation != locType || posnum != latestId || isMouseLeave)
            {
                latestLocation = locType;
                latestId = posnum;
                if (_mouseOver != null)
                    _mouseOver(locType, posnum);
                if (isMouseLeave)
                    isMouseLeave = false;
            }
        }

        /// <summary>
        /// Передать событие двойного клика мышки.
        /// </summary>
        /// <param name="result">Результат проверки.</param>
        /// <param name="mouseButton">Кнопка мыши.</param>
        private void MouseDoubleHandler(HitTestResult result, System.Windows.Input.MouseButton mouseButton)
        {
            int posnum;
            LocationType locType = GetLocationType(result, out posnum);
            if (_mouseButtonDoubleClick != null)
                _mouseButtonDoubleClick(ConvertMouseButton(mouseButton), locType, posnum);
        }

        private void setTimerHoverText()
        {
            isShowHoverText = true;
            // The first tick after the interval shows the tip. The tip is hidden on the tick where
            // the count reaches 0, so it stays visible for about four intervals.
            tempHoverTextCount = 5;        
            // With an interval of 500 ms, the tip shows after 0.5 s and hides about 2 s later, on
            // the fifth tick.
            timer.Interval = TimeSpan.FromMilliseconds(HoverTextInterval);
            timer.Start();
        }

        /// <summary>
        /// Hit-tests the last pointer position and moves the hover tip to the shape under it: a new
        /// shape hides the old tip and arms the timer, and pointing at nothing hides the tip and
        /// forgets the shape.
        /// </summary>
        private void SceneHoverTextHandler()
        {
            // Starting the stopwatch lets CheckHoverText hold the next test back for 50 ms.
            watch.Start();
            HitTestResult result = 
                System.Windows.Media.VisualTreeHelper.HitTest(this, mousestartpos);
            if (result != null)
            {
                if (result.VisualHit is NumericPlate)
                {
                    // Nothing is restarted while the pointer stays on the same shape. Otherwise
                    // the old tip is hidden and the timer starts again for the new shape.
                    if ((result.VisualHit != previousNumericPlate))
                    {
                        NumericPlate ptCurrent = (NumericPlate)result.VisualHit;
                        if (previousNumericPlate is OnePlate3D)
                        {
                            OnePlate3D ptPrevious = (OnePlate3D)previousNumericPlate;
                            if (ptCurrent != null && ptPrevious != null)
                            {
                                // The same Id means the same position, so the pending tip is left
                                // as it is.
                                if (ptCurrent.Id == ptPrevious.Id)
                                    return;
                                if (previousNumericPlate != null)
                                    ptPrevious.IsToolTipVisible = false;
                                previousNumericPlate = (ModelVisualBase)result.VisualHit;
                                setTimerHoverText();
                            }
                        }
                        else
                        {
                            if (previousNumericPlate != null)
                                ((NumericPlate)previousNumericPlate).IsToolTipVisible = false;
                            previousNumericPlate = (ModelVisualBase)result.VisualHit;
                            setTimerHoverText();
                        }
                    }
                }
                else if (result.VisualHit is OnePlate3D)
                {
                    if ((result.VisualHit != previousNumericPlate))
                    {
                        OnePlate3D pt = (OnePlate3D)result.VisualHit;
                        if (previousNumericPlate is NumericPlate)
                        {
                            NumericPlate ptPrevious = (NumericPlate)previousNumericPlate;
                            if (ptPrevious != null && pt != null)
                            {
                                if (ptPrevious.Id != pt.Id)
                                {
                                    if (previousNumericPlate != null)
                                        (ptPrevious).IsToolTipVisible = false;
                                    previousNumericPlate = (ModelVisualBase)result.VisualHit;
                                    setTimerHoverText();
                                }
                            }
                        }
                        else
                        {
                            if (previousNumericPlate != null)
                                ((OnePlate3D)previousNumericPlate).IsToolTipVisible = false;
                            previousNumericPlate = (ModelVisualBase)result.VisualHit;
                            setTimerHoverText();
                        }
                        setTimerHoverText();
                    }
                }
                else
                {
                    // Off any shape, the current tip is hidden and no shape is remembered.
                    if (previousNumericPlate != null)
                    {
                        if (previousNumericPlate is NumericPlate)
                        {
                            ((NumericPlate)previousNumericPlate).IsToolTipVisible = false;
                        }
                        else if (previousNumericPlate is OnePlate3D) 
                            ((OnePlate3D)previousNumericPlate).IsToolTipVisible = false;
                        previousNumericPlate = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// While resolving a text hit, the first header found under the point is stored and the
        /// walk stops. An XYZ shape also stops the walk.
        /// </summary>
        HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            if (result.VisualHit is Header)
            {
                if (isTextHit)
                {
                    hitResult = result.VisualHit;
                    isTextHit = false;
                    return HitTestResultBehavior.Stop;
                }
            }
            else if (result.VisualHit is XYZPlate)
            {
                isTextHit = false;
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }
        
        /// <summary>
        /// Header found by the text hit walk, or null.
        /// </summary>
        private System.Windows.DependencyObject hitResult;
        /// <summary>
        /// True while a text hit is being resolved; the callback clears it when it finds a header
        /// or an XYZ shape.
        /// </summary>
        private bool isTextHit;
        /// <summary>
        /// True from the start of a zoom step until the camera animation completes.
        /// </summary>
        private bool isAnimationZoom;
        /// <summary>
        /// True between a press and its release; drags rotate, pan or zoom only while it is set.
        /// </summary>
        private bool isMouseDown;
        /// <summary>
        /// True until the first timer tick shows the pending tip.
        /// </summary>
        private bool isShowHoverText;
        /// <summary>
        /// Set when the pointer leaves; the next MouseOver report clears it, and while set the
        /// timer hides the tip.
        /// </summary>
        private bool isMouseLeave;
        /// <summary>
        /// True while the middle button pans; GetLocationType then leaves the hand cursor in place.
        /// </summary>
        private bool isMoving;

        /// <summary>
        /// Each new shape gets a registered name, except on text plates, and an empty rectangle for
        /// its position.
        /// </summary>
        private void PlateControlBox_NewShapeAppeared(object sender, EventArgs e)
        {
            // The sender must be a Shape3D; the cast throws InvalidCastException otherwise.
            uint iPosition = ((Shape3D)sender).Id;
            if (PlateControlDataType != PlateControlDataType.Textual)
                registerOneName(sender);
            if (sender is NumericPlate)
            {
                NewRectangle(iPosition);
            }
            else
                NewRectangle(iPosition);
        }

        /// <summary>
        /// Value changes reach the rectangles with the position's value and hover text.
        /// </summary>
        private void PlateControlBox_ChangeShapeValue(object sender, PlateArgs e)
        {
            NewRectangle(e.Id, e.Value, e.HoverText);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            tempHoverTextCount--;
            // After leaving the control, the next tick hides the tip and stops the timer.
            if (isShowHoverText && !isMouseLeave)
            {
                if (previousNumericPlate != null)
                {
                    if (previousNumericPlate is NumericPlate)
                    {
                        ((NumericPlate)previousNumericPlate).IsToolTipVisible = true;
                    }
                    else if (previousNumericPlate is OnePlate3D) 
                        ((OnePlate3D)previousNumericPlate).IsToolTipVisible = true;
                }
                // The tip is shown once; later ticks only count down to hiding it.
                isShowHoverText = false;
            }
            else if ((!isShowHoverText && tempHoverTextCount == 0) || isMouseLeave)
            {
                if (previousNumericPlate != null)
                {
                    if (previousNumericPlate is NumericPlate)
                    {
                        ((NumericPlate)previousNumericPlate).IsToolTipVisible = false;
                    }
                    else if (previousNumericPlate is OnePlate3D) 
                        ((OnePlate3D)previousNumericPlate).IsToolTipVisible = false;
                }
                // Stopwatch.Reset stops and zeroes the watch, so CheckHoverText runs the next test
                // at once.
                timer.Stop();
                watch.Reset();
            }
        }

        #region Event handlers

        /// <summary>
        /// Raises PropertyChanged for one property name; nothing happens without subscribers.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A change of the Camera property is passed on as changes of all six camera values.
            if (e.Property.Name == "Camera")
            {
                OnPropertyChanged("CameraPosX");
                OnPropertyChanged("CameraPosY");
                OnPropertyChanged("CameraPosZ");
                OnPropertyChanged("CameraDirectionX");
                OnPropertyChanged("CameraDirectionY");
                OnPropertyChanged("CameraDirectionZ");
            }
        }

        private void PlateControlBox3D_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the stored angles and plate centre in step with scene changes, and updates
            // which side the axes are drawn on.
            if (e.PropertyName == "RotateX" || e.PropertyName == "RotateY"
                || e.PropertyName == "RotateZ" || e.PropertyName == "OffsetX"
                || e.PropertyName == "OffsetY" || e.PropertyName == "OffsetZ")
            {
                switch (e.PropertyName)
                {
                    // Both angles are written through their setters, so a tilt out of range is
                    // dropped and a turn is wrapped into -π to π.
                    case "RotateX": AngleYZ = scene.RotateX; break;
                    case "RotateY": AngleXZ = scene.RotateY; break;
                    // The plate centre follows the pan: an OffsetX of 5 on a 51.24 wide plate puts
                    // the centre at 30.62. OffsetY, RotateZ and the other cases only lead to the
                    // checks below.
                    case "OffsetX":
                        platecenter.X = plateWidth / 2 + scene.OffsetX;
                        break;
                    case "OffsetZ":
                        platecenter.Z = plateLenght / 2 + scene.OffsetZ;
                        break;
                };
                CheckAxesAngle();
                CheckAxesRotate();
                // XY charts are turned by the opposite of the view angle, in degrees, so they keep
                // facing the camera. For example, an angle of π/2 gives -90. The light direction
                // is turned the same way.
                if (PlateControlDataType == PlateControlDataType.XYList)
                {
                    foreach (XYPlate nm in shapes3D.Children)
                    {
                        // A zero-length DoubleAnimation sets the rotation at once and replaces any
                        // running animation of that property.
                        nm.BeginAnimation(Rectangle3D.rotateY,
                            new DoubleAnimation(nm.RotateY, -(AngleXZ / Math.PI) * 180, TimeSpan.Zero));
                    }
                    Matrix3D rotateXZ = new Matrix3D(
                            Math.Cos(AngleXZ), 0, Math.Sin(AngleXZ), 0,
                            0, 1, 0, 0,
                            -Math.Sin(AngleXZ), 0, Math.Cos(AngleXZ), 0,
                            platecenter.X, 0, platecenter.Z, 1);
                    // The light starts along -Z and is turned with the view around the vertical
                    // axis.
                    vectorlight.Direction =
                        Vector3D.Multiply(
                            new Vector3D(0, 0, -1),
                            rotateXZ);
                }
                // Shapes are reordered by their distance from the camera after every move, because
                // the positions are half transparent.
                ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
            }
        }

        /// <summary>
        /// Recalculates the 2D fonts and redraws, so the texture on the plate shows the new sizes.
        /// </summary>
        private void plateControl2D_FontSizeRecalcRequired(object sender, EventArgs e)
        {
            plateControl2D.RecalcFontSize();
            plateControl2D.Redraw();
        }

        /// <summary>
        /// When the control first gets a non-zero size, the initial view state no longer applies to
        /// later draws.
        /// </summary>
        private void PlateControlBox3D_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Иногда Width становится равным 0, из-за этого Height тоже становится равным 0.
            if (e.PreviousSize.Height == 0 && e.HeightChanged)
                IsInitial = false;
            if (e.PreviousSize.Width == 0 && e.WidthChanged)
                IsInitial = false;
        }

        private void PlateControlBox3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press is recorded so mouse moves act as drags until the button is released.
            isMouseDown = true;
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                isMoving = true;
                Cursor = Cursors.Hand;
            }

            // The press is hit-tested at its own point and reported with the location under it.
            Point pt = e.GetPosition(sender as IInputElement);
            HitTestResult result =
                    System.Windows.Media.VisualTreeHelper.HitTest(this, pt);
            if (result != null)
            {
                if (_mouseButtonDown != null)
                    MouseDownHandler(result, e.ChangedButton);
            }
            // Double-clicks are detected here by hand. A second press of the same button within
            // the system double-click time counts, for example 500 ms, which is 5,000,000 ticks.
            if (buttonClicked != e.ChangedButton)
            {
                buttonClicked = e.ChangedButton;
                // A press of another button restarts timing, so a left press followed by a right
                // press is no double-click.
                clickTime = 0;
            }
            if (clickTime == 0)
                clickTime = DateTime.Now.Ticks;
            else
            {
                double ddd = TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime).Ticks;
                if ((DateTime.Now.Ticks - clickTime) <= ddd)
                {
                    // A right double-click resets the camera to the whole top view.
                    if (e.ChangedButton == System.Windows.Input.MouseButton.Right && doubleMouseButton == System.Windows.Input.MouseButton.Right)
                        ViewTopWhole();
                    if (_mouseButtonDoubleClick != null && doubleMouseButton == e.ChangedButton)
                        MouseDoubleHandler(result, e.ChangedButton);
                }
                // Each press becomes the new first press, so three quick presses give two
                // double-clicks.
                clickTime = DateTime.Now.Ticks;
            }
            // The button of this press is remembered so the next press can only pair with a press
            // of the same button.
            doubleMouseButton = e.ChangedButton;
        }

        /// <summary>
        /// Takes focus so key presses reach this control, and stores the press point as the drag
        /// origin.
        /// </summary>
        private void PlateControlBox3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            if (e.MiddleButton == MouseButtonState.Pressed)
                Cursor = Cursors.Hand;
            mousestartpos = new System.Windows.Point(e.GetPosition(this).X, e.GetPosition(this).Y);
        }

        private void PlateControlBox3D_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point movingpoint = new System.Windows.Point(e.GetPosition(this).X, e.GetPosition(this).Y);
            // Each move may run a hover hit test, at most every 50 ms.
            CheckHoverText();
            if (sender is PlateControlBox3D)
            {
                HitTestResult result =
                    System.Windows.Media.VisualTreeHelper.HitTest(this, movingpoint);
                if (result != null)
                {
                    MouseOverHandler(result);
                }
                if (isMouseDown)
                {
                    if (e.LeftButton == MouseButtonState.Pressed
                        && e.RightButton == MouseButtonState.Pressed)
                    {
                        // With left and right buttons held together, dragging down zooms out and
                        // dragging up zooms in.
                        if (movingpoint.Y > mousestartpos.Y)
                            ViewZoomOut();
                        else ViewZoomIn();
                    }
                    else if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        if (movingpoint.X != mousestartpos.X)
                        {
                            isTopWhole = false;
                            // The rotation is 0.005 rad per pixel dragged. The tilt moves a fixed
                            // 0.01 rad per move event, whatever the distance.
                            AngleXZ += 0.005 * (movingpoint.X - mousestartpos.X);
                            scene.RotateY = AngleXZ;
                        }
                        if (movingpoint.Y > mousestartpos.Y)                     
                        {
                            AngleYZ -= 0.01;
                            scene.RotateX = AngleYZ;                          
                        }
                        else if (movingpoint.Y < mousestartpos.Y)
                        {
                            AngleYZ += 0.01;
                            scene.RotateX = AngleYZ;
                        }
                    }
                    // Ctrl with the middle button zooms in the same way as the left and right
                    // drag.
                    if (e.MiddleButton == MouseButtonState.Pressed
                        && CtrlPress)
                    {
                        if (movingpoint.Y > mousestartpos.Y)
                            ViewZoomOut();
                        else ViewZoomIn();
                    }
                    else if (e.MiddleButton == MouseButtonState.Pressed)
                    {
                        if (movingpoint.X != mousestartpos.X)
                        {
                            isTopWhole = false;
                            // Panning moves the plate 0.15 units per pixel.
                            scene.OffsetX -= 0.15 * (mousestartpos.X - movingpoint.X);
                        }
                        if (movingpoint.Y != mousestartpos.Y)
                        {
                            isTopWhole = false;
                            scene.OffsetZ += 0.15 * (movingpoint.Y - mousestartpos.Y);
                        }
                    }
                }
                // The start point is updated on every move, so all steps work on the change since
                // the last event.
                mousestartpos = movingpoint;
            }
        }

        private void PlateControlBox3D_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ViewZoomIn();
            }
            else if (e.Delta < 0)
            {
                ViewZoomOut();
            }
            // After each wheel step the shapes are reordered for the new camera position.
            ShapesSorting.AlphaSort(camera.Position, shapes3D.Children, scene.Transform);
        }

        /// <summary>
        /// Clears the drag state and reports the release with the location under the pointer.
        /// </summary>
        private void PlateControlBox3D_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
            // Releasing the middle button ends panning and restores the arrow cursor.
            if (e.MiddleButton == MouseButtonState.Released)
            {
                isMoving = false;
                Cursor = Cursors.Arrow;
            }
            Point pt = e.GetPosition(sender as IInputElement);
            HitTestResult result =
                    System.Windows.Media.VisualTreeHelper.HitTest(this, pt);
            if (result != null)
            {
                if (_mouseButtonUp != null)
                    MouseUpHandler(result, e.ChangedButton);
            }              
        }

        /// <summary>
        /// The flag makes the next timer tick hide the tip and the next move raise MouseOver again.
        /// </summary>
        private void PlateControlBox3D_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isMouseLeave = true;
        }

        /// <summary>
        /// Page Up zooms in and Page Down zooms out when released; releasing either Ctrl key ends
        /// the Ctrl state.
        /// </summary>
        private void PlateControlBox3D_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Prior:
                    ViewZoomIn();
                    break;

                case Key.Next:
                    ViewZoomOut();
                    break;
                case Key.LeftCtrl:
                    CtrlPress = false;
                    break;
                case Key.RightCtrl:
                    CtrlPress = false;
                    break;
            }
        }

        private void PlateControlBox3D_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The R key resets to the whole top view.
            if (e.Key == Key.R)
                ViewTopWhole();
            switch (e.Key)
            {
                case Key.LeftCtrl:
                    CtrlPress = true;
                    break;
                case Key.RightCtrl:
                    CtrlPress = true;
                    break;
            }
        }
        /// <summary>
        /// Animates every XY chart to face the given view angle, converted from radians to degrees
        /// with the sign flipped.
        /// </summary>
        private void TryRotateXYShapes(System.Windows.Duration duration, double rotateToYAngle)
        {
            if (PlateControlDataType == PlateControlDataType.XYList)
            {
                foreach (XYPlate nm in shapes3D.Children)
                {

                    DoubleAnimation rotateAnimation =
                        new DoubleAnimation(nm.RotateY, -(rotateToYAngle / Math.PI) * 180, duration);
                    // Each chart animates from its present rotation, so a turn that is already
                    // running carries on from where it is.
                    nm.BeginAnimation(Rectangle3D.rotateY, rotateAnimation);
                }
            }
        }

        #endregion Event handlers
        /// <summary>
        /// Recalculate the font sizes.
        /// </summary>
        internal void RecalcFontSize()
        {
            plateControl2D.RecalcFontSize();
        }

        private void CheckHoverText()
        {
            // The hover hit test runs at most once every 50 ms while the stopwatch is running, and
            // only for numeric plates.
            if ((watch.ElapsedMilliseconds > 50 || watch.ElapsedMilliseconds == 0) &&
                 PlateControlDataType == PlateControlDataType.Numeric)
            {
                watch.Reset();
                SceneHoverTextHandler();
            }
        }
    }
}
