/*
 * Builds a WPF 3D model of a profile of 2D points as a vertical ribbon, drawn from each point down
 * to the OffsetY baseline. An outline band hugs the profile on the side away from the baseline,
 * and small image markers show crossed, flagged, highlighted or selected points; when IsFlat is
 * set the model is a box with a windowed frame instead. All but three dependency properties send
 * their changes to EverythingChanged, which rebuilds material, opacity, colour, mesh, shadow and
 * transform in that order; colour, opacity and outline changes take narrower paths. The three
 * parts sit as plate, shadow and outline in one Model3DGroup that becomes Content. The geometry
 * helpers share one rotation (aar wrapped by rt3d) and the Scope thickness. The shadow pass resets
 * Scope from Width, but AddMarker reads it during BuildMesh, which runs before that pass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Point2D = WPFPlateControl.Points.Point2D;
using PointDataType = WPFPlateControl.Enumerations.PointDataType;

namespace PlateControls
{
    /// <summary>
    /// Content is the group assembled in the constructor, and nothing is drawn until one of the
    /// property callbacks below rebuilds the geometry.
    /// </summary>
    internal sealed class PlateVisual : Plate3DShape
    {
        #region Definitions
        //
        // Dependency Properties Registeration
        //
        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register(
           "Colour", typeof(System.Windows.Media.Color),
           typeof(PlateVisual),
           new PropertyMetadata(System.Windows.Media.Colors.White, new PropertyChangedCallback(ColorChanged)));

        /// <summary>
        /// Registered under the string shown, not under the field or wrapper name. Its X is the
        /// data span mapped onto Width: X 0 lands on the left edge and X equal to ScaleMin.X lands
        /// on the right edge. With the default double.MinValue every X collapses onto the left
        /// edge. Its Y is used by ComputeRatio.
        /// </summary>
        public static readonly DependencyProperty ScaleMinProperty = DependencyProperty.Register(
           "UpperBoundMin", typeof(Point),
           typeof(PlateVisual),
           new PropertyMetadata(new Point(double.MinValue, double.MinValue), new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Only its Y is read, in ComputeRatio: a negative Y adds a second ratio term, otherwise
        /// ComputeRatio assigns Height.
        /// </summary>
        public static readonly DependencyProperty ScaleMaxProperty = DependencyProperty.Register(
           "UpperBoundMax", typeof(Point),
           typeof(PlateVisual),
           new PropertyMetadata(new Point(double.MaxValue, double.MaxValue), new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Its Y magnitude is compared with DataMax.Y, and the larger of the two becomes the
        /// divisor that normalises every point's Y.
        /// </summary>
        public static readonly DependencyProperty DataMinProperty = DependencyProperty.Register(
           "LowerBoundMin", typeof(Point),
           typeof(PlateVisual),
          new PropertyMetadata(new Point(double.MinValue, double.MinValue), new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// The defaults of this and DataMin have equal magnitude, so the divisor is double.MaxValue
        /// and every point sits on the baseline until real bounds are set.
        /// </summary>
        public static readonly DependencyProperty DataMaxProperty = DependencyProperty.Register(
           "LowerBoundMax", typeof(Point),
           typeof(PlateVisual),
           new PropertyMetadata(new Point(double.MaxValue, double.MaxValue), new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Registered as uint, so values written through SetValue must be uint; the typed wrapper
        /// guarantees that.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty = DependencyProperty.Register(
           "ElevationFactor", typeof(uint),
           typeof(PlateVisual),
         new PropertyMetadata((uint)1, new PropertyChangedCallback(EverythingChanged)));

        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register(
           "DataType", typeof(PointDataType),
           typeof(PlateVisual),
          new PropertyMetadata(PointDataType.X, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Besides choosing between ribbon and box, this flag drives Axis.CanBeNegative and
        /// suppresses the rotations in BuildTransform.
        /// </summary>
        public static readonly DependencyProperty IsFlatProperty = DependencyProperty.Register(
          "Normalised", typeof(bool),
          typeof(PlateVisual),
         new PropertyMetadata(false, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Multiplies every normalised Y in Translate3DSpace. With the default 0 all profile points
        /// lie on OffsetY until it is set.
        /// </summary>
        public static readonly DependencyProperty ElevationFactorProperty = DependencyProperty.Register(
             "ElevationScaleFactor", typeof(double),
             typeof(PlateVisual),
            new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Integer size in drawing units for the marker shapes; AddMarker halves it with integer
        /// division, so 5 gives a centre of (2, 2).
        /// </summary>
        public static readonly DependencyProperty MarkerSizeProperty = DependencyProperty.Register(
        "LowerLimitOfElectricField", typeof(int),
        typeof(PlateVisual),
            new PropertyMetadata(5, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Used for the brush and pen of the square drawn on selected points. When a point is both
        /// highlighted and selected, this colour wins because it is assigned last.
        /// </summary>
        public static readonly DependencyProperty SelectedColourProperty = DependencyProperty.Register(
        "FillColourOfProfile", typeof(System.Windows.Media.Color),
         typeof(PlateVisual),
           new PropertyMetadata(System.Windows.Media.Colors.Blue, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Used for the circle drawn on highlighted points.
        /// </summary>
        public static readonly DependencyProperty HighlightColourProperty = DependencyProperty.Register(
          "BoundryColourOfProfile", typeof(System.Windows.Media.Color),
           typeof(PlateVisual),
          new PropertyMetadata(System.Windows.Media.Colors.Blue, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// The validate callback rejects values outside 0 to 1, so SetValue throws for them.
        /// Changes only refresh materials and marker opacity.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register(
        "Opacity", typeof(double),
         typeof(PlateVisual),
            new PropertyMetadata(0.99999, new PropertyChangedCallback(OpacityChanged)), new ValidateValueCallback(IsValidOpacity));

        /// <summary>
        /// While false, every callback except OutlineChanged skips regeneration. Switching it back
        /// to true runs EverythingChanged, which then sees true and rebuilds everything.
        /// </summary>
        public static readonly DependencyProperty IsRenderedProperty = DependencyProperty.Register(
         "Preview", typeof(bool),
         typeof(PlateVisual),
            new PropertyMetadata(true, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Read only in ComputeRatio, where Height becomes ElevationFactor times this value.
        /// </summary>
        public static readonly DependencyProperty SlopeFactorProperty = DependencyProperty.Register(
           "GridLineSpacing", typeof(double),
           typeof(PlateVisual),
             new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Its callback rebuilds mesh and shadow even when IsRendered is false.
        /// </summary>
        public static readonly DependencyProperty IsOutlinedProperty = DependencyProperty.Register(
        "Outline", typeof(bool),
         typeof(PlateVisual),
            new PropertyMetadata(true, new PropertyChangedCallback(OutlineChanged)));

        /// <summary>
        /// Scales profile elevation in Translate3DSpace and the box top in flat mode. Zero makes
        /// the ribbon, box and both frames empty meshes.
        /// </summary>
        public static readonly DependencyProperty HeightProperty2 = DependencyProperty.Register(
        "ElevationScaling", typeof(double),
         typeof(PlateVisual),
            new PropertyMetadata(1.0, new PropertyChangedCallback(EverythingChanged)));
        #endregion

        #region Instancing and Instance Properties
        /// <summary>
        /// Root of Content; its children are added in the order plate, shadow, outline.
        /// </summary>
        Model3DGroup model3DGroup = new Model3DGroup();
        /// <summary>
        /// Holds the profile ribbon, or the box when IsFlat is set.
        /// </summary>
        GeometryModel3D plate = new GeometryModel3D();
        /// <summary>
        /// Holds the outline band around the profile, or the frame around the box, always drawn in
        /// black.
        /// </summary>
        GeometryModel3D shadow = new GeometryModel3D();
        /// <summary>
        /// Holds the marker models, not the outline band. RegenerateOpacity expects each child to
        /// be a Model3DGroup whose first child is a GeometryModel3D.
        /// </summary>
        Model3DGroup outline = new Model3DGroup();

        /// <summary>
        /// Built once in the constructor and shared by every flagged marker.
        /// </summary>
        WriteableBitmap flagBitmap; //Image drawn on flagged points
        /// <summary>
        /// Shared by all helpers that rotate vectors. Each use sets Axis, and Angle where the
        /// rotation is used, before reading rt3d, so no rotation carries over between calls.
        /// </summary>
        AxisAngleRotation3D aar; //Rotations in axis
        RotateTransform3D rt3d; //Applies rotations to vectors

        /// <summary>
        /// Consecutive points are joined in list order. Changing the list triggers no rebuild by
        /// itself; the new points appear on the next callback.
        /// </summary>
        public List<Point2D> Points { get; set; } //Points of input, 2D

        /// <summary>
        /// Hides the base Height. The setter writes the base HeightProperty and then calls the full
        /// rebuild directly, so ComputeRatio's assignment to Height also rebuilds the model.
        /// </summary>
        public new double Height
        {
            get { return (double)GetValue(Plate3DShape.HeightProperty); }
            set
            {
                SetValue(Plate3DShape.HeightProperty, value);
                var args = new DependencyPropertyChangedEventArgs(Plate3DShape.HeightProperty, Height, value);
                EverythingChanged(this, args);
            }
        }

        public double BasePointZ { get; set; }

        /// <summary>
        /// Colour base of the Plate
        /// </summary>
        public override Color FillColor
        {
            // Backed by ColourProperty, whose callback recolours only the plate.
            get { return (Color)GetValue(ColourProperty); }
            set { SetValue(ColourProperty, value); }
        }

        public Point ScaleMin
        {
            get { return (Point)GetValue(ScaleMinProperty); }
            set { SetValue(ScaleMinProperty, value); }
        }

        public Point ScaleMax
        {
            get { return (Point)GetValue(ScaleMaxProperty); }
            set { SetValue(ScaleMaxProperty, value); }
        }

        public Point DataMin
        {
            get { return (Point)GetValue(DataMinProperty); }
            set { SetValue(DataMinProperty, value); }
        }

        public Point DataMax
        {
            get { return (Point)GetValue(DataMaxProperty); }
            set { SetValue(DataMaxProperty, value); }
        }

        public bool IsFlat
        {
            get { return (bool)GetValue(IsFlatProperty); }
            set { SetValue(IsFlatProperty, value); }
        }

        public uint Resolution
        {
            get { return (uint)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        public PointDataType DataType
        {
            get { return (PointDataType)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }

        public double ElevationFactor
        {
            get { return (double)GetValue(ElevationFactorProperty); }
            set { SetValue(ElevationFactorProperty, value); }
        }

        public int MarkerSize
        {
            get { return (int)GetValue(MarkerSizeProperty); }
            set { SetValue(MarkerSizeProperty, value); }
        }

        public Color SelectedColour
        {
            get { return (Color)GetValue(SelectedColourProperty); }
            set { SetValue(SelectedColourProperty, value); }
        }

        public Color HighlightColour
        {
            get { return (Color)GetValue(HighlightColourProperty); }
            set { SetValue(HighlightColourProperty, value); }
        }

        /// <summary>
        /// Defines the opacity of the chart.
        /// </summary>
        public new double BrushOpacity
        {
            // Hides the base member and reads this class's OpacityProperty. The
            // marker.BrushOpacity written in AddMarker is the base member on the marker shape.
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public bool IsRendered
        {
            get { return (bool)GetValue(IsRenderedProperty); }
            set { SetValue(IsRenderedProperty, value); }
        }

        public double SlopeFactor
        {
            get { return (double)GetValue(SlopeFactorProperty); }
            set { SetValue(SlopeFactorProperty, value); }
        }

        /// <summary>
        /// Defines whether or not to show the outline.
        /// </summary>
        public bool IsOutlined
        {
            get { return (bool)GetValue(IsOutlinedProperty); }
            set { SetValue(IsOutlinedProperty, value); }
        }

        public Color ColourInner { get; set; }

        public Color ColourOuter { get; set; }

        /// <summary>
        /// Thickness of the outline band and of the frame window inset. It starts at 0.05 and is
        /// reset to Width / 64 by the profile shadow or Width / 20 by the flat frame, so Width 6.4
        /// gives 0.1 for the profile.
        /// </summary>
        private double Scope { get; set; }

        /// <summary>
        /// Scales the plate Elevation up or down.
        /// </summary>
        public double Height2
        {
            get { return (double)GetValue(HeightProperty2); }
            set { SetValue(HeightProperty2, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The flag bitmap must exist before AddMarker runs, and aar before rt3d, because rt3d
        /// wraps it.
        /// </summary>
        public PlateVisual()
        {
            CreateFlagBitmap();
            Scope = 0.05; //Used to move every plate element very little
            Points = new List<Point2D>();
            aar = new AxisAngleRotation3D();
            // rt3d keeps a reference to aar, so later changes to aar.Axis and aar.Angle show up in
            // rt3d.Value.
            rt3d = new RotateTransform3D(aar);
            model3DGroup.Children.Add(plate);
            model3DGroup.Children.Add(shadow);
            model3DGroup.Children.Add(outline);
            // No geometry exists yet; the three models stay empty until a property change triggers
            // a rebuild.
            Content = model3DGroup;
            ColourInner = Colors.White;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Used to validate Opacity. Must be 0 <= x <= 1
        /// </summary>
        /// <param name="opacityValue"></param>
        /// <returns></returns>
        private static bool IsValidOpacity(object opacityValue)
        {
            // The value arrives as object and is unboxed as double. For example 1.2 is rejected,
            // while 0 and 1 are accepted.
            double tempOpacity = (double)opacityValue;
            return tempOpacity >= 0 && tempOpacity <= 1;
        }

        /// <summary>
        /// Regenerates EVERYTHING. Expensive Regeneration Method.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Axis.CanBeNegative is updated even when IsRendered is false; only the regeneration
            // below waits on IsRendered.
            var plateVisual = (PlateVisual)obj;

            //Link with Axis.CanBeNegative property
            WPFPlateControl.Control3D.Axis.CanBeNegative = !plateVisual.IsFlat;

            //Regen
            if (plateVisual.IsRendered)
            {
                // RegenerateOpacity touches the old markers before BuildMesh clears them and
                // creates new ones from BrushOpacity. BuildMesh runs before
                // RegenerateContentShadow, so markers use the Scope left by the previous shadow
                // pass.
                plateVisual.BuildMaterial();
                plateVisual.RegenerateOpacity();
                plateVisual.RegenerateUpdateColour();
                plateVisual.BuildMesh();
                plateVisual.RegenerateContentShadow();
                plateVisual.BuildTransform();
            }
        }

        private static void ColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            //Used to update the colour of the profile only, without outline
            var plateVisual = (PlateVisual)obj;
            // Only the plate material is replaced; shadow and marker brushes keep their colours.
            if (plateVisual.IsRendered)
                plateVisual.RegenerateUpdateColour();
        }

        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            //Used to update colour of profile, shadow and markers
            var plateVisual = (PlateVisual)obj;
            // Refreshes plate, shadow and existing marker brushes without rebuilding geometry.
            if (plateVisual.IsRendered)
                plateVisual.RegenerateOpacity();
        }

        /// <summary>
        /// Used to update the plate and the outline.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OutlineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Markers are rebuilt too, because BuildMesh recreates them and their offset depends
            // on IsOutlined.
            var plateVisual = (PlateVisual)obj;
            plateVisual.BuildMesh();
            plateVisual.RegenerateContentShadow();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the profile colour only.
        /// </summary>
        void RegenerateUpdateColour()
        {
            // A new brush is made each time, and the same material is set as BackMaterial so the
            // ribbon shows from both sides.
            var tempSolidColourBrush = new SolidColorBrush(FillColor);
            var tempMaterial = new DiffuseMaterial();
            tempSolidColourBrush.Opacity = BrushOpacity;
            tempMaterial.Brush = tempSolidColourBrush;
            plate.Material = tempMaterial;
            plate.BackMaterial = tempMaterial;
        }

        /// <summary>
        /// Updates the profile colour, shadow colour and marker opacity.
        /// </summary>
        void RegenerateOpacity()
        {
            // Repeats the plate material step of RegenerateUpdateColour, then gives the shadow a
            // black brush at the same opacity.
            var tempSolidColourBrush = new SolidColorBrush(FillColor);
            var tempMaterial = new DiffuseMaterial();
            tempSolidColourBrush.Opacity = BrushOpacity;
            tempMaterial.Brush = tempSolidColourBrush;
            plate.Material = tempMaterial;
            plate.BackMaterial = tempMaterial;

            tempSolidColourBrush = new SolidColorBrush(Colors.Black);
            tempMaterial = new DiffuseMaterial();
            tempSolidColourBrush.Opacity = BrushOpacity;
            tempMaterial.Brush = tempSolidColourBrush;
            shadow.Material = tempMaterial;
            shadow.BackMaterial = tempMaterial;

            // Each marker's opacity is set in place through casts; a child of any other shape
            // throws InvalidCastException.
            for (int i = 0; i < outline.Children.Count; i++)
            {
                ((DiffuseMaterial)((GeometryModel3D)((Model3DGroup)outline.Children[i]).Children[0]).Material).Brush.Opacity = BrushOpacity;
            }
        }

        /// <summary>
        /// Handles profile generation.
        /// </summary>
        protected override void BuildMesh()
        {
            // Clearing first matters because GenerateMeshGeometry3D adds one marker per point;
            // flat mode adds none, so the outline group stays empty.
            outline.Children.Clear();
            //Update the geometry
            if (IsFlat)
                plate.Geometry = GenerateMeshGeometry3DFlat();
            else
                plate.Geometry = GenerateMeshGeometry3D();

            //Update the colour
            var tempSolidColourBrush = new SolidColorBrush(FillColor);
            // Same plate material as RegenerateUpdateColour, reapplied after the geometry swap.
            var tempMaterial = new DiffuseMaterial();
            tempSolidColourBrush.Opacity = BrushOpacity;
            tempMaterial.Brush = tempSolidColourBrush;
            plate.Material = tempMaterial;
            plate.BackMaterial = tempMaterial;
        }

        /// <summary>
        /// Handles shadow generation.
        /// </summary>
        void RegenerateContentShadow()
        {
            // Both branches reset Scope from Width before building, even when the outline is
            // switched off.
            if (IsFlat)
            {
                shadow.Geometry = GenerateShadowGeometryFlat();
            }
            else
            {
                shadow.Geometry = GenerateShadowGeometry();
            }

            //Update the colour
            var tempSolidColourBrush = new SolidColorBrush(Colors.Black);
            // The shadow is black, with opacity following BrushOpacity.
            var tempMaterial = new DiffuseMaterial();
            tempSolidColourBrush.Opacity = BrushOpacity;
            tempMaterial.Brush = tempSolidColourBrush;
            shadow.Material = tempMaterial;
            shadow.BackMaterial = tempMaterial;
        }

        /// <summary>
        /// Used to generate a profile POLYMESH - most complicated part.
        /// </summary>
        /// <returns>MeshGeometry3D</returns>
        private MeshGeometry3D GenerateMeshGeometry3D()
        {
            // Records whether the previous point was below zero. A point exactly on zero keeps the
            // current flag, so a sign change is detected only on a strictly opposite sign.
            bool checkForNegativeStart = false; //Flag used to create symmetrical vertical portions
            // Counts crossing vertices inserted so far. Point i's top vertex sits at pointsOffset
            // + 2i and its baseline vertex at pointsOffset + 2i + 1.
            int pointsOffset = 0; //Used to align points and indicies only
            // Set for the one iteration in which a crossing vertex was inserted, so that iteration
            // uses the two-triangle layout.
            bool reAlign = false; //Used to create symmetrical vertical portions

            var points = new Point3DCollection(); //Container for points
            var triList = new Int32Collection(); //Container for point indicies

            var mesh = new MeshGeometry3D();

            // With Height2 or Width at zero the mesh stays empty and no markers are added.
            if (Height2 != 0 && Width != 0) {

                //Generate the plate
                for (int i = 0; i < Points.Count; i++)
                {
                    // Markers are created here, so they exist only for the non-flat ribbon.
                    AddMarker(Points[i]);

                    if (i == 0)
                    {
                        // A first point exactly at 0 counts as positive.
                        checkForNegativeStart = Points[i].Y >= 0 ? false : true;

                        //First two vertices
                        points.Add(Translate3DSpace(Points[i]));
                        // Each point contributes a top vertex at its elevation and a copy dropped
                        // to the OffsetY baseline; together they form one vertical edge of the
                        // ribbon.
                        var temp = Translate3DSpace(Points[i]);
                        temp.Y = OffsetY;
                        points.Add(temp);
                    }
                    else
                    {
                        //Used to update the various sign parameters
                        if (checkForNegativeStart && Points[i].Y > 0)
                        {
                            checkForNegativeStart = false;
                            reAlign = true;

                            //Add a new vertex for no discontinuity
                            var newTemp = new Point2D();
                            // The crossing vertex is where the segment meets Y 0, which
                            // Translate3DSpace maps onto OffsetY. For (0, 2) to (1, -2) it sits at
                            // X 0.5.
                            newTemp.X = SolveXIntercept(Points[i - 1], Points[i]);
                            newTemp.Y = 0;
                            points.Add(Translate3DSpace(newTemp));

                        } else if (!checkForNegativeStart && Points[i].Y < 0)
                        {
                            checkForNegativeStart = true;
                            reAlign = true;

                            //Add a new vertex for no discontinuity
                            var newTemp = new Point2D();
                            newTemp.X = SolveXIntercept(Points[i - 1], Points[i]);
                            newTemp.Y = 0;
                            points.Add(Translate3DSpace(newTemp));
                        }

                        // Point i's pair follows any crossing vertex, which is why the indices
                        // below add pointsOffset.
                        points.Add(Translate3DSpace(Points[i]));
                        var temp = Translate3DSpace(Points[i]);
                        temp.Y = OffsetY;
                        points.Add(temp);

                        if (reAlign)
                        {
                            reAlign = false;
                            // Before pointsOffset++, index p + 2i is the crossing vertex and p +
                            // 2i + 1, p + 2i + 2 are point i's top and base. The two triangles
                            // meet at the crossing instead of forming a quad that would fold
                            // across the baseline.
                            CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 - 2, pointsOffset + i * 2 - 1, triList);
                            CreateEntireTriangle(pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 1, pointsOffset + i * 2, triList);
                            pointsOffset++;
                        }
                        else
                        {
                            // Normal segment: the quad between the previous pair and this pair,
                            // split into two triangles.
                            CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 - 2, pointsOffset + i * 2 - 1, triList);
                            CreateEntireTriangle(pointsOffset + i * 2 + 1, pointsOffset + i * 2, pointsOffset + i * 2 - 1, triList);
                        }
                    }
                }
            }

            mesh.Positions = points;
            mesh.TriangleIndices = triList;
            return mesh;
        }

        /// <summary>
        /// Used to generate the outline snake around the profile.
        /// </summary>
        /// <returns></returns>
        private MeshGeometry3D GenerateShadowGeometry()
        {
            // Thickness is tied to Width, so Width 6.4 gives a band 0.1 thick.
            Scope = Width / 64;

            var mesh = new MeshGeometry3D();
            var triList = new Int32Collection();
            var points = new Point3DCollection();

            // Records which side of the baseline the current run is on. The band goes above
            // positive runs and below negative runs.
            bool checkForNegativeStartY = false;
            // Set when the bevel layout added three vertices for the current point instead of two.
            bool createBothTriangles = false;
            // Counts vertices beyond two per point. After each point, its on-line vertex and
            // offset vertex sit at pointsOffset + 2i and pointsOffset + 2i + 1, and the next
            // segment joins to them.
            int pointsOffset = 0;
            // Set when a baseline crossing inserted three vertices before the current point.
            bool discontinuityExists = false;

            // At least two points are needed because the first point's offset uses the direction
            // to Points[1].
            if (IsOutlined && Height2 != 0 && Points.Count > 1 && Width != 0)
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    if (i == 0)
                    {
                        // Zero counts as positive, as in IsNegative.
                        checkForNegativeStartY = IsNegative(Points[i].Y);
                        //Check if first point is on baseline
                        if (Points[i].Y != 0)
                        {
                            //The first two elements, adjust if necesary
                            CreateEntireRound(Points[i], points, checkForNegativeStartY);
                            // CreateEntireRound added four vertices at 0 to 3. With the offset at
                            // 2, the square joins 0, 1 with 2, 3 into the vertical band from
                            // baseline to first point.
                            pointsOffset += 2;
                            CreateEntireSquare(pointsOffset + i * 2, triList);
                            pointsOffset += 2;
                            // With the offset at 4, this triangle links vertex 3 (the first
                            // point's offset on the vertical band) to the pair added next at 4 and
                            // 5, closing the corner.
                            CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 + 1, pointsOffset + i * 2 - 1, triList);
                        }

                        points.Add(Translate3DSpace(Points[i]));
                        // The offset is perpendicular to the first segment and lies on the band's
                        // side, Scope away from the point.
                        points.Add(Add90ToScaleForBasePlane(GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(Points[i + 1])), Translate3DSpace(Points[i]), checkForNegativeStartY));
                    }
                    else
                    {
                        //Find out if the sign of Y changes
                        if (checkForNegativeStartY && Points[i].Y > 0)
                        {
                            checkForNegativeStartY = false;
                            discontinuityExists = true;
                            // Three vertices are inserted at the crossing: the intercept and two
                            // copies shifted left and right, so the band can switch sides there.
                            NormaliseElevationFirstDiscontinuity(Points[i - 1], Points[i], points);
                        }
                        else if (!checkForNegativeStartY && Points[i].Y < 0)
                        {
                            checkForNegativeStartY = true;
                            discontinuityExists = true;
                            NormaliseElevationFirstDiscontinuity(Points[i - 1], Points[i], points);
                        }

                        //Last two facial elements
                        if (i == Points.Count - 1)
                        {
                            points.Add(Translate3DSpace(Points[i]));
                            // For the last point the offset is perpendicular to the final segment.
                            points.Add(Add90ToScaleForBasePlane(GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(Points[i - 1])), Translate3DSpace(Points[i]), checkForNegativeStartY));
                        }
                        else
                        {
                            //Calculates angle bisector
                            Vector3D XPoint, PrevVec, Ans;
                            // XPoint points back to the previous point and PrevVec forward to the
                            // next one, both from point i. Despite their names,
                            // FindInteriorAngleBisector uses them as the two arms of the corner.
                            XPoint = GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(Points[i - 1]));
                            PrevVec = GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(Points[i + 1]));
                            Ans = FindInteriorAngleBisector(XPoint, PrevVec);
                            // The angle from +Y tells which way the corner opens. On a straight
                            // horizontal run the bisector is +Y, giving 0.
                            double AngleBy = Vector3D.AngleBetween(Ans, new Vector3D(0, 1, 0));

                            // When the bisector points away from the band side (downward on a
                            // positive run, upward on a negative one), a single offset would spike
                            // outward. Instead two perpendicular offsets are added, one per
                            // adjoining segment, and a wedge triangle joins them.
                            if ((AngleBy.CompareTo(90) < 0 && checkForNegativeStartY) || (AngleBy.CompareTo(90) >= 0 && !checkForNegativeStartY))
                            {
                                createBothTriangles = true;
                                points.Add(Add90ToScaleForBasePlane(XPoint, Translate3DSpace(Points[i]), checkForNegativeStartY));
                                points.Add(Translate3DSpace(Points[i]));
                                points.Add(Add90ToScaleForBasePlane(PrevVec, Translate3DSpace(Points[i]), checkForNegativeStartY));
                            }
                            else
                            {
                                points.Add(Translate3DSpace(Points[i]));
                                // Otherwise a single offset lies on the bisector at the distance
                                // where both adjoining edges of the band stay Scope away from the
                                // profile.
                                points.Add(AddScaleForTwoVecs(XPoint, PrevVec, Translate3DSpace(Points[i]), checkForNegativeStartY));
                            }
                        }

                        //Need to reallign the snake?
                        if (discontinuityExists)
                        {
                            discontinuityExists = false;

                            if (createBothTriangles)
                            {
                                createBothTriangles = false;

                                // Joins the previous pair to the crossing vertices and the
                                // crossing to this point's three bevel vertices. pointsOffset then
                                // grows by the three crossing vertices plus the extra bevel
                                // vertex.
                                CreateEntireTriangle(pointsOffset + i * 2 + 1, pointsOffset + i * 2 - 2, pointsOffset + i * 2, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 + 1, pointsOffset + i * 2 - 1, pointsOffset + i * 2 - 2, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 4, pointsOffset + i * 2, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 3, pointsOffset + i * 2 + 4, triList);
                                pointsOffset += 3;
                                CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 1, triList);
                                pointsOffset++;
                            }
                            else {
                                //Remake rest of enclosing shape orientation
                                CreateEntireTriangle(pointsOffset + i * 2 - 2, pointsOffset + i * 2, pointsOffset + i * 2 + 1, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 - 2, pointsOffset + i * 2 + 1, pointsOffset + i * 2 - 1, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 3, pointsOffset + i * 2 + 4, triList);
                                CreateEntireTriangle(pointsOffset + i * 2 + 2, pointsOffset + i * 2 + 3, pointsOffset + i * 2, triList);
                                pointsOffset += 3;
                            }
                        }
                        else
                        {
                            if (createBothTriangles)
                            {
                                createBothTriangles = false;
                                // With vertices at p + 2i (offset in), p + 2i + 1 (on line) and p
                                // + 2i + 2 (offset out), these make the quad from the previous
                                // pair plus the wedge. After p++, the next segment starts from the
                                // on-line and offset-out vertices.
                                CreateEntireTriangle(pointsOffset + i * 2 - 1, pointsOffset + i * 2 - 2, pointsOffset + i * 2, triList);
                                CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 - 2, pointsOffset + i * 2 + 1, triList);
                                CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 + 1, pointsOffset + i * 2 + 2, triList);
                                pointsOffset++;
                            }
                            else
                                CreateEntireSquare(pointsOffset + i * 2, triList);
                        }
                        //Create Bottom Exit Square if last element, test for 0 y coord
                        if (i == Points.Count - 1)
                        {
                            // A last point off the baseline gets a vertical closing band down to Y
                            // 0, mirroring the start.
                            if (Points[i].Y != 0)
                            {
                                Point2D newPoint = new Point2D(Points[i].X, 0, 0);//Boundry to close out shape
                                // Runs before the four vertices are added. It links the last pair
                                // to the offset of the repeated last point (index p + 2i + 3),
                                // closing the corner.
                                CreateEntireTriangle(pointsOffset + i * 2, pointsOffset + i * 2 + 3, pointsOffset + i * 2 + 1, triList);
                                points.Add(Translate3DSpace(Points[i]));
                                points.Add(Add90ToScaleForBasePlane(GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(newPoint)), Translate3DSpace(Points[i]), checkForNegativeStartY));
                                points.Add(Translate3DSpace(newPoint));
                                points.Add(Add90ToScaleForBasePlane(GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(newPoint)), Translate3DSpace(newPoint), checkForNegativeStartY));
                                // With the offset raised by four, the square joins the repeated
                                // last point and its offset to the baseline point and its offset.
                                pointsOffset += 4;
                                CreateEntireSquare(pointsOffset + i * 2, triList);
                            } else
                            {
                                points.Add(Translate3DSpace(Points[i]));
                                points.Add(Add90ToScaleForBasePlane(GetDifference(Translate3DSpace(Points[i]), Translate3DSpace(Points[i - 1])), Translate3DSpace(Points[i]), checkForNegativeStartY));
                            }
                        }
                    }
                }
            }
            mesh.Positions = points;
            mesh.TriangleIndices = triList;

            return mesh;
        }

        /// <summary>
        /// Generates the flat plate as a box.
        /// </summary>
        /// <returns></returns>
        private MeshGeometry3D GenerateMeshGeometry3DFlat()
        {
            // The mesh stays empty if Height, Width or Height2 is zero.
            var mesh = new MeshGeometry3D();

            if (Height != 0 && Width != 0 && Height2 != 0)
            {
                // The ComputedCenter values receive the box's left, bottom, back corner. The base
                // is a Width by Width square centred on OffsetX and OffsetZ.
                ComputedCenterX = OffsetX - Width / 2;
                ComputedCenterY = OffsetY;
                ComputedCenterZ = OffsetZ - Width / 2;

                double left = ComputedCenterX;
                double bottom = ComputedCenterY;
                double back = ComputedCenterZ;
                double right = left + Width;
                double front = back + Width;
                // For example Width 2, Height 3 and Height2 0.5, with all offsets 0, give X and Z
                // from -1 to 1 and Y from 0 to 1.5.
                double top = bottom + Height * Height2;

                // Vertices 0 to 3 are the bottom corners and 4 to 7 the top corners, in the same
                // order.
                mesh.Positions.Add(new Point3D(left, bottom, back));
                mesh.Positions.Add(new Point3D(right, bottom, back));
                mesh.Positions.Add(new Point3D(right, bottom, front));
                mesh.Positions.Add(new Point3D(left, bottom, front));
                mesh.Positions.Add(new Point3D(left, top, back));
                mesh.Positions.Add(new Point3D(right, top, back));
                mesh.Positions.Add(new Point3D(right, top, front));
                mesh.Positions.Add(new Point3D(left, top, front));

                // Six faces with two triangles each, grouped in threes below.
                int[] faces =
                {
                    3, 2, 6, 3, 6, 7,
                    2, 1, 5, 2, 5, 6,
                    1, 0, 4, 1, 4, 5,
                    0, 3, 7, 0, 7, 4,
                    7, 6, 5, 7, 5, 4,
                    2, 3, 0, 2, 0, 1
                };
                var triList = new Int32Collection();
                for (int i = 0; i < faces.Length; i += 3)
                {
                    CreateEntireTriangle(faces[i], faces[i + 1], faces[i + 2], triList);
                }
                mesh.TriangleIndices = triList;
            }
            return mesh;
        }

        /// <summary>
        /// Generates the frame around the flat plate.
        /// </summary>
        /// <returns></returns>
        private MeshGeometry3D GenerateShadowGeometryFlat()
        {
            // Builds five rectangular rings, one on top and one on each side of the box. Each ring
            // has an outer edge pushed out by scoper and a window inset by Scope, and the bottom
            // is left open.
            var shadowGeometry = new MeshGeometry3D();
            var points = new Point3DCollection();
            var triList = new Int32Collection();

            // For example Width 2 gives Scope 0.1, so each window edge sits 0.1 inside the box
            // edge.
            Scope = Width / 20;
            if (IsOutlined && Height2 != 0 && Width != 0 && Height != 0)
            {
                //Offset from the faces
                double scoper = PlatePositionVisual.EdgeRatio * Scope;
                Point3D topLeftBase = new Point3D(OffsetX - Width / 2, OffsetY, OffsetZ - Width / 2);
                double x0 = topLeftBase.X;
                double y0 = topLeftBase.Y;
                double z0 = topLeftBase.Z;
                double width = Width;
                double top = Height * Height2;

                //Top frame
                points.Add(new Point3D(x0 - scoper, y0 + top + scoper, z0 - scoper));
                points.Add(new Point3D(x0 - scoper, y0 + top + scoper, z0 + scoper + width));
                points.Add(new Point3D(x0 + scoper + width, y0 + scoper + top, z0 + scoper + width));
                points.Add(new Point3D(x0 + scoper + width, y0 + scoper + top, z0 - scoper));
                points.Add(new Point3D(x0 + Scope, y0 + scoper + top, z0 + Scope));
                points.Add(new Point3D(x0 + Scope, y0 + scoper + top, z0 + width - Scope));
                points.Add(new Point3D(x0 + width - Scope, y0 + scoper + top, z0 + width - Scope));
                points.Add(new Point3D(x0 + width - Scope, y0 + scoper + top, z0 + Scope));
                //High face
                points.Add(new Point3D(x0 - scoper, y0, z0 + scoper + width));
                points.Add(new Point3D(x0 + scoper + width, y0, z0 + scoper + width));
                points.Add(new Point3D(x0 + Scope, y0 + top - Scope, z0 + scoper + width));
                points.Add(new Point3D(x0 + Scope, y0 + Scope, z0 + scoper + width));
                points.Add(new Point3D(x0 + width - Scope, y0 + Scope, z0 + scoper + width));
                points.Add(new Point3D(x0 + width - Scope, y0 + top - Scope, z0 + scoper + width));
                //Low face
                points.Add(new Point3D(x0 + scoper + width, y0, z0 - scoper));
                points.Add(new Point3D(x0 - scoper, y0, z0 - scoper));
                points.Add(new Point3D(x0 + Scope, y0 + top - Scope, z0 - scoper));
                points.Add(new Point3D(x0 + Scope, y0 + Scope, z0 - scoper));
                points.Add(new Point3D(x0 + width - Scope, y0 + Scope, z0 - scoper));
                points.Add(new Point3D(x0 + width - Scope, y0 + top - Scope, z0 - scoper));
                //Forward face
                points.Add(new Point3D(x0 + width + scoper, y0 + top - Scope, z0 + width - Scope));
                points.Add(new Point3D(x0 + width + scoper, y0 + Scope, z0 + width - Scope));
                points.Add(new Point3D(x0 + width + scoper, y0 + Scope, z0 + Scope));
                points.Add(new Point3D(x0 + width + scoper, y0 + top - Scope, z0 + Scope));
                //Rear face
                points.Add(new Point3D(x0 - scoper, y0 + top - Scope, z0 + Scope));
                points.Add(new Point3D(x0 - scoper, y0 + Scope, z0 + Scope));
                points.Add(new Point3D(x0 - scoper, y0 + Scope, z0 + width - Scope));
                points.Add(new Point3D(x0 - scoper, y0 + top - Scope, z0 + width - Scope));

                // Each row is one ring of eight triangles around its window, 40 triangles from 120
                // indices.
                int[] faces =
                {
                    0, 1, 4, 4, 1, 5, 1, 2, 6, 1, 6, 5, 2, 3, 6, 6, 3, 7, 3, 0, 4, 3, 4, 7,
                    1, 11, 10, 1, 8, 11, 8, 9, 11, 11, 9, 12, 13, 12, 9, 13, 9, 2, 2, 1, 13, 1, 10, 13,
                    3, 14, 18, 3, 18, 19, 18, 14, 15, 18, 15, 17, 17, 15, 16, 16, 15, 0, 0, 3, 16, 3, 19, 16,
                    2, 9, 21, 2, 21, 20, 9, 14, 21, 21, 14, 22, 23, 22, 14, 23, 14, 3, 3, 2, 23, 2, 20, 23,
                    0, 15, 25, 0, 25, 24, 25, 15, 8, 25, 8, 26, 27, 26, 8, 27, 8, 1, 1, 0, 27, 0, 24, 27
                };
                for (int i = 0; i < faces.Length; i += 3)
                {
                    CreateEntireTriangle(faces[i], faces[i + 1], faces[i + 2], triList);
                }

                shadowGeometry.Positions = points;
                shadowGeometry.TriangleIndices = triList;
            }

            return shadowGeometry;
        }

        /// <summary>
        /// Generates a snake portion for the BASE LINE
        /// </summary>
        /// <param name="NormalSnakeElement"></param>
        /// <param name="PointsContainer"></param>
        /// <param name="NegY"></param>
        private void CreateEntireRound(Point2D NormalSnakeElement, Point3DCollection PointsContainer, bool NegY)
        {
            // The baseline point sits below the first point at Y = 0. Its segment to the first point is
            // offset to the outline side at both ends.
            Point2D tmpBase = new Point2D(NormalSnakeElement.X, 0, 0);
            // The four vertices are added at indices 0 to 3, which the caller's
            // CreateEntireSquare(2) expects.
            Point3D first = Translate3DSpace(tmpBase);
            Point3D second = Translate3DSpace(NormalSnakeElement);
            Vector3D baseVector = GetDifference(first, second);
            PointsContainer.Add(first);
            PointsContainer.Add(Add90ToScaleForBasePlane(baseVector, first, NegY));
            PointsContainer.Add(second);
            PointsContainer.Add(Add90ToScaleForBasePlane(baseVector, second, NegY));
        }

        /// <summary>
        /// Creates a discontinuity where there is a Y change
        /// </summary>
        /// <param name="mylastPoint"></param>
        /// <param name="myCurrentPoint"></param>
        /// <param name="object3D"></param>
        private void NormaliseElevationFirstDiscontinuity(Point2D mylastPoint, Point2D myCurrentPoint, Point3DCollection object3D)
        {
            Point2D tmpPoint2D = new Point2D();
            Point3D tmpPoint3D = new Point3D();
            // Linear interpolation is symmetric, so passing the points in reverse order gives the
            // same intercept.
            tmpPoint2D.X = SolveXIntercept(myCurrentPoint, mylastPoint);
            tmpPoint2D.Y = 0;
            object3D.Add(Translate3DSpace(tmpPoint2D));
            tmpPoint3D = Translate3DSpace(tmpPoint2D);
            // Point3D is a struct, so the copy already added is unchanged. Shifting the intercept
            // by Scope / sin(theta), where theta is the segment's slope angle, keeps it Scope away
            // from the sloped line. For a 30 degree crossing and Scope 1 the shift is 2.
            tmpPoint3D.X += Scope / Math.Sin(AngleBetweenTwoPoints(myCurrentPoint, mylastPoint));
            object3D.Add(tmpPoint3D);
            // Moves from the plus shift to the minus shift, giving the intercept, then plus, then
            // minus.
            tmpPoint3D.X -= 2 * Scope / Math.Sin(AngleBetweenTwoPoints(myCurrentPoint, mylastPoint));
            object3D.Add(tmpPoint3D);
        }

        /// <summary>
        /// Adds two triangles to the mesh
        /// </summary>
        /// <param name="StartingPoint"></param>
        /// <param name="indices"></param>
        private void CreateEntireSquare(int StartingPoint, Int32Collection indices)
        {
            //2 Face
            CreateEntireTriangle(StartingPoint + 1, StartingPoint - 2, StartingPoint, indices);
            // Joins the pair at s and s + 1 to the previous pair at s - 2 and s - 1. For s = 2 the
            // triangles are (3, 0, 2) and (3, 1, 0).
            CreateEntireTriangle(StartingPoint + 1, StartingPoint - 1, StartingPoint - 2, indices);
        }

        /// <summary>
        /// Gets difference in translated space
        /// </summary>
        /// <param name="First"></param>
        /// <param name="Second"></param>
        /// <returns></returns>
        private Vector3D GetDifference(Point3D First, Point3D Second)
        {
            // Points from First to Second, so the callers' vectors run away from the point being
            // offset.
            Vector3D newVec = Second - First;
            return newVec;
        }

        /// <summary>
        /// Gets the x solution for point intercepting y
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <returns></returns>
        private double SolveXIntercept(Point2D firstPoint, Point2D secondPoint)
        {
            // Solves the line through both points for Y 0. For (0, 2) and (1, -2) it gives -2 * 1
            // / -4 + 0 = 0.5.
            double retSol = -(firstPoint.Y) * (secondPoint.X - firstPoint.X) / (secondPoint.Y - firstPoint.Y) + firstPoint.X;
            return retSol;
        }

        /// <summary>
        /// Gets the angle in radians between 2 points.
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <returns></returns>
        private double AngleBetweenTwoPoints(Point2D firstPoint, Point2D secondPoint)
        {
            // Uses absolute differences, so the result is in 0 to pi/2 whatever the direction. A
            // vertical segment divides by zero and gives pi/2. For (0, 2) to (1, -2) it gives
            // atan(4).
            return (Math.Atan(Math.Abs((firstPoint.Y) - (secondPoint.Y)) / Math.Abs(secondPoint.X - firstPoint.X)));
        }

        /// <summary>
        /// Finds the bisector vector of the two specified vectors.
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <param name="point"></param>
        /// <param name="IsNeg"></param>
        /// <returns></returns>
        private Point3D AddScaleForTwoVecs(Vector3D vec1, Vector3D vec2, Point3D point, bool IsNeg)
        {
            // Half the corner angle in degrees; the miter distance below is Scope divided by its
            // sine. For a right angle and Scope 0.1 that is about 0.1414.
            double angle = Vector3D.AngleBetween(vec1, vec2) / 2;
            var addVec = FindInteriorAngleBisector(vec1, vec2);
            // The bisector is kept within 90 degrees of +Y, so the offset faces up before the
            // IsNeg flip.
            bool tooAcute = Vector3D.AngleBetween(addVec, new Vector3D(0, 1, 0)).CompareTo(90) <= 0;

            if (!tooAcute)
            {
                addVec.Negate();
            }
            // Normalising drops the length of vec1 that the rotation kept, so only Scope and the
            // angle set the distance.
            addVec.Normalize();

            addVec = Vector3D.Multiply(addVec, Scope / Math.Sin((angle / 180) * Math.PI));
            // A negative run flips the offset below the profile, matching
            // Add90ToScaleForBasePlane.
            if (IsNeg)
            {
                addVec.Negate();
                return Vector3D.Add(addVec, point);
            }
            return Vector3D.Add(addVec, point);
        }

        /// <summary>
        /// Rotates the first vector half way towards the second.
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        private Vector3D FindInteriorAngleBisector(Vector3D vec1, Vector3D vec2)
        {
            // A positive rotation about vec1 x vec2 turns vec1 toward vec2, so half the angle
            // lands on the bisector. For (1, 0, 0) and (0, 1, 0) it gives about (0.707, 0.707, 0).
            aar.Axis = Vector3D.CrossProduct(vec1, vec2);
            double angle;
            if (aar.Axis.X == 0 && aar.Axis.Y == 0 && aar.Axis.Z == 0)
            {
                // Parallel vectors have no cross product, so the Z axis and a negative half angle
                // are used. Opposite arms (-1, 0, 0) and (1, 0, 0) rotate to (0, 1, 0), and equal
                // arms stay unchanged.
                aar.Axis = new Vector3D(0, 0, 1);
                angle = -Vector3D.AngleBetween(vec1, vec2) / 2;
            }
            else
            {
                angle = Vector3D.AngleBetween(vec1, vec2) / 2;
            }
            aar.Angle = angle;
            // The result keeps vec1's length, and aar is left holding this rotation.
            Vector3D bisector = vec1 * rt3d.Value;
            return bisector;
        }

        /// <summary>
        /// Rotates a vector by the given angle and moves the point along it by Scope.
        /// </summary>
        /// <param name="newVector"></param>
        /// <param name="point"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point3D RotateToScale(Vector3D newVector, Point3D point, double angle)
        {
            // Rotates by angle degrees about newVector x (1, 0, 0), then moves the point Scope
            // along the rotated direction.
            aar.Axis = Vector3D.CrossProduct(newVector, new Vector3D(1, 0, 0));
            aar.Angle = angle;
            Vector3D rotated = newVector * rt3d.Value;
            rotated.Normalize();
            rotated = Vector3D.Multiply(rotated, Scope);
            return Vector3D.Add(rotated, point);
        }

        /// <summary>
        /// Translates difference to a perpendicular vector, using the created differences in the chart
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="point1"></param>
        /// <param name="yMouseInitNeg"></param>
        /// <returns></returns>
        private Point3D Add90ToScaleForBasePlane(Vector3D v1, Point3D point1, bool yMouseInitNeg)
        {
            // For a vector in the X-Y plane this axis is along Z, so rotating by -90 degrees gives
            // a perpendicular in the same plane.
            aar.Axis = Vector3D.CrossProduct(v1, new Vector3D(1, 0, 0));
            Vector3D w2;
            if (aar.Axis.X == 0 && aar.Axis.Y == 0 && aar.Axis.Z == 0)
            {
                // A horizontal vector has no cross product with X, so the perpendicular is taken
                // directly as vertical.
                w2 = new Vector3D(0, v1.X, 0);
            }
            else
            {
                aar.Angle = -90;
                w2 = v1 * rt3d.Value;
            }
            // Flipping keeps the perpendicular's Y non-negative. For example v1 (3, 4, 0) with
            // Scope 0.5 moves the point by (-0.4, 0.3).
            if (Vector3D.AngleBetween(w2, new Vector3D(0, 1, 0)) > 90)
            {
                w2.Negate();
            }

            w2.Normalize();
            w2 = Vector3D.Multiply(w2, Scope);

            // Negative runs put the band below the profile by flipping the offset.
            if (yMouseInitNeg)
            {
                w2.Negate();
                return Vector3D.Add(w2, point1);
            }
            return Vector3D.Add(w2, point1);
        }

        /// <summary>
        /// Adds a triangle to the mesh
        /// </summary>
        /// <param name="index"></param>
        /// <param name="index2"></param>
        /// <param name="index3"></param>
        /// <param name="indices"></param>
        private void CreateEntireTriangle(int index, int index2, int index3, Int32Collection indices)
        {
            // Only appends indices. Plate and shadow both set BackMaterial, so each triangle
            // renders whichever way it winds.
            indices.Add(index);
            indices.Add(index2);
            indices.Add(index3);
        }

        //
        // Validators Section
        //
        /// <summary>
        /// Tells whether a value is below zero
        /// </summary>
        /// <param name="lngNum"></param>
        /// <returns></returns>
        private bool IsNegative(double lngNum)
        {
            // Zero counts as not negative, so a run starting on the baseline is treated as
            // positive.
            if (lngNum >= 0) return false;
            else return true;
        }
        #endregion

        #region Markers
        /// <summary>
        /// Adds a marker for a crossed, flagged, highlighted or selected point.
        /// </summary>
        /// <param name="point"></param>
        private void AddMarker(Point2D point)
        {
            var drawingGroup = new DrawingGroup();
            var crossGeometry = new GeometryGroup();
            var shapeGeometry = new GeometryGroup();
            var shapeDrawing = new GeometryDrawing();
            var crossDrawing = new GeometryDrawing();
            var flagImage = new Image();
            bool hasMarker = false;
            // Integer division: MarkerSize 5 puts the centre at (2, 2). The drawings extend past
            // MarkerSize around it, and the DrawingImage takes the bounds of the union.
            Point centre = new Point(MarkerSize / 2, MarkerSize / 2);

            if (point.IsCrossed)
            {
                hasMarker = true;
                // Two red diagonals of half-length MarkerSize, drawn through crossDrawing with a
                // 0.5 pen.
                crossGeometry.Children.Add(new LineGeometry(new Point(centre.X - MarkerSize, centre.Y - MarkerSize), new Point(centre.X + MarkerSize, centre.Y + MarkerSize)));
                crossGeometry.Children.Add(new LineGeometry(new Point(centre.X - MarkerSize, centre.Y + MarkerSize), new Point(centre.X + MarkerSize, centre.Y - MarkerSize)));
            }
            if (point.IsFlagged)
            {
                hasMarker = true;
                flagImage.Source = flagBitmap;
                drawingGroup.Children.Add(new ImageDrawing(flagImage.Source, new Rect(new Point(centre.X - MarkerSize, centre.Y - MarkerSize), new Size(MarkerSize, MarkerSize))));
            }
            if (point.IsHighlighted)
            {
                hasMarker = true;
                // Highlighted and selected shapes share one GeometryDrawing, so selected brushes
                // overwrite these when both flags are set.
                shapeDrawing.Brush = new SolidColorBrush(HighlightColour);
                shapeDrawing.Pen = new Pen(new SolidColorBrush(HighlightColour), 1);
                shapeGeometry.Children.Add(new EllipseGeometry(centre, MarkerSize, MarkerSize));
            }
            if (point.IsSelected)
            {
                hasMarker = true;
                shapeDrawing.Brush = new SolidColorBrush(SelectedColour);
                shapeDrawing.Pen = new Pen(new SolidColorBrush(SelectedColour), 1);
                shapeGeometry.Children.Add(new RectangleGeometry(new Rect(new Point(centre.X - MarkerSize / 2, centre.Y - MarkerSize), new Size(MarkerSize, MarkerSize))));
            }

            // Points with no flag set produce no marker at all.
            if (hasMarker)
            {
                var markerImage = new Image();
                crossDrawing.Pen = new Pen(Brushes.Red, 0.5);
                shapeDrawing.Geometry = shapeGeometry;
                crossDrawing.Geometry = crossGeometry;
                drawingGroup.Children.Add(shapeDrawing);
                drawingGroup.Children.Add(crossDrawing);
                markerImage.Source = new DrawingImage(drawingGroup);

                var marker = new Plate3DShape();
                Point3D position = Translate3DSpace(point);
                marker.OffsetX = position.X;
                // marker.Height here is the new shape's value before Width and Height are assigned
                // below. The marker sits above positive points and below negative ones.
                if (point.Y >= 0)
                    marker.OffsetY = position.Y + marker.Height;
                else
                    marker.OffsetY = position.Y - marker.Height;
                // When the outline is shown the marker is pushed a further Scope out, onto the
                // band's side.
                if (IsOutlined)
                {
                    if (point.Y >= 0)
                        marker.OffsetY += Scope;
                    else
                        marker.OffsetY -= Scope;
                }
                // The small Z step keeps the marker in front of the plate, which lies at OffsetZ.
                marker.OffsetZ = position.Z + 0.01;
                marker.BrushVisual = markerImage;
                double size = GetMarkerWidth() / 2;
                marker.Width = size;
                marker.Height = size;
                marker.BrushOpacity = BrushOpacity;
                // Only the marker's Content is kept; RegenerateOpacity later reaches its material
                // through this child.
                outline.Children.Add(marker.Content);
            }
        }

        /// <summary>
        /// Builds the flag image from the embedded resource.
        /// </summary>
        private void CreateFlagBitmap()
        {
            System.Drawing.Bitmap flagImage = ImageResources.signal_flag_red_16;
            // A 16 by 16, 96 dpi Bgra32 bitmap; the resource is read through GetPixel at every 16
            // by 16 position.
            flagBitmap = new WriteableBitmap(16, 16, 96, 96, PixelFormats.Bgra32, null);
            var pixels = new uint[256];
            for (int x = 0; x < 16; x++)
            {
                for (int y = 0; y < 16; y++)
                {
                    // Packs A, R, G, B from high byte to low, which in little-endian memory is the
                    // byte order B, G, R, A that Bgra32 expects.
                    uint pixel = 0;
                    pixel += flagImage.GetPixel(x, y).A;
                    pixel <<= 8;
                    pixel += flagImage.GetPixel(x, y).R;
                    pixel <<= 8;
                    pixel += flagImage.GetPixel(x, y).G;
                    pixel <<= 8;
                    pixel += flagImage.GetPixel(x, y).B;
                    // Row-major index, so the 256 entries cover the image row by row.
                    pixels[y * 16 + x] = pixel;
                }
            }
            // The stride is 64 bytes, which is 16 pixels of 4 bytes.
            flagBitmap.WritePixels(new Int32Rect(0, 0, 16, 16), pixels, 64, 0);
        }

        /// <summary>
        /// Determines the marker width from the smallest spacing between points.
        /// </summary>
        /// <returns></returns>
        private double GetMarkerWidth()
        {
            double minSpacing = double.MaxValue;
            // Finds the smallest X gap between consecutive points; the list order decides which
            // gaps count.
            for (int i = 1; i < Points.Count; i++)
            {
                if (minSpacing > Points[i].X - Points[i - 1].X)
                    minSpacing = Points[i].X - Points[i - 1].X;
            }

            // Caps the width at Width / 20; a single point keeps minSpacing at double.MaxValue and
            // also gets Width / 20. For example Width 10 with gaps 2 and 3 returns 0.5.
            if (minSpacing > Width / 20)
                return Width / 20;
            if (Points.Count > 1)
                return minSpacing / ScaleMin.X * Width;
            return 0;
        }
        #endregion

        #region Transformations
        /// <summary>
        /// Applies the rotations to the plate. A flat plate is not rotated.
        /// </summary>
        protected override void BuildTransform()
        {
            Transform = null;
            var transGroup = new Transform3DGroup();
            var xRotate = new RotateTransform3D();
            var yRotate = new RotateTransform3D();
            var yAxisAngleRotate = new AxisAngleRotation3D();
            var xAxisAngleRotate = new AxisAngleRotation3D();

            // The flat box is never tilted, whatever AngleX and AngleY hold.
            if (!IsFlat)
            {
                xAxisAngleRotate.Angle = AngleX;
                yAxisAngleRotate.Angle = AngleY;
            }
            else
            {
                xAxisAngleRotate.Angle = 0;
                yAxisAngleRotate.Angle = 0;
            }

            xAxisAngleRotate.Axis = new Vector3D(1, 0, 0);
            yAxisAngleRotate.Axis = new Vector3D(0, 1, 0);
            // Both rotations are centred on the plate's offsets, so it turns in place rather than
            // about the world origin.
            xRotate.CenterY = OffsetY;
            xRotate.CenterZ = OffsetZ;
            yRotate.CenterX = OffsetX;
            yRotate.CenterZ = OffsetZ;

            xRotate.Rotation = xAxisAngleRotate;
            yRotate.Rotation = yAxisAngleRotate;

            // Transform3DGroup applies its children in order, so the X tilt happens before the Y
            // spin.
            transGroup.Children.Add(xRotate);
            transGroup.Children.Add(yRotate);
            Transform = transGroup;
        }

        /// <summary>
        /// Determines the ratio of the scale to the data range in Y.
        /// </summary>
        /// <returns></returns>
        internal double ComputeRatio()
        {
            double yNotRatio;
            // The divisor is whichever Y bound has the larger magnitude. Example: DataMin.Y -4,
            // DataMax.Y 2 and ScaleMin.Y 8 give 8 / 4 = 2.
            if (Math.Abs(DataMin.Y) > Math.Abs(DataMax.Y))
            {
                // A negative ScaleMin.Y drops this first term to 0.
                if (ScaleMin.Y >= 0)
                    yNotRatio = ScaleMin.Y / Math.Abs(DataMin.Y);
                else yNotRatio = 0;
            }
            else
            {
                if (ScaleMin.Y >= 0)
                    yNotRatio = ScaleMin.Y / Math.Abs(DataMax.Y);
                else yNotRatio = 0;
            }

            // Continuing the example above, ScaleMax.Y -6 adds 6 / 4 = 1.5, for 3.5 in total.
            if (ScaleMax.Y < 0)
            {
                if (Math.Abs(DataMin.Y) > Math.Abs(DataMax.Y))
                    yNotRatio += Math.Abs(ScaleMax.Y / DataMin.Y);
                else yNotRatio += Math.Abs(ScaleMax.Y / DataMax.Y);
            }
            else
            {
                // Assigning Height goes through the setter above and runs a full rebuild as a side
                // effect of computing the ratio.
                Height = ElevationFactor * SlopeFactor;
            }
            return yNotRatio;
        }

        /// <summary>
        /// Converts a data point to its position in 3D space
        /// </summary>
        /// <param name="NatPoint2D"></param>
        /// <returns></returns>
        private Point3D Translate3DSpace(Point2D NatPoint2D)
        {
            Point3D conv3D = new Point3D();
            // Maps data X 0 to the left edge and ScaleMin.X to the right edge. OffsetX 0, Width 4,
            // ScaleMin.X 10 and X 5 give 0.
            conv3D.X = OffsetX - Width / 2 + NatPoint2D.X / ScaleMin.X * Width;
            // Elevation is the normalised Y times ElevationFactor and Height2 above OffsetY, and Z
            // is fixed at OffsetZ, so the whole profile lies in one plane. For example summand
            // -0.5, ElevationFactor 2, Height2 1 and OffsetY 1 give Y 0.
            conv3D.Y = OffsetY + GetNormalisedSummand(NatPoint2D) * ElevationFactor * Height2;
            conv3D.Z = OffsetZ;
            return conv3D;
        }

        /// <summary>
        /// Determines the value of the y summand to the base level
        /// </summary>
        /// <param name="NatPoint2D"></param>
        /// <returns></returns>
        private double GetNormalisedSummand(Point2D NatPoint2D)
        {
            double summand;
            // The point is divided by the magnitude of DataMin.Y when that bound has the
            // larger magnitude. Example: DataMin.Y -4, DataMax.Y 2 and Y -2 give -0.5, while Y 2
            // gives 0.5.
            if (Math.Abs(DataMin.Y) > Math.Abs(DataMax.Y))
                summand = NatPoint2D.Y / Math.Abs(DataMin.Y);
            else
            {
                // If both bounds are zero the division gives an infinity, or NaN for a point at Y
                // 0.
                summand = NatPoint2D.Y / Math.Abs(DataMax.Y);
            }
            return summand;
        }
        #endregion
    }
}
