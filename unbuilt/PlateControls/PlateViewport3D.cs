/*
 * Shows a plate of data as a 3D scene by subclassing the WPF Viewport3D and passing most visual
 * settings on to helper objects: the shape renderer, an embedded 2D plate control, a plate state
 * object, a grid and a plate base. Camera, angle and zoom values live here, together with the
 * mouse-drag state that the input handlers wired up in the constructor act on. LoadPlate is the
 * entry point: it loads a layout into the embedded 2D control and then runs a fixed build sequence
 * while that control is in batch mode. The font size is recalculated and the control redrawn only
 * once, at the end. While BatchMode is set, some appearance setters only flag IsDirty instead of
 * applying their value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using MouseEvents = WPFPlateControl.MouseEvents;
using WPFPlateControl;
using System.Globalization;
using System.ComponentModel;
using WPFPlateControl.Control3D;
using WPFPlateControl.Enumerations;
using WPFPlateControl.PlateControlData;

using Rectangle = System.Windows.Shapes.Rectangle;

namespace PlateControls
{
    //this is actual 3d plate control need input of PlateData

    internal partial class PlateViewport3D : Viewport3D, INotifyPropertyChanged
    {
        #region members

        #region location control
        /// <summary>
        /// Required by INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When true, the Outline and ZScale setters set IsDirty instead of passing their value to
        /// the shape renderer or plate state.
        /// </summary>
        internal bool BatchMode { get; set; }
        /// <summary>
        /// Set to true by the Outline and ZScale setters when they are called in batch mode.
        /// </summary>
        internal bool IsDirty { get; set; }

        /// <summary>
        /// These handler fields are static, so one set of location mouse handlers is shared by
        /// every instance of this viewport.
        /// </summary>
        internal static MouseEvents.LocationMouseOverEventHandler LocationHovered;
        internal static MouseEvents.LocationMouseButtonDownEventHandler LocationMouseDown;
        internal static MouseEvents.LocationMouseButtonUpEventHandler LocationMouseUp;
        internal static MouseEvents.LocationMouseButtonDoubleClickEventHandler LocationDoubleClicked;

        static LocationType defaultLocation;
        #endregion

        #region mapping member
        /// <summary>
        /// Created with headers off; LoadPlate loads the layout into it, and several properties
        /// below forward fonts, colours, formats and selection settings to it.
        /// </summary>
        internal PlateControl2D Plate2D = new PlateControl2D() { DisplayHeaders = false };
        /// <summary>
        /// This field hides the base Viewport3D.Camera property; the constructor assigns it to
        /// base.Camera so that the scene is rendered through it.
        /// </summary>
        internal PerspectiveCamera Camera = new PerspectiveCamera();
        #endregion

        /// <summary>
        /// Built from the culture current when the control is constructed, so a later culture
        /// change does not reach it.
        /// </summary>
        PlateSettings formatter = new PlateSettings(CultureInfo.CurrentCulture);

        internal RotatableModel Transform = new RotatableModel();

        CubePlate backdrop = new CubePlate();

        Shapes3D shapes = new Shapes3D();

        PlateStoryboard renderState = new PlateStoryboard();

        VisualSurfacePlate plateBase = new VisualSurfacePlate();

        CellGrid plateGrid = new CellGrid();

        PlateVisual2 plateState = new PlateVisual2();

        CardAnimation layoutModel;

        CameraMoveStoryboard cameraAnimation;

        internal Plate3DShape Workspace;

        //corners and contact point of the plate
        internal Point3D CornerMinXMinZ;
        /// <summary>
        /// Together with CornerMinXMinZ and CornerMaxXMinZ, this gives three corners of the plate
        /// on the XZ plane.
        /// </summary>
        internal Point3D CornerMinXMaxZ;
        internal Point3D ContactPoint;
        internal Point3D CornerMaxXMinZ;

        internal double PlateWidth;
        internal double PlateLength;

        int rowCount;
        int columnCount;
        double headerSize;
        int columnOffset;
        int moveDuration;
        bool headersVisible;
        bool rackStyle;

        internal bool IsReady;

        #region mouse operation 

        //last mouse position
        Point lastMousePosition;

        Point3D dragOrigin;

        Vector3D panDirection;
        Vector3D edgeVectorZ;
        Vector3D upVector;
        Vector3D edgeVectorX;
        Vector3D forwardVector;
        Vector3D offsetVector;

        //direction of the light
        Vector3D lightDirection;

        Vector3D zoomVector;

        //view matrix
        Matrix3D viewMatrix;

        //projection matrix
        Matrix3D projectionMatrix;

        double angleYZValue;
        double angleXZValue;

        /// <summary>
        /// Kept as a byte state value for the mouse handlers, alongside the bool drag flags below.
        /// </summary>
        byte dragState;
        long lastRenderTicks;
        MouseButton pressedButton;
        MouseButton lastButton;
        DependencyObject hitTarget;
        bool isDragging;
        bool isAnimating;
        bool isCameraMoving;
        bool isShapeDragging;
        bool showPlateFrame;
        bool isMouseCaptured;
        bool isRepositioning;
        int defaultDelay;
        #endregion

        #region appearance members
        /// <summary>
        /// Reads and writes the shape renderer's opacity rather than the element's own; the
        /// constructor sets it to 0.5.
        /// </summary>
        internal double Opacity
        {
            get { return shapes.Opacity; }
            set { shapes.Opacity = value; }
        }

        /// <summary>
        /// Write-only; outside batch mode it turns the shape outlines on or off directly.
        /// </summary>
        internal bool Outline
        {
            set
            {
                if (!BatchMode)
                    shapes.Enabled = value;
                else //in batch mode
                {
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Write-only; outside batch mode it sets Z scaling on the plate state.
        /// </summary>
        internal bool ZScale
        {
            set
            {
                if (!BatchMode)
                {
                    plateState.IsZScaled = value;
                }
                else
                    IsDirty = true;
            }
        }
        #endregion

        #region camera setting panel
        /// <summary>
        /// Point3D is a struct, so each axis setter builds a new Point3D from the new value and the
        /// other two current coordinates, then assigns the whole point back to the camera.
        /// </summary>
        internal double CameraPosX
        {
            get { return Camera.Position.X; }
            set
            {
                Camera.Position = new Point3D(value, Camera.Position.Y, Camera.Position.Z);
            }
        }

        internal double CameraPosY
        {
            get { return Camera.Position.Y; }
            set
            {
                Camera.Position = new Point3D(Camera.Position.X, value, Camera.Position.Z);
            }
        }

        internal double CameraPosZ
        {
            get { return Camera.Position.Z; }
            set
            {
                Camera.Position = new Point3D(Camera.Position.X, Camera.Position.Y, value);
            }
        }

        /// <summary>
        /// Works like the position setters, rebuilding the whole LookDirection vector to change one
        /// component.
        /// </summary>
        internal double CameraDirectionX
        {
            get { return Camera.LookDirection.X; }
            set
            {
                Camera.LookDirection = new Vector3D(value, Camera.LookDirection.Y, Camera.LookDirection.Z);
            }
        }

        internal double CameraDirectionY
        {
            get { return Camera.LookDirection.Y; }
            set
            {
                Camera.LookDirection = new Vector3D(Camera.LookDirection.X, value, Camera.LookDirection.Z);
            }
        }

        internal double CameraDirectionZ
        {
            get { return Camera.LookDirection.Z; }
            set
            {
                Camera.LookDirection = new Vector3D(Camera.LookDirection.X, Camera.LookDirection.Y, value);
            }
        }

        /// <summary>
        /// for camera movement tab - position
        /// </summary>
        internal Positions Cameraposition
        {
            get { return plateState.Position; }
            set { plateState.Position = value; }
        }
        /// <summary>
        /// for camera movement tab - angle movement
        /// </summary>
        internal AnglePositions AnglePositions
        {
            get { return plateState.AnglePosition; }
            set { plateState.AnglePosition = value; }
        }
        /// <summary>
        /// The setter wraps the value once into the range -π to π and copies the result to the
        /// shape renderer; for example, 4.0 becomes 4.0 - 6.283 = -2.283. A value beyond 3π would
        /// still be out of range after the single wrap.
        /// </summary>
        private double AngleXZ
        {
            get { return angleXZValue; }

            set
            {
                if (value > Math.PI) angleXZValue = value - (Math.PI * 2);
                else if (value < -Math.PI) angleXZValue = Math.PI * 2 + value;
                else angleXZValue = value;

                shapes.AngleXZ = angleXZValue;
            }
        }
        /// <summary>
        /// The setter accepts only values strictly between -3.0915926535897933 and 0.05 and ignores
        /// any others, keeping the previous angle; for example, -1.0 is stored, while 0.1 or -3.2
        /// leave the angle unchanged.
        /// </summary>
        private double AngleYZ
        {
            get { return angleYZValue; }

            set
            {
                if ((value < 0.05) && (value > -3.0915926535897933)) angleYZValue = value;
            }
        }

        /// <summary>
        /// The zoom level is simply the camera's Y position.
        /// </summary>
        private double Zoom
        {
            get { return CameraPosY; }
        }

        private double zoomFactorValue;
        /// <summary>
        /// The setter accepts values from 1 up to, but not including, 100 and silently ignores
        /// anything else; for example, 100 or 0.5 leave the factor unchanged.
        /// </summary>
        private double ZoomFactor
        {
            get { return zoomFactorValue; }

            set
            {
                if ((value < 100) && (value >= 1))
                {
                    zoomFactorValue = value;
                }
            }
        }
        #endregion
        private double MaxShapeHeight
        {
            get { return shapes.MaxShapeHeight; }
            set
            {
                shapes.MaxShapeHeight = value;
            }
        }

        //this is linked to the one that is actually shown
        private double DistanceShape
        {
            // Reads the shape renderer's value, while the setter writes to both the grid and the
            // renderer so that the two stay aligned.
            get { return shapes.DistanceShape; }
            set
            {
                plateGrid.ControlSize = value;
                shapes.DistanceShape = value;
            }
        }

        /// <summary>
        /// to set size of control, to make it compatible with the 2d view in term of size and location, because 2d view is size controlled by the container's width and height
        /// </summary>
        public double ControlSize
        {
            // Write-only; passes the size to the shape renderer so that the 3D layout matches the
            // 2D view, whose size follows its container.
            set
            {
                shapes.ShapeSize = value;
            }
        }

        private Point3D StartPosition
        {
            // Write-only; gives the grid and the shape renderer the same start point.
            set
            {
                plateGrid.Startposition = value;
                shapes.Startposition = value;
            }
        }

        /// <summary>
        /// Style
        /// </summary>

        #region Style
        ModelVisualBase activeModel;
        Color headerColor;

        /// <summary>
        /// A white directional light shining along negative Z.
        /// </summary>
        DirectionalLight keyLight = new DirectionalLight(Colors.White, new Vector3D(0, 0, -1));
        ModelVisual3D plateVisual = new ModelVisual3D();


        readonly ModelVisual3D labelVisual = new ModelVisual3D();
        /// <summary>
        /// A dispatcher timer, so it ticks on the UI thread.
        /// </summary>
        readonly System.Windows.Threading.DispatcherTimer hoverTimer = new System.Windows.Threading.DispatcherTimer();
        readonly Stopwatch dragWatch = new Stopwatch();

        internal Color HeaderColour
        {
            set { headerColor = value; }
        }

        internal Color PlateColour
        {
            set { plateBase.SurfaceColor = value; }
        }
        #endregion

        #region Event Implementation
        #region event member


        private int HoverTextInterval{ get; set; }

        /// <summary>
        /// Subscribing or unsubscribing here attaches the handler directly to the embedded 2D
        /// control's event; no separate event is stored.
        /// </summary>
        internal event EventHandler FontSizeRecalcRequested
        {
            add { Plate2D.FontSizeRecalcRequired += value; }
            remove { Plate2D.FontSizeRecalcRequired -= value; }
        }
        #endregion
        #endregion

        #endregion

        /// <summary>
        /// Field initializers have already created the shape renderer and the 2D control, so the
        /// setters below can forward to them.
        /// </summary>
        public PlateViewport3D()
        {
            ProjectionMode = true;
            BatchMode = false;
            Opacity = 0.5;
            // The base. prefix is needed because the Camera field hides the inherited property.
            base.Camera = Camera;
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
            // The element has to be focusable to receive focus and with it the KeyUp and KeyDown
            // events wired above.
            Focusable = true;
            Height = 200;
            Width = 200;
            shapes.ShapeChanged += PlateControlBox_NewShapeAppeared;
            shapes.ValueChanged += PlateControlBox_ChangeShapeValue;
            Plate2D.FontSizeRecalcRequired += plateControl2D_FontSizeRecalcRequired;
            // Set through the type name, so this static flag applies to every PlateControl2D, not
            // only to Plate2D.
            PlateControl2D.Is3DPlate = true;
            showPlateFrame = true;
            defaultDelay = 150;
            IsReady = true;
            Transform.PropertyChanged += PlateControlBox3D_PropertyChanged;
            ViewState3dInit = ViewState3d.ViewTopWhole;
            // The viewport starts in the loading state with the top-whole view as its initial view
            // state.
            IsLoading = true;
        }

        #region Setting from property/propagation
        internal Cursor PosMouseCursor { get; set; }

        internal bool PointMode
        {
            set { SetPointMode(value); }
        }

        internal PointDataType PointData
        {
            set { SetPointData(value); }
        }

        internal uint PointNum
        {
            set { SetPointNum(value); }
        }

        internal bool RelativeCharts
        {
            // The private getter reports whether the shape renderer has its shapes hidden.
            private get { return shapes.ShapesHidden; }
            set { SetRelativeCharts(value); }
        }

        public bool DisplayHeaders
        {
            // The setter stores the flag, applies the header visibility and then reapplies the
            // angle rotations on the plate state.
            get { return headersVisible; }
            set
            {
                headersVisible = value;
                SetHeadersVisible(value);
                plateState.ApplyAngleRotations();
            }
        }

        internal PlateControlPosShape PosShape
        {
            private get { return shapes.PositionShape; }
            set { SetPosShape(value); }
        }

        internal int PosOuterSize
        {
            private get { return Plate2D.PosOuterSize; }
            set { SetPosOuterSize(value); }
        }

        internal double FontSizeTarget
        {
            set { Plate2D.FontSizeTarget = value; }
        }

        internal bool ProjectionMode
        {
            // The getter reads only the shape renderer's mode; the setter sets the mode on both
            // the 2D control and the renderer and then has the 2D control update its projection.
            get { return shapes.ProjectionMode; }
            set
            {
                Plate2D.ProjectionMode = value;
                shapes.ProjectionMode = value;
                Plate2D.UpdateProjection();
            }
        }

        private bool CtrlPress { get; set; }

        internal int RowsCount
        {
            set { shapes.Rows = value; }
        }

        internal int ColumnsCount
        {
            set { shapes.Columns = value; }
        }

        internal PlateControlDataType PlateControlDataType
        {
            private get { return shapes.DataType; }
            set { shapes.DataType = value; }
        }

        internal NumericFormat NumericFormat
        {
            set { shapes.NumericFormat = value; }
        }

        internal int NumericFormatData
        {
            set { Plate2D.NumericFormatData = value; }
        }

        internal FontFamily FontFamily
        {
            set { Plate2D.FontFamily = value; }
        }

        internal Color DataColour
        {
            set { Plate2D.DataColour = value; }
        }

        internal SelectingMode SelectionMode
        {
            set { Plate2D.SelectionMode = value; }
        }

        private double MaxValue
        {
            get { return shapes.MaxValue; }
        }

        private double MinValue
        {
            get { return shapes.MinValue; }
        }

        /// <summary>
        /// for table mode only
        /// </summary>
        bool IsXYList
        {
            get { return PlateControlDataType == PlateControlDataType.XYList; }
        }
        /// <summary>
        /// for table mode only
        /// </summary>
        bool IsXYZList
        {
            get { return PlateControlDataType == PlateControlDataType.XYZList; }
        }

        /// <summary>
        /// The setter calls ResetPlate on every assignment, even when the value does not change.
        /// </summary>
        internal bool IsRackStyle
        {
            get { return rackStyle; }
            set
            {
                rackStyle = value;
                ResetPlate();
            }
        }

        internal ViewState3d ViewState3dInit { get; set; }

        internal ViewState3d ViewState3dLoad { get; set; }

        internal bool IsLoading { get; set; }

        internal bool IsInitial { get; set; }

        /// <summary>
        /// Returns the isRepositioning flag.
        /// </summary>
        internal bool IsTopWhole
        {
            get { return isRepositioning; }
        }
        #endregion

        /// <summary>
        /// The layout goes into the 2D control before the data is applied; headers are then turned
        /// off on that control before the 3D build runs.
        /// </summary>
        public void LoadPlate(PlateData plateData, string layout)
        {
            Plate2D.Load(layout);
            Plate2D.DisplayHeaders = false;
            ApplyPlateData3(plateData);
        }

        /// <summary>
        /// Keeps the embedded 2D control in batch mode during the whole build, then turns batch
        /// mode off and performs one font recalculation and one redraw on the finished state.
        /// </summary>
        private void ApplyPlateData3(PlateData plateData)
        {
            Plate2D.BatchMode = true;

            ApplyPlateData2(plateData);
            // Lays out the 3D shapes after the data has been applied to the 2D control and before
            // the camera is reset and the view is rebuilt.
            LayoutShapes(plateData);
            ResetCamera();
            RegisterAnimations();
            RebuildView();
            AddPlate(plateData);

            // The value range comes from the shape renderer after the data has been applied; the
            // maximum drives the Y offset and the minimum the X offset.
            SetPlateOffsetY(MaxValue);
            SetPlateOffsetX(MinValue);

            // Batch mode is turned off first so that the font recalculation and redraw that follow
            // run with batching ended.
            Plate2D.BatchMode = false;
            Plate2D.RecalcFontSize();
            Plate2D.Redraw();
        }
    }
}
