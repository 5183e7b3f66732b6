/*
 * Renders a list of 2D points as a WPF 3D model: a filled strip between the data line and a
 * baseline, a ribbon outline along that line, and small image markers for crossed, flagged,
 * highlighted or selected points. With PointMode on, it renders a box with a framed border
 * instead. Dependency-property callbacks drive every rebuild. The builders write into three
 * children of one Model3DGroup, which is set as Content. Every builder maps data through
 * TransformPoint2DTo3D. The offset helpers share one reusable rotation and the Scope thickness,
 * which each outline build overwrites.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.Points;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace NormeRex.Desktop.PlateControl.Control3D.Elements
{
    internal sealed class XYPlate : Rectangle3D
    {
        #region fields

        /// <summary>
        /// Backs SurfaceColor. A change only rebuilds the plate material through ColorChanged; the
        /// geometry, outline and markers are left as they are.
        /// </summary>
        public static readonly DependencyProperty colorProperty = DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(XYPlate), new PropertyMetadata(Colors.White, ColorChanged));

        /// <summary>
        /// MaxPoint.X is the data X that TransformPoint2DTo3D maps to the right edge of the plate,
        /// and MaxPoint.Y feeds GetScale. The defaults are inverted extremes: MaxPoint starts at
        /// double.MinValue and MinPoint at double.MaxValue.
        /// </summary>
        public static readonly DependencyProperty maxPointProperty = DependencyProperty.Register("MaxPoint", typeof(Point), typeof(XYPlate), new PropertyMetadata(new Point(double.MinValue, double.MinValue), EverythingChanged));

        public static readonly DependencyProperty minPointProperty = DependencyProperty.Register("MinPoint", typeof(Point), typeof(XYPlate), new PropertyMetadata(new Point(double.MaxValue, double.MaxValue), EverythingChanged));

        /// <summary>
        /// MaxPlatePoint.Y and MinPlatePoint.Y give the vertical range that getPointScale and
        /// GetScale normalise Y against. Whichever has the larger magnitude becomes the divisor.
        /// </summary>
        public static readonly DependencyProperty maxPlatePointProperty = DependencyProperty.Register("MaxPlatePoint", typeof(Point), typeof(XYPlate), new PropertyMetadata(new Point(double.MinValue, double.MinValue), EverythingChanged));

        public static readonly DependencyProperty MinPlatePointProperty = DependencyProperty.Register("MinPlatePoint", typeof(Point), typeof(XYPlate), new PropertyMetadata(new Point(double.MaxValue, double.MaxValue), EverythingChanged));

        public static readonly DependencyProperty pointNumProperty = DependencyProperty.Register("PointNum", typeof(uint), typeof(XYPlate), new PropertyMetadata((uint)1, EverythingChanged));

        public static readonly DependencyProperty pointDataProperty = DependencyProperty.Register("PointData", typeof(PointDataType), typeof(XYPlate), new PropertyMetadata(PointDataType.X, EverythingChanged));

        /// <summary>
        /// PointMode switches between the profile strip (false) and the framed box (true). It also
        /// sets Axis.CanBeNegative in EverythingChanged and zeroes the rotation in RotateRect.
        /// </summary>
        public static readonly DependencyProperty pointModeProperty = DependencyProperty.Register("PointMode", typeof(bool), typeof(XYPlate), new PropertyMetadata(false, EverythingChanged));

        /// <summary>
        /// MaxShapeHeight is the 3D height that a normalised Y of 1 reaches above FirstPointY,
        /// before Factor multiplies it.
        /// </summary>
        public static readonly DependencyProperty maxShapeHeightProperty = DependencyProperty.Register("MaxShapeHeight", typeof(double), typeof(XYPlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// SelectedPointSize is measured in drawing units of the marker image built by
        /// SetAttribute. It sets the cross arm length, the ellipse radius, the flag size and the
        /// square size.
        /// </summary>
        public static readonly DependencyProperty selectedPointSizeProperty = DependencyProperty.Register("SelectedPointSize", typeof(int), typeof(XYPlate), new PropertyMetadata(5, EverythingChanged));

        /// <summary>
        /// SelectedColour and HighlightedColour only colour the markers. A change still runs the
        /// full rebuild, because markers are recreated only inside GeneratePositions.
        /// </summary>
        public static readonly DependencyProperty selectedColourProperty = DependencyProperty.Register("SelectedColour", typeof(Color), typeof(XYPlate), new PropertyMetadata(Colors.Blue, EverythingChanged));

        public static readonly DependencyProperty highlightedColourProperty = DependencyProperty.Register("HighlightedColour", typeof(Color), typeof(XYPlate), new PropertyMetadata(Colors.Blue, EverythingChanged));

        /// <summary>
        /// ValidateOpacity makes WPF reject values outside 0 to 1 with an exception instead of
        /// storing them. A valid change only refreshes brushes, through OpacityChanged.
        /// </summary>
        public static readonly DependencyProperty opacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(XYPlate), new PropertyMetadata(0.99999, OpacityChanged), ValidateOpacity);

        /// <summary>
        /// IsRendering gates the rebuild in EverythingChanged, ColorChanged and OpacityChanged.
        /// Because it also uses EverythingChanged, setting it back to true triggers one full
        /// rebuild.
        /// </summary>
        public static readonly DependencyProperty IsRenderingProperty = DependencyProperty.Register("IsRendering", typeof(bool), typeof(XYPlate), new PropertyMetadata(true, EverythingChanged));

        /// <summary>
        /// Scale is read only by GetScale, which multiplies it by MaxShapeHeight to set Height when
        /// MinPoint.Y is not negative.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(XYPlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Outline rebuilds through OutlineChanged, which ignores IsRendering. When Outline is
        /// false, both outline builders return an empty mesh and markers lose their extra Scope
        /// offset.
        /// </summary>
        public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register("Outline", typeof(bool), typeof(XYPlate), new PropertyMetadata(true, OutlineChanged));

        /// <summary>
        /// Factor multiplies every vertical extent. At 0, the strip, box and both outline builders
        /// return empty meshes.
        /// </summary>
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(XYPlate), new PropertyMetadata(1.0, EverythingChanged));

        /// <summary>
        /// Built once by GetFlag in the constructor and shared by every flagged marker's image.
        /// </summary>
        private WriteableBitmap flagbitmap;

        /// <summary>
        /// Root group assigned to Content. Its children are, in order, the plate surface, its
        /// outline and the marker group.
        /// </summary>
        private Model3DGroup model = new Model3DGroup();

        private GeometryModel3D outlineGeometry = new GeometryModel3D();

        private GeometryModel3D plateGeometry = new GeometryModel3D();

        /// <summary>
        /// Holds one Rectangle3D content per marked point. GeneratePositions clears it, and
        /// GetGeometryXYPlate refills it through SetAttribute.
        /// </summary>
        private Model3DGroup attributesModel = new Model3DGroup();

        /// <summary>
        /// Scratch rotation shared by GetBisector and GetCrossPoint3D. Each sets Axis and Angle,
        /// then reads xform.Value, so a result reflects only the values that call has just set.
        /// </summary>
        private AxisAngleRotation3D rotate;

        /// <summary>
        /// Wraps rotate, so its Value matrix follows whatever Axis and Angle were last written to
        /// rotate.
        /// </summary>
        private RotateTransform3D xform;

        #endregion

        #region likeFieldsProperties

        /// <summary>
        /// Stored in the inherited heightProperty and used by the box and box-outline builders. The
        /// setter calls EverythingChanged itself after storing, so every assignment, including the
        /// one in GetScale, rebuilds the whole model while IsRendering is true.
        /// </summary>
        public double Height
        {
            get { return (double)GetValue(heightProperty); }
            set
            {
                SetValue(heightProperty, value);
                DependencyPropertyChangedEventArgs args = new DependencyPropertyChangedEventArgs(heightProperty, Height, value);
                EverythingChanged(this, args);
            }
        }

        #endregion

        #region properties

        public override Color SurfaceColor
        {
            get { return (Color)GetValue(colorProperty); }
            set { SetValue(colorProperty, value); }
        }

        public Point MaxPoint
        {
            get { return (Point)GetValue(maxPointProperty); }
            set { SetValue(maxPointProperty, value); }
        }

        public Point MinPoint
        {
            get { return (Point)GetValue(minPointProperty); }
            set { SetValue(minPointProperty, value); }
        }

        public Point MaxPlatePoint
        {
            get { return (Point)GetValue(maxPlatePointProperty); }
            set { SetValue(maxPlatePointProperty, value); }
        }

        public Point MinPlatePoint
        {
            get { return (Point)GetValue(MinPlatePointProperty); }
            set { SetValue(MinPlatePointProperty, value); }
        }

        public bool PointMode
        {
            get { return (bool)GetValue(pointModeProperty); }
            set { SetValue(pointModeProperty, value); }
        }

        public uint PointNum
        {
            get { return (uint)GetValue(pointNumProperty); }
            set { SetValue(pointNumProperty, value); }
        }

        public PointDataType PointData
        {
            get { return (PointDataType)GetValue(pointDataProperty); }
            set { SetValue(pointDataProperty, value); }
        }

        public double MaxShapeHeight
        {
            get { return (double)GetValue(maxShapeHeightProperty); }
            set { SetValue(maxShapeHeightProperty, value); }
        }

        public int SelectedPointSize
        {
            get { return (int)GetValue(selectedPointSizeProperty); }
            set { SetValue(selectedPointSizeProperty, value); }
        }

        public Color SelectedColour
        {
            get { return (Color)GetValue(selectedColourProperty); }
            set { SetValue(selectedColourProperty, value); }
        }

        public Color HighlightedColour
        {
            get { return (Color)GetValue(highlightedColourProperty); }
            set { SetValue(highlightedColourProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(opacityProperty); }
            set { SetValue(opacityProperty, value); }
        }

        public bool IsRendering
        {
            get { return (bool)GetValue(IsRenderingProperty); }
            set { SetValue(IsRenderingProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public bool Outline
        {
            get { return (bool)GetValue(OutlineProperty); }
            set { SetValue(OutlineProperty, value); }
        }

        /// <summary>
        /// A plain list, not a dependency property: editing it rebuilds nothing, so a change must
        /// be followed by a property change that runs EverythingChanged. Builders treat consecutive
        /// entries as connected segments, and the outline needs at least two entries.
        /// </summary>
        public List<Point2D> Points
        {
            get;
            set;
        }

        public double BasePointZ
        {
            get;
            set;
        }

        public Color ColourInner
        {
            get;
            set;
        }

        public Color ColourOuter
        {
            get;
            set;
        }

        /// <summary>
        /// Outline thickness in 3D units. It starts at 0.05; GetGeometryOutLineXYPlate then sets it
        /// to Width/64 and GetRectOutLine to Width/20 on each run. EverythingChanged builds markers
        /// before the outline, so SetAttribute and SetZeroYPoint use the Scope left by the previous
        /// build.
        /// </summary>
        private double Scope
        {
            get;
            set;
        }

        public double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        #endregion

        #region constructors

        /// <summary>
        /// GetFlag runs first so that flagbitmap exists before any marker is drawn. rotate and
        /// xform are created before any geometry helper reads them. The constructor itself builds
        /// no geometry; the first property change that reaches EverythingChanged does.
        /// </summary>
        public XYPlate()
        {
            this.GetFlag();
            this.Scope = 0.05;
            this.Points = new List<Point2D>();
            this.rotate = new AxisAngleRotation3D();
            this.xform = new RotateTransform3D(this.rotate);
            this.model.Children.Add(this.plateGeometry);
            this.model.Children.Add(this.outlineGeometry);
            this.model.Children.Add(this.attributesModel);
            this.Content = this.model;
            this.ColourInner = Colors.White;
        }

        #endregion

        #region methods

        #region eventHandlers

        /// <summary>
        /// Accepts 0 and 1 inclusive. NaN fails both comparisons and is rejected.
        /// </summary>
        private static bool ValidateOpacity(object value)
        {
            var opacity = (double)value;
            return opacity >= 0 && opacity <= 1;
        }

        /// <summary>
        /// Axis.CanBeNegative is updated before the IsRendering check, so it follows PointMode even
        /// while rendering is off. GenerateOpacity runs before GeneratePositions, so it only
        /// adjusts the previous build's markers. GeneratePositions then replaces those markers,
        /// creating them at the current Opacity, and afterwards GenerateOutline recomputes Scope.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate instance = (XYPlate)obj;
            Axis.CanBeNegative = !instance.PointMode;
            if (instance.IsRendering)
            {
                instance.GenerateMaterial();
                instance.GenerateOpacity();
                instance.GenerateColor();
                instance.GeneratePositions();
                instance.GenerateOutline();
                instance.RotateRect();
            }
        }

        /// <summary>
        /// Refreshes the plate's surface colour only; the outline stays black and the markers keep
        /// their colours.
        /// </summary>
        private static void ColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate instance = (XYPlate)obj;
            if (instance.IsRendering)
            {
                instance.GenerateColor();
            }
        }

        /// <summary>
        /// Updates the plate, outline and marker brushes without rebuilding any mesh.
        /// </summary>
        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate instance = (XYPlate)obj;
            if (instance.IsRendering)
            {
                instance.GenerateOpacity();
            }
        }

        /// <summary>
        /// Rebuilds both meshes even when IsRendering is false, without re-running RotateRect or
        /// the colour steps.
        /// </summary>
        private static void OutlineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlate instance = (XYPlate)obj;
            instance.GeneratePositions();
            instance.GenerateOutline();
        }

        #endregion

        /// <summary>
        /// Creates a new brush and material on each call. The same material goes on both faces, so
        /// the plate looks the same from behind.
        /// </summary>
        private void GenerateColor()
        {
            SolidColorBrush brush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial material = new DiffuseMaterial();
            brush.Opacity = this.Opacity;
            material.Brush = brush;
            this.plateGeometry.Material = material;
            this.plateGeometry.BackMaterial = material;
        }

        /// <summary>
        /// The outline is always black; only its opacity follows Opacity.
        /// </summary>
        private void GenerateOpacity()
        {
            SolidColorBrush brush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial material = new DiffuseMaterial();
            brush.Opacity = this.Opacity;
            material.Brush = brush;
            this.plateGeometry.Material = material;
            this.plateGeometry.BackMaterial = material;
            brush = new SolidColorBrush(Colors.Black);
            material = new DiffuseMaterial();
            brush.Opacity = this.Opacity;
            material.Brush = brush;
            this.outlineGeometry.Material = material;
            this.outlineGeometry.BackMaterial = material;
            // The casts rely on the content layout that Rectangle3D gives each marker added by
            // SetAttribute. Any child of another kind in attributesModel would throw
            // InvalidCastException here.
            for (int i = 0; i < this.attributesModel.Children.Count; i++)
            {
                ((DiffuseMaterial)((GeometryModel3D)((Model3DGroup)this.attributesModel.Children[i]).Children[0]).Material).Brush.Opacity = this.Opacity;
            }
        }

        /// <summary>
        /// Clearing attributesModel first matters because GetGeometryXYPlate adds a marker for each
        /// marked point on every call. In PointMode the box builder adds none, so all markers
        /// disappear.
        /// </summary>
        protected override void GeneratePositions()
        {
            this.attributesModel.Children.Clear();
            if (this.PointMode)
            {
                this.plateGeometry.Geometry = this.GetGeometryRect();
            }
            else
            {
                this.plateGeometry.Geometry = this.GetGeometryXYPlate();
            }
            // Material is reset here as well, so a rebuild triggered by OutlineChanged still gets
            // the current colour and opacity.
            SolidColorBrush brush = new SolidColorBrush(this.SurfaceColor);
            DiffuseMaterial material = new DiffuseMaterial();
            brush.Opacity = this.Opacity;
            material.Brush = brush;
            this.plateGeometry.Material = material;
            this.plateGeometry.BackMaterial = material;
        }

        /// <summary>
        /// Uses the outline that matches the plate builder chosen in GeneratePositions. Both
        /// outline builders set Scope as a side effect.
        /// </summary>
        private void GenerateOutline()
        {
            if (this.PointMode)
            {
                this.outlineGeometry.Geometry = this.GetRectOutLine();
            }
            else
            {
                this.outlineGeometry.Geometry = this.GetGeometryOutLineXYPlate();
            }
            SolidColorBrush brush = new SolidColorBrush(Colors.Black);
            DiffuseMaterial material = new DiffuseMaterial();
            brush.Opacity = this.Opacity;
            material.Brush = brush;
            this.outlineGeometry.Material = material;
            this.outlineGeometry.BackMaterial = material;
        }

        /// <summary>
        /// Builds a vertical strip in the plane Z = FirstPointZ, between the data line and the
        /// baseline Y = FirstPointY. Each point adds two vertices: its mapped position and its foot
        /// on the baseline. Without sign changes, point p owns vertices 2p and 2p+1, and each
        /// segment becomes two triangles. firstAttributeIndex counts the vertices inserted at zero
        /// crossings, so every later index shifts by one per crossing.
        /// </summary>
        private MeshGeometry3D GetGeometryXYPlate()
        {
            bool isLineNegative = false;
            int firstAttributeIndex = 0;
            bool crossedLinePoint = false;
            Point3DCollection points = new Point3DCollection();
            Int32Collection trianges = new Int32Collection();
            MeshGeometry3D mesh = new MeshGeometry3D();
            // A zero Factor or Width yields an empty mesh, and then no markers appear either,
            // since SetAttribute runs inside this loop.
            if ((this.Factor != 0) && (this.Width != 0))
            {
                for (int p = 0; p < this.Points.Count; p++)
                {
                    this.SetAttribute(this.Points[p]);
                    // The first point's sign sets the starting side; a Y of zero counts as
                    // non-negative.
                    if (p == 0)
                    {
                        if (this.Points[p].Y >= 0)
                        {
                            isLineNegative = false;
                        }
                        else
                        {
                            isLineNegative = true;
                        }
                        points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                        Point3D temp = this.TransformPoint2DTo3D(this.Points[p]);
                        temp.Y = this.FirstPointY;
                        points.Add(temp);
                    }
                    else
                    {
                        // Only a strictly positive or strictly negative Y flips the side. A point
                        // exactly at zero keeps the previous side and adds no crossing vertex.
                        if (isLineNegative && (this.Points[p].Y > 0))
                        {
                            isLineNegative = false;
                            crossedLinePoint = true;
                            Point2D p2 = new Point2D();
                            // The crossing has data Y 0, so TransformPoint2DTo3D puts it on the
                            // baseline, where both triangles of the split segment meet.
                            p2.X = this.GetXLine(this.Points[p - 1], this.Points[p]);
                            p2.Y = 0;
                            points.Add(this.TransformPoint2DTo3D(p2));
                        }
                        else if (!isLineNegative && (this.Points[p].Y < 0))
                        {
                            isLineNegative = true;
                            crossedLinePoint = true;
                            Point2D p2 = new Point2D();
                            p2.X = this.GetXLine(this.Points[p - 1], this.Points[p]);
                            p2.Y = 0;
                            points.Add(this.TransformPoint2DTo3D(p2));
                        }
                        points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                        Point3D temp = this.TransformPoint2DTo3D(this.Points[p]);
                        temp.Y = this.FirstPointY;
                        points.Add(temp);
                        // Example with Y values 2, -1, -3: point 0 gives vertices 0 and 1. Point 1
                        // flips sign, adding crossing 2, top 3 and foot 4, with triangles (2,0,1)
                        // and (4,3,2); firstAttributeIndex becomes 1. Point 2 adds top 5 and foot
                        // 6, with triangles (5,3,4) and (6,5,4).
                        if (crossedLinePoint)
                        {
                            crossedLinePoint = false;
                            this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2) - 1, trianges);
                            this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2), trianges);
                            firstAttributeIndex++;
                        }
                        else
                        {
                            // These two triangles fill the quad between the previous top/foot pair
                            // (index-2, index-1) and this pair (index, index+1).
                            this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2) - 1, trianges);
                            this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) - 1, trianges);
                        }
                    }
                }
            }
            mesh.Positions = points;
            mesh.TriangleIndices = trianges;
            return mesh;
        }

        /// <summary>
        /// Builds a ribbon of thickness Scope along the data line, on its outer side: upward on
        /// non-negative stretches and downward on negative ones. firstAttributeIndex + 2p is the
        /// first vertex added while handling point p, and the previous point's point/offset pair
        /// always sits two and one below it. To keep that rule, firstAttributeIndex counts extra
        /// vertices: 4 for the starting edge, 3 per zero crossing and 1 per bevelled corner.
        /// </summary>
        private MeshGeometry3D GetGeometryOutLineXYPlate()
        {
            // Scope is set before the guard, so even an empty outline updates the thickness that
            // later SetAttribute calls use.
            this.Scope = this.Width / 64;
            MeshGeometry3D mesh = new MeshGeometry3D();
            Int32Collection trianges = new Int32Collection();
            Point3DCollection points = new Point3DCollection();
            bool isLineNegative = false;
            bool inAngle = false;
            int firstAttributeIndex = 0;
            bool crossedLinePoint = false;
            // Two points are needed because the first point's offset direction uses Points[1].
            if (this.Outline && (this.Factor != 0) && this.Points.Count > 1 && (this.Width != 0))
            {
                for (int p = 0; p < this.Points.Count; p++)
                {
                    if (p == 0)
                    {
                        isLineNegative = this.checkIsNegative(this.Points[p].Y);
                        // A first point off the baseline gets a closing edge down to (MinPoint.X,
                        // 0). SetPointsForInitialLine adds vertices 0 to 3, and
                        // CreateRectOfTriangles(2) fills that quad. Triangle (4,5,3) then joins
                        // the edge's top offset to the first segment's point and offset, added
                        // next as 4 and 5.
                        if (this.Points[p].Y != 0)
                        {
                            this.SetPointsForInitialLine(this.Points[p], points, isLineNegative);
                            firstAttributeIndex += 2;
                            this.CreateRectOfTriangles(firstAttributeIndex + (p * 2), trianges);
                            firstAttributeIndex += 2;
                            this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2) - 1, trianges);
                        }
                        points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                        // Point 0's offset is perpendicular to the segment that leads to point 1.
                        points.Add(this.GetCrossPoint3D(this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(this.Points[p + 1])), this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                    }
                    else
                    {
                        // Sign changes are detected as in GetGeometryXYPlate. Here, though,
                        // SetZeroYPoint adds three vertices: the crossing C, C shifted +X and C
                        // shifted -X.
                        if (isLineNegative && (this.Points[p].Y > 0))
                        {
                            isLineNegative = false;
                            crossedLinePoint = true;
                            this.SetZeroYPoint(this.Points[p - 1], this.Points[p], points);
                        }
                        else if (!isLineNegative && (this.Points[p].Y < 0))
                        {
                            isLineNegative = true;
                            crossedLinePoint = true;
                            this.SetZeroYPoint(this.Points[p - 1], this.Points[p], points);
                        }

                        // The last point has one neighbour, so its offset is perpendicular to the
                        // segment back to the previous point.
                        if (p == this.Points.Count - 1)
                        {
                            points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                            points.Add(this.GetCrossPoint3D(this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(this.Points[p - 1])), this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                        }
                        else
                        {
                            Vector3D vector1 = this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(this.Points[p - 1]));
                            Vector3D vector2 = this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(this.Points[p + 1]));
                            // The bisector of the two segments points into the corner, and its
                            // angle to +Y shows which side of the corner the outline lies on. If
                            // the bisector points away from the outline side, the outline wraps
                            // the outer side. Two perpendicular offsets are then added around the
                            // point and later joined by a bevel triangle. Otherwise a single mitre
                            // point from GetTopOutlinePoint3D covers the inner side.
                            double angle = Vector3D.AngleBetween(this.GetBisector(vector1, vector2), new Vector3D(0, 1, 0));
                            if ((angle.CompareTo(90) >= 0 && !isLineNegative) || (angle.CompareTo(90) < 0 && isLineNegative))
                            {
                                inAngle = true;
                                points.Add(this.GetCrossPoint3D(vector1, this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                                points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                                points.Add(this.GetCrossPoint3D(vector2, this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                            }
                            else
                            {
                                points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                                points.Add(this.GetTopOutlinePoint3D(vector1, vector2, this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                            }
                        }

                        // After a crossing, the vertex order is: previous pair, C, C+X, C-X, then
                        // this point's vertices. By index, the previous pair is joined to C and
                        // C+X, and this point's first pair to C and C-X. firstAttributeIndex then
                        // grows by 3, plus 1 for a bevel, to keep the previous-pair rule for the
                        // next point.
                        if (crossedLinePoint)
                        {
                            crossedLinePoint = false;
                            if (inAngle)
                            {
                                inAngle = false;
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2), trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2) - 1, firstAttributeIndex + (p * 2) - 2, trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 4, firstAttributeIndex + (p * 2), trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 3, firstAttributeIndex + (p * 2) + 4, trianges);
                                firstAttributeIndex += 3;
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 1, trianges);
                                firstAttributeIndex++;
                            }
                            else
                            {
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) + 1, trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2) - 1, trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 3, firstAttributeIndex + (p * 2) + 4, trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) + 2, firstAttributeIndex + (p * 2) + 3, firstAttributeIndex + (p * 2), trianges);
                                firstAttributeIndex += 3;
                            }
                        }
                        else
                        {
                            // Bevel without a crossing. The vertices are the offset along the
                            // incoming segment, the point, and the offset along the outgoing
                            // segment. With the previous pair at 0 and 1, the triangles are
                            // (1,0,2), (2,0,3) for the quad and (2,3,4) for the wedge. The extra
                            // vertex raises firstAttributeIndex by 1.
                            if (inAngle)
                            {
                                inAngle = false;
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2) - 1, firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2), trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) - 2, firstAttributeIndex + (p * 2) + 1, trianges);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) + 1, firstAttributeIndex + (p * 2) + 2, trianges);
                                firstAttributeIndex++;
                            }
                            else
                            {
                                // A plain quad between the previous pair and this point's pair.
                                this.CreateRectOfTriangles(firstAttributeIndex + (p * 2), trianges);
                            }
                        }

                        if (p == this.Points.Count - 1)
                        {
                            // A last point off the baseline gets a closing edge down to (X, 0).
                            // One triangle joins the line's last offset to the edge's top offset,
                            // four vertices are added for the edge, and after firstAttributeIndex
                            // += 4, CreateRectOfTriangles fills the edge quad.
                            if (this.Points[p].Y != 0)
                            {
                                Point2D lastPoint = new Point2D(this.Points[p].X, 0, 0);
                                this.CreateTriangleModel(firstAttributeIndex + (p * 2), firstAttributeIndex + (p * 2) + 3, firstAttributeIndex + (p * 2) + 1, trianges);
                                points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                                points.Add(this.GetCrossPoint3D(this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(lastPoint)), this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                                points.Add(this.TransformPoint2DTo3D(lastPoint));
                                points.Add(this.GetCrossPoint3D(this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(lastPoint)), this.TransformPoint2DTo3D(lastPoint), isLineNegative));
                                firstAttributeIndex += 4;
                                this.CreateRectOfTriangles(firstAttributeIndex + (p * 2), trianges);
                            }
                            else
                            {
                                points.Add(this.TransformPoint2DTo3D(this.Points[p]));
                                points.Add(this.GetCrossPoint3D(this.GetVector(this.TransformPoint2DTo3D(this.Points[p]), this.TransformPoint2DTo3D(this.Points[p - 1])), this.TransformPoint2DTo3D(this.Points[p]), isLineNegative));
                            }
                        }
                    }
                }
            }
            mesh.Positions = points;
            mesh.TriangleIndices = trianges;
            return mesh;
        }

        /// <summary>
        /// Builds a closed box: a Width by Width square centred on FirstPointX and FirstPointZ at
        /// FirstPointY, raised by Height times Factor. It also writes the inherited centralPoint
        /// fields with the box's lowest corner. Vertices 0 to 3 are the bottom corners and 4 to 7
        /// the matching top ones; twelve triangles cover four sides, top and bottom. A zero Height,
        /// Width or Factor gives an empty mesh.
        /// </summary>
        private MeshGeometry3D GetGeometryRect()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            if (this.Height != 0 && this.Width != 0 && this.Factor != 0)
            {
                this.centralPointX = this.FirstPointX - (this.Width / 2);
                this.centralPointY = this.FirstPointY;
                this.centralPointZ = this.FirstPointZ - (this.Width / 2);
                Point3D p0 = new Point3D(this.centralPointX, this.centralPointY, this.centralPointZ);
                Point3D p1 = new Point3D(this.centralPointX + this.Width, this.centralPointY, this.centralPointZ);
                Point3D p2 = new Point3D(this.centralPointX + this.Width, this.centralPointY, this.centralPointZ + this.Width);
                Point3D p3 = new Point3D(this.centralPointX, this.centralPointY, this.centralPointZ + this.Width);
                Point3D p4 = new Point3D(this.centralPointX, this.centralPointY + (this.Height * this.Factor), this.centralPointZ);
                Point3D p5 = new Point3D(this.centralPointX + this.Width, this.centralPointY + (this.Height * this.Factor), this.centralPointZ);
                Point3D p6 = new Point3D(this.centralPointX + this.Width, this.centralPointY + (this.Height * this.Factor), this.centralPointZ + this.Width);
                Point3D p7 = new Point3D(this.centralPointX, this.centralPointY + (this.Height * this.Factor), this.centralPointZ + this.Width);
                mesh.Positions.Add(p0);
                mesh.Positions.Add(p1);
                mesh.Positions.Add(p2);
                mesh.Positions.Add(p3);
                mesh.Positions.Add(p4);
                mesh.Positions.Add(p5);
                mesh.Positions.Add(p6);
                mesh.Positions.Add(p7);
                Int32Collection triangleIndices = new Int32Collection();
                this.CreateTriangleModel(3, 2, 6, triangleIndices);
                this.CreateTriangleModel(3, 6, 7, triangleIndices);
                this.CreateTriangleModel(2, 1, 5, triangleIndices);
                this.CreateTriangleModel(2, 5, 6, triangleIndices);
                this.CreateTriangleModel(1, 0, 4, triangleIndices);
                this.CreateTriangleModel(1, 4, 5, triangleIndices);
                this.CreateTriangleModel(0, 3, 7, triangleIndices);
                this.CreateTriangleModel(0, 7, 4, triangleIndices);
                this.CreateTriangleModel(7, 6, 5, triangleIndices);
                this.CreateTriangleModel(7, 5, 4, triangleIndices);
                this.CreateTriangleModel(2, 3, 0, triangleIndices);
                this.CreateTriangleModel(2, 0, 1, triangleIndices);
                mesh.TriangleIndices = triangleIndices;
            }
            return mesh;
        }

        /// <summary>
        /// Builds a border frame of width Scope around the box's top face and its four side faces,
        /// pushed outward from the surfaces by outLineScale. Vertices 0 to 3 are outer top corners
        /// and 4 to 7 inner top corners. Each side face then adds its inner corners, and the two Z
        /// faces also add their outer bottom corners. The side frames come in order Z+, Z-, X+, X-,
        /// at eight triangles per frame, forty in all. The bottom face gets no frame.
        /// </summary>
        private MeshGeometry3D GetRectOutLine()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            Point3DCollection points = new Point3DCollection();
            Int32Collection triangleIndices = new Int32Collection();
            // Scope is set whether or not the frame is built.
            this.Scope = this.Width / 20;
            if (this.Outline && (this.Factor != 0) && (this.Width != 0) && (this.Height != 0))
            {
                double outLineScale = OutLineShape.minDoubleVal * Scope;
                Point3D centralPoint = new Point3D(this.FirstPointX - this.Width / 2, this.FirstPointY, this.FirstPointZ - this.Width / 2);
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Height * this.Factor + outLineScale, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Height * this.Factor + outLineScale, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z + Width - Scope));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z + Width - Scope));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + outLineScale + Height * this.Factor, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + Scope, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + Scope, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + outLineScale + Width));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + Scope, centralPoint.Y + Scope, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + Scope, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + Width - Scope, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z - outLineScale));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + Width - Scope));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + Scope, centralPoint.Z + Width - Scope));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + Scope, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X + outLineScale + Width, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Scope, centralPoint.Z + Scope));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Scope, centralPoint.Z + Width - Scope));
                points.Add(new Point3D(centralPoint.X - outLineScale, centralPoint.Y + Height * this.Factor - Scope, centralPoint.Z + Width - Scope));
                this.CreateTriangleModel(0, 1, 4, triangleIndices);
                this.CreateTriangleModel(4, 1, 5, triangleIndices);
                this.CreateTriangleModel(1, 2, 6, triangleIndices);
                this.CreateTriangleModel(1, 6, 5, triangleIndices);
                this.CreateTriangleModel(2, 3, 6, triangleIndices);
                this.CreateTriangleModel(6, 3, 7, triangleIndices);
                this.CreateTriangleModel(3, 0, 4, triangleIndices);
                this.CreateTriangleModel(3, 4, 7, triangleIndices);
                this.CreateTriangleModel(1, 11, 10, triangleIndices);
                this.CreateTriangleModel(1, 8, 11, triangleIndices);
                this.CreateTriangleModel(8, 9, 11, triangleIndices);
                this.CreateTriangleModel(11, 9, 12, triangleIndices);
                this.CreateTriangleModel(13, 12, 9, triangleIndices);
                this.CreateTriangleModel(13, 9, 2, triangleIndices);
                this.CreateTriangleModel(2, 1, 13, triangleIndices);
                this.CreateTriangleModel(1, 10, 13, triangleIndices);
                this.CreateTriangleModel(3, 14, 18, triangleIndices);
                this.CreateTriangleModel(3, 18, 19, triangleIndices);
                this.CreateTriangleModel(18, 14, 15, triangleIndices);
                this.CreateTriangleModel(18, 15, 17, triangleIndices);
                this.CreateTriangleModel(17, 15, 16, triangleIndices);
                this.CreateTriangleModel(16, 15, 0, triangleIndices);
                this.CreateTriangleModel(0, 3, 16, triangleIndices);
                this.CreateTriangleModel(3, 19, 16, triangleIndices);
                this.CreateTriangleModel(2, 9, 21, triangleIndices);
                this.CreateTriangleModel(2, 21, 20, triangleIndices);
                this.CreateTriangleModel(9, 14, 21, triangleIndices);
                this.CreateTriangleModel(21, 14, 22, triangleIndices);
                this.CreateTriangleModel(23, 22, 14, triangleIndices);
                this.CreateTriangleModel(23, 14, 3, triangleIndices);
                this.CreateTriangleModel(3, 2, 23, triangleIndices);
                this.CreateTriangleModel(2, 20, 23, triangleIndices);
                this.CreateTriangleModel(0, 15, 25, triangleIndices);
                this.CreateTriangleModel(0, 25, 24, triangleIndices);
                this.CreateTriangleModel(25, 15, 8, triangleIndices);
                this.CreateTriangleModel(25, 8, 26, triangleIndices);
                this.CreateTriangleModel(27, 26, 8, triangleIndices);
                this.CreateTriangleModel(27, 8, 1, triangleIndices);
                this.CreateTriangleModel(1, 0, 27, triangleIndices);
                this.CreateTriangleModel(0, 24, 27, triangleIndices);
                mesh.Positions = points;
                mesh.TriangleIndices = triangleIndices;
            }
            return mesh;
        }

        /// <summary>
        /// Adds the starting closing edge, from the baseline point at MinPoint.X up to the first
        /// data point. It contributes four vertices in order: foot, foot offset, point, point
        /// offset. Both offsets are perpendicular to that edge on the outline side.
        /// </summary>
        private void SetPointsForInitialLine(Point2D nextPoint, Point3DCollection points, bool isNegative)
        {
            Point2D firstPoint = new Point2D(this.MinPoint.X, 0, 0);
            Point3D firstP3D = this.TransformPoint2DTo3D(firstPoint);
            Point3D secondP3D = this.TransformPoint2DTo3D(nextPoint);
            Vector3D vector = this.GetVector(firstP3D, secondP3D);
            points.Add(firstP3D);
            points.Add(this.GetCrossPoint3D(vector, firstP3D, isNegative));
            points.Add(secondP3D);
            points.Add(this.GetCrossPoint3D(vector, secondP3D, isNegative));
        }

        /// <summary>
        /// Adds the zero crossing of the segment and two copies shifted Scope/sin(θ) along X each
        /// way, where θ is the segment's angle to the X axis. That horizontal shift puts each copy
        /// Scope from the segment, measured perpendicular to it; for example, θ 30° and Scope 1
        /// give a shift of 2. extrapoint is a struct copy, so moving it leaves the stored crossing
        /// vertex unchanged.
        /// </summary>
        private void SetZeroYPoint(Point2D p1, Point2D p2, Point3DCollection points)
        {
            Point2D zeroYPoint = new Point2D();
            Point3D extrapoint;
            zeroYPoint.X = this.GetXLine(p2, p1);
            zeroYPoint.Y = 0;
            points.Add(this.TransformPoint2DTo3D(zeroYPoint));
            zeroYPoint.X = zeroYPoint.X + (this.Scope / Math.Sin(this.GetAngleXAxis(p2, p1)));
            extrapoint = points[points.Count - 1];
            extrapoint.X += this.Scope / Math.Sin(this.GetAngleXAxis(p2, p1));
            points.Add(extrapoint);
            extrapoint.X -= 2 * this.Scope / Math.Sin(this.GetAngleXAxis(p2, p1));
            points.Add(extrapoint);
        }

        /// <summary>
        /// Splits the quad whose previous pair is zeroNum-2, zeroNum-1 and whose current pair is
        /// zeroNum, zeroNum+1 into two triangles.
        /// </summary>
        private void CreateRectOfTriangles(int zeroNum, Int32Collection triangles)
        {
            this.CreateTriangleModel(zeroNum + 1, zeroNum - 2, zeroNum, triangles);
            this.CreateTriangleModel(zeroNum + 1, zeroNum - 1, zeroNum - 2, triangles);
        }

        /// <summary>
        /// X maps 0..MaxPoint.X onto the plate's Width centred on FirstPointX. Y is FirstPointY
        /// plus the normalised Y times MaxShapeHeight and Factor, and Z stays at FirstPointZ.
        /// Example: FirstPointX 0, Width 10, MaxPoint.X 100 and X 25 give X -2.5. A normalised Y of
        /// 0.5 with MaxShapeHeight 4 and Factor 1 adds 2.
        /// </summary>
        private Point3D TransformPoint2DTo3D(Point2D point)
        {
            return new Point3D()
            {
                X = this.FirstPointX - (this.Width / 2) + ((point.X / this.MaxPoint.X) * this.Width),
                Y = this.FirstPointY + (this.getPointScale(point) * this.MaxShapeHeight * this.Factor),
                Z = this.FirstPointZ,
            };
        }

        /// <summary>
        /// The X where the line through p1 and p2 meets Y = 0. Example: (0,2) and (4,-2) give
        /// -2·4/-4 + 0 = 2. The Y values must differ; the callers only pass segments that change
        /// sign.
        /// </summary>
        private double GetXLine(Point2D p1, Point2D p2)
        {
            return ((-p1.Y * (p2.X - p1.X)) / (p2.Y - p1.Y)) + p1.X;
        }

        /// <summary>
        /// Angle in radians from 0 to π/2 between the segment and the X axis. A vertical segment
        /// divides by zero, and Atan of infinity gives π/2.
        /// </summary>
        private double GetAngleXAxis(Point2D p1, Point2D p2)
        {
            return Math.Atan(Math.Abs(p1.Y - p2.Y) / Math.Abs(p2.X - p1.X));
        }

        private Vector3D GetVector(Point3D p1, Point3D p2)
        {
            return p2 - p1;
        }

        /// <summary>
        /// Mitre point for an inner corner. The bisector is turned to point up and normalised, then
        /// stretched to Scope / sin(half the corner angle), which keeps the point Scope from both
        /// segments. It is flipped down for a negative stretch. AngleBetween returns degrees, hence
        /// the radian conversion. Example: a right-angle corner with Scope 1 puts the point about
        /// 1.414 away.
        /// </summary>
        private Point3D GetTopOutlinePoint3D(Vector3D vector1, Vector3D vector2, Point3D point, bool isNegative)
        {
            double angle = Vector3D.AngleBetween(vector1, vector2) / 2;
            Vector3D resultVector = this.GetBisector(vector1, vector2);
            if (Vector3D.AngleBetween(resultVector, new Vector3D(0, 1, 0)).CompareTo(90) > 0)
            {
                resultVector.Negate();
            }
            resultVector.Normalize();
            resultVector = Vector3D.Multiply(resultVector, this.Scope / Math.Sin((angle / 180) * Math.PI));
            if (isNegative)
            {
                resultVector.Negate();
                return Vector3D.Add(resultVector, point);
            }
            else
            {
                return Vector3D.Add(resultVector, point);
            }
        }

        /// <summary>
        /// Rotates vector1 towards vector2 by half the angle between them, about their cross
        /// product. Collinear vectors have a zero cross product, so the rotation falls back to the
        /// Z axis with minus half the angle. Opposite vectors therefore turn 90°, giving a
        /// perpendicular, and equal directions stay unchanged. The result keeps vector1's length.
        /// </summary>
        private Vector3D GetBisector(Vector3D vector1, Vector3D vector2)
        {
            this.rotate.Axis = Vector3D.CrossProduct(vector1, vector2);
            double angle;
            if (this.rotate.Axis.X == 0 && this.rotate.Axis.Y == 0 && this.rotate.Axis.Z == 0)
            {
                this.rotate.Axis = new Vector3D(0, 0, 1);
                angle = -Vector3D.AngleBetween(vector1, vector2) / 2;
            }
            else
            {
                angle = Vector3D.AngleBetween(vector1, vector2) / 2;
            }
            this.rotate.Angle = angle;
            return vector1 * this.xform.Value;
        }

        private Point3D GetPoint3DRotated(Vector3D vector, Point3D point, double angle)
        {
            this.rotate.Axis = Vector3D.CrossProduct(vector, new Vector3D(1, 0, 0));
            this.rotate.Angle = angle;
            Vector3D resultVector = vector * this.xform.Value;
            resultVector.Normalize();
            resultVector = Vector3D.Multiply(resultVector, this.Scope);
            return Vector3D.Add(resultVector, point);
        }

        /// <summary>
        /// Returns a point Scope away from point, perpendicular to vector within the XY plane and
        /// on the outline side. An in-plane vector crossed with +X lies along Z, and a -90° turn
        /// about that axis gives the perpendicular. A horizontal vector has a zero cross product,
        /// so (0, vector.X, 0) is used directly. The perpendicular is forced upward first, then
        /// flipped down when isNegative is set.
        /// </summary>
        private Point3D GetCrossPoint3D(Vector3D vector, Point3D point, bool isNegative)
        {
            Vector3D resultVector;
            this.rotate.Axis = Vector3D.CrossProduct(vector, new Vector3D(1, 0, 0));
            if (this.rotate.Axis.X == 0 && this.rotate.Axis.Y == 0 && this.rotate.Axis.Z == 0)
            {
                resultVector = new Vector3D(0, vector.X, 0);
            }
            else
            {
                this.rotate.Angle = -90;
                resultVector = vector * this.xform.Value;
            }
            if (Vector3D.AngleBetween(resultVector, new Vector3D(0, 1, 0)) > 90)
            {
                resultVector.Negate();
            }
            resultVector.Normalize();
            resultVector = Vector3D.Multiply(resultVector, this.Scope);
            if (isNegative)
            {
                resultVector.Negate();
                return Vector3D.Add(resultVector, point);
            }
            else
            {
                return Vector3D.Add(resultVector, point);
            }
        }

        /// <summary>
        /// Index order sets which side WPF treats as the front face. Every model here also sets
        /// BackMaterial, so both sides render either way.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Zero counts as non-negative, matching the starting rule in GetGeometryXYPlate.
        /// </summary>
        private bool checkIsNegative(double value)
        {
            if (value >= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a marker image for a crossed, flagged, highlighted or selected point. It adds the
        /// image to attributesModel as a small textured Rectangle3D beside the point; a point with
        /// none of these states adds nothing. The drawing is centred on centerPoint, which uses
        /// integer division, so a SelectedPointSize of 5 gives (2, 2).
        /// </summary>
        private void SetAttribute(Point2D point)
        {
            DrawingGroup drawings = new DrawingGroup();
            GeometryGroup crosessAndCircles = new GeometryGroup();
            GeometryGroup selectedAndHighlighted = new GeometryGroup();
            GeometryDrawing hsDrawing = new GeometryDrawing();
            GeometryDrawing crossDrawing = new GeometryDrawing();
            Image flagImage = new Image();
            bool isOk = false;
            System.Windows.Point centerPoint = new System.Windows.Point(this.SelectedPointSize / 2, this.SelectedPointSize / 2);
            // Two diagonals with half-length SelectedPointSize form the cross, stroked red later.
            if (point.IsCrossed)
            {
                isOk = true;
                crosessAndCircles.Children.Add(new LineGeometry(new System.Windows.Point(centerPoint.X - this.SelectedPointSize, centerPoint.Y - this.SelectedPointSize), new System.Windows.Point(centerPoint.X + this.SelectedPointSize, centerPoint.Y + this.SelectedPointSize)));
                crosessAndCircles.Children.Add(new LineGeometry(new System.Windows.Point(centerPoint.X - this.SelectedPointSize, centerPoint.Y + this.SelectedPointSize), new System.Windows.Point(centerPoint.X + this.SelectedPointSize, centerPoint.Y - this.SelectedPointSize)));
            }
            if (point.IsFlagged)
            {
                isOk = true;
                flagImage.Source = this.flagbitmap;
                drawings.Children.Add(new ImageDrawing(flagImage.Source, new Rect(new System.Windows.Point(centerPoint.X - this.SelectedPointSize, centerPoint.Y - this.SelectedPointSize), new System.Windows.Size(this.SelectedPointSize, this.SelectedPointSize))));
            }
            // Highlighted and selected shapes share hsDrawing's single brush and pen. A point that
            // is both draws its ellipse and its square in SelectedColour, which is assigned last.
            if (point.IsHighlighted)
            {
                isOk = true;
                hsDrawing.Brush = new SolidColorBrush(this.HighlightedColour);
                hsDrawing.Pen = new Pen(new SolidColorBrush(this.HighlightedColour), 1.0);
                selectedAndHighlighted.Children.Add(new EllipseGeometry(centerPoint, this.SelectedPointSize, this.SelectedPointSize));
            }
            if (point.IsSelected)
            {
                isOk = true;
                hsDrawing.Brush = new SolidColorBrush(this.SelectedColour);
                hsDrawing.Pen = new Pen(new SolidColorBrush(this.SelectedColour), 1.0);
                selectedAndHighlighted.Children.Add(new RectangleGeometry(new Rect(new System.Windows.Point(centerPoint.X - (this.SelectedPointSize / 2), centerPoint.Y - this.SelectedPointSize), new System.Windows.Size(this.SelectedPointSize, this.SelectedPointSize))));
            }
            // The drawing order puts the flag under the coloured shapes, with the cross on top.
            if (isOk)
            {
                Image image = new Image();
                crossDrawing.Pen = new Pen(Brushes.Red, 0.5);
                hsDrawing.Geometry = selectedAndHighlighted;
                crossDrawing.Geometry = crosessAndCircles;
                drawings.Children.Add(hsDrawing);
                drawings.Children.Add(crossDrawing);
                image.Source = new DrawingImage(drawings);
                Rectangle3D rect = new Rectangle3D();
                Point3D attributePoint = this.TransformPoint2DTo3D(point);
                rect.FirstPointX = attributePoint.X;
                // The marker goes beyond the point on the side away from the baseline. When the
                // outline is shown, it moves a further Scope so it clears the ribbon.
                if (point.Y >= 0)
                {
                    rect.FirstPointY = attributePoint.Y + rect.Height;
                }
                else
                {
                    rect.FirstPointY = attributePoint.Y - rect.Height;
                }
                if (this.Outline)
                {
                    if (point.Y >= 0)
                    {
                        rect.FirstPointY += this.Scope;
                    }
                    else
                    {
                        rect.FirstPointY -= this.Scope;
                    }
                }
                // A small Z offset keeps the marker out of the plate's own plane, so the two
                // surfaces do not compete in the depth buffer.
                rect.FirstPointZ = attributePoint.Z + 0.01;
                rect.VisualBackground = image;
                // Marker width and height are half the value from
                // GetMinXDistanceBetweenAttributes.
                double scale = this.GetMinXDistanceBetweenAttributes() / 2;
                rect.Width = scale;
                rect.Height = scale;
                rect.Opacity = this.Opacity;
                this.attributesModel.Children.Add(rect.Content);
            }
        }

        /// <summary>
        /// Copies the 16×16 embedded resource into a Bgra32 WriteableBitmap. Each pixel is packed
        /// A, R, G, B from the high byte down, which in little-endian memory is the B, G, R, A
        /// order Bgra32 reads. Index j·16 + i holds column i of row j, and the stride is 16 pixels
        /// × 4 bytes = 64. The resource must be at least 16×16, or GetPixel throws.
        /// </summary>
        private void GetFlag()
        {
            System.Drawing.Bitmap bitmap;
            bitmap = PlateResources.signal_flag_red_16;
            this.flagbitmap = new WriteableBitmap(16, 16, 96, 96, PixelFormats.Bgra32, null);
            uint[] imageArray = new uint[256];
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    uint pixel = 0;
                    pixel += bitmap.GetPixel(i, j).A;
                    pixel <<= 8;
                    pixel += bitmap.GetPixel(i, j).R;
                    pixel <<= 8;
                    pixel += bitmap.GetPixel(i, j).G;
                    pixel <<= 8;
                    pixel += bitmap.GetPixel(i, j).B;
                    imageArray[(j * 16) + i] = pixel;
                }
            }
            this.flagbitmap.WritePixels(new Int32Rect(0, 0, 16, 16), imageArray, 16 * ((this.flagbitmap.Format.BitsPerPixel + 7) / 8), 0);
        }

        /// <summary>
        /// Finds the smallest X step between consecutive points, taken as later minus earlier, so
        /// only rising X yields a positive size. A step above Width/20 is capped to Width/20;
        /// otherwise it is converted with the X scale of TransformPoint2DTo3D. Example: X 0, 2, 10
        /// with Width 100 and MaxPoint.X 50 gives 2/50·100 = 4. With fewer than two points, minVal
        /// stays at double.MaxValue, so a finite Width returns the cap.
        /// </summary>
        private double GetMinXDistanceBetweenAttributes()
        {
            double minVal = double.MaxValue;
            for (int p = 1; p < this.Points.Count; p++)
            {
                if (minVal > (this.Points[p].X - this.Points[p - 1].X))
                {
                    minVal = this.Points[p].X - this.Points[p - 1].X;
                }
            }
            if (minVal > (this.Width / 20))
            {
                return this.Width / 20;
            }
            else if (this.Points.Count > 1)
            {
                return (minVal / this.MaxPoint.X) * this.Width;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// In profile mode this builds a rotation by RotateX about the X axis, centred at
        /// (FirstPointY, FirstPointZ), then one by RotateY about the Y axis, centred at
        /// (FirstPointX, FirstPointZ). The local rotateY holds the X-axis rotation and rotateX the
        /// Y-axis one. In PointMode the same group is built with both angles 0, so the box stays
        /// unrotated.
        /// </summary>
        protected override void RotateRect()
        {
            if (!this.PointMode)
            {
                this.Transform = null;
                Transform3DGroup transformGroup = new Transform3DGroup();
                RotateTransform3D motionZ = new RotateTransform3D();
                RotateTransform3D motionY = new RotateTransform3D();
                AxisAngleRotation3D rotateX = new AxisAngleRotation3D();
                AxisAngleRotation3D rotateY = new AxisAngleRotation3D();
                rotateY.Angle = this.RotateX;
                rotateX.Angle = this.RotateY;
                rotateY.Axis = new Vector3D(1, 0, 0);
                rotateX.Axis = new Vector3D(0, 1, 0);
                motionZ.CenterY = this.FirstPointY;
                motionZ.CenterZ = this.FirstPointZ;
                motionY.CenterX = this.FirstPointX;
                motionY.CenterZ = this.FirstPointZ;
                motionZ.Rotation = rotateY;
                motionY.Rotation = rotateX;
                transformGroup.Children.Add(motionZ);
                transformGroup.Children.Add(motionY);
                this.Transform = transformGroup;
            }
            else
            {
                this.Transform = null;
                Transform3DGroup transformGroup = new Transform3DGroup();
                RotateTransform3D motionZ = new RotateTransform3D();
                RotateTransform3D motionY = new RotateTransform3D();
                AxisAngleRotation3D rotateX = new AxisAngleRotation3D();
                AxisAngleRotation3D rotateY = new AxisAngleRotation3D();
                rotateY.Angle = 0;
                rotateX.Angle = 0;
                rotateY.Axis = new Vector3D(1, 0, 0);
                rotateX.Axis = new Vector3D(0, 1, 0);
                motionZ.CenterY = this.FirstPointY;
                motionZ.CenterZ = this.FirstPointZ;
                motionY.CenterX = this.FirstPointX;
                motionY.CenterZ = this.FirstPointZ;
                motionZ.Rotation = rotateY;
                motionY.Rotation = rotateX;
                transformGroup.Children.Add(motionZ);
                transformGroup.Children.Add(motionY);
                this.Transform = transformGroup;
            }
        }

        /// <summary>
        /// Returns how much of the plate's vertical range the data spans. The base term is
        /// MaxPoint.Y over the larger plate bound, or 0 if MaxPoint.Y is negative. When MinPoint.Y
        /// is negative, |MinPoint.Y| over that bound is added. Example: bounds 100 and -50 with
        /// data 80 and -20 give 0.8 + 0.2 = 1.0.
        /// </summary>
        internal double GetScale()
        {
            double scale;
            if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(this.MinPlatePoint.Y))
            {
                if (this.MaxPoint.Y >= 0)
                {
                    scale = this.MaxPoint.Y / this.MaxPlatePoint.Y;
                }
                else
                {
                    scale = 0;
                }
            }
            else
            {
                if (this.MaxPoint.Y >= 0)
                {
                    scale = this.MaxPoint.Y / Math.Abs(this.MinPlatePoint.Y);
                }
                else
                {
                    scale = 0;
                }
            }
            if (this.MinPoint.Y < 0)
            {
                if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(this.MinPlatePoint.Y))
                {
                    scale += Math.Abs(this.MinPoint.Y / this.MaxPlatePoint.Y);
                }
                else
                {
                    scale += Math.Abs(this.MinPoint.Y / this.MinPlatePoint.Y);
                }
            }
            else
            {
                // When MinPoint.Y is not negative, Height becomes MaxShapeHeight times the Scale
                // property, not the local scale. The Height setter then rebuilds the whole model.
                this.Height = this.MaxShapeHeight * Scale;
            }
            return scale;
        }

        /// <summary>
        /// Divides Y by MaxPlatePoint.Y when its magnitude exceeds |MinPlatePoint.Y|, and by
        /// |MinPlatePoint.Y| otherwise, including ties. Example: bounds 50 and -80 with Y 40 give
        /// 40/80 = 0.5. A Y of 0 gives 0, which places the point on the baseline.
        /// </summary>
        private double getPointScale(Point2D point)
        {
            double scale;
            if (Math.Abs(this.MaxPlatePoint.Y) > Math.Abs(this.MinPlatePoint.Y))
            {
                scale = point.Y / this.MaxPlatePoint.Y;
            }
            else
            {
                scale = point.Y / Math.Abs(this.MinPlatePoint.Y);
            }
            return scale;
        }

        #endregion
    }
}
