/*
 * Lays out and maintains a grid of 3D well shapes for a plate, with one child visual per well
 * whose kind follows PlateControlDataType: NumericPlate bars, XYPlate curves or XYZPlate point
 * sets. Wells carry 1-based ids numbered row by row, and GetRow and GetColumn turn an id into a
 * grid cell spaced DistanceShape apart from Startposition. DrawShapes rebuilds every well from a
 * PlateData snapshot. AddPointXY, SetPointXYZ and SetPointNumeric grow single wells and spread new
 * plate-wide extremes to every child, reading the current plate-wide range from Children[0]. Most
 * display setters push their value to each existing child, cast to the current mode's type, and
 * wells in _flashingList change colour each time Flashing runs.
 */
using NormeRex.Desktop.PlateControl.ApplicationConfigReader;
using NormeRex.Desktop.PlateControl.BaseClasses;
using NormeRex.Desktop.PlateControl.Control3D.Elements;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.Interfaces;
using NormeRex.Desktop.PlateControl.LocationType;
using NormeRex.Desktop.PlateControl.PlateControlData;
using NormeRex.Desktop.PlateControl.PlateControlData.Element;
using NormeRex.Desktop.PlateControl.Points;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Point3D = NormeRex.Desktop.PlateControl.Points.Point3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    /// <summary>
    /// Children are expected to be all of one plate type, because the PlateControlDataType setter
    /// clears them and every loop casts each child to the type of the current mode; the instance
    /// itself is passed to the TimerContainer created in InitParams.
    /// </summary>
    public class Shapes3D : ModelVisual3D, IFlashing
    {
        #region Events
        /// <summary>
        /// Raised with the plate as sender when a well shape is created, and again from
        /// SetPointNumeric after a value update; textual wells raise it with a NumericPlate that is
        /// never added to Children.
        /// </summary>
        internal event EventHandler NewShapeAppeared;
        /// <summary>
        /// Raised with the plate's id, value and hover text when a numeric well gets a parsed
        /// value, a new point value or new hover text.
        /// </summary>
        internal event PlateEventHandler ShapeValueChanged;

        #endregion Events

        #region Attributes

        private bool _relativecharts;

        private PlateControlPosShape _posShape;

        private bool _pointMode;

        private PointDataType _pointData;

        /// <summary>
        /// 0-based index of the point shown in point mode: XY plates index Points with it directly,
        /// while XYZ plates are given this value plus one.
        /// </summary>
        private uint _pointNum;

        private double _controlSize;

        private double _opacity;

        private int _selectedPointSize;

        /// <summary>
        /// Plates whose colour Flashing toggles; DrawShapes and ClearAll empty it together with
        /// Children so it does not keep removed shapes.
        /// </summary>
        private List<ModelVisual3D> _flashingList = new List<ModelVisual3D>();

        private Color _highlightedColour;

        private Color _selectedColour;

        private bool _outline;

        /// <summary>
        /// Set by the PointNum setter and cleared at the end of UpdateXYZPlates; while it is set,
        /// UpdateXYZPlate resets each plate's Factor to 0.
        /// </summary>
        private bool _pointNumChanged;

        private PlateControlDataType _plateControlDataType;
        /// <summary>
        /// Reads configuration for the current culture; InitParams copies the selected point size,
        /// the selected and highlighted colours and the flash rate out of it once.
        /// </summary>
        private ApplicationConfigReader.ApplicationConfigReader _appreader = new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.CurrentCulture);
        /// <summary>
        /// Receives this instance and the configured flash rate as its interval in InitParams.
        /// </summary>
        private TimerContainer _timerContainer;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Configuration values are copied into fields here, before any plate exists, because every
        /// Create method reads them from those fields.
        /// </summary>
        public Shapes3D()
        {
            InitParams();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Grid size used by DrawShapes to create Rows × Columns wells; Columns is also the divisor
        /// in GetRow and SetControlSize, so it must be non-zero before any plate is created or
        /// re-positioned.
        /// </summary>
        internal int Rows { get; set; }

        internal int Columns { get; set; }

        /// <summary>
        /// Corner of the grid in the XZ plane; each well is centred half a DistanceShape inside its
        /// cell, and the Y component is not used for placement.
        /// </summary>
        internal System.Windows.Media.Media3D.Point3D Startposition { get; set; }

        /// <summary>
        /// Only numeric plates take the new shape right away; in the other modes the value is only
        /// stored, and CreateNumericPlate reads it for later plates.
        /// </summary>
        internal PlateControlPosShape PosShape
        {
            get
            {
                return this._posShape;
            }
            set
            {
                this._posShape = value;
                this.SetPosShape(value);
            }
        }

        internal bool PointMode
        {
            get
            {
                return this._pointMode;
            }
            set
            {
                this._pointMode = value;
                this.SetPointMode(value);
            }
        }

        /// <summary>
        /// Changing the shown point index rescales every existing XY or XYZ plate immediately; in
        /// numeric and textual modes the value is only stored.
        /// </summary>
        internal uint PointNum
        {
            get
            {
                return this._pointNum;
            }
            set
            {
                // Set before the update runs, so UpdateXYZPlate sees the change and resets Factor
                // on every plate.
                this._pointNumChanged = true;
                this._pointNum = value;
                if (this.PlateControlDataType == PlateControlDataType.XYList)
                    this.UpdateXYPlates();
                else if (this.PlateControlDataType == PlateControlDataType.XYZList)
                    this.UpdateXYZPlates();
            }
        }

        internal PointDataType PointData
        {
            get
            {
                return this._pointData;
            }
            set
            {
                this._pointData = value;
                this.SetPointData(value);
            }
        }

        internal NumericFormat NumericFormat { get; set; }

        /// <summary>
        /// The value is copied into each XYZPlate created afterwards; plates that already exist
        /// keep the value they were built with.
        /// </summary>
        internal bool RelativeCharts
        {
            get
            {
                return this._relativecharts;
            }
            set
            {
                this._relativecharts = value;
            }
        }

        /// <summary>
        /// Height of a plate whose scale is 1; numeric and XY heights are this value times the
        /// plate's scale.
        /// </summary>
        internal double MaxShapeHeight { get; set; }

        internal double ControlSize
        {
            get
            {
                return this._controlSize;
            }
            set
            {
                this._controlSize = value;
                this.SetControlSize(value);
            }
        }

        /// <summary>
        /// Centre-to-centre spacing of wells: with Startposition.X 0 and DistanceShape 2, column 3
        /// is centred at X = 3 × 2 + 1 = 7.
        /// </summary>
        internal double DistanceShape { get; set; }

        internal PlateControlDataType PlateControlDataType
        {
            get
            {
                return this._plateControlDataType;
            }
            set
            {
                // Switching the data type discards all shapes and flashing entries first, so no
                // child of the old type is left to fail the casts done in the new mode.
                this.ClearAll();
                this._plateControlDataType = value;
            }
        }

        /// <summary>
        /// When false, numeric and XY heights are forced to 0 and the Factor of XY and XYZ plates
        /// is set to 0 after each update.
        /// </summary>
        internal bool ProjectionMode { get; set; }

        /// <summary>
        /// Output rather than input: holds the range behind the most recently computed scale and is
        /// overwritten by whichever plate was updated last.
        /// </summary>
        internal double MaxValue { get; set; }

        internal double MinValue { get; set; }

        /// <summary>
        /// Angle in radians; CreateXYPlate turns it into a negated rotation in degrees for each new
        /// XY plate.
        /// </summary>
        public double AngleXZ { get; set; }

        internal double Opacity
        {
            get
            {
                return this._opacity;
            }
            set
            {
                this._opacity = value;
                this.SetOpacity(value);
            }
        }

        /// <summary>
        /// Plate-wide X and Y extents for XYZ data, copied from the PlateDataXYZ in DrawShapes and
        /// used as the first two parts of every XYZ plate's MaxValuePlate.
        /// </summary>
        internal int XYZMaxX { get; set; }

        internal int XYZMaxY { get; set; }

        internal bool Outline
        {
            get
            {
                return this._outline;
            }
            set
            {
                this._outline = value;
                this.SetOutline(value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// _outline starts true, so new plates show their outline until Outline is set, and
        /// _pointNum starts at 0, the first point.
        /// </summary>
        private void InitParams()
        {
            this._selectedPointSize = (int)this._appreader.SelectedPointSize;
            this._selectedColour = this._appreader.SelectedColour;
            this._highlightedColour = this._appreader.HighlightedColour;
            this._pointNum = 0;
            this._outline = true;
            this._timerContainer = new TimerContainer(this);
            this._timerContainer.SetTimerInterval(this._appreader.FlashRate);
        }

        /// <summary>
        /// Textual wells have no 3D shape: only a NumericPlate carrying the id is announced through
        /// NewShapeAppeared, and nothing is added to Children.
        /// </summary>
        private void CreateTextualPlate(uint controlId)
        {
            NumericPlate numericPlate = new NumericPlate() { Id = controlId };
            this.NewShapeAppeared?.Invoke(numericPlate, new EventArgs());
        }

        /// <summary>
        /// IsRendering stays false while size, position and appearance are assigned and is switched
        /// on afterwards; then listeners are notified and the plate joins Children, in that order.
        /// </summary>
        private NumericPlate CreateNumericPlate(uint id)
        {
            NumericPlate Element = new NumericPlate();
            Element.IsRendering = false;
            Element.Id = id;
            Element.Size = ControlSize;
            Element.PosShape = PosShape;
            Element.Opacity = Opacity;
            Element.OutLine = this._outline;
            // Example: Columns 12 and id 14 give row 1 and column 1, so X = Startposition.X + 1.5
            // × DistanceShape and Z = Startposition.Z + 1.5 × DistanceShape.
            Element.X = Startposition.X + (GetColumn(id) * DistanceShape) + (DistanceShape / 2.0);
            Element.Y = 0;
            Element.Z = Startposition.Z + (GetRow(id) * DistanceShape) + (DistanceShape / 2.0);
            Element.MaxShapeHeight = this.MaxShapeHeight;
            Element.IsRendering = true;
            this.NewShapeAppeared?.Invoke(Element, new EventArgs());
            Children.Add(Element);
            return Element;
        }

        /// <summary>
        /// Builds one numeric well from the data snapshot; a well that has no entry in the data is
        /// still created, with value 0 and a white surface, so the grid stays complete.
        /// </summary>
        private void SetNumericPlate(uint controlId, PlateDataNumeric data)
        {
            NumericDataElement dataElement = data.GetPosition(controlId);
            NumericPlate element = this.CreateNumericPlate(controlId);
            element.IsRendering = false;
            if (dataElement != null)
            {
                double dResult;
                // The value text is parsed with the invariant culture and NumberStyles.Float, so
                // "2.5" is accepted and "2,5" is not; text that fails to parse becomes NaN and the
                // well is drawn with scale and height 0.
                if (!double.TryParse(dataElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dResult))
                {
                    dResult = double.NaN;
                }
                element.SurfaceColor = dataElement.ColourInner;
                element.ColourInner = dataElement.ColourInner;
                element.ColourOuter = dataElement.ColourOuter;
                if (dataElement.IsFlashing == true)
                {
                    this._flashingList.Add(element);
                }
                // Explicit hover text wins; otherwise the parsed number is shown in the current
                // culture, and a well whose value text is empty gets no hover text at all.
                if (string.IsNullOrEmpty(dataElement.HoverText))
                {
                    if (!string.IsNullOrEmpty(dataElement.Value))
                    {
                        element.HoverText = dResult.ToString(CultureInfo.CurrentCulture);
                    }
                }
                else
                {
                    element.HoverText = dataElement.HoverText;
                }
                if (!double.IsNaN(dResult))
                {
                    element.Value = dResult;
                    // Scale is the well's share of the plate-wide maximum: value 5 with
                    // data.MaxValue 20 gives 0.25, and with MaxShapeHeight 10 a height of 2.5.
                    element.Scale = element.Value / data.MaxValue;
                    element.Height = this.MaxShapeHeight * element.Scale;
                    element.MaxValuePlate = data.MaxValue;
                    this.MaxValue = element.MaxValuePlate;
                    this.ShapeValueChanged?.Invoke(element, new PlateArgs(element.Id, element.Value, element.HoverText));
                }
                else
                {
                    element.Value = 0;
                    element.Scale = 0;
                    element.Height = 0;
                    element.MaxValuePlate = data.MaxValue;
                }
            }
            else
            {
                element.Value = 0;
                element.SurfaceColor = Colors.White;
            }
            // Without projection every numeric bar is flattened, whatever scale was computed
            // above.
            if (ProjectionMode == false)
            {
                element.Height = 0.0;
            }
            element.IsRendering = true;
        }

        /// <summary>
        /// Unlike CreateNumericPlate, the plate joins Children before NewShapeAppeared is raised;
        /// new XY plates start with a red surface and copy the current point mode, point index and
        /// selection colours.
        /// </summary>
        private XYPlate CreateXYPlate(uint id)
        {
            // RotateY converts AngleXZ from radians to degrees and negates it, so π/2 becomes -90;
            // FirstPointY is fixed at 0.1 and BasePointZ equals the well's Z centre.
            XYPlate plate = new XYPlate() { IsRendering = false,
                Id = id,
                Width = ControlSize,
                Opacity = Opacity,
                Outline = this.Outline,
                FirstPointX = Startposition.X + (GetColumn(id) * DistanceShape) + (DistanceShape / 2.0),
                FirstPointY = 0.1,
                FirstPointZ = Startposition.Z + (GetRow(id) * DistanceShape) + (DistanceShape / 2.0),
                BasePointZ = Startposition.Z + (GetRow(id) * DistanceShape) + (DistanceShape / 2.0),
                PointMode = PointMode,
                PointData = this.PointData,
                PointNum = PointNum,
                SelectedPointSize = this._selectedPointSize,
                SelectedColour = this._selectedColour,
                HighlightedColour = this._highlightedColour,
                MaxShapeHeight = this.MaxShapeHeight,
                RotateY = -this.AngleXZ / Math.PI * 180,
                IsColor = true,
                SurfaceColor = Colors.Red
            };
            Children.Add(plate);
            this.NewShapeAppeared?.Invoke(plate, new EventArgs());
            plate.IsRendering = true;
            return plate;
        }

        /// <summary>
        /// The plate is created before the data lookup, so every well of the grid gets an XY plate
        /// even without data, and its surface colour comes from data.GetInnerColour.
        /// </summary>
        private void SetXYPlate(uint controlId, PlateDataXY data)
        {
            XYPlate element = this.CreateXYPlate(controlId);
            XYDataElement dataElement = data.GetPosition(controlId);
            element.SurfaceColor = data.GetInnerColour(controlId);
            element.IsRendering = false;
            if (dataElement != null)
            {
                if (dataElement.Points.Count > 0)
                {
                    element.ColourInner = dataElement.ColourInner;
                    element.ColourOuter = dataElement.ColourOuter;
                    if (dataElement.IsFlashing == true)
                    {
                        this._flashingList.Add(element);
                    }
                    element.Points = dataElement.Points;
                    element.MaxPoint = new Point(dataElement.MaxX, dataElement.MaxY);
                    element.MinPoint = new Point(dataElement.MinX, dataElement.MinY);
                    // A flat curve would give a zero Y range, so its minimum Y drops to 0: points
                    // all at Y 3 give a range from 0 to 3 instead of 3 to 3.
                    if (dataElement.MaxY == dataElement.MinY)
                    {
                        element.MinPoint = new Point(element.MinPoint.X, 0);
                    }
                    element.MaxPlatePoint = new Point(data.MaxX, data.MaxY);
                    element.MinPlatePoint = new Point(data.MinX, data.MinY);
                    // The same zero-range guard, applied to the plate-wide extents that all wells
                    // share.
                    if (element.MinPlatePoint.Y == element.MaxPlatePoint.Y)
                    {
                        element.MinPlatePoint = new Point(element.MinPlatePoint.X, 0);
                    }
                    // Scale and height are computed only after the points and both ranges are in
                    // place, because UpdateXYPlate reads all of them.
                    this.UpdateXYPlate(element);
                }
                else
                {
                    element.Scale = 0;
                }
            }
            else
            {
                // Wells without data still get the plate-wide maximum, so later points added to
                // them scale against the same range.
                element.Height = 0;
                element.MaxPlatePoint = new Point(data.MaxX, data.MaxY);
            }
            element.IsRendering = true;
            if (this.ProjectionMode == false)
            {
                element.Height = 0;
            }
        }

        /// <summary>
        /// XYZ plates are not given PointNum here; UpdateXYZPlate sets it. The position uses the
        /// same row and column formula as the other shape kinds.
        /// </summary>
        private XYZPlate CreateXYZPlate(uint id)
        {
            XYZPlate Element = new XYZPlate
            {
                IsRendering = false,
                Id = id,
                XYZMaxX = this.XYZMaxX,
                XYZMaxY = this.XYZMaxY,
                Size = ControlSize,
                Opacity = Opacity,
                MaxShapeHeight = this.MaxShapeHeight,
                PointMode = PointMode,
                PointData = this.PointData,
                RelativeCharts = this.RelativeCharts,
                OutLine = this._outline
            };
            double xValue = Startposition.X + (GetColumn(id) * DistanceShape) + (DistanceShape / 2.0);
            double zValue = Startposition.Z + (GetRow(id) * DistanceShape) + (DistanceShape / 2.0);
            Element.X = xValue;
            Element.Z = zValue;
            Children.Add(Element);
            this.NewShapeAppeared?.Invoke(Element, new EventArgs());
            Element.IsRendering = true;
            return Element;
        }

        /// <summary>
        /// An XYZ plate is created only for a well whose data holds points, so in this mode
        /// Children can be shorter than Rows × Columns and is searched by Id rather than indexed by
        /// position.
        /// </summary>
        private void SetXYZPlate(uint controlId, PlateDataXYZ data)
        {
            XYZDataElement dataElement = data.GetPosition(controlId);
            if (dataElement != null)
            {
                if (dataElement.Points.Count > 0)
                {
                    XYZPlate element = this.CreateXYZPlate(controlId);
                    element.Points = dataElement.Points;
                    element.SurfaceColor = dataElement.ColourInner;
                    element.ColourInner = dataElement.ColourInner;
                    if (dataElement.IsFlashing == true)
                    {
                        this._flashingList.Add(element);
                    }
                    // The fourth argument is the point number, 0 here; X and Y come from the
                    // plate-wide grid extents and Z from the plate-wide maximum value.
                    element.MaxValuePlate = new Point3D(data.XYZMaxX, data.XYZMaxY, data.MaxZ, 0);
                    this.UpdateXYZPlate(element);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole grid: existing shapes and flashing entries are dropped, then ids 1 to
        /// Rows × Columns are assigned in row-major order, so 8 rows and 12 columns give ids 1 to
        /// 96. The branch follows the type recorded in the data, and the data object is cast to the
        /// matching PlateData subclass.
        /// </summary>
        internal void DrawShapes(PlateData data)
        {
            Children.Clear();
            _flashingList.Clear();
            uint id = 1;
            if(data.PlateControlDataType == PlateControlDataType.Numeric)
            {
                for (int row = 0; row < Rows; row++)
                {
                    for (int column = 0; column < Columns; column++)
                    {
                        this.SetNumericPlate(id, (PlateDataNumeric)data);
                        id++;
                    }
                }
            }
            else if (data.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int row = 0; row < Rows; row++)
                {
                    for (int column = 0; column < Columns; column++)
                    {
                        this.SetXYPlate(id, (PlateDataXY)data);
                        id++;
                    }
                }
            }
            else if (data.PlateControlDataType == PlateControlDataType.XYZList)
            {
                PlateDataXYZ plateData = (PlateDataXYZ)data;
                // The XYZ extents are stored on this instance before any plate is built, because
                // CreateXYZPlate copies XYZMaxX and XYZMaxY into each new plate.
                id = 1;
                var xYZMaxX = plateData.XYZMaxX;
                var xYZMaxY = plateData.XYZMaxY;
                XYZMaxX = xYZMaxX;
                XYZMaxY = xYZMaxY;
                for (int row = 0; row < Rows; row++)
                {
                    for (int column = 0; column < Columns; column++)
                    {
                        this.SetXYZPlate(id, plateData);
                        id++;
                    }
                }
            }
            else if(data.PlateControlDataType == PlateControlDataType.Textual)
            {
                for (int row = 0; row < Rows; row++)
                {
                    for (int column = 0; column < Columns; column++)
                    {
                        this.CreateTextualPlate(id);
                        id++;
                    }
                }
            }
        }

        /// <summary>
        /// XYZ plates are also re-centred from their Id with the same arithmetic as GetRow and
        /// GetColumn: Id 14 with 12 columns gives r = 1 and c = 14 − 12 − 1 = 1.
        /// </summary>
        private void SetControlSize(double value)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                if (this.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    ((NumericPlate)Children[index]).Size = value;
                }
                else if (this.PlateControlDataType == PlateControlDataType.XYList)
                {
                    ((XYPlate)Children[index]).Width = value;
                }
                else if (this.PlateControlDataType == PlateControlDataType.XYZList)
                {
                    XYZPlate xyzPlate = (XYZPlate)Children[index];
                    xyzPlate.Size = value;
                    var r = (xyzPlate.Id - 1) / Columns;
                    var c = xyzPlate.Id - r * Columns - 1;
                    var x = Startposition.X + (c * DistanceShape) + (DistanceShape / 2);
                    var y = Startposition.Z + (r * DistanceShape) + (DistanceShape / 2);
                    xyzPlate.X = x;
                    xyzPlate.Z = y;
                }
            }
        }

        private void SetPosShape(PlateControlPosShape value)
        {
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((NumericPlate)Children[index]).PosShape = value;
                }
            }
        }

        /// <summary>
        /// After each plate's mode is switched, the scale and height of every plate are recomputed
        /// so the shapes match the new mode.
        /// </summary>
        private void SetPointMode(bool value)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYPlate)Children[index]).PointMode = value;
                }
                this.UpdateXYPlates();
            }
            else
                if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYZPlate)Children[index]).PointMode = value;
                }
                this.UpdateXYZPlates();
            }
        }

        /// <summary>
        /// Each plate is rescaled right after its own PointData changes, so the new axis takes
        /// effect plate by plate.
        /// </summary>
        private void SetPointData(PointDataType value)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYPlate)Children[index]).PointData = value;
                    this.UpdateXYPlate((XYPlate)Children[index]);
                }
            }
            else
                if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYZPlate)Children[index]).PointData = value;
                    this.UpdateXYZPlate((XYZPlate)Children[index]);
                }
            }
        }

        /// <summary>
        /// Only existing plates change here; plates created later read Opacity when they are built.
        /// </summary>
        private void SetOpacity(double value)
        {
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((NumericPlate)(ModelVisual3D)Children[index]).Opacity = value;
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYPlate)(ModelVisual3D)Children[index]).Opacity = value;
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYZPlate)(ModelVisual3D)Children[index]).Opacity = value;
                }
            }
        }

        /// <summary>
        /// XY plates expose Outline while numeric and XYZ plates expose OutLine; in textual mode
        /// Children is empty, so nothing changes.
        /// </summary>
        private void SetOutline(bool value)
        {
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((NumericPlate)(ModelVisual3D)Children[index]).OutLine = value;
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYPlate)(ModelVisual3D)Children[index]).Outline = value;
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    ((XYZPlate)(ModelVisual3D)Children[index]).OutLine = value;
                }
            }
        }

        /// <summary>
        /// Rescales every XY plate; all children are cast to XYPlate, so this is called only in XY
        /// mode.
        /// </summary>
        private void UpdateXYPlates()
        {
            for (int index = 0; index < Children.Count; index++)
            {
                this.UpdateXYPlate((XYPlate)Children[index]);
            }
        }

        /// <summary>
        /// Point mode scales a plate by one chosen point against the plate-wide maximum on the
        /// chosen axis; otherwise the plate computes its scale from all its points through
        /// GetScale. Either way MaxValue and MinValue are overwritten to describe the range just
        /// used.
        /// </summary>
        private void UpdateXYPlate(XYPlate plate)
        {
            plate.IsRendering = false;
            int Count = plate.Points.Count;
            if (PointMode)
            {
                // PointNum is a 0-based index into Points; a plate with fewer points than that is
                // flattened to scale 0.
                if (this.PointNum < Count)
                {
                    if (this.PointData == PointDataType.X)
                    {
                        var X = (int)PointNum;
                        if (plate.MaxPlatePoint.X != 0)
                        {
                            // Example: PointNum 2, Points[2].X 30 and MaxPlatePoint.X 60 give
                            // scale 0.5; a zero maximum yields scale 0 instead of a division by
                            // zero.
                            plate.Scale = plate.Points[X].X / plate.MaxPlatePoint.X;
                        }
                        else
                        {
                            plate.Scale = 0;
                        }
                        this.MaxValue = plate.MaxPlatePoint.X;
                        this.MinValue = 0;
                    }
                    else
                    {
                        // XY plates are scaled only on the X or Y axis; any other PointData leaves
                        // the plate's previous scale in place.
                        if (this.PointData == PointDataType.Y)
                        {
                            var Y = (int)PointNum;
                            if (plate.MaxPlatePoint.Y != 0)
                            {
                                plate.Scale = plate.Points[Y].Y / plate.MaxPlatePoint.Y;
                            }
                            else
                            {
                                plate.Scale = 0;
                            }
                            MaxValue = plate.MaxPlatePoint.Y;
                            MinValue = 0;
                        }
                    }

                }
                else
                {
                    plate.Height = 0;
                    plate.Scale = 0;
                }
                // Height is derived from the scale on both branches, so a plate flattened above
                // stays flat because its Scale is 0 as well.
                plate.Height = this.MaxShapeHeight * plate.Scale;
            }
            else
            {
                if (plate.Points.Count > 0)
                    this.SetScaleXY(plate);
                else
                {
                    plate.Scale = 0;
                }
                // MaxValue becomes the larger magnitude of the plate-wide Y extremes, so Y from -7
                // to 5 reports 7; MinValue is reset to 0, and neither changes if the minimum lies
                // above the maximum.
                if(plate.MaxPlatePoint.Y >= plate.MinPlatePoint.Y)
                { 
                    this.MaxValue = Math.Max(Math.Abs(plate.MaxPlatePoint.Y), Math.Abs(plate.MinPlatePoint.Y));
                    this.MinValue = 0;
                }
            }
            // Without projection the XY plate's Factor is zeroed after each rescale.
            if (ProjectionMode == false)
            {
                plate.Factor = 0;
            }
            plate.IsRendering = true;
        }

        /// <summary>
        /// Takes the scale from the plate's own calculation and derives the height from it, e.g.
        /// scale 0.3 with MaxShapeHeight 10 gives height 3.
        /// </summary>
        private void SetScaleXY(XYPlate plate)
        {
            plate.Scale = plate.GetScale();
            plate.Height = this.MaxShapeHeight * plate.Scale;
        }

        /// <summary>
        /// _pointNumChanged is cleared only after every plate has been updated, so each plate sees
        /// the change and resets Factor.
        /// </summary>
        private void UpdateXYZPlates()
        {
            for (int index = 0; index < Children.Count; index++)
            {
                this.UpdateXYZPlate((XYZPlate)Children[index]);
            }
            this._pointNumChanged = false;
        }

        /// <summary>
        /// XYZ plates take the point number 1-based, so PointNum 0 becomes plate.PointNum 1. No
        /// scale is set here: only MaxValue is read from the plate-wide maximum, on the chosen axis
        /// in point mode or on Z otherwise.
        /// </summary>
        private void UpdateXYZPlate(XYZPlate plate)
        {
            plate.IsRendering = false;
            int Count = plate.Points.Count;
            plate.PointNum = PointNum + 1;
            if (PointMode)
            {
                // When the index lies beyond the plate's points, MaxValue keeps its previous
                // value.
                if (this.PointNum < Count)
                {
                    switch (this.PointData)
                    {
                        case PointDataType.X:
                            this.MaxValue = plate.MaxValuePlate.X;
                            break;
                        case PointDataType.Y:
                            this.MaxValue = plate.MaxValuePlate.Y;
                            break;
                        case PointDataType.Z:
                            this.MaxValue = plate.MaxValuePlate.Z;
                            break;
                        default:
                            break;
                    }
                    
                }
            }
            else
            {
                MaxValue = plate.MaxValuePlate.Z;
            }
            if (ProjectionMode == false)
            {
                plate.Factor = 0;
            }
            // A point index change resets Factor even when projection is on.
            if (_pointNumChanged == true)
            {
                plate.Factor = 0;
            }
            plate.IsRendering = true;
        }

        /// <summary>
        /// Appends one point to a well, creating the well if needed, then keeps plate-wide and
        /// per-well extents consistent before rescaling every XY plate. After the lookup or
        /// creation Children holds at least this plate, so the block that reads the plate-wide
        /// range from Children[0] runs.
        /// </summary>
        internal void AddPointXY(uint uPosition, double dX, double dY)
        {
            XYPlate plate = this.GetXYPlate(uPosition);
            if (plate == null)
            {
                plate = this.CreateXYPlate(uPosition);
            }
            plate.IsRendering = false;
            // Point numbers are 1-based and follow insertion order: the third point added to a
            // well gets number 3.
            plate.Points.Add(new Point2D(dX, dY, (uint)(plate.Points.Count + 1)));
            if (Children.Count > 0)
            {
                // The Y maximum is handled before X, so that when the X branch copies
                // Children[0]'s MaxPlatePoint it already holds any new Y maximum.
                if (dY > ((XYPlate)Children[0]).MaxPlatePoint.Y)
                {
                    this.SetMaximumYValueXY(uPosition, dY);
                }
                else
                {
                    plate.MaxPlatePoint = new Point(((XYPlate)Children[0]).MaxPlatePoint.X, ((XYPlate)Children[0]).MaxPlatePoint.Y);
                }
                if (dX > ((XYPlate)Children[0]).MaxPlatePoint.X)
                {
                    this.SetMaximumXValueXY(uPosition, dX);
                }
                else
                {
                    plate.MaxPlatePoint = new Point(((XYPlate)Children[0]).MaxPlatePoint.X, ((XYPlate)Children[0]).MaxPlatePoint.Y);
                }
                this.CorrectXYMinMaxValue(plate);
                // While exactly two points exist across the whole plate, the plate-wide minimum is
                // derived from those two; from the third point on, a new lower Y is spread to
                // every plate.
                if (this.GetCountXYPoints() == 2)
                {
                    this.CorrectXYMinimumValue(plate, uPosition, dY);
                }
                else
                {
                    if (dY < ((XYPlate)Children[0]).MinPlatePoint.Y)
                    {
                        this.SetMinimumYValueXY(uPosition, dY);
                    }
                    else
                    {
                        plate.MinPlatePoint = new Point(((XYPlate)Children[0]).MinPlatePoint.X, ((XYPlate)Children[0]).MinPlatePoint.Y);
                    }
                }
            }
            // The well's own extents grow independently of the plate-wide ones, one axis at a
            // time.
            if (dX > plate.MaxPoint.X)
            {
                plate.MaxPoint = new Point(dX, plate.MaxPoint.Y);
            }
            if (dY > plate.MaxPoint.Y)
            {
                plate.MaxPoint = new Point(plate.MaxPoint.X, dY);
            }
            if (dX < plate.MinPoint.X)
            {
                plate.MinPoint = new Point(dX, plate.MinPoint.Y);
            }
            if (dY < plate.MinPoint.Y)
            {
                plate.MinPoint = new Point(plate.MinPoint.X, dY);
            }
            plate.IsRendering = true;
            // Every XY plate is rescaled, because the plate-wide extents may have changed for all
            // of them.
            this.UpdateXYPlates();
        }

        /// <summary>
        /// A Z above Children[0]'s maximum becomes the new maximum on every XYZ plate, each keeping
        /// its own point number; otherwise this plate copies the current maximum with point number
        /// 1. Point numbers of new points are 1-based.
        /// </summary>
        internal void SetPointXYZ(uint pos, uint uX, uint uY, double dZ)
        {
            XYZPlate plate = this.GetXYZPlate(pos);
            if (plate == null)
            {
                plate = this.CreateXYZPlate(pos);
            }
            plate.IsRendering = false;
            plate.Points.Add(new Point3D(uX, uY, dZ, (uint)(plate.Points.Count + 1)));
            if (Children.Count > 0)
            {
                if (dZ > ((XYZPlate)Children[0]).MaxValuePlate.Z)
                {
                    for (var index = 0; index < Children.Count; index++)
                    {
                        XYZPlate p = ((XYZPlate)Children[index]);
                        p.MaxValuePlate = new Point3D(XYZMaxX, XYZMaxY, dZ, p.MaxValuePlate.Num);
                    }
                }
                else
                {
                    plate.MaxValuePlate = new Point3D(XYZMaxX, XYZMaxY, ((XYZPlate)Children[0]).MaxValuePlate.Z, 1);
                }
            }
            if (this.ProjectionMode == false)
            {
                plate.Factor = 0;
            }
            plate.IsRendering = true;
            this.UpdateXYZPlates();
        }

        /// <summary>
        /// The plate-wide maximum lives on Children[0]: a value above it rescales every numeric
        /// plate through SetMaximumNumericValue, otherwise only this plate is rescaled.
        /// </summary>
        internal void SetPointNumeric(uint pos, double dData)
        {
            NumericPlate plate = this.GetNumericPlate(pos);
            if (plate == null)
            {
                plate = this.CreateNumericPlate(pos);
            }
            plate.IsRendering = false;
            plate.Value = dData;
            if (Children.Count > 0)
            {
                plate.MaxValuePlate = ((NumericPlate)Children[0]).MaxValuePlate;
            }
            if (dData > plate.MaxValuePlate)
            {
                this.SetMaximumNumericValue(dData);
                this.MaxValue = plate.MaxValuePlate;
            }
            else
            {
                // Negative values skip rescaling and keep the previous scale and height, while 0
                // passes and gives height 0. Example: maximum 10, value 4 and MaxShapeHeight 6
                // give scale 0.4 and height 2.4.
                if (dData > -Double.Epsilon)
                {
                    plate.Scale = plate.Value / plate.MaxValuePlate;
                    plate.Height = plate.Scale * plate.MaxShapeHeight;
                }
            }
            if(this.ProjectionMode == false)
            {
                plate.Height = 0;
            }
            plate.IsRendering = true;
            this.ShapeValueChanged.Invoke(plate, new PlateArgs(plate.Id, plate.Value, plate.HoverText));
            this.NewShapeAppeared.Invoke(plate, new EventArgs());
        }

        /// <summary>
        /// Called by the PlateControlDataType setter before the new type is stored, so both lists
        /// are empty when the mode changes.
        /// </summary>
        private void ClearAll()
        {
            Children.Clear();
            this._flashingList.Clear();
        }

        /// <summary>
        /// Rescales every numeric plate against the new maximum: with maximum 20, a plate valued 5
        /// gets scale 0.25; without projection the height still ends at 0.
        /// </summary>
        private void SetMaximumNumericValue(double value)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                NumericPlate tempPlate = ((NumericPlate)Children[index]);
                tempPlate.IsRendering = false;
                tempPlate.MaxValuePlate = value;
                tempPlate.Scale = tempPlate.Value / tempPlate.MaxValuePlate;
                tempPlate.Height = tempPlate.Scale * tempPlate.MaxShapeHeight;
                if (this.ProjectionMode == false)
                {
                    tempPlate.Height = 0;
                }
                tempPlate.IsRendering = true;
            }
        }

        /// <summary>
        /// Spreads a new plate-wide X maximum to every XY plate, keeping each plate's Y maximum;
        /// the well with id pos also takes the whole plate-wide maximum point as its own MaxPoint.
        /// </summary>
        private void SetMaximumXValueXY(uint pos, double value)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                XYPlate tempPlate = ((XYPlate)Children[index]);
                tempPlate.MaxPlatePoint = new Point(value, tempPlate.MaxPlatePoint.Y);
                if (tempPlate.Id == pos)
                {
                    tempPlate.MaxPoint = new Point(tempPlate.MaxPlatePoint.X, tempPlate.MaxPlatePoint.Y);
                }
            }
        }

        /// <summary>
        /// Spreads a new plate-wide Y maximum to all XY plates; a negative value such as -2 is
        /// stored as 0.
        /// </summary>
        private void SetMaximumYValueXY(uint pos, double value)
        {
            // Me aseguro que sea mayor que 0 para evitar la ejecución infinita de UpdateXYPlate cuando value es menor que 0
            if (value < 0)
            {
                value = 0;
            }

            for (int index = 0; index < Children.Count; index++)
            {
                XYPlate tempPlate = ((XYPlate)Children[index]);
                tempPlate.MaxPlatePoint = new Point(tempPlate.MaxPlatePoint.X, value);
                if (tempPlate.Id == pos)
                {
                    tempPlate.MaxPoint = new Point(tempPlate.MaxPlatePoint.X, tempPlate.MaxPlatePoint.Y);
                }
            }
        }

        /// <summary>
        /// Spreads a new plate-wide Y minimum to every XY plate; the well with id pos also takes
        /// the plate-wide minimum point as its own MinPoint.
        /// </summary>
        private void SetMinimumYValueXY(uint pos, double value)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                XYPlate tempPlate = ((XYPlate)Children[index]);
                tempPlate.MinPlatePoint = new Point(tempPlate.MinPlatePoint.X, value);
                if (tempPlate.Id == pos)
                {
                    tempPlate.MinPoint = new Point(tempPlate.MinPlatePoint.X, tempPlate.MinPlatePoint.Y);
                }
            }
        }

        /// <summary>
        /// A minimum above the maximum on either axis is reset to 0 in both the plate-wide and the
        /// well's own minimum, e.g. min Y 4 with max Y 2 becomes min Y 0.
        /// </summary>
        private void CorrectXYMinMaxValue(XYPlate plate)
        {
            if ((plate.MinPlatePoint.Y > plate.MaxPlatePoint.Y))
            {
                plate.MinPlatePoint = new Point(plate.MinPlatePoint.X, 0);
                plate.MinPoint = new Point(plate.MinPoint.X, 0);
            }
            if ((plate.MinPlatePoint.X > plate.MaxPlatePoint.X))
            {
                plate.MinPlatePoint = new Point(0, plate.MinPlatePoint.Y);
                plate.MinPoint = new Point(0, plate.MinPoint.Y);
            }
        }

        /// <summary>
        /// Sets the minimum from the only two points on the plate, with X fixed at 0. Example: the
        /// first point, in well 3, has Y 5; a new point in well 7 with Y 2 gives both wells a
        /// minimum of (0, 2), while with Y 8 only well 7 takes (0, 5).
        /// </summary>
        private void CorrectXYMinimumValue(XYPlate plate, uint pos, double value)
        {
            XYPlate plate2 = this.GetSecondPoint(pos);
            if (plate2 == plate)
            {
                if (value < plate.Points[0].Y)
                {
                    plate.MinPlatePoint = new Point(0, value);
                    plate.MinPoint = new Point(0, value);
                }
                else
                {
                    plate.MinPlatePoint = new Point(0, plate.Points[0].Y);
                    plate.MinPoint = new Point(0, plate.Points[0].Y);
                }
            }
            else
            {
                if (value < plate2.Points[0].Y)
                {
                    plate.MinPlatePoint = new Point(0, value);
                    plate.MinPoint = new Point(0, value);
                    plate2.MinPlatePoint = new Point(0, value);
                    plate2.MinPoint = new Point(0, value);
                }
                else
                {
                    plate.MinPlatePoint = new Point(0, plate2.Points[0].Y);
                    plate.MinPoint = new Point(0, plate2.Points[0].Y);
                }
            }
        }

        /// <summary>
        /// Linear search by Id; null means the well has no shape yet, and callers then create it on
        /// demand. Every child is cast, so all children must be numeric plates.
        /// </summary>
        private NumericPlate GetNumericPlate(uint id)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                if (((NumericPlate)Children[index]).Id == id)
                {
                    return (NumericPlate)Children[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Same search for XY plates; returns null when no XY plate with that id exists.
        /// </summary>
        private XYPlate GetXYPlate(uint id)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                if (((XYPlate)Children[index]).Id == id)
                {
                    return (XYPlate)Children[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first XYZ plate with the id, or null; XYZ wells may be missing because
        /// SetXYZPlate skips wells without points.
        /// </summary>
        private XYZPlate GetXYZPlate(uint pos)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                if (((XYZPlate)Children[index]).Id == pos)
                {
                    return (XYZPlate)Children[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches both the well id and the point number stored on the plate; null when no plate
        /// matches.
        /// </summary>
        private XYZPlate GetXYZPlate(uint pos, uint pNum)
        {
            for (int index = 0; index < Children.Count; index++)
            {
                XYZPlate plate = (XYZPlate)Children[index];
                if (plate.Id == pos && plate.PointNum == pNum)
                {
                    return plate;
                }
            }
            return null;
        }

        /// <summary>
        /// Textual and any other mode return null, because their wells have no shapes in Children.
        /// </summary>
        private Shape3D GetShape(uint pos)
        {
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                return this.GetNumericPlate(pos);
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                return this.GetXYPlate(pos);
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                return this.GetXYZPlate(pos);
            }
            return null;
        }

        /// <summary>
        /// Setting a colour on a well that has no shape yet creates it. For XYZ plates only the
        /// surface colour changes, on every child with that id, and ColourInner is left as it was.
        /// </summary>
        internal void SetInnerColour(uint iPosition, Color newInnerColour)
        {
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                NumericPlate plate = this.GetNumericPlate(iPosition);
                if (plate != null)
                {
                    plate.ColourInner = newInnerColour;
                    plate.SurfaceColor = newInnerColour;
                }
                else
                {
                    plate = this.CreateNumericPlate(iPosition);
                    plate.ColourInner = newInnerColour;
                    plate.SurfaceColor = newInnerColour;

                }
            }
            else
            {
                if (this.PlateControlDataType == PlateControlDataType.XYList)
                {
                    XYPlate plate = this.GetXYPlate(iPosition);
                    if (plate != null)
                    {
                        plate.SurfaceColor = newInnerColour;
                        plate.ColourInner = newInnerColour;
                    }
                    else
                    {
                        plate = this.CreateXYPlate(iPosition);
                        plate.SurfaceColor = newInnerColour;
                        plate.ColourInner = newInnerColour;

                    }
                }
                else
                {
                    if (this.PlateControlDataType == PlateControlDataType.XYZList)
                    {
                        XYZPlate plate = this.GetXYZPlate(iPosition);
                        if (plate == null)
                        {
                            plate = this.CreateXYZPlate(iPosition);
                        }
                        for (int index = 0; index < Children.Count; index++)
                        {
                            if (((XYZPlate)Children[index]).Id == iPosition)
                            {
                                ((XYZPlate)Children[index]).SurfaceColor = newInnerColour;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// num is the 1-based point index. The whole well is marked as well, when GetShape finds
        /// a well.
        /// </summary>
        internal void SetPointIsCrossed(int iPosition, int num, bool isCrossed)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                XYPlate plate = this.GetXYPlate((uint)iPosition);
                // When no plate is found, plate?.Points.Count is null and the lifted comparison is
                // false, so the point update is skipped.
                if (num <= plate?.Points.Count)
                {
                    plate.Points[(num - 1)].IsCrossed = isCrossed;
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                // XYZ plates are matched by id and by a stored point number equal to num - 1.
                XYZPlate plate = this.GetXYZPlate((uint)iPosition, (uint)num - 1);
                if (num <= plate?.Points.Count)
                {
                    plate.Points[(num - 1)].IsCrossed = isCrossed;
                }
            }
            // The well as a whole is marked through GetShape, which looks up by id only,
            // independently of the point lookup above.
            Shape3D plate2 = this.GetShape((uint)iPosition);
            if (plate2 != null)
            {
                plate2.IsCrossed = isCrossed;
            }
        }

        internal void SetPointIsFlagged(int iPosition, int num, bool isFlagged)
        {
            // Unlike the crossed, highlighted and selected setters, the XYZ branch looks the plate
            // up by id alone. num is 1-based, so num 1 flags Points[0].
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                XYPlate plate = this.GetXYPlate((uint)iPosition);
                if (plate != null)
                {
                    if (num <= plate.Points.Count)
                    {
                        plate.Points[(num - 1)].IsFlagged = isFlagged;
                    }
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                XYZPlate plate = this.GetXYZPlate((uint)iPosition);
                if (plate != null && num <= plate.Points.Count)
                {
                    plate.Points[num - 1].IsFlagged = isFlagged;
                }
            }
        }

        internal void SetPointIsHighlighted(int iPosition, int num, bool isHighlighted)
        {
            // num is 1-based and numbers above the plate's point count are ignored; a missing
            // plate leaves everything unchanged.
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                XYPlate plate = this.GetXYPlate((uint)iPosition);
                if (plate != null)
                {
                    if (num <= plate.Points.Count)
                    {
                        plate.Points[(num - 1)].IsHighlighted = isHighlighted;
                    }
                }
            }
            else if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                XYZPlate plate = this.GetXYZPlate((uint)iPosition, (uint)num - 1);
                if (plate != null)
                {
                    if (num <= plate.Points.Count)
                    {
                        plate.Points[(num - 1)].IsHighlighted = isHighlighted;
                    }
                }
            }
        }

        internal void SetPointIsSelected(int iPosition, int num, bool isSelected)
        {
            // In XY mode, num is 1-based and values above the plate's point count are ignored.
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                XYPlate plate = this.GetXYPlate((uint)iPosition);
                if (plate != null && num <= plate.Points.Count && num <= plate.Points.Count)
                {
                    plate.Points[(num - 1)].IsSelected = isSelected;
                }
            }
            else
            {
                if (this.PlateControlDataType == PlateControlDataType.XYZList)
                {
                    // XYZ plates are matched by id and by a stored point number equal to num - 1,
                    // as in SetPointIsCrossed.
                    XYZPlate plate = this.GetXYZPlate((uint)iPosition, (uint)num - 1);
                    if (plate != null)
                    {
                        plate.Points[(num - 1)].IsSelected = isSelected;
                    }
                }
            }
        }

        internal void SetPosHoverText(int iPosition, string newHoverText)
        {
            // Only numeric wells carry hover text here, and listeners receive the new text through
            // ShapeValueChanged; other modes and missing wells are ignored.
            if (this.PlateControlDataType == PlateControlDataType.Numeric)
            {
                NumericPlate plate = this.GetNumericPlate((uint)iPosition);
                if (plate != null)
                {
                    plate.HoverText = newHoverText;
                    this.ShapeValueChanged.Invoke(plate, new PlateArgs(plate.Id, plate.Value, plate.HoverText));
                }
            }
        }

        internal void SetPosIsFlashing(int iPosition, bool isFlashing)
        {
            // Turning flashing on registers a plate in _flashingList only once. Turning it off
            // restores the inner colour before removal, so a plate caught in its selected-colour
            // phase does not keep that colour.
            if (isFlashing == true)
            {
                if (this.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    NumericPlate plate = this.GetNumericPlate((uint)iPosition);
                    if (plate != null)
                    {
                        if (_flashingList.Contains(plate) == false)
                        {
                            this._flashingList.Add(plate);
                        }
                    }
                }
                else
                {
                    if (this.PlateControlDataType == PlateControlDataType.XYList)
                    {
                        XYPlate plate = this.GetXYPlate((uint)iPosition);
                        if (plate != null)
                        {
                            if (_flashingList.Contains(plate) == false)
                            {
                                this._flashingList.Add(plate);
                            }
                        }
                    }
                    else
                    {
                        if (this.PlateControlDataType == PlateControlDataType.XYZList)
                        {
                            XYZPlate plate = this.GetXYZPlate(((uint)iPosition));
                            if (plate != null)
                            {
                                if (_flashingList.Contains(plate) == false)
                                {
                                    this._flashingList.Add(plate);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    NumericPlate plate = this.GetNumericPlate((uint)iPosition);
                    if (plate != null)
                    {
                        if (_flashingList.Contains(plate) == true)
                        {
                            plate.SurfaceColor = plate.ColourInner;
                            this._flashingList.Remove(plate);
                        }
                    }
                }
                else
                {
                    if (this.PlateControlDataType == PlateControlDataType.XYList)
                    {
                        XYPlate plate = this.GetXYPlate((uint)iPosition);
                        if (plate != null)
                        {
                            if (_flashingList.Contains(plate) == true)
                            {
                                plate.SurfaceColor = plate.ColourInner;
                                this._flashingList.Remove(plate);
                            }
                        }
                    }
                    else
                    {
                        if (this.PlateControlDataType == PlateControlDataType.XYZList)
                        {
                            XYZPlate plate = this.GetXYZPlate(((uint)iPosition));
                            if (plate != null)
                            {
                                // XYZ plates are repainted point by point from getMaterial whether
                                // or not they were listed, undoing any selected-colour material
                                // that Flashing left on them.
                                for (int index = 0; index < plate.GeometryPoints.Count; index++)
                                {
                                    plate.GeometryPoints[index].Material = plate.getMaterial(plate.Points[index]);
                                }

                                if (_flashingList.Contains(plate) == true)
                                {
                                    this._flashingList.Remove(plate);
                                }
                            }
                        }
                    }
                }
            }
            // The well's own IsFlashing flag is set last, through GetShape, for every mode that
            // has shapes.
            Shape3D plate2 = this.GetShape((uint)iPosition);
            if (plate2 != null)
            {
                plate2.IsFlashing = isFlashing;
            }
        }

        /// <summary>
        /// Row of a 1-based id in row-major numbering: with 12 columns, ids 1 to 12 are row 0 and
        /// id 13 is row 1.
        /// </summary>
        private uint GetRow(uint id)
        {
            return (id - 1) / (uint)Columns;
        }

        private uint GetColumn(uint id)
        {
            // Column within that row: id 13 with 12 columns gives 13 − 12 − 1 = 0.
            return id - (GetRow(id) * (uint)Columns) - 1;
        }

        /// <summary>
        /// Total number of points across all XY plates; 0 in any other mode.
        /// </summary>
        private int GetCountXYPoints()
        {
            int Count = 0;
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    var plate = (XYPlate)Children[index];
                    Count = Count + plate.Points.Count;
                }
            }
            return Count;
        }

        /// <summary>
        /// Used while the plate holds exactly two points in total: returns the first plate in
        /// Children order that holds two points, or one holding a single point for a well other
        /// than id; null in other modes or when nothing matches.
        /// </summary>
        private XYPlate GetSecondPoint(uint id)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                for (int index = 0; index < Children.Count; index++)
                {
                    XYPlate plate = (XYPlate)Children[index];
                    if (plate.Points.Count == 2)
                        return plate;
                    else
                    {
                        if (plate.Points.Count == 1)
                        {
                            if (plate.Id != id)
                                return plate;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Realiza el efecto de parpadeo de los platos seleccionados.
        /// Flashing effect in selected plates.
        /// </summary>
        public void Flashing()
        {
            // Each call flips every listed plate once, so repeated calls make it blink. Numeric
            // and XY plates swap between ColourInner and the selected colour, and comparing the
            // current surface colour with ColourInner decides the direction.
            for (int i = 0; i < this._flashingList.Count; i++)
            {
                if (this.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    NumericPlate plate = (NumericPlate)this._flashingList[i];
                    if (plate.SurfaceColor == plate.ColourInner)
                    {
                        plate.SurfaceColor = this._selectedColour;
                    }
                    else
                    {
                        plate.SurfaceColor = plate.ColourInner;
                    }
                }
                else if (this.PlateControlDataType == PlateControlDataType.XYList)
                {
                    XYPlate plate = (XYPlate)this._flashingList[i];
                    if (plate.SurfaceColor == plate.ColourInner)
                    {
                        plate.SurfaceColor = this._selectedColour;
                    }
                    else
                    {
                        plate.SurfaceColor = plate.ColourInner;
                    }
                }
                else if (this.PlateControlDataType == PlateControlDataType.XYZList)
                {
                    XYZPlate plate = (XYZPlate)this._flashingList[i];
                    for (int index = 0; index < plate.GeometryPoints.Count; index++)
                    {
                        // XYZ plates alternate per geometry point: a point already painted with a
                        // solid brush of the selected colour gets its normal material back from
                        // getMaterial, and any other gets a new selected-colour brush at the
                        // control's opacity. The cast expects each material to be a
                        // DiffuseMaterial.
                        if (((System.Windows.Media.Media3D.DiffuseMaterial)plate.GeometryPoints[index].Material).Brush is System.Windows.Media.SolidColorBrush
                            && ((SolidColorBrush)((System.Windows.Media.Media3D.DiffuseMaterial)plate.GeometryPoints[index].Material).Brush).Color == this._selectedColour)
                        {
                            plate.GeometryPoints[index].Material = plate.getMaterial(plate.Points[index]);
                        }
                        else
                        {
                            SolidColorBrush temp_brush = new SolidColorBrush();
                            temp_brush.Opacity = Opacity;
                            temp_brush.Color = this._selectedColour;
                            plate.GeometryPoints[index].Material = new DiffuseMaterial(temp_brush);
                        }
                    }
                }
            }
        }
        #endregion Method
    }
}
