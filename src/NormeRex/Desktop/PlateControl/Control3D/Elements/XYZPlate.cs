/*
 * Renders plate data as a 3D bar chart in WPF. Each entry of Points becomes a GeometryModel3D
 * holding a box in pointsModel, with an empty mesh when its height works out to zero. The box is
 * coloured by a height-banded gradient, a flat surface colour, or black when the point is flagged,
 * and an optional black frame for each point goes into outlinesmodel; both groups sit under
 * commonModel, which is the Content. Dependency property changes go through static callbacks that
 * rebuild all or part of the scene, and EverythingChanged, OpacityChanged and FactorChanged do
 * nothing while IsRendering is false. The material, opacity and mesh passes pair GeometryPoints[i]
 * and outlinesmodel.Children[i] with Points[i], so the geometry pass must run before them whenever
 * Points changes. In grid mode a bar's cell comes from the point's X and Y indices and its height
 * from Z; in PointMode one bar centred on (X, Z) shows the chosen component of the point whose Num
 * equals PointNum.
 */
#region
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using NormeRex.Desktop.PlateControl.Enumerations;
using PlatePoint3D = NormeRex.Desktop.PlateControl.Points.Point3D;

#endregion

namespace NormeRex.Desktop.PlateControl.Control3D.Elements
{
    /// <summary>
    /// A Visual3D class to draw bar chart in 3 dimensional space.
    /// </summary>
    internal sealed class XYZPlate : Shape3D
    {
        /// <summary>
        /// Used to define the number of different colours required
        /// </summary>
        private readonly int numcolorsXYZ;
        /// <summary>
        /// Manges the graph colours based on the height of the bar
        /// </summary>
        private Color[] gradientColors;

        /// <summary>
        /// Manges all points
        /// </summary>
        private readonly Model3DGroup pointsModel = new Model3DGroup();

        /// <summary>
        /// Holds one outline model per entry of Points, in the same order, so GenerateOpacity can
        /// reach a bar's outline by the bar's index.
        /// </summary>
        private readonly Model3DGroup outlinesmodel = new Model3DGroup();
        /// <summary>
        /// Manges all content
        /// </summary>
        private readonly Model3DGroup commonModel = new Model3DGroup();

        /// <summary>
        /// Backing list for Points; its order sets the index shared by GeometryPoints and
        /// outlinesmodel.Children.
        /// </summary>
        private List<PlatePoint3D> points = new List<PlatePoint3D>();

        /// <summary>
        /// Builds the model tree that every change callback and generator pass reads: the colour
        /// table, GeometryPoints and the two child groups under commonModel.
        /// </summary>
        public XYZPlate()
        {
            // Nine height bands; SetGradientColors sizes its array from this field, so the field
            // has to be set before that call.
            numcolorsXYZ = 9;
            SetGradientColors();

            // Common group of models include an aggregate of points and interior
            GeometryPoints = new List<GeometryModel3D>();
            // Point of group, adding in models in to group point
            commonModel.Children.Add(pointsModel);
            commonModel.Children.Add(outlinesmodel);
            // Common group, adding in models to group contents
            Content = commonModel;
            // default color
            ColourInner = Colors.White;
        }

        #region Dependency Methods

        //Dependency Property for "X" with a default value of "0". Any change to this value will inturn call all the 
        // methods necessary to get the Tube's geometric form.
        public static readonly DependencyProperty xProperty =
            DependencyProperty.Register("X", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Scene X of the chart centre: getStartPoint3D lays the grid out around it, and in
        /// PointMode the single bar is centred on it.
        /// </summary>
        public double X
        {
            get { return (double)GetValue(xProperty); }
            set { SetValue(xProperty, value); }
        }

        //Dependency Property for "Y" with a default value of "0". Any change to this value will inturn call all the 
        // methods necessary to get the Tube's geometric form.
        public static readonly DependencyProperty yProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(0.0, EverythingChanged));

        public double Y
        {
            get { return (double)GetValue(yProperty); }
            set { SetValue(yProperty, value); }
        }

        //Dependency Property for "Z" with a default value of "0". Any change to this value will inturn call all the 
        // methods necessary to get the Tube's geometric form.
        public static readonly DependencyProperty zProperty =
            DependencyProperty.Register("Z", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Scene Z of the chart centre; plate Y indices are laid out along scene Z around this
        /// value.
        /// </summary>
        public double Z
        {
            get { return (double)GetValue(zProperty); }
            set { SetValue(zProperty, value); }
        }

        public static readonly DependencyProperty pointModeProperty =
            DependencyProperty.Register("PointMode", typeof(bool), typeof(XYZPlate),
                new PropertyMetadata(false, EverythingChanged));

        /// <summary>
        /// False gives the grid chart, where each point gets its own cell Size / XYZMaxX wide. True
        /// puts every point on one Size-wide footprint, and only the point whose Num equals
        /// PointNum gets a non-zero height.
        /// </summary>
        public bool PointMode
        {
            get { return (bool)GetValue(pointModeProperty); }
            set { SetValue(pointModeProperty, value); }
        }

        public static readonly DependencyProperty pointNumProperty =
            DependencyProperty.Register("PointNum", typeof(uint), typeof(XYZPlate),
                new PropertyMetadata((uint)1, EverythingChanged));

        /// <summary>
        /// In PointMode, picks the point that is drawn; getScale compares it with each point's Num.
        /// </summary>
        public uint PointNum
        {
            get { return (uint)GetValue(pointNumProperty); }
            set { SetValue(pointNumProperty, value); }
        }

        public static readonly DependencyProperty pointDataProperty =
            DependencyProperty.Register("PointData", typeof(PointDataType), typeof(XYZPlate),
                new PropertyMetadata(PointDataType.X, EverythingChanged));

        /// <summary>
        /// In PointMode, picks which component (X, Y or Z) of the chosen point sets the bar height
        /// and, with RelativeCharts, the gradient's reference maximum.
        /// </summary>
        public PointDataType PointData
        {
            get { return (PointDataType)GetValue(pointDataProperty); }
            set { SetValue(pointDataProperty, value); }
        }

        public static readonly DependencyProperty relativeChartsProperty =
            DependencyProperty.Register("RelativeCharts", typeof(bool), typeof(XYZPlate),
                new PropertyMetadata(false, EverythingChanged));


        /// <summary>
        /// When true, GetGradientColor scales colour bands against MaxValuePlate, so shorter bars
        /// reach fewer bands. When false, each bar is scaled against its own value, which in grid
        /// mode makes every bar span all bands.
        /// </summary>
        public bool RelativeCharts
        {
            get { return (bool)GetValue(relativeChartsProperty); }
            set { SetValue(relativeChartsProperty, value); }
        }

        public static readonly DependencyProperty opacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(0.99999, OpacityChanged));

        /// <summary>
        /// Applied to every bar and outline brush; a change only updates existing brushes through
        /// GenerateOpacity and does not rebuild geometry.
        /// </summary>
        public double Opacity
        {
            get { return (double)GetValue(opacityProperty); }
            set { SetValue(opacityProperty, value); }
        }

        public static readonly DependencyProperty maxValuePlateProperty =
            DependencyProperty.Register("MaxValuePlate", typeof(PlatePoint3D),
                typeof(XYZPlate), new PropertyMetadata(new PlatePoint3D(double.MinValue, double.MinValue, double.MinValue, 1), EverythingChanged));

        /// <summary>
        /// Divisor for bar heights in getScale and, with RelativeCharts, the gradient reference; a
        /// point whose value equals this maximum reaches MaxShapeHeight times Factor.
        /// </summary>
        public PlatePoint3D MaxValuePlate
        {
            get { return (PlatePoint3D)GetValue(maxValuePlateProperty); }
            set { SetValue(maxValuePlateProperty, value); }
        }

        public static readonly DependencyProperty maxShapeHeightProperty =
            DependencyProperty.Register("MaxShapeHeight", typeof(double),
                typeof(XYZPlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Scene height of a bar whose value equals the maximum, before Factor; GetGradientColor
        /// also splits it into numcolorsXYZ equal colour bands.
        /// </summary>
        public double MaxShapeHeight
        {
            get { return (double)GetValue(maxShapeHeightProperty); }
            set { SetValue(maxShapeHeightProperty, value); }
        }

        public static readonly DependencyProperty sizeProperty =
            DependencyProperty.Register("Size", typeof(double),
                typeof(XYZPlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// In grid mode the total width of the grid along scene X and Z; in PointMode the width of
        /// the single bar. It also sets the outline inset as Size / 100.
        /// </summary>
        public double Size
        {
            get { return (double)GetValue(sizeProperty); }
            set { SetValue(sizeProperty, value); }
        }

        /// <summary>
        /// Registered with MaterialChanged, so assigning it rebuilds all bar materials.
        /// </summary>
        public LinearGradientBrush LinearGradient
        {
            get { return (LinearGradientBrush)GetValue(linearGradient); }
            set { SetValue(linearGradient, value); }
        }

        public static readonly DependencyProperty linearGradient =
            DependencyProperty.Register("LinearGradient", typeof(LinearGradientBrush), typeof(XYZPlate),
                new PropertyMetadata(new LinearGradientBrush(Colors.Black, Colors.White, 0.0), MaterialChanged));

        public static readonly DependencyProperty OutLineProperty =
            DependencyProperty.Register("OutLine", typeof(bool), typeof(XYZPlate),
                new PropertyMetadata(true, OutLineChanged));

        /// <summary>
        /// When false, GenerateOutLineOnePoint still makes one model per point but leaves each mesh
        /// empty, so the outline list stays aligned with the bars.
        /// </summary>
        public bool OutLine
        {
            get { return (bool)GetValue(OutLineProperty); }
            set { SetValue(OutLineProperty, value); }
        }

        public static readonly DependencyProperty IsRenderingProperty =
            DependencyProperty.Register("IsRendering", typeof(bool), typeof(XYZPlate),
                new PropertyMetadata(true, EverythingChanged));

        /// <summary>
        /// Gate for the rebuild callbacks: while false, most property changes are stored but not
        /// drawn. This property itself uses EverythingChanged, so switching it back to true
        /// rebuilds everything once, which lets several properties change for the cost of one
        /// rebuild. Material and outline callbacks are not gated.
        /// </summary>
        public bool IsRendering
        {
            get { return (bool)GetValue(IsRenderingProperty); }
            set { SetValue(IsRenderingProperty, value); }
        }

        public static readonly DependencyProperty SurfaceColorProperty =
            DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(XYZPlate),
                new PropertyMetadata(Colors.Black, MaterialChanged));

        /// <summary>
        /// Solid colour for bars that are not flagged, used only in PointMode.
        /// </summary>
        public Color SurfaceColor
        {
            get { return (Color)GetValue(SurfaceColorProperty); }
            set { SetValue(SurfaceColorProperty, value); }
        }

        /// <summary>
        /// Number of grid columns. It is a plain property with no change callback, so a new value
        /// takes effect only at the next rebuild; in grid mode it divides Size, so zero yields
        /// infinite or NaN widths.
        /// </summary>
        public int XYZMaxX { get; set; }

        /// <summary>
        /// Number of grid rows along scene Z; like XYZMaxX, changing it triggers no rebuild by
        /// itself.
        /// </summary>
        public int XYZMaxY { get; set; }

        #endregion

        /// <summary>
        /// Bar models in the same order as Points; GenerateGeometryPoints fills it, and the mesh,
        /// material and opacity passes read it by index.
        /// </summary>
        internal List<GeometryModel3D> GeometryPoints { get; set; }

        internal List<PlatePoint3D> Points
        {
            get { return points; }
            set
            {
                // Assigning a new list rebuilds everything regardless of IsRendering; adding to or
                // editing the current list in place does not, since only this setter runs the
                // passes.
                points = value;
                GenerateGeometryPoints();
                // Runs after the geometry pass so that GenerateMaterial and GenerateOpacity walk
                // the models built for the new list.
                GenerateMaterial();
                GenerateOpacity();
                GenerateOutLine();
            }
        }

        /// <summary>
        /// Multiplies every bar and outline height; a change rebuilds only meshes and outlines,
        /// because colours are computed without Factor.
        /// </summary>
        public static readonly DependencyProperty FactorProperty =
            DependencyProperty.Register("Factor", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(1d, FactorChanged));

        internal double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        public Color ColourInner { get; set; }

        /// <summary>
        /// </summary>
        /// <param name="obj">Reference</param>
        /// <param name="args">Arguments regarding changes made</param>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Runs the four passes in dependency order: new models, then their materials, then
            // opacity on those materials, then outlines.
            var modelBar = (XYZPlate)obj;
            if (modelBar.IsRendering)
            {
                modelBar.GenerateGeometryPoints();
                modelBar.GenerateMaterial();
                modelBar.GenerateOpacity();
                modelBar.GenerateOutLine();
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="obj">Reference</param>
        /// <param name="args">Arguments regarding changes made</param>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Not gated by IsRendering: the materials of existing models are replaced at once, and
            // an empty GeometryPoints makes it a no-op.
            var modelBar = (XYZPlate)obj;
            modelBar.GenerateMaterial();
        }

        /// <summary>
        /// </summary>
        /// <param name="obj">Object for change method</param>
        /// <param name="args">Event for handling change</param>
        private static void OutLineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Rebuilds only the outline models; like MaterialChanged it runs even while
            // IsRendering is false.
            var modelBar = (XYZPlate)obj;
            modelBar.GenerateOutLine();
        }

        /// <summary>
        /// Opacity changed.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only brush opacity changes, so existing meshes and materials are kept.
            var modelBar = (XYZPlate)obj;
            if (modelBar.IsRendering)
            {
                modelBar.GenerateOpacity();
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="obj">Reference</param>
        /// <param name="args">Arguments regarding changes made</param>
        private static void FactorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var modelBar = (XYZPlate)obj;
            if (modelBar.IsRendering)
            {
                // Reuses the existing models and swaps only their meshes, which assumes
                // GeometryPoints still matches Points one to one.
                modelBar.generateMeshPoints();
                modelBar.GenerateOutLine();
            }
        }
        #region Update and Generator Methods

        /// <summary>
        /// Discards all bar models and builds one per point in Points order; both collections are
        /// cleared first so repeated calls do not pile up models.
        /// </summary>
        private void GenerateGeometryPoints()
        {
            GeometryPoints.Clear();

            pointsModel.Children.Clear();

            foreach (var point in Points)
            {
                GeometryPoints.Add(getGeometryPoint(point));
            }

            // The scene group gets the models only after all are built, in the same order as
            // GeometryPoints.
            foreach (var point in GeometryPoints)
            {
                pointsModel.Children.Add(point);
            }
        }

        /// <summary>
        /// Replaces each existing model's geometry in place and keeps its material; Points[i] is
        /// read for each index of GeometryPoints, so Points must be at least as long.
        /// </summary>
        private void generateMeshPoints()
        {
            for (var i = 0; i < GeometryPoints.Count; i++)
            {
                GeometryPoints[i].Geometry = getMeshPoint(Points[i]);
            }
        }

        /// <summary>
        /// Builds the same box mesh as getGeometryPoint but creates no model or material; used when
        /// only heights change.
        /// </summary>
        private MeshGeometry3D getMeshPoint(PlatePoint3D point3D)
        {
            var mesh = new MeshGeometry3D();

            double sizeShape;
            if (PointMode)
            {
                sizeShape = Size;

            }
            else
            {
                // Grid mode: one cell wide, and the footprint is square, using XYZMaxX for depth
                // as well. Example: Size 8 and XYZMaxX 4 give boxes 2 by 2.
                sizeShape = Size / XYZMaxX;
            }

            var startPoint = getStartPoint3D(point3D);

            // Height in scene units before Factor. Example: Z 5, MaxValuePlate.Z 10 and
            // MaxShapeHeight 2 give 1.
            var scale = getScale(point3D) * MaxShapeHeight;

            // A zero height leaves the mesh empty, which hides zero values and the points not
            // chosen in PointMode.
            if (scale != 0)
            {
                // Base
                var point0 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
                // Corners 0 to 3 form the base square at y = startPoint.Y, which is 0; corners 4
                // to 7 are the same square raised by scale * Factor.
                var point1 = new Point3D(startPoint.X + sizeShape, startPoint.Y, startPoint.Z);
                var point2 = new Point3D(startPoint.X + sizeShape, startPoint.Y, startPoint.Z + sizeShape);
                var point3 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z + sizeShape);
                // Up
                var point4 = new Point3D(startPoint.X, startPoint.Y + scale * Factor, startPoint.Z);
                var point5 = new Point3D(startPoint.X + sizeShape, startPoint.Y + scale * Factor, startPoint.Z);
                var point6 = new Point3D(startPoint.X + sizeShape, startPoint.Y + scale * Factor, startPoint.Z + sizeShape);
                var point7 = new Point3D(startPoint.X, startPoint.Y + scale * Factor, startPoint.Z + sizeShape);

                // Side 1.1
                var pointsCollectionV1 = new PointCollection();
                // Side 1.2
                var pointsCollectionV2 = new PointCollection();
                // Forward
                var pointsCollectionForward = new PointCollection();

                // V2 and V1 map the two triangles of each side quad onto the unit square, with
                // base vertices at v = 0 and top vertices at v = 1, so the vertical gradient brush
                // runs from the bar's foot to its top.
                pointsCollectionV1.Add(new Point(0, 0));
                pointsCollectionV1.Add(new Point(1, 1));
                pointsCollectionV1.Add(new Point(0, 1));

                pointsCollectionV2.Add(new Point(0, 0));
                pointsCollectionV2.Add(new Point(1, 0));
                pointsCollectionV2.Add(new Point(1, 1));

                // All three top vertices sample (1,1), so the top face shows the single colour at
                // the gradient's end.
                pointsCollectionForward.Add(new Point(1, 1));
                pointsCollectionForward.Add(new Point(1, 1));
                pointsCollectionForward.Add(new Point(1, 1));

                // Each side is two triangles wound so that the right-hand normal points out of the
                // box; the bar model has no BackMaterial, so faces are drawn only from outside.
                CreateTriangleModel(point3, point2, point6, mesh, pointsCollectionV2);
                CreateTriangleModel(point3, point6, point7, mesh, pointsCollectionV1);

                CreateTriangleModel(point2, point1, point5, mesh, pointsCollectionV2);
                CreateTriangleModel(point2, point5, point6, mesh, pointsCollectionV1);

                CreateTriangleModel(point1, point0, point4, mesh, pointsCollectionV2);
                CreateTriangleModel(point1, point4, point5, mesh, pointsCollectionV1);

                CreateTriangleModel(point0, point3, point7, mesh, pointsCollectionV2);
                CreateTriangleModel(point0, point7, point4, mesh, pointsCollectionV1);

                // Top face: for corners 7, 6 and 5 the edges (s,0,0) and (0,0,-s) cross to (0, s²,
                // 0), pointing up.
                CreateTriangleModel(point7, point6, point5, mesh, pointsCollectionForward);
                CreateTriangleModel(point7, point5, point4, mesh, pointsCollectionForward);

                // Bottom face, using the same texture mapping as the sides.
                CreateTriangleModel(point2, point3, point0, mesh, pointsCollectionV2);
                CreateTriangleModel(point2, point0, point1, mesh, pointsCollectionV1);
            }

            return mesh;
        }

        /// <summary>
        /// Creates one bar model holding the box mesh and the material that getMaterial picks for
        /// this point.
        /// </summary>
        private GeometryModel3D getGeometryPoint(PlatePoint3D point3D)
        {
            var geometryPoints = new GeometryModel3D();
            var mesh = new MeshGeometry3D();
            Point3D startPoint;
            startPoint = new Point3D();

            double sizeShape;
            if (PointMode)
            {
                sizeShape = Size;

            }
            else
            {
                sizeShape = Size / XYZMaxX;
            }

            startPoint = getStartPoint3D(point3D);

            var scale = getScale(point3D) * MaxShapeHeight;
            if (scale != 0)
            {
                // Base square on XOZ
                var point0 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
                var point1 = new Point3D(startPoint.X + sizeShape, startPoint.Y, startPoint.Z);
                var point2 = new Point3D(startPoint.X + sizeShape, startPoint.Y, startPoint.Z + sizeShape);
                var point3 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z + sizeShape);
                // Up square on XOZ
                var point4 = new Point3D(startPoint.X, startPoint.Y + scale * Factor, startPoint.Z);
                var point5 = new Point3D(startPoint.X + sizeShape, startPoint.Y + scale * Factor, startPoint.Z);
                var point6 = new Point3D(startPoint.X + sizeShape, startPoint.Y + scale * Factor, startPoint.Z + sizeShape);
                var point7 = new Point3D(startPoint.X, startPoint.Y + scale * Factor, startPoint.Z + sizeShape);
                // PointCollection for Side 1.1
                var pointsCollectionV1 = new PointCollection();
                // PointCollection for Side 1.2
                var pointsCollectionV2 = new PointCollection();
                // PointCollection Forward
                var pointsCollectionFront = new PointCollection();

                pointsCollectionV1.Add(new Point(0, 0));
                pointsCollectionV1.Add(new Point(1, 1));
                pointsCollectionV1.Add(new Point(0, 1));

                pointsCollectionV2.Add(new Point(0, 0));
                pointsCollectionV2.Add(new Point(1, 0));
                pointsCollectionV2.Add(new Point(1, 1));

                pointsCollectionFront.Add(new Point(1, 1));
                pointsCollectionFront.Add(new Point(1, 1));
                pointsCollectionFront.Add(new Point(1, 1));

                CreateTriangleModel(point3, point2, point6, mesh, pointsCollectionV2);
                CreateTriangleModel(point3, point6, point7, mesh, pointsCollectionV1);

                CreateTriangleModel(point2, point1, point5, mesh, pointsCollectionV2);
                CreateTriangleModel(point2, point5, point6, mesh, pointsCollectionV1);

                CreateTriangleModel(point1, point0, point4, mesh, pointsCollectionV2);
                CreateTriangleModel(point1, point4, point5, mesh, pointsCollectionV1);

                CreateTriangleModel(point0, point3, point7, mesh, pointsCollectionV2);
                CreateTriangleModel(point0, point7, point4, mesh, pointsCollectionV1);

                CreateTriangleModel(point7, point6, point5, mesh, pointsCollectionFront);
                CreateTriangleModel(point7, point5, point4, mesh, pointsCollectionFront);

                CreateTriangleModel(point2, point3, point0, mesh, pointsCollectionV2);
                CreateTriangleModel(point2, point0, point1, mesh, pointsCollectionV1);
            }

            geometryPoints.Geometry = mesh;
            var material = getMaterial(point3D);
            material.Brush.Opacity = Opacity;
            geometryPoints.Material = material;
            return geometryPoints;
        }

        /// <summary>
        /// Returns the corner of the bar's base with the smallest X and Z. startPoint.Y is never
        /// set, so every base lies on y = 0.
        /// </summary>
        private Point3D getStartPoint3D(PlatePoint3D point3D)
        {
            var startPoint = new Point3D();
            if (!PointMode)
            {
                // Calculate a step size for each component
                var stepSizeX = Size / XYZMaxX;
                // Plate X indices step along scene X by stepSizeX, and plate Y indices step along
                // scene Z by stepSizeY.
                var stepSizeY = Size / XYZMaxY;

                // Specify the starting point of point
                if (Math.IEEERemainder(XYZMaxX, 2) == 0)
                {
                    // Even count: XYZMaxX / 2 is exact, and indices 1 to XYZMaxX cover X - Size/2
                    // to X + Size/2. Example: Size 8, XYZMaxX 4, step 2: index 1 starts at X - 4,
                    // and index 4 starts at X + 2 and ends at X + 4.
                    startPoint.X = X + ((point3D.X - (XYZMaxX / 2)) * stepSizeX) - (stepSizeX);
                }
                else
                {
                    // Odd count: (XYZMaxX + 1) / 2 is the middle index, and the half-step shift
                    // centres its cell on X. Example: Size 6, XYZMaxX 3, step 2: index 2 spans X -
                    // 1 to X + 1, index 1 starts at X - 3, and index 3 ends at X + 3.
                    startPoint.X = X + ((point3D.X - ((XYZMaxX + 1) / 2)) * stepSizeX) - (stepSizeX / 2);
                }

                if (Math.IEEERemainder(XYZMaxY, 2) == 0)
                {
                    // Same layout along scene Z, driven by the plate Y index and XYZMaxY.
                    startPoint.Z = Z + ((point3D.Y - (XYZMaxY / 2)) * stepSizeY) - (stepSizeY);

                }
                else
                {
                    startPoint.Z = Z + ((point3D.Y - ((XYZMaxY + 1) / 2)) * stepSizeY) - (stepSizeY / 2);

                }
            }
            else
            {
                // PointMode centres the single Size-wide footprint on (X, Z) and ignores the
                // point's indices.
                startPoint.X = X - Size / 2;
                startPoint.Z = Z - Size / 2;
            }

            return startPoint;
        }

        /// <summary>
        /// This method returns the ratio between the point3D.Z 
        /// and the real Z dimension max value
        /// </summary>
        private double getScale(PlatePoint3D point3D)
        {
            // Ratio of the point's value to the plate maximum; the 1.0 start value stays if
            // PointData matches none of the cases.
            var scale = 1.0d;
            if (PointMode)
            {
                // Only the chosen point gets a height; every other point returns 0, so its bar and
                // outline meshes stay empty.
                if (PointNum == point3D.Num)
                {
                    switch (PointData)
                    {
                        case PointDataType.X:
                            {
                                scale = point3D.X / MaxValuePlate.X;
                                break;
                            }
                        case PointDataType.Y:
                            {
                                scale = point3D.Y / MaxValuePlate.Y;
                                break;
                            }
                        case PointDataType.Z:
                            {
                                scale = point3D.Z / MaxValuePlate.Z;
                                break;
                            }
                    }
                }
                else
                {
                    scale = 0.0d;
                }
            }
            else
            {
                // Grid mode always scales by Z, whatever PointData holds.
                scale = point3D.Z / MaxValuePlate.Z;
            }

            return scale;
        }

        /// <summary>
        /// This method creates form a set of three points
        /// a triangle, building the geometry of three Point3D
        /// </summary>
        private void CreateTriangleModel(Point3D point0, Point3D point1, Point3D point2, MeshGeometry3D mesh, PointCollection textureCollection)
        {
            // Triangle Mesh
            mesh.TriangleIndices.Add(mesh.Positions.Count);
            // The indices come from Positions.Count before the three positions below are appended,
            // so they point at those new vertices; appending first would shift them by three.
            mesh.TriangleIndices.Add(mesh.Positions.Count + 1);
            mesh.TriangleIndices.Add(mesh.Positions.Count + 2);

            // Vertices are never shared between triangles, so the normals WPF generates stay per
            // face and the box is shaded flat.
            mesh.Positions.Add(point0);
            mesh.Positions.Add(point1);
            mesh.Positions.Add(point2);

            // One texture coordinate per vertex, kept in step with Positions, so textureCollection
            // must hold at least three points.
            mesh.TextureCoordinates.Add(textureCollection[0]);
            mesh.TextureCoordinates.Add(textureCollection[1]);
            mesh.TextureCoordinates.Add(textureCollection[2]);
        }


        /// <summary>
        /// Appends one triangle's indices into a shared index list; the outline builder uses it,
        /// and its triangles share vertices.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Crosses the first edge with the second, which equals (p1 - p0) × (p2 - p0): its length
        /// is twice the triangle's area, it points to the side from which the vertices run
        /// counter-clockwise, and it is not normalised.
        /// </summary>
        private Vector3D CalculateNormal(Point3D point0, Point3D point1, Point3D point2)
        {
            var v0 = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            var v1 = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);

            return Vector3D.CrossProduct(v0, v1);
        }

        /// <summary>
        /// Builds a black frame over the bar's top and four sides, not its base, from 28 shared
        /// vertices and 40 triangles. It is a separate model with its own materials, which
        /// OutLineChanged and GenerateOpacity update apart from the bar.
        /// </summary>
        private GeometryModel3D GenerateOutLineOnePoint(PlatePoint3D point3D)
        {
            var mesh = new MeshGeometry3D();
            var model = new GeometryModel3D();
            var positions = new Point3DCollection();
            var trianges = new Int32Collection();

            // The band reaches Size / 100 inward from each edge. Example: Size 8 gives 0.08, and
            // with XYZMaxX 10 a bar is 0.8 wide, so each band covers a tenth of the face width.
            var deltaOut = Size / 100;
            var scale = getScale(point3D) * MaxShapeHeight;
            // A fixed offset in scene units, independent of Size, that pushes the frame out past
            // the bar's faces and edges so it is not coplanar with them.
            const double width = 0.005;

            double sizeShape;
            if (PointMode)
            {
                sizeShape = Size;

            }
            else
            {
                sizeShape = Size / XYZMaxX;
            }

            var startPoint = getStartPoint3D(point3D);
            // With zero height, OutLine off or zero Size, the mesh stays empty, but the model is
            // still returned so outlinesmodel stays aligned with GeometryPoints.
            if ((scale != 0) && OutLine && Size != 0)
            {
                // Base point
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + scale * Factor + width, startPoint.Z - width));
                // Indices 0 to 3 are the outer corners of the top, pushed out by width in X and Z
                // and raised by width; indices 4 to 7 are the inner corners, inset by deltaOut.
                // The ring between them is the top frame.
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + scale * Factor + width, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + width + sizeShape, startPoint.Y + width + scale * Factor, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + width + sizeShape, startPoint.Y + width + scale * Factor, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + width + scale * Factor, startPoint.Z + deltaOut));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + width + scale * Factor, startPoint.Z + sizeShape - deltaOut));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + width + scale * Factor, startPoint.Z + sizeShape - deltaOut));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + width + scale * Factor, startPoint.Z + deltaOut));

                // Cap square point
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y, startPoint.Z + width + sizeShape));
                // Indices 8 to 13 lie width in front of the +Z face (8 and 9 are outer base
                // corners, 10 to 13 inner corners) and 14 to 19 lie width behind the -Z face;
                // their outer top corners are reused from 0 to 3.
                positions.Add(new Point3D(startPoint.X + width + sizeShape, startPoint.Y, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + deltaOut, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + deltaOut, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + width + sizeShape));
                positions.Add(new Point3D(startPoint.X + width + sizeShape, startPoint.Y, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + scale * Factor - deltaOut, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X + deltaOut, startPoint.Y + deltaOut, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + deltaOut, startPoint.Z - width));
                positions.Add(new Point3D(startPoint.X + sizeShape - deltaOut, startPoint.Y + scale * Factor - deltaOut, startPoint.Z - width));

                // Side 1 point
                positions.Add(new Point3D(startPoint.X + sizeShape + width, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + sizeShape - deltaOut));
                // Indices 20 to 23 are the inner corners on the plane width beyond the +X face;
                // that face's outer corners are 2, 3, 9 and 14.
                positions.Add(new Point3D(startPoint.X + sizeShape + width, startPoint.Y + deltaOut, startPoint.Z + sizeShape - deltaOut));
                positions.Add(new Point3D(startPoint.X + sizeShape + width, startPoint.Y + deltaOut, startPoint.Z + deltaOut));
                positions.Add(new Point3D(startPoint.X + sizeShape + width, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + deltaOut));

                // Side 2 point
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + deltaOut));
                // Indices 24 to 27 are the inner corners on the plane width before the -X face;
                // that face's outer corners are 0, 1, 8 and 15.
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + deltaOut, startPoint.Z + deltaOut));
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + deltaOut, startPoint.Z + sizeShape - deltaOut));
                positions.Add(new Point3D(startPoint.X - width, startPoint.Y + scale * Factor - deltaOut, startPoint.Z + sizeShape - deltaOut));

                // Base square
                // 1 face
                CreateTriangleModel(0, 1, 4, trianges);
                // Each pair of triangles fills the strip between one outer edge and the matching
                // inner edge, and four strips make each face's frame.
                CreateTriangleModel(4, 1, 5, trianges);

                // 2 faces 
                CreateTriangleModel(1, 2, 6, trianges);
                CreateTriangleModel(1, 6, 5, trianges);

                // 3 faces
                CreateTriangleModel(2, 3, 6, trianges);
                CreateTriangleModel(6, 3, 7, trianges);

                // 4 faces
                CreateTriangleModel(3, 0, 4, trianges);
                CreateTriangleModel(3, 4, 7, trianges);

                // Up square
                // 1 faces
                CreateTriangleModel(1, 11, 10, trianges);
                // Frame on the +Z face, from outer corners 1, 2, 8 and 9 and inner corners 10 to
                // 13.
                CreateTriangleModel(1, 8, 11, trianges);

                // 2 faces
                CreateTriangleModel(8, 9, 11, trianges);
                CreateTriangleModel(11, 9, 12, trianges);

                // 3 faces 
                CreateTriangleModel(13, 12, 9, trianges);
                CreateTriangleModel(13, 9, 2, trianges);

                // 4 faces
                CreateTriangleModel(2, 1, 13, trianges);
                CreateTriangleModel(1, 10, 13, trianges);

                // Cap square
                // 1 faces
                CreateTriangleModel(3, 14, 18, trianges);
                // Frame on the -Z face, from outer corners 0, 3, 14 and 15 and inner corners 16 to
                // 19.
                CreateTriangleModel(3, 18, 19, trianges);

                // 2 faces
                CreateTriangleModel(18, 14, 15, trianges);
                CreateTriangleModel(18, 15, 17, trianges);

                // 3 faces 
                CreateTriangleModel(17, 15, 16, trianges);
                CreateTriangleModel(16, 15, 0, trianges);

                // 4 faces
                CreateTriangleModel(0, 3, 16, trianges);
                CreateTriangleModel(3, 19, 16, trianges);

                // 1 faces
                CreateTriangleModel(2, 9, 21, trianges);
                // Frame on the +X face, from outer corners 2, 3, 9 and 14 and inner corners 20 to
                // 23.
                CreateTriangleModel(2, 21, 20, trianges);

                // 2 faces
                CreateTriangleModel(9, 14, 21, trianges);
                CreateTriangleModel(21, 14, 22, trianges);

                // 3 faces 
                CreateTriangleModel(23, 22, 14, trianges);
                CreateTriangleModel(23, 14, 3, trianges);

                // 4 faces
                CreateTriangleModel(3, 2, 23, trianges);
                CreateTriangleModel(2, 20, 23, trianges);

                // 1 faces
                CreateTriangleModel(0, 15, 25, trianges);
                // Frame on the -X face, from outer corners 0, 1, 8 and 15 and inner corners 24 to
                // 27.
                CreateTriangleModel(0, 25, 24, trianges);

                // 2 faces
                CreateTriangleModel(25, 15, 8, trianges);
                CreateTriangleModel(25, 8, 26, trianges);

                // 3 faces 
                CreateTriangleModel(27, 26, 8, trianges);
                CreateTriangleModel(27, 8, 1, trianges);

                // 4 faces
                CreateTriangleModel(1, 0, 27, trianges);
                CreateTriangleModel(0, 24, 27, trianges);
            }

            mesh.Positions = positions;
            mesh.TriangleIndices = trianges;
            model.Geometry = mesh;
            // Two calls give Material and BackMaterial separate brushes, so the frame is drawn
            // from both sides whatever the winding, and GenerateOpacity has to update both
            // brushes.
            model.Material = GetOutLineMaterial();
            model.BackMaterial = GetOutLineMaterial();

            return model;
        }

        /// <summary>
        /// Rebuilds every outline model from scratch, one per point in Points order, empty ones
        /// included.
        /// </summary>
        private void GenerateOutLine()
        {
            outlinesmodel.Children.Clear();
            foreach (var point in Points)
            {
                outlinesmodel.Children.Add(GenerateOutLineOnePoint(point));
            }
        }

        /// <summary>
        /// Returns a new black brush on each call, carrying the current Opacity.
        /// </summary>
        private Material GetOutLineMaterial()
        {
            var outlineMaterial = new DiffuseMaterial
            {
                Brush = new SolidColorBrush
                {
                    Color = Colors.Black,
                    Opacity = Opacity,
                }
            };

            return outlineMaterial;
        }
        #region Generate Material

        /// <summary>
        /// Replaces each bar's material with a new one for the point at the same index; Points is
        /// read by GeometryPoints' index, so Points must be at least as long.
        /// </summary>
        private void GenerateMaterial()
        {
            var index = 0;
            foreach (var geometryModel in GeometryPoints)
            {
                var material = getMaterial(Points[index]);
                geometryModel.Material = material;
                index++;
            }
        }

        /// <summary>
        /// Picks the brush by precedence: flagged points are black, then PointMode uses
        /// SurfaceColor, and otherwise the height-banded gradient is used. Every brush is new and
        /// gets the current Opacity.
        /// </summary>
        internal DiffuseMaterial getMaterial(PlatePoint3D point3D)
        {
            var brushPoint = new SolidColorBrush();
            var material = new DiffuseMaterial();

            if (point3D.IsFlagged)
            {
                brushPoint.Color = Colors.Black;
                material.Brush = brushPoint;
            }
            else if (PointMode)
            {
                brushPoint.Color = SurfaceColor;
                material.Brush = brushPoint;
            }
            else
            {
                material.Brush = GetGradientColor(point3D);
            }

            material.Brush.Opacity = Opacity;
            return material;
        }

        /// <summary>
        /// Changes opacity on the existing brushes in place and does not rebuild materials; the
        /// cast holds for every material that getMaterial creates.
        /// </summary>
        private void GenerateOpacity()
        {
            var index = 0;
            foreach (var geometryModel3D in GeometryPoints)
            {
                var material = (DiffuseMaterial)(geometryModel3D.Material);
                material.Brush.Opacity = Opacity;
                // Outline brushes are updated only when outlines are on and a model exists at this
                // index; with OutLine off their meshes are empty, and their brushes keep the old
                // value.
                if (OutLine && (index < outlinesmodel.Children.Count))
                {
                    var meshOutLine = (DiffuseMaterial)((GeometryModel3D)(outlinesmodel.Children[index])).Material;
                    meshOutLine.Brush.Opacity = Opacity;
                    var meshBackOutLine = (DiffuseMaterial)((GeometryModel3D)(outlinesmodel.Children[index])).BackMaterial;
                    meshBackOutLine.Brush.Opacity = Opacity;
                }

                index++;

            }
        }

        /// <summary>
        /// Builds a vertical gradient whose stops mark where the bar's height crosses each band of
        /// MaxShapeHeight / numcolorsXYZ, so a bar shows one colour per band it reaches, and its
        /// top colour is its own band.
        /// </summary>
        private LinearGradientBrush GetGradientColor(PlatePoint3D point3D)
        {
            var linearGradient = new LinearGradientBrush();
            double k;
            double maxValue = 0;
            // maxValue picks the reference: the plate maximum with RelativeCharts, or the point's
            // own value without it.
            if (RelativeCharts)
            {
                if (PointMode)
                {
                    switch (PointData)
                    {
                        case PointDataType.X:
                            {
                                maxValue = MaxValuePlate.X;
                                break;
                            }
                        case PointDataType.Y:
                            {
                                maxValue = MaxValuePlate.Y;
                                break;
                            }
                        case PointDataType.Z:
                            {
                                maxValue = MaxValuePlate.Z;
                                break;
                            }
                    }
                }
                else
                {
                    maxValue = MaxValuePlate.Z;
                }
            }
            else
            {
                if (PointMode)
                {
                    switch (PointData)
                    {
                        case PointDataType.X:
                            {
                                maxValue = point3D.X;
                                break;
                            }
                        case PointDataType.Y:
                            {
                                maxValue = point3D.Y;
                                break;
                            }
                        case PointDataType.Z:
                            {
                                maxValue = point3D.Z;
                                break;
                            }
                    }
                }
                else
                {
                    maxValue = point3D.Z;
                }
            }

            // k maps the value to scene height; a zero reference gives k = 0 and so a zero height,
            // with no division by zero.
            if (maxValue != 0)
            {
                k = MaxShapeHeight / maxValue;
            }
            else
            {
                k = 0;
            }

            // The gradient runs from texture v = 0 to v = 1, which the box mesh maps from base to
            // top.
            linearGradient.StartPoint = new Point(0, 0);
            linearGradient.EndPoint = new Point(0, 1);
            // Example: MaxShapeHeight 9 gives heightRange 1.
            var heightRange = MaxShapeHeight / numcolorsXYZ;

            int gradientIndex;
            if (heightRange != 0)
            {
                // The band reached by the bar's top. Without RelativeCharts and with Z as the
                // value, point3D.Z * k equals MaxShapeHeight, so the index comes out at or near 9,
                // the band count.
                gradientIndex = (int)Math.Floor((point3D.Z * k) / heightRange);
            }
            else
            {
                gradientIndex = 0;
            }

            // Index 9 is allowed as the top of the highest band; anything outside 0 to 9 falls
            // back to 1.
            if (gradientIndex > 9 || gradientIndex < 0)
            {
                gradientIndex = 1;
            }

            // The part of the height above the last full band; zero when the top sits exactly on a
            // band edge.
            var remainList = (point3D.Z * k) - (gradientIndex * heightRange);

            // Step+1 range
            for (var i = 0; i < gradientIndex; i++)
            {
                var gradStop = new GradientStop();
                // The offset is the fraction of bar height where band i ends. Example: height 3.5
                // with heightRange 1 gives index 3, with stops at 1/3.5, 2/3.5 and 3/3.5 (about
                // 0.29, 0.57 and 0.86) in colours 0, 1 and 2.
                gradStop.Offset = ((heightRange * (i + 1)) / (point3D.Z * k));
                gradStop.Color = gradientColors[i];
                linearGradient.GradientStops.Add(gradStop);
            }

            // Last step range
            if (remainList > 0 && gradientIndex != 9)
            {
                // A partial top band ends at offset 1 in its own colour; in the example, the 0.5
                // left over adds colour 3 at 1. Index 9 is excluded because gradientColors holds
                // only entries 0 to 8.
                var gradStop = new GradientStop();
                gradStop.Offset = 1;
                gradStop.Color = gradientColors[gradientIndex];
                linearGradient.GradientStops.Add(gradStop);
            }

            return linearGradient;
        }

        /// <summary>
        /// Fills one colour per band, indexed by band number in GetGradientColor; each channel is
        /// parsed from a two-digit hexadecimal string with the invariant culture.
        /// </summary>
        private void SetGradientColors()
        {
            // The array is sized from numcolorsXYZ, but only slots 0 to 8 are filled below, so the
            // count must stay 9 unless entries are added.
            gradientColors = new Color[numcolorsXYZ];
            // 0 Color(0x00, 0x57, 0xff)
            gradientColors[0] = Color.FromRgb(Byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("57", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            // 1 Color(00, 174, 255)
            gradientColors[1] = Color.FromRgb(Byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ae", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 2 Color(0x00, 0xff, 0xff)
            gradientColors[2] = Color.FromRgb(Byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 3 Color(0x00, 0xff, 0x1f)
            gradientColors[3] = Color.FromRgb(Byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("1f", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 4 Color(x4d, 0xff, 0x09)
            gradientColors[4] = Color.FromRgb(Byte.Parse("4d", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 5 Color(9A, 255, 9)
            gradientColors[5] = Color.FromRgb(Byte.Parse("9a", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 6 Color(0xef, 0xff, 0x09)
            gradientColors[6] = Color.FromRgb(Byte.Parse("ef", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 7 Color(0xff, 0xba, 0x09)
            gradientColors[7] = Color.FromRgb(Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("ba", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            // 8 Color(0xff, 0x62, 0x09)
            gradientColors[8] = Color.FromRgb(Byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("62", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
        #endregion
        #endregion
    }
}
