/*
 * Builds and maintains a grid of 3D plate shapes, one per one-based id laid out row by row, and
 * keeps their sizes, colours and heights in step with plate data and display settings. The current
 * data type decides which kind of child every shape is: PlateMarker3D for Numeric values,
 * PlateVisual series for XY lists and PlateShape3D surfaces for XYZ lists, while Textual ids only
 * raise ShapeChanged. LoadData rebuilds every shape from a PlateData, whereas AddXYPoint,
 * AddXYZPoint and SetNumericValue update one shape at a time, create it when missing, and widen
 * the bounds shared by all shapes, using the first child as the holder of the plate-wide values.
 * Property setters push each change into the existing children, and shapes marked as flashing sit
 * in a separate list whose colours Flashing alternates with the plate colour. Set DataType before
 * loading or adding, because setting it clears the children and every later cast depends on it.
 */
namespace WPFPlateControl.Control3D {
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Media3D;
    using System.Windows.Media;
    using System.Globalization;
    using System.Windows;

    using PlateControls;
    using WPFPlateControl.Enumerations;
    using WPFPlateControl.PlateControlData;
    using WPFPlateControl.PlateControlData.Element;

    /// <summary>
    /// This object inherits from the ModelVisual3D class.
    /// Creates a projection of a geometric shapes in the 3D space.
    /// </summary>
    public class Shapes3D : ModelVisual3D, IFlashable {
        /// <summary>
        /// Band around zero used by SetNumericValue: a value such as 0.00005 lies inside it, so
        /// that marker gets zero Thickness and Height instead of a sliver.
        /// </summary>
        private const double Tolerance = 0.0001;

        /// <summary>
        /// Passed to each new XYZ shape as UseRelativeGradient; the setter only stores the value,
        /// so existing shapes keep the setting they were created with.
        /// </summary>
        private bool shapesHidden;
        private PlateControlPosShape positionShape;
        /// <summary>
        /// When true, XY and XYZ heights follow the single point at pointIndex instead of the whole
        /// series. It is read by setMaxValuesXY and setMaxValuesXYZ, which is why the property
        /// setter stores it before updating the shapes.
        /// </summary>
        private bool isFlashing;
        private PointDataType pointDataType;
        /// <summary>
        /// Zero-based index of the point that drives shape heights in flashing mode;
        /// setMaxValuesXYZ exposes it one-based as DataIndex.
        /// </summary>
        private uint pointIndex;
        private double shapeSize;
        private double opacity;
        /// <summary>
        /// Taken from PlateSettings.BorderWidth at construction and handed to XY shapes as
        /// MarkerSize.
        /// </summary>
        private int borderWidth;
        private Color textColour;
        /// <summary>
        /// Second colour of the blink: Flashing swaps listed shapes between their inner colour and
        /// this one. XY shapes also receive it as SelectedColour.
        /// </summary>
        private Color plateColour;
        private bool enabled;
        /// <summary>
        /// Set by the PointIndex setter. While it is true, setMaxValuesXYZ zeroes StackFactor, and
        /// setCleanPoints clears it after one pass over the XYZ shapes; in XY mode nothing clears
        /// it.
        /// </summary>
        private bool flagSelected;
        /// <summary>
        /// Decides which concrete type every child is cast to; every per-shape loop branches on it,
        /// so all children must be of the matching kind.
        /// </summary>
        private PlateControlDataType dataType;
        /// <summary>
        /// Created once per control with this instance as its IFlashable target and the interval
        /// taken from PlateSettings.
        /// </summary>
        private PlateFlasher flasher;
        /// <summary>
        /// Row count for LoadData's outer loop; together with Columns it fixes how many ids are
        /// generated, Rows × Columns.
        /// </summary>
        private int rows;
        /// <summary>
        /// Column count. getRow and getColumn divide by it, so it must be non-zero before any shape
        /// is positioned.
        /// </summary>
        private int columns;
        /// <summary>
        /// Corner of the grid; each shape centre is this X and Z plus whole cell steps of
        /// DistanceShape and a further half step.
        /// </summary>
        private Point3D startposition;
        private NumericFormat numericFormat;
        /// <summary>
        /// Full height a shape reaches at a ratio of 1; numeric markers copy it into Inset when
        /// they are created.
        /// </summary>
        private double maxShapeHeight;
        /// <summary>
        /// Pitch between shape centres. The setter only stores it, so it affects positions when
        /// shapes are created, or for XYZ shapes when ShapeSize is set.
        /// </summary>
        private double distanceShape;
        /// <summary>
        /// When false, numeric heights, XY Height or Height2 and XYZ StackFactor are reset to 0
        /// after being computed. The setter only stores it, so the change shows when shapes are
        /// next built or recomputed.
        /// </summary>
        private bool projectionMode;
        /// <summary>
        /// Scale maximum last written by whichever shape was processed; per-shape loops leave the
        /// value from the last child handled.
        /// </summary>
        private double maxValue;
        private double minValue;
        /// <summary>
        /// Angle in radians; XY shapes receive it as AngleY in degrees with the sign reversed.
        /// </summary>
        private double angleXZ;
        /// <summary>
        /// Grid extent of XYZ data, copied from PlateDataXYZ in LoadData and used for each XYZ
        /// shape and its MaximumPoint.
        /// </summary>
        private int xYZMaxX;
        private int xYZMaxY;
        /// <summary>
        /// Supplies the default border width, colours and flash interval read in setCleanControl;
        /// it is built with the current culture.
        /// </summary>
        private PlateSettings AnimationTimings = new PlateSettings(CultureInfo.CurrentCulture);
        /// <summary>
        /// Shapes that currently flash. It holds only children of the current data type, because
        /// both places that clear Children also clear this list, and Flashing casts its entries by
        /// dataType.
        /// </summary>
        private List<ModelVisual3D> modelVisual3DList = new List<ModelVisual3D>();

        /// <summary>
        /// Only sets defaults and the flasher; no shape exists until LoadData or one of the Add or
        /// Set methods runs.
        /// </summary>
        public Shapes3D() {
            setCleanControl();
        }

        /// <summary>
        /// Raised with the new or changed shape as sender each time a shape is created, and again
        /// at the end of SetNumericValue.
        /// </summary>
        internal event EventHandler ShapeChanged;

        /// <summary>
        /// Raised for numeric markers when a value is loaded or set and when hover text changes,
        /// carrying the id, the displayed value and the hover text.
        /// </summary>
        internal event PointEventHandler ValueChanged;

        /// <summary>
        /// Number of rows
        /// </summary>
        internal int Rows
        {
            get { return this.rows; }
            set { this.rows = value; }
        }

        /// <summary>
        /// Number of columns
        /// </summary>
        internal int Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        /// <summary>
        /// Start position to the shapes
        /// </summary>
        internal Point3D Startposition
        {
            get { return this.startposition; }
            set { this.startposition = value; }
        }

        /// <summary>
        /// Indicates the shape that will be used for drawing the points
        /// (cilinder or rectangle)
        /// </summary>
        internal PlateControlPosShape PositionShape
        {
            get { return this.positionShape; }
            // Stores the value first, then pushes the shape kind into existing numeric markers; XY
            // and XYZ children ignore it.
            set 
            {
                positionShape = value;
                setPlateControlPosShape(value);
            }
        }

        internal bool IsFlashing
        {
            get { return this.isFlashing; }
            // The field is written before setIsFlashing runs, because the height recalculation it
            // triggers reads this.isFlashing.
            set 
            {
                this.isFlashing = value;
                setIsFlashing(value);
            }
        }

        /// <summary>
        /// Indicates the current position of the flag
        /// </summary>
        internal uint PointIndex
        {
            get { return this.pointIndex; }
            // Changing the index marks a selection and recomputes every XY or XYZ shape against
            // the new point; numeric markers are unaffected.
            set 
            {
                this.flagSelected = true;
                this.pointIndex = value;
                if (this.dataType == PlateControlDataType.XYList)
                    setCleanLines();
                else if (this.dataType == PlateControlDataType.XYZList)
                    setCleanPoints();
            }
        }

        /// <summary>
        /// Indicates the data type to be used as axis Y in the control (X, Y or Z)
        /// </summary>
        internal PointDataType PointKind
        {
            get { return this.pointDataType; }
            // The field is written first, since setMaxValuesXY and setMaxValuesXYZ read
            // pointDataType when choosing which coordinate drives the height.
            set
            {
                this.pointDataType = value;
                setPlateDataType(value);
            }
        }

        /// <summary>
        /// Indicates the numeric format that will be used
        /// </summary>
        internal NumericFormat NumericFormat
        {
            get { return this.numericFormat; }
            set { this.numericFormat = value; }
        }

        internal bool ShapesHidden
        {
            get { return shapesHidden; }
            set { shapesHidden = value;  }
        }

        /// <summary>
        /// Set the max shape height for all columns and rows
        /// </summary>
        internal double MaxShapeHeight
        {
            get { return this.maxShapeHeight; }
            set { this.maxShapeHeight = value; }
        }

        /// <summary>
        /// Set the size of each shape
        /// </summary>
        internal double ShapeSize
        {
            get { return this.shapeSize; }
            // Existing shapes are resized in place; for XYZ shapes the origins are also rebuilt
            // from the current Startposition and DistanceShape.
            set 
            {
                this.shapeSize = value;
                setShapeSize(value);
            }
        }

        /// <summary>
        /// Set the distance between two shapes
        /// </summary>
        internal double DistanceShape
        {
            get { return this.distanceShape; }
            set { this.distanceShape = value; }
        }

        /// <summary>
        /// Indicates the plate current data type
        /// (Numeric, XY, XYZ or Textual)
        /// </summary>
        internal PlateControlDataType DataType
        {
            get { return this.dataType; }
            // Children are cleared before the type changes, so no shape of the old kind is left to
            // be cast as the new kind by the per-type loops; a marker cast to PlateVisual would
            // throw.
            set 
            {
                clearShapes();
                this.dataType = value;
            }
        }

        internal bool ProjectionMode
        {
            get { return this.projectionMode; }
            set { this.projectionMode = value; }
        }

        /// <summary>
        /// Holds the max value being rendered
        /// </summary>
        internal double MaxValue
        {
            get { return this.maxValue; }
            set { this.maxValue = value; }
        }
        /// <summary>
        /// Holds the min value being rendered
        /// </summary>
        internal double MinValue
        {
            get { return this.minValue; }
            set { this.minValue = value; }
        }

        /// <summary>
        /// Angle to plot
        /// </summary>
        public double AngleXZ
        {
            get { return this.angleXZ; }
            set { this.angleXZ = value; }
        }

        /// <summary>
        /// Set the opacity of each shape
        /// </summary>
        internal double Opacity
        {
            get { return this.opacity; }
            // Applied to every existing shape of the current type and kept for shapes created
            // later.
            set 
            {
                this.opacity = value;
                setOpacity(value);
            }
        }

        /// <summary>
        /// Size X to be used in XYZ Data type
        /// </summary>
        internal int XYZMaxX
        {
            get { return this.xYZMaxX; }
            set { this.xYZMaxX = value; }
        }

        /// <summary>
        /// Size Y to be used in XYZ Data type
        /// </summary>
        internal int XYZMaxY
        {
            get { return this.xYZMaxY; }
            set { this.xYZMaxY = value; }
        }

        internal bool Enabled
        {
            get { return this.enabled; }
            // Maps to ShowBase on numeric markers, IsOutlined on XY shapes and ShowOutline on XYZ
            // shapes, both for existing shapes and for those created later.
            set
            {
                this.enabled = value;
                setEnabled(value);
            }
        }

        /// <summary>
        /// Reads the defaults from AnimationTimings; pointIndex starts at 0, so the first point of
        /// each series drives heights until PointIndex is set.
        /// </summary>
        private void setCleanControl()
        {
            this.borderWidth = (int)AnimationTimings.BorderWidth;
            this.plateColour = AnimationTimings.PlateColour;
            this.textColour = AnimationTimings.TextColour;
            this.pointIndex = 0;
            this.enabled = true;
            this.flasher = new PlateFlasher(this);
            this.flasher.ChangeInterval(AnimationTimings.FlashInterval);
        }

        /// <summary>
        /// Textual ids get a marker that carries only its Id and is announced through ShapeChanged.
        /// It is never added to Children, so lookups and setters do not see it.
        /// </summary>
        private void createAltShape(uint id)
        {
            var shape3D = new PlateMarker3D();
            shape3D.Id = id;
            this.ShapeChanged(shape3D, new EventArgs());
        }

        /// <summary>
        /// Create a shape based on the id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private PlateMarker3D createShapeNumeric(uint id)
        {
            var shape3D = new PlateMarker3D();
            // IsActive stays false while properties are set and is switched on at the end,
            // bracketing the whole batch of changes.
            shape3D.IsActive = false;
            shape3D.Id = id;
            shape3D.Diameter = this.ShapeSize;
            shape3D.PlateShape = this.PositionShape;
            shape3D.MaterialOpacity = this.Opacity;
            shape3D.ShowBase = this.enabled;
            // With Columns 12, DistanceShape 10 and Startposition.X 0, id 14 is row 1, column 1,
            // so CenterX = 0 + 1·10 + 5 = 15; the half step puts the centre in the middle of its
            // cell.
            shape3D.CenterX = this.Startposition.X + getColumn(id) * this.DistanceShape + this.DistanceShape / 2.0;
            shape3D.CenterY = 0.0;
            shape3D.CenterZ = this.Startposition.Z + getRow(id) * this.DistanceShape + this.DistanceShape / 2.0;
            // Inset keeps the height scale in force at creation; SetNumericValue later scales by
            // Inset rather than by the current MaxShapeHeight.
            shape3D.Inset = this.MaxShapeHeight;
            shape3D.IsActive = true;
            // Listeners are told before the marker joins Children, whereas the XY and XYZ builders
            // add the shape first and raise the event afterwards.
            this.ShapeChanged(shape3D, new EventArgs());
            this.Children.Add(shape3D);
            return shape3D;
        }

        /// <summary>
        /// Overload the method to create a numeric shape
        /// </summary>
        /// <param name="id"></param>
        /// <param name="platedatanumeric"></param>
        private void createNumericShape(uint id, PlateDataNumeric platedatanumeric)
        {
            // Null when the data has no entry for this id; such a marker stays white and shows the
            // value 0.
            var numc = platedatanumeric.GetPosition(id);
            var shape3D = createShapeNumeric(id);
            string s1, s2;

            // createShapeNumeric left the marker active, so it is deactivated again while the data
            // is applied.
            shape3D.IsActive = false;
            if (numc != null)
            {
                // MaterialColour is the colour on display; ColourInner is the colour that Flashing
                // and SetShapeFlashing return to.
                shape3D.MaterialColour = numc.ColourInner;

                shape3D.ColourInner = numc.ColourInner;
                shape3D.ColourOuter = numc.ColourOuter;

                // Flashing wells join the list used by Flashing; LoadData emptied that list first,
                // so a rebuild adds no duplicates.
                if (numc.IsFlashing)
                    this.modelVisual3DList.Add(shape3D);

                // With no explicit hover text, the value itself is shown: it is parsed in
                // invariant form and rendered in the current culture, so "1.5" becomes "1,5" under
                // a comma-decimal culture.
                if(string.IsNullOrEmpty(numc.HoverText))
                {
                    if (string.IsNullOrEmpty(numc.Value) == false)
                        shape3D.HoverText = double.Parse(numc.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                }
                else
                    shape3D.HoverText = numc.HoverText;

                // Values arrive in invariant form. The string is turned into current-culture text,
                // run through NumericFormatter and read back in the current culture, so the
                // tooltip shows the formatted number, or the unformatted one for FixedWidth.
                if (string.IsNullOrEmpty(numc.Value) == false)
                {
                    var d =  double.Parse(numc.Value, CultureInfo.InvariantCulture);
                    s1 = d.ToString(CultureInfo.CurrentCulture);
                    s2 = NumericFormatter.Format(s1, platedatanumeric.NumericFormatData, platedatanumeric.NumericFormat);

                    if (platedatanumeric.NumericFormat == NumericFormat.FixedWidth)
                        shape3D.TooltipValue = double.Parse(s1, CultureInfo.CurrentCulture);
                    else
                        shape3D.TooltipValue = double.Parse(s2, CultureInfo.CurrentCulture);

                    // Height is the value's share of the plate maximum: value 25, MaxValue 100 and
                    // MaxShapeHeight 2 give Thickness 0.25 and Height 0.5. Spacing keeps that
                    // maximum so SetNumericValue can rescale against it.
                    shape3D.Thickness = shape3D.TooltipValue / platedatanumeric.MaxValue;
                    shape3D.Height = MaxShapeHeight * shape3D.Thickness;
                    shape3D.Spacing = platedatanumeric.MaxValue;
                    this.MaxValue = shape3D.Spacing;

                    this.ValueChanged(shape3D, new PlateValueEventArgs(shape3D.Id, shape3D.TooltipValue, shape3D.HoverText));
                }
                else
                {
                    // An empty value draws nothing but still records the plate maximum in Spacing,
                    // so later SetNumericValue calls share the same scale.
                    shape3D.TooltipValue = 0.0;
                    shape3D.Thickness = 0.0;
                    shape3D.Height = 0.0;
                    shape3D.Spacing = platedatanumeric.MaxValue;
                }
            }
            else
            {
                shape3D.TooltipValue = 0.0;
                shape3D.MaterialColour = Colors.White;
            }

            // Outside projection mode the marker is flattened whatever its value; TooltipValue
            // still holds the number.
            if (this.projectionMode == false)
                shape3D.Height = 0.0;

            shape3D.IsActive = true;
        }

        /// <summary>
        /// Create a shape based on the id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private PlateVisual createShapeXY(uint id)
        {
            var shapeRectangle3D = new PlateVisual();
            // IsRendered is false while properties are set and true at the end, bracketing the
            // batch of updates.
            shapeRectangle3D.IsRendered = false;
            shapeRectangle3D.Id = id;
            shapeRectangle3D.Width = this.ShapeSize;
            shapeRectangle3D.BrushOpacity = this.Opacity;
            shapeRectangle3D.IsOutlined = this.Enabled;
            // Same centre formula as the numeric and XYZ builders; BasePointZ repeats the OffsetZ
            // value.
            shapeRectangle3D.OffsetX = this.Startposition.X + getColumn(id) * this.DistanceShape + this.DistanceShape / 2.0;
            shapeRectangle3D.OffsetY = 0.1;
            shapeRectangle3D.OffsetZ = this.Startposition.Z + getRow(id) * this.DistanceShape + this.DistanceShape / 2.0;
            shapeRectangle3D.BasePointZ = this.Startposition.Z + getRow(id) * this.DistanceShape + this.DistanceShape / 2.0;
            // Flashing mode is handed over as IsFlat, and PointIndex as Resolution.
            shapeRectangle3D.IsFlat = this.IsFlashing;
            shapeRectangle3D.DataType = this.PointKind;
            shapeRectangle3D.Resolution = this.PointIndex;
            shapeRectangle3D.MarkerSize = this.borderWidth;
            shapeRectangle3D.SelectedColour = this.plateColour;
            shapeRectangle3D.HighlightColour = this.textColour;
            shapeRectangle3D.ElevationFactor = this.MaxShapeHeight;
            // Converts radians to degrees and reverses the sign: AngleXZ of π/2 gives AngleY -90.
            shapeRectangle3D.AngleY = -this.AngleXZ / Math.PI * 180.0;
            shapeRectangle3D.UseSolidColor = true;
            // createXYShape and SetColourInner overwrite FillColor right after this returns; a
            // shape created by AddXYPoint keeps red.
            shapeRectangle3D.FillColor = Colors.Red;
            this.Children.Add(shapeRectangle3D);
            this.ShapeChanged(shapeRectangle3D, new EventArgs());
            shapeRectangle3D.IsRendered = true;
            return shapeRectangle3D;
        }

        /// <summary>
        /// Overload the method to create a XY shape
        /// </summary>
        /// <param name="id"></param>
        /// <param name="platedataxy"></param>
        private void createXYShape(uint id, PlateDataXY platedataxy)
        {
            var shapeRectangle3D = createShapeXY(id);
            var platedataelement = platedataxy.GetPosition(id);

            // The fill comes from the plate data, even for ids that have no element.
            shapeRectangle3D.FillColor = platedataxy.GetInnerColour(id);
            // createShapeXY finished with IsRendered true, so it is reset while the data is
            // applied.
            shapeRectangle3D.IsRendered = false;

            if (platedataelement != null)
            {
                if (platedataelement.Points.Count > 0)
                {
                    shapeRectangle3D.ColourInner = platedataelement.ColourInner;
                    shapeRectangle3D.ColourOuter = platedataelement.ColourOuter;

                    if (platedataelement.IsFlashing)
                        this.modelVisual3DList.Add(shapeRectangle3D);

                    shapeRectangle3D.Points = platedataelement.Points;
                    // Throughout this class, ScaleMin and DataMin hold upper bounds and ScaleMax
                    // and DataMax hold lower ones: here the element's MaxX and MaxY go into
                    // ScaleMin, and MinX and MinY into ScaleMax.
                    shapeRectangle3D.ScaleMin = new System.Windows.Point(platedataelement.MaxX, platedataelement.MaxY);
                    shapeRectangle3D.ScaleMax = new System.Windows.Point(platedataelement.MinX, platedataelement.MinY);

                    // A flat series with all Y equal gets a lower bound of 0: if every Y is 4, the
                    // range becomes 0 to 4 instead of being empty.
                    if (platedataelement.MaxY == platedataelement.MinY)
                        shapeRectangle3D.ScaleMax = new System.Windows.Point(shapeRectangle3D.ScaleMax.X, 0.0);

                    // DataMin and DataMax carry the bounds of the whole plate, so every shape is
                    // scaled against the same range; the same zero lower bound applies when the
                    // plate's Y range is flat.
                    shapeRectangle3D.DataMin = new System.Windows.Point(platedataxy.MaxX, platedataxy.MaxY);
                    shapeRectangle3D.DataMax = new System.Windows.Point(platedataxy.MinX, platedataxy.MinY);

                    if (shapeRectangle3D.DataMax.Y == shapeRectangle3D.DataMin.Y)
                        shapeRectangle3D.DataMax = new System.Windows.Point(shapeRectangle3D.DataMax.X, 0.0);

                    // Heights are worked out only after the points and both sets of bounds are in
                    // place.
                    setMaxValuesXY(shapeRectangle3D);
                }
                else
                {
                    // Without points the slope is 0, so the shape gets no height.
                    shapeRectangle3D.SlopeFactor = 0.0;
                }
            }
            else
            {
                // With no element for this id the shape stays flat but still receives the plate's
                // upper bounds.
                shapeRectangle3D.Height = 0.0;
                shapeRectangle3D.DataMin = new System.Windows.Point(platedataxy.MaxX, platedataxy.MaxY);
            }

            shapeRectangle3D.IsRendered = true;

            // This runs after IsRendered is set and overrides whatever height the data produced.
            if (this.projectionMode == false)
                shapeRectangle3D.Height = 0.0;
        }

        /// <summary>
        /// Create a shape based on the id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private PlateShape3D createShapeXYZ(uint id)
        {
            var shapeXYZ = new PlateShape3D();
            // IsReady is false during setup and becomes true once the shape has been added and
            // announced.
            shapeXYZ.IsReady = false;
            shapeXYZ.Id = id;
            shapeXYZ.XYZMaxX = this.XYZMaxX;
            shapeXYZ.XYZMaxY = this.XYZMaxY;
            shapeXYZ.PlateSize = this.ShapeSize;
            shapeXYZ.Opacity = this.Opacity;
            shapeXYZ.HeightScale = this.MaxShapeHeight;
            // Flashing mode becomes UseUniformScale, and ShapesHidden becomes UseRelativeGradient.
            shapeXYZ.UseUniformScale = this.IsFlashing;
            shapeXYZ.DataType = this.PointKind;
            shapeXYZ.UseRelativeGradient = this.ShapesHidden;
            shapeXYZ.ShowOutline = this.enabled;
            // Column offset, computed with getColumn exactly as for the other shape kinds.
            double valA = this.Startposition.X + getColumn(id) * this.DistanceShape + this.DistanceShape / 2.0;
            // The row offset is built from Startposition.Z, the same way setShapeSize rebuilds it,
            // so both places must be changed together.
            double valB = this.Startposition.Z + getRow(id) * this.DistanceShape + this.DistanceShape / 2.0;
            shapeXYZ.OriginX = valA;
            shapeXYZ.OriginZ = valB;
            this.Children.Add(shapeXYZ);
            this.ShapeChanged(shapeXYZ, new EventArgs());
            shapeXYZ.IsReady = true;
            return shapeXYZ;
        }

        /// <summary>
        /// Overload the method to create a XYZ shape
        /// </summary>
        /// <param name="id"></param>
        /// <param name="platediataxyz"></param>
        private void createXYZShape(uint id, PlateDataXYZ platediataxyz)
        {
            // Only ids with an element holding at least one point get a shape, so in XYZ mode
            // Children can hold fewer than Rows × Columns entries and has to be searched by Id,
            // not by position.
            var platedataelement = platediataxyz.GetPosition(id);

            if (platedataelement != null)
            {
                if (platedataelement.Points.Count > 0)
                {
                    var shapeXYZ3D = createShapeXYZ(id);

                    shapeXYZ3D.Points = platedataelement.Points;
                    shapeXYZ3D.MaterialColour = platedataelement.ColourInner;

                    shapeXYZ3D.ColourInner = platedataelement.ColourInner;

                    if (platedataelement.IsFlashing)
                        this.modelVisual3DList.Add(shapeXYZ3D);

                    // Plate-wide maximum: the grid extents as X and Y and the data's largest Z;
                    // the last argument is the point number, set to 0 here.
                    shapeXYZ3D.MaximumPoint = new WPFPlateControl.Points.Point3D(platediataxyz.XYZMaxX, (double)platediataxyz.XYZMaxY, platediataxyz.MaxZ, 0u);
                    // Runs after MaximumPoint is set, because setMaxValuesXYZ reads it to derive
                    // MaxValue.
                    setMaxValuesXYZ(shapeXYZ3D);
                }
            }
        }

        /// <summary>
        /// Build all shapes from the scratch
        /// </summary>
        /// <param name="platedata"></param>
        internal void LoadData(PlateData platedata)
        {
            // Both the children and the flashing list are emptied, so the rebuild starts from
            // nothing; existing shapes are discarded, not updated.
            this.Children.Clear();
            this.modelVisual3DList.Clear();

            // Ids are one-based and assigned row by row: with 3 columns, the first cell of the
            // second row gets id 4.
            uint id = 0X01;
            // The branch follows the data's own type, not this.dataType; the two must agree,
            // because later setters cast Children by this.dataType.
            if (platedata.PlateControlDataType == PlateControlDataType.Numeric)
            {
                #region Numeric

                for (var x = 0; x < this.Rows; x++)
                {
                    for (var y = 0; y < this.Columns; y++)
                    {
                        // The cast relies on the object's runtime type matching its
                        // PlateControlDataType.
                        createNumericShape(id, (PlateDataNumeric)platedata);
                        id++;
                    }
                }

                #endregion
            }
            else if (platedata.PlateControlDataType == PlateControlDataType.XYList)
            {
                #region XY

                for (var x = 0; x < this.Rows; x++)
                {
                    for (var y = 0; y < this.Columns; y++)
                    {
                        createXYShape(id, (PlateDataXY)platedata);
                        id++;
                    }
                }

                #endregion
            }
            else if (platedata.PlateControlDataType == PlateControlDataType.XYZList)
            {
                #region XYZ

                var plateDataXYZ = (PlateDataXYZ)platedata;
                id = 0X01;
                var xYZMaxX = plateDataXYZ.XYZMaxX;
                var xYZMaxY = plateDataXYZ.XYZMaxY;
                // Copied before the loop because createShapeXYZ reads XYZMaxX and XYZMaxY from
                // this control for every new shape.
                this.XYZMaxX = xYZMaxX;
                this.XYZMaxY = xYZMaxY;
                for (var x = 0; x < this.Rows; x++)
                {
                    for (var y = 0; y < this.Columns; y++)
                    {
                        createXYZShape(id, plateDataXYZ);
                        id++;
                    }
                }

                #endregion
            }
            else if (platedata.PlateControlDataType == PlateControlDataType.Textual)
            {
                #region Textual
                for (var x = 0; x < this.Rows; x++)
                {
                    for (var y = 0; y < this.Columns; y++)
                    {
                        // Textual ids are announced but not stored; see createAltShape.
                        createAltShape(id);
                        id++;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// When the size changed then update all shapes
        /// </summary>
        /// <param name="size"></param>
        private void setShapeSize(double size)
        {
            // Walks every child and casts it by the current data type; Textual mode has no
            // children, so nothing happens for it.
            for (var i = 0; i < Children.Count; i++)
            {
                if (this.dataType == PlateControlDataType.Numeric)
                {
                    var shapeNumeric = (PlateMarker3D)Children[i];
                    shapeNumeric.Diameter = size;
                }
                else if (this.dataType == PlateControlDataType.XYList)
                {
                    var shapeRectangle3D = (PlateVisual)Children[i];
                    shapeRectangle3D.Width = size;
                }
                else if (this.dataType == PlateControlDataType.XYZList)
                {
                    var shapeXYZ3D = (PlateShape3D)Children[i];
                    shapeXYZ3D.PlateSize = size;

                    // Row and column are recovered from the one-based Id as in getRow and
                    // getColumn: with 12 columns, Id 14 gives row 13 / 12 = 1, using integer
                    // division before the conversion to double, and column 14 - 12 - 1 = 1.
                    double row = (long)(shapeXYZ3D.Id - 1u) / this.Columns;
                    double column = shapeXYZ3D.Id - row * this.Columns - 1.0;

                    // Positions are rebuilt here, so a change to DistanceShape or Startposition
                    // since creation takes effect for XYZ shapes when the size is set.
                    shapeXYZ3D.OriginX = this.Startposition.X + column * this.DistanceShape + this.DistanceShape / 2.0;
                    // The Z offset is taken from Startposition.Z, matching createShapeXYZ.
                    shapeXYZ3D.OriginZ = this.Startposition.Z + row * this.DistanceShape + this.DistanceShape / 2.0;
                }
            }
        }

        /// <summary>
        /// When primitive shape (Cilinder or Rectangle) update all shapes
        /// </summary>
        /// <param name="plateControlPosShape"></param>
        private void setPlateControlPosShape(PlateControlPosShape plateControlPosShape)
        {
            int x;

            // Only numeric markers have a primitive shape; XY and XYZ children are left alone.
            if (this.dataType == PlateControlDataType.Numeric)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeCylinder = (PlateMarker3D)Children[x];
                    shapeCylinder.PlateShape = plateControlPosShape;
                }
            }
        }

        private void setIsFlashing(bool isFlashing)
        {
            int x;

            // XY shapes switch IsFlat and XYZ shapes switch UseUniformScale, then all heights are
            // recomputed, since flashing mode changes which value drives them.
            if (this.dataType == PlateControlDataType.XYList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeRectangle = (PlateVisual)Children[x];
                    shapeRectangle.IsFlat = isFlashing;
                }

                setCleanLines();
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeXYZ = (PlateShape3D)Children[x];
                    shapeXYZ.UseUniformScale = isFlashing;
                }

                setCleanPoints();
            }
        }

        /// <summary>
        /// Change the data type to be used as axis Y in the control
        /// </summary>
        /// <param name="pointDataType"></param>
        private void setPlateDataType(PointDataType pointDataType)
        {
            int x;

            // Each shape gets the new axis, and its height and MaxValue are recomputed at once.
            if (this.dataType == PlateControlDataType.XYList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeRectangle3D = (PlateVisual)Children[x];
                    shapeRectangle3D.DataType = pointDataType;
                    setMaxValuesXY(shapeRectangle3D);
                }
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeXYZ3D = (PlateShape3D)Children[x];
                    shapeXYZ3D.DataType = pointDataType;
                    setMaxValuesXYZ(shapeXYZ3D);
                }

            }
        }

        /// <summary>
        /// When opacity changed then update all shapes
        /// </summary>
        /// <param name="value"></param>
        private void setOpacity(double value)
        {
            int x;

            // The same opacity reaches each kind under a different name: MaterialOpacity,
            // BrushOpacity or Opacity.
            if (this.dataType == PlateControlDataType.Numeric)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeCylinder = (PlateMarker3D)Children[x];
                    shapeCylinder.MaterialOpacity = value;
                }
            }
            else if (this.dataType == PlateControlDataType.XYList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeRectangle3D = (PlateVisual)Children[x];
                    shapeRectangle3D.BrushOpacity = value;
                }
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeXYZ3D = (PlateShape3D)Children[x];
                    shapeXYZ3D.Opacity = value;
                }
            }
        }

        private void setEnabled(bool value)
        {
            int x;

            if (this.dataType == PlateControlDataType.Numeric)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeCylinder = (PlateMarker3D)Children[x];
                    shapeCylinder.ShowBase = value;
                }
            }
            else if (this.dataType == PlateControlDataType.XYList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeRectangle = (PlateVisual)Children[x];
                    shapeRectangle.IsOutlined = value;
                }
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                for (x = 0; x < Children.Count; x++)
                {
                    var shapeXYZ3D = (PlateShape3D)Children[x];
                    shapeXYZ3D.ShowOutline = value;
                }
            }
        }

        /// <summary>
        /// Recomputes every XY shape after PointIndex, IsFlashing or a new point has changed the
        /// inputs; the cast assumes dataType is XYList.
        /// </summary>
        private void setCleanLines()
        {
            for (var x = 0; x < Children.Count; x++)
                setMaxValuesXY((PlateVisual)Children[x]);
        }

        /// <summary>
        /// Set the max/min values being used in the axis X/Y
        /// </summary>
        /// <param name="shapeRectangle3D"></param>
        private void setMaxValuesXY(PlateVisual shapeRectangle3D)
        {
            // Rendering is paused while slope, height and bounds change.
            shapeRectangle3D.IsRendered = false;
            var lenPoints = shapeRectangle3D.Points.Count;

            // Flashing mode: the height follows the single point at pointIndex, measured against
            // the shared upper bound.
            if (this.isFlashing)
            {
                if (this.pointIndex < lenPoints)
                {
                    // Only X and Y are handled here; for any other axis SlopeFactor keeps its
                    // previous value.
                    if (this.pointDataType == PointDataType.X)
                    {
                        var p = (int)this.pointIndex;

                        // The slope is the point's share of the plate-wide upper X bound: X 30
                        // with DataMin.X 120 gives 0.25. A zero bound yields 0 instead of a
                        // division by zero.
                        if (shapeRectangle3D.DataMin.X != 0.0)
                            shapeRectangle3D.SlopeFactor = shapeRectangle3D.Points[p].X / shapeRectangle3D.DataMin.X;
                        else
                            shapeRectangle3D.SlopeFactor = 0.0;

                        // The legend range becomes 0 up to the upper bound.
                        MaxValue = shapeRectangle3D.DataMin.X;
                        MinValue = 0.0;
                    }
                    else if (this.pointDataType == PointDataType.Y)
                    {
                        var p = (int)this.pointIndex;

                        if (shapeRectangle3D.DataMin.Y != 0.0)
                            shapeRectangle3D.SlopeFactor = shapeRectangle3D.Points[p].Y / shapeRectangle3D.DataMin.Y;
                        else
                            shapeRectangle3D.SlopeFactor = 0.0;

                        MaxValue = shapeRectangle3D.DataMin.Y;
                        MinValue = 0.0;
                    }
                }
                else
                {
                    // When pointIndex lies beyond this shape's points, slope and height become 0.
                    shapeRectangle3D.Height = 0.0;
                    shapeRectangle3D.SlopeFactor = 0.0;
                }

                // Height is the full height scaled by the slope, so an index past the end ends at
                // 0.
                shapeRectangle3D.Height = this.maxShapeHeight * shapeRectangle3D.SlopeFactor;
            }
            else
            {
                // Normal mode: the height reflects the whole series through ComputeRatio in
                // setBaseValues.
                if (lenPoints > 0)
                {
                    setBaseValues(shapeRectangle3D);
                }
                else
                {
                    shapeRectangle3D.SlopeFactor = 0.0;
                }

                // When the upper Y bound is not below the lower one, the legend runs from 0 to the
                // larger magnitude: DataMin.Y 50 and DataMax.Y -80 give MaxValue 80.
                if (shapeRectangle3D.DataMin.Y >= shapeRectangle3D.DataMax.Y)
                {
                    MaxValue = Math.Max(Math.Abs(shapeRectangle3D.DataMin.Y), Math.Abs(shapeRectangle3D.DataMax.Y));
                    MinValue = 0.0;
                }
            }

            // Outside projection mode Height2 is cleared, while Height keeps its computed value.
            if (this.projectionMode == false)
                shapeRectangle3D.Height2 = 0.0;

            shapeRectangle3D.IsRendered = true;
        }

        /// <summary>
        /// Resize all points normalized for the rectangle height based on the percentage of each one
        /// </summary>
        /// <param name="shapeRectangle3D"></param>
        private void setBaseValues(PlateVisual shapeRectangle3D)
        {
            // The result of ComputeRatio is stored as SlopeFactor and also used to scale
            // maxShapeHeight, so the two stay consistent.
            shapeRectangle3D.SlopeFactor = shapeRectangle3D.ComputeRatio();
            shapeRectangle3D.Height = this.maxShapeHeight * shapeRectangle3D.SlopeFactor;
        }

        private void setCleanPoints()
        {
            // Recomputes every XYZ shape against the current pointIndex, then ends the one-pass
            // selection state set by PointIndex, so later recalculations leave StackFactor alone
            // unless projection mode is off.
            for (var x = 0; x < Children.Count; x++)
                setMaxValuesXYZ((PlateShape3D)Children[x]);

            this.flagSelected = false;
        }

        /// <summary>
        /// Set the max/min values in the axis X/Y/Z
        /// </summary>
        /// <param name="shapeXYZ3D"></param>
        private void setMaxValuesXYZ(PlateShape3D shapeXYZ3D)
        {
            shapeXYZ3D.IsReady = false;
            var lenPoints = shapeXYZ3D.Points.Count;
            // DataIndex is one-based: pointIndex 0 gives DataIndex 1.
            shapeXYZ3D.DataIndex = this.pointIndex + (uint)0X01;

            // In flashing mode with pointIndex inside this shape's points, MaxValue follows the
            // axis chosen by PointKind; out of range it is left unchanged. Outside flashing mode
            // it is the plate's largest Z.
            if (this.isFlashing)
            {
                if (this.pointIndex < lenPoints)
                {
                    switch (pointDataType)
                    {
                        case PointDataType.X:
                            {
                                MaxValue = shapeXYZ3D.MaximumPoint.X;
                                break;
                            }
                        case PointDataType.Y:
                            {
                                MaxValue = shapeXYZ3D.MaximumPoint.Y;
                                break;
                            }
                        case PointDataType.Z:
                            {
                                MaxValue = shapeXYZ3D.MaximumPoint.Z;
                                break;
                            }
                    }
                }
            }
            else
                MaxValue = shapeXYZ3D.MaximumPoint.Z;

            // Either a flat plate or a selection just made through PointIndex resets StackFactor
            // to 0.
            if (this.projectionMode == false)
                shapeXYZ3D.StackFactor = 0.0;

            if (this.flagSelected)
                shapeXYZ3D.StackFactor = 0.0;

            shapeXYZ3D.IsReady = true;
        }

        /// <summary>
        /// Appends one point to the series for id, creating the shape if needed, then widens the
        /// bounds shared by all shapes, with Children[0] holding the current plate-wide values, and
        /// finally recomputes every height.
        /// </summary>
        internal void AddXYPoint(uint id, double x, double y)
        {
            var tempShapeRect = this.getShapeXY(id);

            if (tempShapeRect == null)
            {
                // createShapeXY adds the new shape to Children, so the Count check below always
                // passes after this.
                tempShapeRect = createShapeXY(id);
            }

            tempShapeRect.IsRendered = false;
            // Point numbers are one-based: the first point added is number 1.
            tempShapeRect.Points.Add(new WPFPlateControl.Points.Point2D(x, y, (uint)(tempShapeRect.Points.Count + 0X01)));

            if (this.Children.Count > 0)
            {
                // A new upper Y bound is written to every shape; otherwise this shape copies the
                // plate-wide bounds from Children[0], which matters when it has just been created.
                if (y > ((PlateVisual)this.Children[0]).DataMin.Y)
                    this.setMaxXYShapeValuesY(id, y);
                else
                    tempShapeRect.DataMin =
                    new System.Windows.Point(((PlateVisual)this.Children[0]).DataMin.X,
                        ((PlateVisual)this.Children[0]).DataMin.Y);

                // Same for X; the copy again takes both coordinates from Children[0].
                if (x > ((PlateVisual)this.Children[0]).DataMin.X)
                    this.setMaxXYShapeValuesX(id, x);
                else
                    tempShapeRect.DataMin =
                    new System.Windows.Point(((PlateVisual)this.Children[0]).DataMin.X,
                        ((PlateVisual)this.Children[0]).DataMin.Y);

                // A lower bound that ended above the upper one is reset to 0.
                normalizeMinValues(tempShapeRect);

                // Counted over all XY shapes after this point was added, so 2 means this is the
                // plate's second point; the lower Y bound is then seeded from those two points
                // instead of being compared with Children[0].
                if (this.getTotalPoints() == 0x02)
                {
                    this.setFirstMinValues(tempShapeRect, id, y);
                }
                else
                {
                    // Later points can only lower the shared lower Y bound; X gets no lower-bound
                    // update here.
                    if (y < ((PlateVisual)this.Children[0]).DataMax.Y)
                        this.setMinXYShapeValuesY(id, y);
                    else
                        tempShapeRect.DataMax =
                           new System.Windows.Point(((PlateVisual)this.Children[0]).DataMax.X,
                              ((PlateVisual)this.Children[0]).DataMax.Y);
                }
            }

            // This shape's own range grows to include the point: ScaleMin takes larger values and
            // ScaleMax smaller ones.
            if (x > tempShapeRect.ScaleMin.X)
                tempShapeRect.ScaleMin = new System.Windows.Point(x, tempShapeRect.ScaleMin.Y);
            if (y > tempShapeRect.ScaleMin.Y)
                tempShapeRect.ScaleMin = new System.Windows.Point(tempShapeRect.ScaleMin.X, y);

            if (x < tempShapeRect.ScaleMax.X)
                tempShapeRect.ScaleMax = new System.Windows.Point(x, tempShapeRect.ScaleMax.Y);
            if (y < tempShapeRect.ScaleMax.Y)
                tempShapeRect.ScaleMax = new System.Windows.Point(tempShapeRect.ScaleMax.X, y);

            tempShapeRect.IsRendered = true;
            // All shapes are recomputed, because the shared bounds may have moved.
            this.setCleanLines();
        }

        /// <summary>
        /// Appends a point to the surface for id, creating it if needed. A Z above the current
        /// plate maximum raises MaximumPoint.Z on every shape; otherwise this shape copies the
        /// maximum from Children[0]. All XYZ shapes are then recomputed.
        /// </summary>
        internal void AddXYZPoint(uint id, uint x, uint y, double z)
        {
            var tempShapeXYZ = this.getShapeXYZ(id);

            if (tempShapeXYZ == null)
            {
                tempShapeXYZ = createShapeXYZ(id);
            }

            tempShapeXYZ.IsReady = false;
            // The point number is one-based, taken from the current count.
            tempShapeXYZ.Points.Add(
                new WPFPlateControl.Points.Point3D(x, y, z, (uint)(tempShapeXYZ.Points.Count + 0X01)));

            if (this.Children.Count > 0)
            {
                if (z > ((PlateShape3D)this.Children[0]).MaximumPoint.Z)
                {
                    for (var pt = 0; pt < this.Children.Count; pt++)
                    {
                        var temp = (PlateShape3D)this.Children[pt];
                        // Num of each shape's MaximumPoint is kept; only Z is raised, and X and Y
                        // come from XYZMaxX and XYZMaxY.
                        temp.MaximumPoint = new WPFPlateControl.Points.Point3D(this.XYZMaxX, this.XYZMaxY, z, temp.MaximumPoint.Num);
                    }
                }
                else
                    tempShapeXYZ.MaximumPoint = new WPFPlateControl.Points.Point3D(this.XYZMaxX, this.XYZMaxY, ((PlateShape3D)this.Children[0]).MaximumPoint.Z, 0X01);
            }

            // Flattened outside projection mode before the full recalculation.
            if (this.projectionMode == false)
                tempShapeXYZ.StackFactor = 0.0;

            tempShapeXYZ.IsReady = true;
            this.setCleanPoints();
        }

        /// <summary>
        /// Sets the displayed value of one marker, creating it when missing, and rescales every
        /// marker when the value exceeds the shared maximum held in Spacing.
        /// </summary>
        internal void SetNumericValue(uint id, double value)
        {
            var shape3D = this.getShapeNumeric(id);

            if (shape3D == null)
                shape3D = createShapeNumeric(id);

            shape3D.IsActive = false;
            shape3D.TooltipValue = value;

            // Children[0]'s Spacing is the plate-wide maximum; a marker made by createShapeNumeric
            // has no Spacing of its own yet.
            if (this.Children.Count > 0)
                shape3D.Spacing = ((PlateMarker3D)this.Children[0]).Spacing;

            // Spacing 100 and value 150 set every marker's Spacing to 150, so a marker showing 75
            // drops to Thickness 0.5 and this one ends at Thickness 1.
            if (value > shape3D.Spacing)
            {
                setMaxNumericShapeValuesDyn(value);
                // MaxValue now equals the new value, because the rescale wrote it into this
                // marker's Spacing.
                this.MaxValue = shape3D.Spacing;
            }
            else
            {
                // Values within Tolerance of zero set Thickness and Height to zero.
                if (Math.Abs(value - 0.0) > Tolerance)
                {
                    // Scaled by Inset, the height scale captured when the marker was made: value
                    // 40, Spacing 80 and Inset 2 give Height 1.
                    shape3D.Thickness = shape3D.TooltipValue / shape3D.Spacing;
                    shape3D.Height = shape3D.Thickness * shape3D.Inset;
                }
                else
                {
                    shape3D.Thickness = 0.0;
                    shape3D.Height = 0.0;
                }
            }

            if (this.projectionMode == false)
                shape3D.Height = 0.0;

            shape3D.IsActive = true;

            // Both events fire on every call, including after a rescale.
            this.ValueChanged(shape3D, new PlateValueEventArgs(shape3D.Id, shape3D.TooltipValue, shape3D.HoverText));
            this.ShapeChanged(shape3D, new EventArgs());
        }

        private void clearShapes()
        {
            // Children and the flash list are emptied together, so the list never refers to shapes
            // that are no longer shown.
            this.Children.Clear();
            this.modelVisual3DList.Clear();
        }

        /// <summary>
        /// Changes the max value of all shapes and resizes them
        /// </summary>
        /// <param name="newValue"></param>
        private void setMaxNumericShapeValuesDyn(double newValue)
        {
            // Every marker is rescaled to the new maximum. Its one caller passes a value above the
            // old maximum, so existing Thickness values shrink.
            for (var x = 0; x < Children.Count; x++)
            {
                var shape3D = (PlateMarker3D)Children[x];
                shape3D.IsActive = false;
                shape3D.Spacing = newValue;
                shape3D.Thickness = shape3D.TooltipValue / shape3D.Spacing;
                shape3D.Height = shape3D.Thickness * shape3D.Inset;

                if (this.projectionMode == false)
                {
                    shape3D.Height = 0.0;
                }

                shape3D.IsActive = true;
            }
        }

        private void setMaxXYShapeValuesX(uint id, double x)
        {
            // Writes the new upper X bound into every shape; the shape receiving the point also
            // takes it as its own ScaleMin, with both coordinates copied from DataMin.
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateVisual)this.Children[i];
                shape.DataMin = new System.Windows.Point(x, shape.DataMin.Y);

                if (shape.Id == id)
                    shape.ScaleMin = new System.Windows.Point(shape.DataMin.X, shape.DataMin.Y);
            }
        }

        private void setMaxXYShapeValuesY(uint id, double y)
        {
            // Negative values are clamped, so this never sets the upper Y bound below 0: y of -5
            // becomes 0.
            if (y < 0.0)
                y = 0.0;

            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateVisual)this.Children[i];
                shape.DataMin = new System.Windows.Point(shape.DataMin.X, y);

                if (shape.Id == id)
                    shape.ScaleMin = new System.Windows.Point(shape.DataMin.X, shape.DataMin.Y);
            }
        }

        private void setMinXYShapeValuesY(uint id, double y)
        {
            // Lowers the shared lower Y bound, DataMax.Y, on every shape; the receiving shape's
            // ScaleMax follows.
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateVisual)this.Children[i];
                shape.DataMax = new System.Windows.Point(shape.DataMax.X, y);

                if (shape.Id == id)
                    shape.ScaleMax = new System.Windows.Point(shape.DataMax.X, shape.DataMax.Y);
            }
        }

        private void normalizeMinValues(PlateVisual shape)
        {
            // A lower bound above the upper bound is reset to 0 for that axis: DataMin.Y 10 with
            // DataMax.Y 15 becomes the range 0 to 10. The shape's own ScaleMax follows.
            if (shape.DataMax.Y > shape.DataMin.Y)
            {
                shape.DataMax = new System.Windows.Point(shape.DataMax.X, 0.0);
                shape.ScaleMax = new System.Windows.Point(shape.ScaleMax.X, 0.0);
            }

            if (shape.DataMax.X > shape.DataMin.X)
            {
                shape.DataMax = new System.Windows.Point(0.0, shape.DataMax.Y);
                shape.ScaleMax = new System.Windows.Point(0.0, shape.ScaleMax.Y);
            }
        }

        /// <summary>
        /// Seeds the lower Y bound from the plate's first two points, whether both lie in this
        /// shape or in two different shapes.
        /// </summary>
        private void setFirstMinValues(PlateVisual shape, uint id, double y)
        {
            var firstShape = getFirstShapeWithPoints(id);

            // Both points are in this shape: the lower bound is the smaller of the new y and its
            // first point, so a first point of 8 and a new y of 3 give 3.
            if (firstShape == shape)
            {
                if (y < shape.Points[0].Y)
                {
                    shape.DataMax = new System.Windows.Point(0.0, y);
                    shape.ScaleMax = new System.Windows.Point(0.0, y);
                }
                else
                {
                    shape.DataMax = new System.Windows.Point(0.0, shape.Points[0].Y);
                    shape.ScaleMax = new System.Windows.Point(0.0, shape.Points[0].Y);
                }
            }
            else
            {
                // The points are in two shapes: a smaller new y lowers both shapes; otherwise only
                // this shape takes the earlier point's Y.
                if (y < firstShape.Points[0].Y)
                {
                    shape.DataMax = new System.Windows.Point(0.0, y);
                    shape.ScaleMax = new System.Windows.Point(0.0, y);
                    firstShape.DataMax = new System.Windows.Point(0.0, y);
                    firstShape.ScaleMax = new System.Windows.Point(0.0, y);
                }
                else
                {
                    shape.DataMax = new System.Windows.Point(0.0, firstShape.Points[0].Y);
                    shape.ScaleMax = new System.Windows.Point(0.0, firstShape.Points[0].Y);
                }
            }
        }

        private PlateMarker3D getShapeNumeric(uint id)
        {
            // Linear search by Id that returns null when no child matches; the cast requires every
            // child to be a marker, which holds while dataType is Numeric.
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateMarker3D)this.Children[i];

                if (shape.Id == id)
                    return shape;
            }

            return null;
        }

        private PlateVisual getShapeXY(uint id)
        {
            // Same search for XY shapes; every child must be a PlateVisual.
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateVisual)this.Children[i];

                if (shape.Id == id)
                    return shape;
            }

            return null;
        }

        private PlateShape3D getShapeXYZ(uint id)
        {
            // Same search for XYZ surfaces; returns the first child with the id.
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateShape3D)this.Children[i];

                if (shape.Id == id)
                    return shape;
            }

            return null;
        }

        /// <summary>
        /// Matches on both Id and DataIndex, the one-based point index that setMaxValuesXYZ last
        /// assigned.
        /// </summary>
        private PlateShape3D getShapeXYZ(uint id, uint index)
        {
            for (var i = 0; i < this.Children.Count; i++)
            {
                var shape = (PlateShape3D)this.Children[i];

                if (shape.Id == id && shape.DataIndex == index)
                    return shape;
            }

            return null;
        }

        /// <summary>
        /// Colours the shape for id, creating it when missing. Numeric and XY shapes get both the
        /// displayed colour and ColourInner, so flashing returns to the new colour; XYZ shapes get
        /// MaterialColour only.
        /// </summary>
        internal void SetColourInner(uint id, Color colour)
        {
            if (this.dataType == PlateControlDataType.Numeric)
            {
                var shape3D = getShapeNumeric(id);

                if (shape3D != null)
                {
                    shape3D.ColourInner = colour;
                    shape3D.MaterialColour = colour;
                }
                else
                {
                    var newShape = createShapeNumeric(id);
                    newShape.ColourInner = colour;
                    newShape.MaterialColour = colour;
                }
            }
            else if (this.dataType == PlateControlDataType.XYList)
            {
                var shapeRectangle3D = getShapeXY(id);

                if (shapeRectangle3D != null)
                {
                    shapeRectangle3D.FillColor = colour;
                    shapeRectangle3D.ColourInner = colour;
                }
                else
                {
                    var newShape = createShapeXY(id);
                    newShape.FillColor = colour;
                    newShape.ColourInner = colour;
                }
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                if (getShapeXYZ(id) == null)
                    createShapeXYZ(id);

                // Every child carrying this id is recoloured.
                for (var i = 0; i < this.Children.Count; i++)
                {
                    if (((PlateShape3D)this.Children[i]).Id == id)
                        ((PlateShape3D)this.Children[i]).MaterialColour = colour;
                }
            }
        }

        /// <summary>
        /// point is one-based: point 1 addresses Points[0]. Unknown shape ids are ignored.
        /// </summary>
        internal void SetPointCrossed(int shapeId, int point, bool crossed)
        {
            if (this.dataType == PlateControlDataType.XYList)
            {
                var shape = getShapeXY((uint)shapeId);

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsCrossed = crossed;
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                var shape = getShapeXYZ((uint)shapeId, (uint)(point - 1));

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsCrossed = crossed;
            }
        }

        internal void SetPointFlagged(int shapeId, int point, bool flagged)
        {
            if (this.dataType == PlateControlDataType.XYList)
            {
                var shape = getShapeXY((uint)shapeId);

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsFlagged = flagged;
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                var shape = getShapeXYZ((uint)shapeId);

                if (shape != null)
                    shape.Points[point - 1].IsFlagged = flagged;
            }
        }

        internal void SetPointHighlighted(int shapeId, int point, bool highlighted)
        {
            if (this.dataType == PlateControlDataType.XYList)
            {
                var shape = getShapeXY((uint)shapeId);

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsHighlighted = highlighted;
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                var shape = getShapeXYZ((uint)shapeId, (uint)(point - 1));

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsHighlighted = highlighted;
            }
        }

        internal void SetPointSelected(int shapeId, int point, bool selected)
        {
            if (this.dataType == PlateControlDataType.XYList)
            {
                var shape = getShapeXY((uint)shapeId);

                if (shape != null && point <= shape.Points.Count)
                    shape.Points[point - 1].IsSelected = selected;
            }
            else if (this.dataType == PlateControlDataType.XYZList)
            {
                var shape = getShapeXYZ((uint)shapeId, (uint)(point - 1));

                if (shape != null)
                    shape.Points[point - 1].IsSelected = selected;
            }
        }

        /// <summary>
        /// Applies only to numeric markers; ValueChanged republishes the value with the new text,
        /// and unknown ids are ignored.
        /// </summary>
        internal void SetHoverText(int shapeId, string text)
        {
            if (this.dataType == PlateControlDataType.Numeric)
            {
                var shape3D = getShapeNumeric((uint)shapeId);

                if (shape3D != null)
                {
                    shape3D.HoverText = text;
                    this.ValueChanged(shape3D, new PlateValueEventArgs(shape3D.Id, shape3D.TooltipValue, shape3D.HoverText));
                }
            }
        }

        internal void SetShapeFlashing(int shapeId, bool flashing)
        {
            // Adding checks Contains, so a shape is listed at most once; unknown ids are ignored.
            if (flashing)
            {
                if (this.dataType == PlateControlDataType.Numeric)
                {
                    var shape3D = getShapeNumeric((uint)shapeId);

                    if (shape3D != null && !this.modelVisual3DList.Contains(shape3D))
                        this.modelVisual3DList.Add(shape3D);
                }
                else if (this.dataType == PlateControlDataType.XYList)
                {
                    var shapeRectangle3D = getShapeXY((uint)shapeId);

                    if (shapeRectangle3D != null && !this.modelVisual3DList.Contains(shapeRectangle3D))
                        this.modelVisual3DList.Add(shapeRectangle3D);
                }
                else if (this.dataType == PlateControlDataType.XYZList)
                {
                    var shapeXYZ3D = getShapeXYZ((uint)shapeId);

                    if (shapeXYZ3D != null && !this.modelVisual3DList.Contains(shapeXYZ3D))
                        this.modelVisual3DList.Add(shapeXYZ3D);
                }
            }
            else
            {
                // Stopping restores the steady colour before removal, since Flashing may have left
                // the plate colour on display.
                if (this.dataType == PlateControlDataType.Numeric)
                {
                    var shape3D = getShapeNumeric((uint)shapeId);

                    if (shape3D != null && this.modelVisual3DList.Contains(shape3D))
                    {
                        shape3D.MaterialColour = shape3D.ColourInner;
                        this.modelVisual3DList.Remove(shape3D);
                    }
                }
                else if (this.dataType == PlateControlDataType.XYList)
                {
                    var shapeRectangle3D = getShapeXY((uint)shapeId);

                    if (shapeRectangle3D != null && this.modelVisual3DList.Contains(shapeRectangle3D))
                    {
                        shapeRectangle3D.FillColor = shapeRectangle3D.ColourInner;
                        this.modelVisual3DList.Remove(shapeRectangle3D);
                    }
                }
                else if (this.dataType == PlateControlDataType.XYZList)
                {
                    var shapeXYZ3D = getShapeXYZ((uint)shapeId);

                    if (shapeXYZ3D != null)
                    {
                        // XYZ surfaces rebuild each geometry point's material from its data point,
                        // even when the shape was not in the list.
                        for (var i = 0; i < shapeXYZ3D.GeometryPoints.Count; i++)
                            shapeXYZ3D.GeometryPoints[i].Material = shapeXYZ3D.CreateMaterial(shapeXYZ3D.Points[i]);

                        if (this.modelVisual3DList.Contains(shapeXYZ3D))
                            this.modelVisual3DList.Remove(shapeXYZ3D);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a one-based id into a zero-based row: with 12 columns, ids 1 to 12 give row 0 and
        /// id 13 gives row 1.
        /// </summary>
        private uint getRow(uint id)
        {
            return (id - 1u) / (uint)this.Columns;
        }

        /// <summary>
        /// Position within the row: id 13 with 12 columns gives 13 - 12 - 1 = 0.
        /// </summary>
        private uint getColumn(uint id)
        {
            return id - getRow(id) * (uint)this.Columns - 1u;
        }

        /// <summary>
        /// Sum of point counts across XY shapes; 0 for every other data type.
        /// </summary>
        private int getTotalPoints()
        {
            var total = 0;

            if (this.dataType == PlateControlDataType.XYList)
            {
                for (var i = 0; i < this.Children.Count; i++)
                {
                    var shape = (PlateVisual)this.Children[i];
                    total += shape.Points.Count;
                }
            }

            return total;
        }

        /// <summary>
        /// Finds the shape holding the plate's earlier point when only two points exist: a shape
        /// that has both, or another shape that has one. Returns null for other data types or when
        /// none matches.
        /// </summary>
        private PlateVisual getFirstShapeWithPoints(uint id)
        {
            if (this.dataType == PlateControlDataType.XYList)
            {
                for (var i = 0; i < this.Children.Count; i++)
                {
                    var shape = (PlateVisual)this.Children[i];

                    if (shape.Points.Count == 2)
                        return shape;

                    if (shape.Points.Count == 1 && shape.Id != id)
                        return shape;
                }
            }

            return null;
        }

        /// <summary>
        /// Advances every listed shape one step of the blink, alternating between its inner colour
        /// and plateColour; each entry is cast according to dataType.
        /// </summary>
        public void Flashing()
        {
            for (var i = 0; i < this.modelVisual3DList.Count; i++)
            {
                if (this.dataType == PlateControlDataType.Numeric)
                {
                    var shape3D = (PlateMarker3D)this.modelVisual3DList[i];

                    // Comparing with ColourInner decides the phase, so a shape whose inner colour
                    // equals plateColour shows no visible change.
                    if (shape3D.MaterialColour == shape3D.ColourInner)
                        shape3D.MaterialColour = this.plateColour;
                    else
                        shape3D.MaterialColour = shape3D.ColourInner;
                }
                else if (this.dataType == PlateControlDataType.XYList)
                {
                    var shapeRectangle3D = (PlateVisual)this.modelVisual3DList[i];

                    if (shapeRectangle3D.FillColor == shapeRectangle3D.ColourInner)
                        shapeRectangle3D.FillColor = this.plateColour;
                    else
                        shapeRectangle3D.FillColor = shapeRectangle3D.ColourInner;
                }
                else if (this.dataType == PlateControlDataType.XYZList)
                {
                    var shapeXYZ3D = (PlateShape3D)this.modelVisual3DList[i];

                    for (var g = 0; g < shapeXYZ3D.GeometryPoints.Count; g++)
                    {
                        // XYZ surfaces blink per geometry point: a point showing the solid plate
                        // colour gets its data material back, and anything else gets a
                        // plate-coloured brush at the control's opacity. GeometryPoints[g] is
                        // paired with Points[g].
                        var material = (DiffuseMaterial)shapeXYZ3D.GeometryPoints[g].Material;

                        if (material.Brush is SolidColorBrush && ((SolidColorBrush)material.Brush).Color == this.plateColour)
                        {
                            shapeXYZ3D.GeometryPoints[g].Material = shapeXYZ3D.CreateMaterial(shapeXYZ3D.Points[g]);
                        }
                        else
                        {
                            var brush = new SolidColorBrush();
                            brush.Opacity = this.Opacity;
                            brush.Color = this.plateColour;
                            shapeXYZ3D.GeometryPoints[g].Material = new DiffuseMaterial(brush);
                        }
                    }
                }
            }
        }
    }
}
