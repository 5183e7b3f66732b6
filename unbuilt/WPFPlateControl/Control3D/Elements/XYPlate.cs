/*
 * Turns a list of 2D data points into WPF 3D geometry. In the default mode it fills the area
 * between the polyline and a zero baseline, wraps it in a band-shaped outline and adds small
 * textured marker plates for crossed, flagged, highlighted or selected points. In point mode it
 * draws a box with framed faces instead. Most dependency properties send their changes through
 * EverythingChanged, which regenerates material, opacity, colour, plate mesh, outline mesh and
 * rotation in that order while IsRendering is true. Data coordinates reach 3D space only through
 * TransformPoint2DTo3D. The outline helpers share one scratch rotation object and the Scope
 * thickness field, which each outline builder resets before use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using WPFPlateControl.Points;
using WPFPlateControl.Enumerations;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;


namespace WPFPlateControl.Control3D.Elements
{
    /// <summary>
    /// Derives from Rectangle3D for its position fields (FirstPointX/Y/Z, Width, centralPoint*),
    /// its height property, Content, Transform and rotation angles. It overrides GeneratePositions
    /// and RotateRect so that the base element's regeneration uses this plate's meshes.
    /// </summary>
    sealed class XYPlate : Rectangle3D
    {
        /// <summary>
        /// Root of Content. Its three children are added once in the constructor, in the order
        /// plate, outline, attributes. Later updates replace each child's Geometry and Material, or
        /// the attribute group's children, never the children of this root.
        /// </summary>
        private Model3DGroup model = new Model3DGroup();
        private GeometryModel3D outlineGeometry = new GeometryModel3D();
        private GeometryModel3D plateGeometry = new GeometryModel3D();
        /// <summary>
        /// Holds one model per marked point. GeneratePositions clears it and SetAttribute refills
        /// it while the plate mesh is built. GenerateOpacity expects each child to be a
        /// Model3DGroup whose first child is a GeometryModel3D with a DiffuseMaterial.
        /// </summary>
        private Model3DGroup attributesModel = new Model3DGroup();
        /// <summary>
        /// A 16×16 image built once by GetFlag and shared by the marker of every flagged point.
        /// </summary>
        private WriteableBitmap flagbitmap;
        /// <summary>
        /// Scratch rotation shared by GetBisector, GetCrossPoint3D and GetPoint3DRotated. Each sets
        /// Axis and Angle and then reads xform.Value, so nothing may depend on the axis or angle
        /// left behind by an earlier call.
        /// </summary>
        private AxisAngleRotation3D rotate;
        /// <summary>
        /// Wraps rotate, so xform.Value always reflects the axis and angle that were set last.
        /// </summary>
        private RotateTransform3D xform;
        
        
        private List<Point2D> points;
        public XYPlate()
        {
            // Runs first so that flagbitmap exists before any marker can be drawn. Scope starts at
            // 0.05 and is replaced by Width / 64 or Width / 20 as soon as an outline is built.
            GetFlag();
            this.Scope = 0.05;
            this.Points = new List<Point2D>();
            this.rotate = new AxisAngleRotation3D();
            this.xform = new RotateTransform3D(this.rotate);
            
            model.Children.Add(plateGeometry);
            model.Children.Add(outlineGeometry);
            model.Children.Add(attributesModel);
            this.Content = model;
            this.ColourInner = Colors.White;
            
        }
        /// <summary>
        /// The data read by the 2D mesh builders. Changing or replacing the list triggers no
        /// rebuild, so some dependency property, for example IsRendering, must change afterwards
        /// for the plate to show the new points.
        /// </summary>
        public List<Point2D> Points
        {
            get { return this.points; }
            set { this.points = value; }
        }
        /// <summary>
        /// Hides the base Height. After storing the value it calls EverythingChanged directly, so a
        /// height change regenerates this plate (subject to IsRendering). GetScale writes this
        /// property, so calling GetScale can also trigger a full rebuild.
        /// </summary>
        public new double Height
        {
            get { return (double)this.GetValue(Rectangle3D.heightProperty); }
            set { 
                this.SetValue(Rectangle3D.heightProperty, value);
                DependencyPropertyChangedEventArgs args = new DependencyPropertyChangedEventArgs(Rectangle3D.heightProperty, this.Height, value);
                EverythingChanged(this, args);    
            }
        }
        private double basePointZ;
        public double BasePointZ
        {
            get { return basePointZ; }
            set { basePointZ = value; }
        }
        #region DependencyProperties
        /// <summary>
        /// A change of SurfaceColor only recolours the plate through ColorChanged; geometry,
        /// outline and markers stay as they are.
        /// </summary>
        public static readonly DependencyProperty colorProperty = DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(XYPlate),
               new PropertyMetadata(Colors.White, ColorChanged));
        public override Color SurfaceColor
        {
            get { return (Color)this.GetValue(colorProperty); }
            set { this.SetValue(colorProperty, value); }
        }
        
        
        /// <summary>
        /// MaxPoint.X is the data X that maps to the plate's right edge in TransformPoint2DTo3D,
        /// and an X of zero makes that mapping divide by zero. MaxPoint.Y is read by GetScale.
        /// </summary>
        public static readonly DependencyProperty maxPointProperty = DependencyProperty.Register("MaxPoint", typeof(System.Windows.Point), typeof(XYPlate), new PropertyMetadata(new System.Windows.Point(double.MinValue, double.MinValue), new PropertyChangedCallback(EverythingChanged)));
        public System.Windows.Point MaxPoint
        {
            get { return (System.Windows.Point)this.GetValue(maxPointProperty); }
            set { this.SetValue(maxPointProperty, value); }
        }
        /// <summary>
        /// MinPoint.X places the baseline start of the outline's opening segment in
        /// SetPointsForInitialLine. MinPoint.Y is added into GetScale when it is negative.
        /// </summary>
        public static readonly DependencyProperty minPointProperty = DependencyProperty.Register("MinPoint", typeof(System.Windows.Point), typeof(XYPlate), new PropertyMetadata(new System.Windows.Point(double.MaxValue, double.MaxValue), new PropertyChangedCallback(EverythingChanged)));
        public System.Windows.Point MinPoint
        {
            get { return (System.Windows.Point)this.GetValue(minPointProperty); }
            set { this.SetValue(minPointProperty, value); }
        }
        /// <summary>
        /// MaxPlatePoint.Y and MinPlatePoint.Y set the vertical reference: getPointScale divides by
        /// whichever has the larger magnitude. With both defaults the magnitudes are equal
        /// (double.MinValue is -double.MaxValue), so the divisor is double.MaxValue and every point
        /// lies almost exactly on FirstPointY.
        /// </summary>
        public static readonly DependencyProperty maxPlatePointProperty = DependencyProperty.Register("MaxPlatePoint", typeof(System.Windows.Point), typeof(XYPlate), new PropertyMetadata(new System.Windows.Point(double.MinValue, double.MinValue), new PropertyChangedCallback(EverythingChanged)));
        public System.Windows.Point MaxPlatePoint
        {
            get { return (System.Windows.Point)this.GetValue(maxPlatePointProperty); }
            set { this.SetValue(maxPlatePointProperty, value); }
        }
        public static readonly DependencyProperty MinPlatePointProperty = DependencyProperty.Register("MinPlatePoint", typeof(System.Windows.Point), typeof(XYPlate), new PropertyMetadata(new System.Windows.Point(double.MaxValue, double.MaxValue), new PropertyChangedCallback(EverythingChanged)));
        public System.Windows.Point MinPlatePoint
        {
            get { return (System.Windows.Point)this.GetValue(MinPlatePointProperty); }
            set { this.SetValue(MinPlatePointProperty, value); }
        }
        /// <summary>
        /// True selects point mode: a box of height Height × Factor replaces the polyline plate,
        /// the outline becomes framed box faces and RotateRect forces both rotation angles to zero.
        /// EverythingChanged also sets Axis.CanBeNegative from this value.
        /// </summary>
        public static readonly DependencyProperty pointModeProperty = DependencyProperty.Register("PointMode", typeof(bool), typeof(XYPlate), new PropertyMetadata(false, new PropertyChangedCallback(EverythingChanged)));
        public bool PointMode
        {
            get { return (bool)this.GetValue(pointModeProperty); }
            set { this.SetValue(pointModeProperty, value); }
        }
        public static readonly DependencyProperty pointNumProperty = DependencyProperty.Register("PointNum", typeof(uint), typeof(XYPlate), new PropertyMetadata((uint)1, EverythingChanged));
        public uint PointNum
        {
            get { return (uint)this.GetValue(pointNumProperty); }
            set { this.SetValue(pointNumProperty, value); }
        }
        public static readonly DependencyProperty pointDataProperty = DependencyProperty.Register("PointData", typeof(PointDataType), typeof(XYPlate), new PropertyMetadata(PointDataType.X, EverythingChanged));
        public PointDataType PointData
        {
            get { return (PointDataType)this.GetValue(pointDataProperty); }
            set { this.SetValue(pointDataProperty, value); }
        }
        /// <summary>
        /// The 3D rise above FirstPointY, before Factor, of a point whose Y equals the reference
        /// magnitude. GetScale also multiplies the Scale property by it to set Height.
        /// </summary>
        public static readonly DependencyProperty maxShapeHeightProperty = DependencyProperty.Register("MaxShapeHeight", typeof(double), typeof(XYPlate), new PropertyMetadata((double)0, EverythingChanged));
        public double MaxShapeHeight
        {
            get { return (double)this.GetValue(maxShapeHeightProperty); }
            set { this.SetValue(maxShapeHeightProperty, value); }
        }
        /// <summary>
        /// Size, in drawing units, of the marker shapes drawn by SetAttribute. It is halved with
        /// integer division to find their centre, so the default 5 gives a centre of (2, 2).
        /// </summary>
        public static readonly DependencyProperty selectedPointSizeProperty = DependencyProperty.Register("SelectedPointSize", typeof(int), typeof(XYPlate), new PropertyMetadata(5, EverythingChanged));
        public int SelectedPointSize
        {
            get { return (int)this.GetValue(selectedPointSizeProperty); }
            set { this.SetValue(selectedPointSizeProperty, value); }
        }
        /// <summary>
        /// When a point is both highlighted and selected, the circle and the square share one
        /// GeometryDrawing. The selected colour is assigned last, so it fills both shapes.
        /// </summary>
        public static readonly DependencyProperty selectedColourProperty = DependencyProperty.Register("SelectedColour", typeof(Color), typeof(XYPlate), new PropertyMetadata(Colors.Blue, EverythingChanged));
        public Color SelectedColour
        {
            get { return (Color)this.GetValue(selectedColourProperty); }
            set { this.SetValue(selectedColourProperty, value); }
        }
        public static readonly DependencyProperty highlightedColourProperty = DependencyProperty.Register("HighlightedColour", typeof(Color), typeof(XYPlate), new PropertyMetadata(Colors.Blue, EverythingChanged));
        public Color HighlightedColour
        {
            get { return (Color)this.GetValue(highlightedColourProperty); }
            set { this.SetValue(highlightedColourProperty, value); }
        }
        /// <summary>
        /// ValidateOpacity rejects values outside 0..1, so setting one makes SetValue throw. A
        /// valid change only rebuilds materials, through OpacityChanged.
        /// </summary>
        public static readonly DependencyProperty opacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(XYPlate), new PropertyMetadata(0.99999, new PropertyChangedCallback(OpacityChanged)), new ValidateValueCallback(XYPlate.ValidateOpacity));
        public double Opacity
        {
            get { return (double)this.GetValue(opacityProperty); }
            set { this.SetValue(opacityProperty, value); }
        }
        /// <summary>
        /// While this is false, EverythingChanged, ColorChanged and OpacityChanged skip all
        /// regeneration, so many properties can be set without a rebuild after each one. Setting it
        /// back to true is itself a change and runs one full rebuild. OutlineChanged does not check
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsRenderingProperty = DependencyProperty.Register("IsRendering", typeof(bool), typeof(XYPlate), new PropertyMetadata(true, EverythingChanged));
        public bool IsRendering
        {
            get { return (bool)this.GetValue(IsRenderingProperty); }
            set { this.SetValue(IsRenderingProperty, value); }
        }
        /// <summary>
        /// Read only by GetScale, which multiplies MaxShapeHeight by it to set Height when
        /// MinPoint.Y is not negative.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(XYPlate), new PropertyMetadata(0.0, EverythingChanged));
        public double Scale
        {
            get { return (double)this.GetValue(ScaleProperty); }
            set { this.SetValue(ScaleProperty, value); }
        }
        /// <summary>
        /// When false, both outline builders return an empty mesh. It also decides whether
        /// SetAttribute lifts each marker by Scope to clear the outline band.
        /// </summary>
        public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register("Outline", typeof(bool), typeof(XYPlate),
               new PropertyMetadata(true, OutlineChanged));
        public bool Outline
        {
            get { return (bool)this.GetValue(OutlineProperty); }
            set { this.SetValue(OutlineProperty, value); }
        }
        private Color colorInner;
        public Color ColourInner
        {
            get { return colorInner; }
            set { colorInner = value; }
        }
        private Color colorOuter;
        public Color ColourOuter
        {
            get { return colorOuter; }
            set { colorOuter = value; }
        }
        /// <summary>
        /// Outline thickness in 3D units. GetGeometryOutLineXYPlate resets it to Width / 64 and
        /// GetRectOutLine to Width / 20. The offset helpers and SetAttribute read whatever value
        /// was stored last.
        /// </summary>
        private double scope;
        private double Scope
        {
            get { return scope; }
            set { scope = value; }
        }
        /// <summary>
        /// Vertical multiplier applied to every Y offset. A Factor of zero makes all four mesh
        /// builders return empty meshes.
        /// </summary>
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(XYPlate), new PropertyMetadata(1.0, new PropertyChangedCallback(EverythingChanged)));
        public double Factor
        {
            get { return (double)this.GetValue(FactorProperty); }
            set { this.SetValue(FactorProperty, value); }
        }
        #endregion
        #region PropertyChangedCallback

        /// <summary>
        /// Validation callback for Opacity; both ends of the range are inclusive.
        /// </summary>
        private static bool ValidateOpacity(object value)
        {
            double newValue = (double)value;
            return (newValue >= 0 && newValue <= 1);
        }
        
        /// <summary>
        /// The shared change callback. The order matters: GenerateOpacity runs before
        /// GeneratePositions, so its loop adjusts the old marker plates, which GeneratePositions
        /// then clears; new markers take Opacity directly in SetAttribute. GeneratePositions runs
        /// before GenerateOutline, so markers are lifted by the Scope left from the previous
        /// outline build.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate dummy = (XYPlate)obj;
            // Set before the IsRendering check, so it follows PointMode even while rendering is
            // suspended.
            Axis.CanBeNegative = !dummy.PointMode;
            if (dummy.IsRendering)
            {
                dummy.GenerateMaterial();
                dummy.GenerateOpacity();
                dummy.GenerateColor();
                dummy.GeneratePositions();
                dummy.GenerateOutline();
                dummy.RotateRect();
                
            }
        }
        /// <summary>
        /// Recolours only the plate material; the black outline and the marker plates are left
        /// unchanged.
        /// </summary>
        private static void ColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate dummy = (XYPlate)obj;
            if (dummy.IsRendering)
                dummy.GenerateColor();
        }

        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate dummy = (XYPlate)obj;
            if (dummy.IsRendering)
                dummy.GenerateOpacity();
        }
        /// <summary>
        /// Rebuilds both meshes whatever IsRendering says. Rebuilding positions also recreates the
        /// markers, so their Scope lift follows the new Outline value.
        /// </summary>
        private static void OutlineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate dummy = (XYPlate)obj;
            dummy.GeneratePositions();
            dummy.GenerateOutline();
        }
        /// <summary>
        /// Material and BackMaterial share one material, so the plate shows from both sides
        /// whatever winding the mesh builders give a triangle.
        /// </summary>
        private void GenerateColor()
        {
            SolidColorBrush plateBrush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial plateMaterial = new DiffuseMaterial();
            
            plateBrush.Opacity = this.Opacity;
            plateMaterial.Brush = plateBrush;
            this.plateGeometry.Material = plateMaterial;
            this.plateGeometry.BackMaterial = plateMaterial;

        }
        /// <summary>
        /// Rebuilds the plate and the black outline materials with the current Opacity, then
        /// applies it to each marker's brush already in place.
        /// </summary>
        private void GenerateOpacity()
        {
            SolidColorBrush plateBrush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial plateMaterial = new DiffuseMaterial();
            plateBrush.Opacity = this.Opacity;
            plateMaterial.Brush = plateBrush;
            this.plateGeometry.Material = plateMaterial;
            this.plateGeometry.BackMaterial = plateMaterial;
            
            SolidColorBrush outlineBrush = new SolidColorBrush(Colors.Black);
            DiffuseMaterial outlineMaterial = new DiffuseMaterial();
            outlineBrush.Opacity = this.Opacity;
            outlineMaterial.Brush = outlineBrush;
            this.outlineGeometry.Material = outlineMaterial;
            this.outlineGeometry.BackMaterial = outlineMaterial;
            // The casts follow the structure that Rectangle3D.Content has when SetAttribute adds
            // it. A child of any other shape throws InvalidCastException here.
            for (int i = 0; i < this.attributesModel.Children.Count; i++)
            {
                ((DiffuseMaterial)(((GeometryModel3D)((Model3DGroup)this.attributesModel.Children[i]).Children[0]).Material)).Brush.Opacity = this.Opacity;
            }
                
        }
        /// <summary>
        /// Rebuilds the plate mesh and its material for the current mode.
        /// </summary>
        protected override void GeneratePositions()
        {
            // Cleared first because GetGeometryXYPlate adds one marker per marked point while it
            // builds. Point mode adds none, so the group stays empty there.
            this.attributesModel.Children.Clear();
            if (this.PointMode)
                plateGeometry.Geometry = GetGeometryRect();
            else
                plateGeometry.Geometry = GetGeometryXYPlate();
            SolidColorBrush plateBrush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial plateMaterial = new DiffuseMaterial();
            plateBrush.Opacity = this.Opacity;
            plateMaterial.Brush = plateBrush;
            this.plateGeometry.Material = plateMaterial;
            this.plateGeometry.BackMaterial = plateMaterial;
        }
        /// <summary>
        /// Chooses the outline mesh for the current mode and gives it a black material at the
        /// plate's opacity.
        /// </summary>
        private void GenerateOutline()
        {
            if(this.PointMode)
                outlineGeometry.Geometry = GetRectOutLine();
            else
                outlineGeometry.Geometry = GetGeometryOutLineXYPlate();
            SolidColorBrush outlineBrush = new SolidColorBrush(Colors.Black);
            DiffuseMaterial outlineMaterial = new DiffuseMaterial();
            outlineBrush.Opacity = this.Opacity;
            outlineMaterial.Brush = outlineBrush;
            this.outlineGeometry.Material = outlineMaterial;
            this.outlineGeometry.BackMaterial = outlineMaterial;
        }
        #endregion
        #region Geometry
        #region 2d mode
        
        /// <summary>
        /// Builds the filled area between the polyline and the baseline at FirstPointY. Each point
        /// adds a pair of vertices, the point and its drop onto the baseline. Where the curve
        /// changes sign, an extra vertex at the zero crossing splits the strip into two triangles
        /// meeting there. triangleCounter counts these inserted vertices, which shift every later
        /// index by one.
        /// </summary>
        private MeshGeometry3D GetGeometryXYPlate()
        {           
            bool isNegative = false;
            int triangleCounter = 0;
            bool crossingZero = false;
            
            Point3DCollection points = new Point3DCollection();
            Int32Collection triangles = new Int32Collection();

            MeshGeometry3D geometry = new MeshGeometry3D();
            // With Factor or Width at zero, the mesh is returned empty and no markers are created.
            if (this.Factor != 0 && this.Width != 0)
            {
                for (int i = 0; i < this.Points.Count; i++)
                {
                    // Markers are created here, one call per point, so rebuilding the plate is
                    // also what refreshes the markers.
                    this.SetAttribute(this.Points[i]);
                    
                    // The first point only seeds the sign and the first pair, at indices 0 and 1.
                    // A Y of zero counts as non-negative.
                    if (i == 0)
                    {
                        if (this.Points[i].Y >= 0)
                            isNegative = false;
                        else
                            isNegative = true;
                        points.Add(TransformPoint2DTo3D(this.Points[i]));
                        Point3D addPoint = TransformPoint2DTo3D(this.Points[i]);
                        addPoint.Y = FirstPointY;
                        points.Add(addPoint);
                        continue;
                    }
                    else
                    {
                        // A point at exactly zero never flips the sign, so a crossing is inserted
                        // only when the curve reaches the other side. The sign test also keeps the
                        // two Y values distinct, so GetXLine never divides by zero here.
                        if (isNegative && this.Points[i].Y > 0)
                        {
                            isNegative = false;
                            crossingZero = true;
                            Point2D crossPoint = new Point2D();
                            crossPoint.X = GetXLine(this.Points[i - 1], this.Points[i]);
                            crossPoint.Y = 0;
                            // The crossing vertex takes index k + 2i (k being triangleCounter),
                            // ahead of the current pair.
                            points.Add(TransformPoint2DTo3D(crossPoint));
                        }
                        else
                        {
                            if (!isNegative && this.Points[i].Y < 0)
                            {
                                isNegative = true;
                                crossingZero = true;
                                Point2D crossPoint = new Point2D();
                                crossPoint.X = GetXLine(this.Points[i - 1], this.Points[i]);
                                crossPoint.Y = 0;
                                points.Add(TransformPoint2DTo3D(crossPoint));
                            }
                        }
                        // The current point goes to k + 2i and its baseline drop to k + 2i + 1, or
                        // one index higher after a crossing.
                        points.Add(TransformPoint2DTo3D(this.Points[i]));
                        Point3D addPoint = TransformPoint2DTo3D(this.Points[i]);
                        addPoint.Y = FirstPointY;
                        points.Add(addPoint);
                        // Example: points (0, 2) then (1, -2). Point 0 gives vertices 0 and 1. At
                        // point 1 the crossing lands at x = 0.5 as vertex 2, and the new pair is
                        // vertices 3 and 4. The triangles (2, 0, 1) and (4, 3, 2) meet at the
                        // crossing, then triangleCounter becomes 1.
                        if (crossingZero)
                        {
                            crossingZero = false;
                            CreateTriangleModel(triangleCounter + i * 2, triangleCounter + i * 2 - 2, triangleCounter + i * 2 - 1, triangles);
                            CreateTriangleModel(triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 1, triangleCounter + i * 2, triangles);
                            triangleCounter++;
                        }
                        else
                        {
                            // Without a crossing, these two triangles cover the quad between the
                            // previous pair (k + 2i - 2, k + 2i - 1) and the current pair (k + 2i,
                            // k + 2i + 1).
                            CreateTriangleModel(triangleCounter + i * 2, triangleCounter + i * 2 - 2, triangleCounter + i * 2 - 1, triangles);
                            CreateTriangleModel(triangleCounter + i * 2 + 1, triangleCounter + i * 2, triangleCounter + i * 2 - 1, triangles);
                        }

                    }
                }
            }
            geometry.Positions = points;
            geometry.TriangleIndices = triangles;
            return geometry;
        }
        /// <summary>
        /// Builds a band of thickness Scope along the polyline, on the side away from the baseline.
        /// Above zero it is offset upward and below zero downward. A vertical segment is added at
        /// each end when the curve does not start or end on the baseline. Each point normally adds
        /// its own vertex and an offset vertex. Crossings add three vertices, and bevelled corners
        /// add a third vertex. triangleCounter tracks these extras so every point's pair stays at k
        /// + 2i and k + 2i + 1.
        /// </summary>
        private MeshGeometry3D GetGeometryOutLineXYPlate()
        {
            this.Scope = this.Width / 64;
            MeshGeometry3D geometry = new MeshGeometry3D();
            Int32Collection triangle = new Int32Collection();
            Point3DCollection points = new Point3DCollection();
            bool isNegative = false;
            bool is180Degree = false;
            int triangleCounter = 0;
            bool crossingZero = false;

            // At least two points are needed because the first iteration reads Points[i + 1].
            if (this.Outline && this.Factor != 0 && this.Points.Count > 1 && this.Width != 0)
            {
                for (int i = 0; i < this.Points.Count; i++)
                {
                    if (i == 0)
                    {
                        isNegative = checkIsNegative(this.Points[i].Y);

                        // When the curve starts off the baseline, SetPointsForInitialLine adds
                        // vertices 0 to 3 for a segment rising from (MinPoint.X, 0) to the first
                        // point. CreateRectOfTriangles(2) fills that quad with (3, 0, 2) and (3,
                        // 1, 0). With the counter at 4, the triangle (4, 5, 3) then joins the
                        // segment's top offset to the first point's pair at 4 and 5.
                        if (this.Points[i].Y != 0)
                        {
                            SetPointsForInitialLine(this.Points[i], points, isNegative);
                            triangleCounter += 2;

                            CreateRectOfTriangles(triangleCounter + i * 2, triangle);

                            triangleCounter += 2;
                            CreateTriangleModel(triangleCounter + i * 2, triangleCounter + i * 2 + 1, triangleCounter + i * 2 - 1, triangle);

                        }
                        // The first point's pair is the point and its offset perpendicular to the
                        // first segment. Later iterations expect exactly this layout at k + 2i - 2
                        // and k + 2i - 1.
                        points.Add(TransformPoint2DTo3D(this.Points[i]));
                        points.Add(GetCrossPoint3D(GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(this.Points[i + 1])), TransformPoint2DTo3D(this.Points[i]), isNegative));
                        
                        continue;
                    }
                    else
                    {
                        if (isNegative && this.Points[i].Y > 0)
                        {
                            isNegative = false;
                            crossingZero = true;
                            // Adds three vertices, the baseline crossing and two neighbours along
                            // X, ahead of the current point's vertices.
                            SetZeroYPoint(this.Points[i-1], this.Points[i], points); 
                        }
                        else
                        {
                            if (!isNegative && this.Points[i].Y < 0)
                            {
                                isNegative = true;
                                crossingZero = true;
                                SetZeroYPoint(this.Points[i-1], this.Points[i], points);
                            }
                        }
                        // The last point has a single neighbour, so its offset is simply
                        // perpendicular to the final segment.
                        if (i == this.Points.Count - 1)
                        {
                            points.Add(TransformPoint2DTo3D(this.Points[i]));
                            points.Add(GetCrossPoint3D(GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(this.Points[i - 1])), TransformPoint2DTo3D(this.Points[i]), isNegative));
                        }
                        else
                        {
                            // Both vectors start at the current point and run to its neighbours,
                            // so their bisector points into the corner.
                            Vector3D vector1 = GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(this.Points[i - 1]));
                            Vector3D vector2 = GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(this.Points[i + 1]));
                            Vector3D vectorBisect = GetBisector(vector1, vector2);
                            double angle2 = Vector3D.AngleBetween(vectorBisect, new Vector3D(0, 1, 0));
                            // For a point above the baseline, a bisector at 90° or more from +Y
                            // means the neighbours lie on the downward side, as at a peak. The
                            // band's outer side is then convex, and a bevel of three vertices is
                            // used. Otherwise a single mitre vertex along the bisector is enough.
                            // Below the baseline the test is mirrored.
                            if ((angle2.CompareTo(90) >= 0 && !isNegative) || (angle2.CompareTo(90) < 0 && isNegative))
                            {
                                is180Degree = true;
                                // Bevel order: offset for the incoming segment, the point, offset
                                // for the outgoing segment. The point and the second offset become
                                // the pair that the next point joins.
                                points.Add(GetCrossPoint3D(vector1, TransformPoint2DTo3D(this.Points[i]), isNegative));
                                points.Add(TransformPoint2DTo3D(this.Points[i]));
                                points.Add(GetCrossPoint3D(vector2, TransformPoint2DTo3D(this.Points[i]), isNegative));
                            }
                            else
                            {
                                // Mitre case: the point and one vertex on the bisector, at the
                                // distance that keeps the band Scope thick on both segments.
                                points.Add(TransformPoint2DTo3D(this.Points[i]));
                                points.Add(GetTopOutlinePoint3D(vector1, vector2, TransformPoint2DTo3D(this.Points[i]), isNegative));
                            }
                        }
                        if (crossingZero)
                        {
                            crossingZero = false;
                            if (is180Degree)
                            {
                                is180Degree = false;
                                // Crossing followed by a bevel. The crossing group sits at k + 2i
                                // to k + 2i + 2 and the bevel group at k + 2i + 3 to k + 2i + 5.
                                // Four triangles bridge from the previous pair through the
                                // crossing group to the bevel. After adding 3, the fifth triangle
                                // (cross1, cross2, point) fills the bevel wedge, and one more
                                // increment accounts for the bevel's third vertex.
                                CreateTriangleModel(triangleCounter + i * 2 + 1, triangleCounter + i * 2 - 2, triangleCounter + i * 2, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 + 1, triangleCounter + i * 2 - 1, triangleCounter + i * 2 - 2, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 4, triangleCounter + i * 2, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 3, triangleCounter + i * 2 + 4, triangle);
                              
                                triangleCounter += 3;
                                CreateTriangleModel(triangleCounter + i * 2, triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 1, triangle);
                                triangleCounter++;
                            }
                            else
                            {
                                // Crossing with a mitre: two triangles join the previous pair to
                                // the crossing and its first neighbour, and two join the second
                                // neighbour and the crossing to the current pair at k + 2i + 3 and
                                // k + 2i + 4. Adding 3 realigns the indices for the next point.
                                CreateTriangleModel(triangleCounter + i * 2 - 2, triangleCounter + i * 2, triangleCounter + i * 2 + 1, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 - 2, triangleCounter + i * 2 + 1, triangleCounter + i * 2 - 1, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 3, triangleCounter + i * 2 + 4, triangle);
                                CreateTriangleModel(triangleCounter + i * 2 + 2, triangleCounter + i * 2 + 3, triangleCounter + i * 2, triangle);
                                triangleCounter += 3;
                            }
                        }
                        else 
                        {
                            if (is180Degree)
                            {
                                is180Degree = false;
                                // Bevel without a crossing: the first two triangles join the
                                // previous pair to the incoming offset and the point, and the
                                // third is the wedge (point, outgoing offset, incoming offset).
                                // The increment accounts for the third vertex.
                                CreateTriangleModel(triangleCounter + i*2 - 1, triangleCounter + i*2 - 2, triangleCounter + i*2, triangle);
                                CreateTriangleModel(triangleCounter + i*2, triangleCounter + i*2 - 2, triangleCounter + i*2 + 1, triangle);
                                CreateTriangleModel(triangleCounter + i*2, triangleCounter + i*2 + 1, triangleCounter + i*2 + 2, triangle);
                                triangleCounter++;
                            }
                            else
                            {
                                // Plain joint: one quad from the previous pair to the current
                                // pair.
                                CreateRectOfTriangles(triangleCounter + i*2, triangle);
                            }
                        }
                        if (i == this.Points.Count - 1)
                        {
                            // A last point off the baseline gets a closing vertical segment down
                            // to (X, 0). Four vertices are added at k + 2i + 2 to k + 2i + 5. The
                            // triangle fills the corner between the last pair and the new offset.
                            // After adding 4, CreateRectOfTriangles draws the segment's own quad.
                            if (this.Points[i].Y != 0)
                            {
                                Point2D endPoint = new Point2D(this.Points[i].X, 0, 0);
                                CreateTriangleModel(triangleCounter + i * 2, triangleCounter + i * 2 + 3, triangleCounter + i * 2 + 1, triangle);
                                points.Add(TransformPoint2DTo3D(this.Points[i]));
                                points.Add(GetCrossPoint3D(GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(endPoint)), TransformPoint2DTo3D(this.Points[i]), isNegative));
                                points.Add(TransformPoint2DTo3D(endPoint));
                                points.Add(GetCrossPoint3D(GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(endPoint)), TransformPoint2DTo3D(endPoint), isNegative));
                                triangleCounter += 4;
                                CreateRectOfTriangles(triangleCounter + i * 2, triangle);
                            }
                            else
                            {
                                points.Add(TransformPoint2DTo3D(this.Points[i]));
                                points.Add(GetCrossPoint3D(GetVector(TransformPoint2DTo3D(this.Points[i]), TransformPoint2DTo3D(this.Points[i - 1])), TransformPoint2DTo3D(this.Points[i]), isNegative));
                            }
                        }
                    }
                }
            }
            
            geometry.Positions = points;
            geometry.TriangleIndices = triangle;
            return geometry;
        }
        #endregion
        #region 3d mode
        /// <summary>
        /// Point-mode body: a box with a square base of side Width centred on FirstPointX and
        /// FirstPointZ. It rises from FirstPointY by Height × Factor. Any of Height, Width or
        /// Factor at zero gives an empty mesh.
        /// </summary>
        private MeshGeometry3D GetGeometryRect()
        {
            MeshGeometry3D geometry = new MeshGeometry3D();
            Int32Collection triangles;
            if ((this.Height != 0) && (this.Width != 0) && (this.Factor != 0))
            {
                // centralPointX and centralPointZ receive the minimum corner, half of Width below
                // the centre. Example: FirstPoint (0, 0, 0), Width 2, Height 3, Factor 1 gives x
                // and z from -1 to 1 and y from 0 to 3.
                this.centralPointX = this.FirstPointX - this.Width / 2;
                this.centralPointY = this.FirstPointY;
                this.centralPointZ = this.FirstPointZ - this.Width / 2;

                Point3D point1 = new Point3D(this.centralPointX, this.centralPointY, this.centralPointZ);
                Point3D point2 = new Point3D(this.centralPointX + this.Width, this.centralPointY, this.centralPointZ);
                Point3D point3 = new Point3D(this.centralPointX + this.Width, this.centralPointY, this.centralPointZ + this.Width);
                Point3D point4 = new Point3D(this.centralPointX, this.centralPointY, this.centralPointZ + this.Width);
                Point3D point5 = new Point3D(this.centralPointX, this.centralPointY + (this.Height) * this.Factor, this.centralPointZ);
                Point3D point6 = new Point3D(this.centralPointX + this.Width, this.centralPointY + (this.Height) * this.Factor, this.centralPointZ);
                Point3D point7 = new Point3D(this.centralPointX + this.Width, this.centralPointY + (this.Height) * this.Factor, this.centralPointZ + this.Width);
                Point3D point8 = new Point3D(this.centralPointX, this.centralPointY + (this.Height) * this.Factor, this.centralPointZ + this.Width);
                
                // Indices 0 to 3 are the bottom square and 4 to 7 the same square raised, listed
                // in the same order, so vertex n + 4 sits above vertex n.
                geometry.Positions.Add(point1);
                geometry.Positions.Add(point2);
                geometry.Positions.Add(point3);
                geometry.Positions.Add(point4);
                geometry.Positions.Add(point5);
                geometry.Positions.Add(point6);
                geometry.Positions.Add(point7);
                geometry.Positions.Add(point8);

                triangles = new Int32Collection();

                // Two triangles per face: the four sides first, then the top (7, 6, 5 / 7, 5, 4)
                // and the bottom (2, 3, 0 / 2, 0, 1).
                CreateTriangleModel(3, 2, 6, triangles);
                CreateTriangleModel(3, 6, 7, triangles);
                CreateTriangleModel(2, 1, 5, triangles);
                CreateTriangleModel(2, 5, 6, triangles);
                CreateTriangleModel(1, 0, 4, triangles);
                CreateTriangleModel(1, 4, 5, triangles);
                CreateTriangleModel(0, 3, 7, triangles);
                CreateTriangleModel(0, 7, 4, triangles);
                CreateTriangleModel(7, 6, 5, triangles);
                CreateTriangleModel(7, 5, 4, triangles);
                CreateTriangleModel(2, 3, 0, triangles);
                CreateTriangleModel(2, 0, 1, triangles);
                
                geometry.TriangleIndices = triangles;
            }
            return geometry;
        }
        /// <summary>
        /// Point-mode outline: rectangular frames of width Scope on the top and the four sides of
        /// the box. Each frame is a ring of four quads between outer corners and inner corners
        /// inset by Scope. The outer corners sit rate beyond the box so the frames lie just outside
        /// its faces. The bottom gets no frame.
        /// </summary>
        private MeshGeometry3D GetRectOutLine()
        {
            
            MeshGeometry3D geometry = new MeshGeometry3D();
            Point3DCollection points = new Point3DCollection();
            Int32Collection triangles = new Int32Collection();
            double rate;
            this.Scope = this.Width / 20;
            if (this.Outline && this.Factor != 0 && this.Width != 0 && this.Height != 0)
            {
                rate = OutLineShape.minDoubleVal * this.Scope;
                Point3D pointO = new Point3D(this.FirstPointX - this.Width / 2, this.FirstPointY, this.FirstPointZ - this.Width / 2);
                // Vertices 0 to 3 are the outer corners of the top frame; 4 to 7 are its inner
                // corners, inset by Scope.
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Height * this.Factor + rate, pointO.Z - rate));
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Height * this.Factor + rate, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + rate + this.Width, pointO.Y + rate + this.Height * this.Factor, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + rate + this.Width, pointO.Y + rate + this.Height * this.Factor, pointO.Z - rate));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + rate + this.Height * this.Factor, pointO.Z + this.Scope));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + rate + this.Height * this.Factor, pointO.Z + this.Width - this.Scope));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + rate + this.Height * this.Factor, pointO.Z + this.Width - this.Scope));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + rate + this.Height * this.Factor, pointO.Z + this.Scope));
                // Vertices 8 and 9 are the bottom outer corners of the frame on the face at Z +
                // Width + rate, whose top outer corners are 1 and 2. Vertices 10 to 13 are that
                // frame's inner corners.
                points.Add(new Point3D(pointO.X - rate, pointO.Y , pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + rate + this.Width, pointO.Y, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + this.Scope, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + this.Scope, pointO.Z + rate + this.Width));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + rate + this.Width));
                // Vertices 14 to 19 repeat this for the face at Z - rate, whose outer corners are
                // 0, 3, 14 and 15.
                points.Add(new Point3D(pointO.X + rate + this.Width, pointO.Y , pointO.Z - rate));
                points.Add(new Point3D(pointO.X - rate, pointO.Y, pointO.Z - rate));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z - rate));
                points.Add(new Point3D(pointO.X + this.Scope, pointO.Y + this.Scope, pointO.Z - rate));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + this.Scope, pointO.Z - rate));
                points.Add(new Point3D(pointO.X + this.Width - this.Scope, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z - rate));

                // Vertices 20 to 23 and 24 to 27 are the inner corners of the frames on the X +
                // Width + rate and X - rate faces. Their outer corners reuse 2, 3, 9, 14 and 0, 1,
                // 8, 15.
                points.Add(new Point3D(pointO.X + this.Width + rate, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + this.Width - this.Scope));
                points.Add(new Point3D(pointO.X + this.Width + rate, pointO.Y + this.Scope, pointO.Z + this.Width - this.Scope));
                points.Add(new Point3D(pointO.X + this.Width + rate, pointO.Y + this.Scope, pointO.Z + this.Scope));
                points.Add(new Point3D(pointO.X + this.Width + rate, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + this.Scope));
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + this.Scope));
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Scope, pointO.Z + this.Scope));
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Scope, pointO.Z + this.Width - this.Scope));
                points.Add(new Point3D(pointO.X - rate, pointO.Y + this.Height * this.Factor - this.Scope, pointO.Z + this.Width - this.Scope));
                // Eight triangles per frame, 40 in all: top, far Z face, near Z face, far X face,
                // near X face.
                CreateTriangleModel(0, 1, 4, triangles);
                CreateTriangleModel(4, 1, 5, triangles);
                CreateTriangleModel(1, 2, 6, triangles);
                CreateTriangleModel(1, 6, 5, triangles);
                CreateTriangleModel(2, 3, 6, triangles);
                CreateTriangleModel(6, 3, 7, triangles);
                CreateTriangleModel(3, 0, 4, triangles);
                CreateTriangleModel(3, 4, 7, triangles);



                CreateTriangleModel(1, 11, 10, triangles);
                CreateTriangleModel(1, 8, 11, triangles);
                CreateTriangleModel(8, 9, 11, triangles);
                CreateTriangleModel(11, 9, 12, triangles);
                CreateTriangleModel(13, 12, 9, triangles);
                CreateTriangleModel(13, 9, 2, triangles);
                CreateTriangleModel(2, 1, 13, triangles);
                CreateTriangleModel(1, 10, 13, triangles);


                CreateTriangleModel(3, 14, 18, triangles);
                CreateTriangleModel(3, 18, 19, triangles);
                CreateTriangleModel(18, 14, 15, triangles);
                CreateTriangleModel(18, 15, 17, triangles);
                CreateTriangleModel(17, 15, 16, triangles);
                CreateTriangleModel(16, 15, 0, triangles);
                CreateTriangleModel(0, 3, 16, triangles);
                CreateTriangleModel(3, 19, 16, triangles);

                CreateTriangleModel(2, 9, 21, triangles);
                CreateTriangleModel(2, 21, 20, triangles);
                CreateTriangleModel(9, 14, 21, triangles);
                CreateTriangleModel(21, 14, 22, triangles);
                CreateTriangleModel(23, 22, 14, triangles);
                CreateTriangleModel(23, 14, 3, triangles);
                CreateTriangleModel(3, 2, 23, triangles);
                CreateTriangleModel(2, 20, 23, triangles);

                CreateTriangleModel(0, 15, 25, triangles);
                CreateTriangleModel(0, 25, 24, triangles);
                CreateTriangleModel(25, 15, 8, triangles);
                CreateTriangleModel(25, 8, 26, triangles);
                CreateTriangleModel(27, 26, 8, triangles);
                CreateTriangleModel(27, 8, 1, triangles);
                CreateTriangleModel(1, 0, 27, triangles);
                CreateTriangleModel(0, 24, 27, triangles);
                geometry.Positions = points;
                geometry.TriangleIndices = triangles;
            }
            return geometry;
        }
        #endregion
        #region utilities
        /// <summary>
        /// Adds the vertical opening segment of the 2D outline: the baseline point at MinPoint.X,
        /// its offset, the first data point and its offset. The offsets are perpendicular to the
        /// segment, so the four vertices form a quad of thickness Scope.
        /// </summary>
        private void SetPointsForInitialLine(Point2D nextPoint, Point3DCollection points, bool isNegative)
        {
            Point2D p0 = new Point2D(this.MinPoint.X, 0, 0);
            Point3D pa0 = TransformPoint2DTo3D(p0);
            Point3D pa1 = TransformPoint2DTo3D(nextPoint);
            Vector3D vectorInitial = GetVector(pa0, pa1);

            points.Add(pa0);
            points.Add(GetCrossPoint3D(vectorInitial, pa0, isNegative));
            points.Add(pa1);
            points.Add(GetCrossPoint3D(vectorInitial, pa1, isNegative));
        }
        /// <summary>
        /// Adds three vertices where the curve crosses zero. The first is the baseline crossing.
        /// The second is shifted right by d = Scope / sin θ, with θ the segment's angle to the X
        /// axis, applied once to the data X before mapping and once more to the mapped X. The third
        /// lies 2d to the left of the second. Scope / sin θ is the horizontal width of a band of
        /// thickness Scope crossing the axis at θ.
        /// </summary>
        private void SetZeroYPoint(Point2D p1, Point2D p2, Point3DCollection points)
        {
            Point2D crossPoint = new Point2D();
            Point3D p3D;
            
            // GetXLine gives the same intercept whichever order it receives the two points in.
            crossPoint.X = GetXLine(p2, p1);
            crossPoint.Y = 0;
            points.Add(TransformPoint2DTo3D(crossPoint));
            crossPoint.X += this.Scope / Math.Sin(GetAngleXAxis(p2, p1));
            p3D = TransformPoint2DTo3D(crossPoint);
            p3D.X += this.Scope / Math.Sin(GetAngleXAxis(p2, p1));
            points.Add(p3D);
            p3D.X -= 2 * this.Scope / Math.Sin(GetAngleXAxis(p2, p1));
            points.Add(p3D);
        }
        /// <summary>
        /// For a current point at index n, adds the quad joining the previous pair (n - 2 point, n
        /// - 1 offset) to the current pair (n point, n + 1 offset) as the triangles (n + 1, n - 2,
        /// n) and (n + 1, n - 1, n - 2).
        /// </summary>
        private void CreateRectOfTriangles(int zeroNum, Int32Collection triangles)
        {
            CreateTriangleModel(zeroNum + 1, zeroNum - 2, zeroNum, triangles);
            CreateTriangleModel(zeroNum + 1, zeroNum - 1, zeroNum - 2, triangles);
        }
        /// <summary>
        /// Maps data X from 0 to MaxPoint.X across the plate width centred on FirstPointX, and
        /// raises Y by the point's scale × MaxShapeHeight × Factor. Example: FirstPointX 0, Width
        /// 4, MaxPoint.X 10 and X 5 give 0. MaxPlatePoint.Y 10, MinPlatePoint.Y -5, MaxShapeHeight
        /// 2, Factor 1 and Y 5 give FirstPointY + 1. Every vertex shares Z = FirstPointZ, which
        /// keeps the outline vectors in the XY plane.
        /// </summary>
        private Point3D TransformPoint2DTo3D(Point2D point)
        {
            return new Point3D()
            {
                X = (this.FirstPointX - this.Width / 2 + (point.X / (this.MaxPoint.X)) * (this.Width)),
                Y = this.FirstPointY + this.getPointScale(point) * MaxShapeHeight * this.Factor,
                Z = this.FirstPointZ
            };
        }
        /// <summary>
        /// X where the line through the two points meets Y = 0. Example: (0, 2) and (1, -2) give -2
        /// × 1 / -4 + 0 = 0.5. Equal Y values divide by zero.
        /// </summary>
        private double GetXLine(Point2D p1, Point2D p2)
        {
            double x = -p1.Y * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;
            return x;
        }
        /// <summary>
        /// Angle to the X axis in radians, between 0 and π/2. For (0, 2) and (1, -2) it is atan(4),
        /// about 1.326. A vertical segment divides by zero and yields π/2.
        /// </summary>
        private double GetAngleXAxis(Point2D p1, Point2D p2)
        {
            return Math.Atan(Math.Abs(p1.Y - p2.Y) / Math.Abs(p2.X - p1.X));
        }
        
        #endregion

        #region outline geometry additional utilities
        private Vector3D GetVector(Point3D p1, Point3D p2)
        {
            return p2 - p1;
        }
        /// <summary>
        /// Mitre vertex for a joint. The bisector is flipped toward +Y, or toward -Y below the
        /// baseline, and scaled to Scope / sin(half the joint angle) so the band keeps thickness
        /// Scope on both segments. Example: segments in a straight line give half-angle 90° and
        /// length Scope; a 60° corner gives half-angle 30° and length 2 × Scope.
        /// </summary>
        private Point3D GetTopOutlinePoint3D(Vector3D vector1, Vector3D vector2, Point3D point, bool isNegative)
        {
            double angle = Vector3D.AngleBetween(vector1, vector2)/2;

            Vector3D bisectrix = GetBisector(vector1, vector2);
            if (Vector3D.AngleBetween(bisectrix, new Vector3D(0, 1, 0)).CompareTo(90) > 0)
            {
                bisectrix.Negate();
            }
                
            bisectrix.Normalize();
            bisectrix = Vector3D.Multiply(bisectrix, this.Scope / Math.Sin((angle/180)*Math.PI));
            if (isNegative)
            {
                bisectrix.Negate();
                return Vector3D.Add(bisectrix, point);
            }
            else
                return Vector3D.Add(bisectrix, point);
        }
        /// <summary>
        /// Rotates vector1 by half the angle between the two vectors about their cross product,
        /// which by the right-hand rule turns it toward vector2. The result keeps vector1's length.
        /// For collinear vectors the cross product is zero, so it rotates by minus half the angle
        /// about +Z: opposite vectors give a perpendicular, and equal directions give vector1
        /// unchanged.
        /// </summary>
        private Vector3D GetBisector(Vector3D vector1, Vector3D vector2)
        {
            rotate.Axis = Vector3D.CrossProduct(vector1, vector2);
            double rotateAngle;
            if (rotate.Axis.X == 0 && rotate.Axis.Y == 0 && rotate.Axis.Z == 0)
            {
                rotate.Axis = new Vector3D(0, 0, 1);
                rotateAngle = -(Vector3D.AngleBetween(vector1, vector2))/2;
            }
            else
            {
                rotateAngle = (Vector3D.AngleBetween(vector1, vector2))/2;
            }

            rotate.Angle = rotateAngle;
            Vector3D VectorOut = vector1 * xform.Value;
            
            return VectorOut;
        }
        
        /// <summary>
        /// Rotates vector by angle about vector × X, scales the result to length Scope and adds it
        /// to point.
        /// </summary>
        private Point3D GetPoint3DRotated(Vector3D vector, Point3D point, double angle)
        {
            rotate.Axis = Vector3D.CrossProduct(vector, new Vector3D(1, 0, 0));
            rotate.Angle = angle;
            Vector3D rotatedVector = vector * xform.Value;
            rotatedVector.Normalize();
            rotatedVector = Vector3D.Multiply(rotatedVector, this.Scope);

            return Vector3D.Add(rotatedVector, point);
        }
        /// <summary>
        /// Offset vertex perpendicular to a segment. For a vector (x, y, 0), vector × X is (0, 0,
        /// -y), so turning the vector by -90° about it gives a perpendicular in the XY plane. A
        /// horizontal segment makes that axis zero, so (0, x, 0) is used instead. The result is
        /// flipped toward +Y, scaled to Scope and negated below the baseline.
        /// </summary>
        private Point3D GetCrossPoint3D(Vector3D vector, Point3D point, bool isNegative)
        {
            rotate.Axis = Vector3D.CrossProduct(vector, new Vector3D(1, 0, 0));
            Vector3D VectorOut;
            if (rotate.Axis.X == 0 && rotate.Axis.Y == 0 && rotate.Axis.Z == 0)
            {
                VectorOut = new Vector3D(0, vector.X, 0);
            }
            else
            {
                rotate.Angle = -90;
                VectorOut = vector * xform.Value;
            }
            if (Vector3D.AngleBetween(VectorOut, new Vector3D(0, 1, 0)) > 90)
            {
                VectorOut.Negate();
            }

            VectorOut.Normalize();
            VectorOut = Vector3D.Multiply(VectorOut, this.Scope);
            if (isNegative)
            {
                VectorOut.Negate();
                return Vector3D.Add(VectorOut, point);
            }
            else
                return Vector3D.Add(VectorOut, point);
        }

        /// <summary>
        /// Appends one triangle's three indices. Winding order does not affect visibility here
        /// because every mesh gets a BackMaterial as well.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }
        #endregion
        /// <summary>
        /// Zero counts as non-negative, matching the sign rule in GetGeometryXYPlate.
        /// </summary>
        private bool checkIsNegative(double value)
        {
            if (value >= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Draws the markers that apply to a point into one DrawingGroup and shows it on a small
        /// Rectangle3D beside the point. Crossed gives a red X, flagged the flag image, highlighted
        /// a circle and selected a square. isEmpty becomes true as soon as any marker applies, and
        /// only then is a plate created.
        /// </summary>
        private void SetAttribute(Point2D point)
        {
            DrawingGroup drGroup = new DrawingGroup();
            GeometryGroup geomGroup = new GeometryGroup();
            GeometryGroup attribGroup = new GeometryGroup();
            GeometryDrawing geomDrawing = new GeometryDrawing();
            GeometryDrawing geomDrawingFooting = new GeometryDrawing();
            System.Windows.Controls.Image attrib = new System.Windows.Controls.Image();
            bool isEmpty = false;
            // Integer division: a size of 5 puts the centre at (2, 2), so the X strokes run from
            // (-3, -3) to (7, 7) and the circle has radius 5.
            System.Windows.Point center = new System.Windows.Point(this.SelectedPointSize / 2, this.SelectedPointSize / 2);

            if (point.IsCrossed)
            {
                isEmpty = true;
                geomGroup.Children.Add(new LineGeometry(new System.Windows.Point(center.X - this.SelectedPointSize, center.Y - this.SelectedPointSize), new System.Windows.Point(center.X + this.SelectedPointSize, center.Y + this.SelectedPointSize)));
                geomGroup.Children.Add(new LineGeometry(new System.Windows.Point(center.X - this.SelectedPointSize, center.Y + this.SelectedPointSize), new System.Windows.Point(center.X + this.SelectedPointSize, center.Y - this.SelectedPointSize)));
            }
            if (point.IsFlagged)
            {
                isEmpty = true;
                
                attrib.Source = flagbitmap;
                drGroup.Children.Add(new ImageDrawing(attrib.Source, new System.Windows.Rect(new System.Windows.Point(center.X - this.SelectedPointSize, center.Y - this.SelectedPointSize), new System.Windows.Size(this.SelectedPointSize, this.SelectedPointSize))));
            }

            if (point.IsHighlighted)
            {
                isEmpty = true;
                geomDrawing.Brush = new SolidColorBrush(this.HighlightedColour);
                geomDrawing.Pen = new System.Windows.Media.Pen(new SolidColorBrush(this.HighlightedColour), 1);
                attribGroup.Children.Add(new EllipseGeometry(center, this.SelectedPointSize, this.SelectedPointSize));
            }
            if (point.IsSelected)
            {
                isEmpty = true;
                geomDrawing.Brush = new SolidColorBrush(this.SelectedColour);
                geomDrawing.Pen = new System.Windows.Media.Pen(new SolidColorBrush(this.SelectedColour), 1);
                attribGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(new System.Windows.Point(center.X - (this.SelectedPointSize / 2), center.Y - this.SelectedPointSize), new System.Windows.Size(this.SelectedPointSize, this.SelectedPointSize))));
            }
            // The marker shapes and the X strokes go into separate GeometryDrawings so the X keeps
            // its thin red pen while the shapes take the selected or highlighted colours.
            if (isEmpty)
            {
                System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                geomDrawingFooting.Pen = new System.Windows.Media.Pen(Brushes.Red, 0.5);
                geomDrawing.Geometry = attribGroup;
                geomDrawingFooting.Geometry = geomGroup;
                drGroup.Children.Add(geomDrawing);
                drGroup.Children.Add(geomDrawingFooting);
                
                img1.Source = new DrawingImage(drGroup);
                Rectangle3D attrPlate = new Rectangle3D();
                Point3D centerPoint = TransformPoint2DTo3D(point);
                attrPlate.FirstPointX = centerPoint.X;
                // The plate goes above a non-negative point and below a negative one, offset by
                // attrPlate.Height as it stands before size is assigned below.
                if(point.Y >= 0)
                    attrPlate.FirstPointY = centerPoint.Y + attrPlate.Height;
                else
                    attrPlate.FirstPointY = centerPoint.Y - attrPlate.Height;

                // With an outline shown, the plate moves a further Scope outward so it sits beyond
                // the band.
                if (this.Outline)
                {
                    if(point.Y >= 0)
                        attrPlate.FirstPointY += Scope;
                    else
                        attrPlate.FirstPointY -= Scope;
                }
                    
                // Placed slightly in front of the plate's plane at FirstPointZ.
                attrPlate.FirstPointZ = centerPoint.Z + 0.01;
                
                attrPlate.VisualBackground = img1;
                // Half of the smallest gap between points, as GetMinXDistanceBetweenAttributes
                // reports it.
                double size = GetMinXDistanceBetweenAttributes()/2;
                attrPlate.Width = size;
                attrPlate.Height = size;
                attrPlate.Opacity = this.Opacity;                
                // Only the plate's Content is kept; GenerateOpacity later reaches its material
                // through that structure.
                this.attributesModel.Children.Add(attrPlate.Content);
            }
        }
        /// <summary>
        /// Copies a 16×16 bitmap resource into a WPF WriteableBitmap. GetPixel throws if the
        /// resource is smaller than 16×16.
        /// </summary>
        private void GetFlag()
        {
            System.Drawing.Bitmap bmap = PlateResources.signal_flag_red_16;
            flagbitmap = new WriteableBitmap(16, 16, 96, 96, PixelFormats.Bgra32, null);
            UInt32[] data = new UInt32[256];
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    // Packs the pixel as 0xAARRGGBB. On a little-endian machine its bytes are
                    // stored B, G, R, A, which is the Bgra32 layout.
                    UInt32 part = 0;
                    part += (UInt32)bmap.GetPixel(i, j).A;
                    part <<= 8;
                    part += (UInt32)bmap.GetPixel(i, j).R;
                    part <<= 8;
                    part += (UInt32)bmap.GetPixel(i, j).G;
                    part <<= 8;
                    part += (UInt32)bmap.GetPixel(i, j).B;
                    // GetPixel takes (x, y), so i is the column and j the row, and row j begins at
                    // j × 16.
                    data[j * 16 + i] = part;
                }
            }
            // The stride is 16 pixels × 4 bytes = 64 bytes per row.
            flagbitmap.WritePixels(new System.Windows.Int32Rect(0, 0, 16, 16), data, 16 * 4, 0);

        }
        /// <summary>
        /// Finds the smallest X gap between consecutive data points and returns it in 3D units,
        /// capped at Width / 20. Example: Width 40, MaxPoint.X 10 and points at X 0, 1, 3 give a
        /// gap of 1, which is not above 2, so the result is 1 / 10 × 40 = 4. A gap above Width / 20
        /// returns that cap directly.
        /// </summary>
        private double GetMinXDistanceBetweenAttributes()
        {
            double ans = Double.MaxValue;
            for (int i = 1; i < this.Points.Count; i++)
            {
                if (ans > this.Points[i].X - this.Points[i - 1].X)
                    ans = this.Points[i].X - this.Points[i - 1].X;
            }
            if (ans > this.Width / 20)
                return this.Width / 20;
            else
            {
                if (this.Points.Count > 1)
                    return (ans / MaxPoint.X) * Width;
                else
                    return 0;
            }
        }
        #region additional geometry

        /// <summary>
        /// Rebuilds the element transform: a rotation about the X axis through (FirstPointY,
        /// FirstPointZ), then one about the Y axis through (FirstPointX, FirstPointZ).
        /// Transform3DGroup applies its children in order. Point mode uses the same structure with
        /// both angles at zero.
        /// </summary>
        protected override void RotateRect()
        {
            
            if (!this.PointMode)
            {
                this.Transform = null;
                
                Transform3DGroup transform = new Transform3DGroup();
                RotateTransform3D rotateY = new RotateTransform3D();
                RotateTransform3D rotateX = new RotateTransform3D();
                AxisAngleRotation3D rotationY = new AxisAngleRotation3D();
                AxisAngleRotation3D rotationX = new AxisAngleRotation3D();
                rotationX.Angle = this.RotateX;
                rotationY.Angle = this.RotateY;
                rotationX.Axis = new Vector3D(1, 0, 0);
                rotationY.Axis = new Vector3D(0, 1, 0);
                rotateY.CenterY = this.FirstPointY;
                rotateY.CenterZ = this.FirstPointZ;
                rotateX.CenterX = this.FirstPointX;
                rotateX.CenterZ = this.FirstPointZ;
                // rotateY carries the X-axis rotation and rotateX the Y-axis rotation; their
                // centres are set to match the axes they actually carry.
                rotateY.Rotation = rotationX;
                rotateX.Rotation = rotationY;
                
                transform.Children.Add(rotateY);
                transform.Children.Add(rotateX);
                this.Transform = transform;
            }
            else 
            {
                this.Transform = null;
                Transform3DGroup transform = new Transform3DGroup();
                RotateTransform3D rotateY = new RotateTransform3D();
                RotateTransform3D rotateX = new RotateTransform3D();
                AxisAngleRotation3D rotationY = new AxisAngleRotation3D();
                AxisAngleRotation3D rotationX = new AxisAngleRotation3D();
                rotationX.Angle = 0;
                rotationY.Angle = 0;
                rotationX.Axis = new Vector3D(1, 0, 0);
                rotationY.Axis = new Vector3D(0, 1, 0);
                rotateY.CenterY = this.FirstPointY;
                rotateY.CenterZ = this.FirstPointZ;
                rotateX.CenterX = this.FirstPointX;
                rotateX.CenterZ = this.FirstPointZ;
                rotateY.Rotation = rotationX;
                rotateX.Rotation = rotationY;

                transform.Children.Add(rotateY);
                transform.Children.Add(rotateX);
                this.Transform = transform;
            }
        }
        #endregion
        /// <summary>
        /// Total data Y span divided by the reference magnitude, the larger of |MaxPlatePoint.Y|
        /// and |MinPlatePoint.Y|. Example: reference 10, MaxPoint.Y 8 and MinPoint.Y -2 give 0.8 +
        /// 0.2 = 1.0. A negative MaxPoint.Y contributes 0.
        /// </summary>
        internal double GetScale()
        {
            double scale;
            if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(this.MinPlatePoint.Y))
            {
                if(MaxPoint.Y >= 0)
                    scale = (MaxPoint.Y) / (MaxPlatePoint.Y);
                else
                    scale = 0;
            }
            else
            {
                if(MaxPoint.Y >= 0)
                    scale = (MaxPoint.Y) / (Math.Abs(MinPlatePoint.Y));
                else
                    scale = 0;
            }
            // When MinPoint.Y is not negative nothing is added, but Height is set to
            // MaxShapeHeight × Scale. The Height setter then runs EverythingChanged.
            if (this.MinPoint.Y < 0)
            {
                if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(MinPlatePoint.Y))
                    scale += Math.Abs(MinPoint.Y / MaxPlatePoint.Y);
                else
                    scale += Math.Abs(MinPoint.Y / MinPlatePoint.Y);
            }
            else
                this.Height = this.MaxShapeHeight* Scale;
            return scale;
        }
        /// <summary>
        /// A point's height as a fraction of the reference magnitude, with its sign kept. Example:
        /// reference 10 and Y -5 give -0.5. When both plate magnitudes are equal, the divisor is
        /// |MinPlatePoint.Y|; if it is zero, the division gives infinity or NaN.
        /// </summary>
        private double getPointScale(Point2D point)
        {
            double scale;
            if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(this.MinPlatePoint.Y))
            {
                scale = (point.Y) / (MaxPlatePoint.Y);
            }
            else
            {
                scale = (point.Y) / (Math.Abs(MinPlatePoint.Y));
            }

            return scale;
        }
        #endregion
    }
}
