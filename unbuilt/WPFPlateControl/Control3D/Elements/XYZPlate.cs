/*
 * Builds a 3D bar chart from a list of plate points: each point becomes a box standing on a grid
 * cell, or, in point mode, one box of the full Size centred on X and Z. Box height is the point's
 * value divided by the matching MaxValuePlate coordinate, then multiplied by MaxShapeHeight and
 * Factor. Boxes are filled with SurfaceColor, black when flagged, or a banded gradient, and each
 * box can get a black frame mesh drawn just outside it. GeometryPoints and the children of the
 * outline group are kept index-aligned with Points, one entry per point. Dependency-property
 * callbacks send each change to the regeneration steps it affects, and most of them are skipped
 * while IsRendering is false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFPlateControl.Enumerations;
using Point3D = System.Windows.Media.Media3D.Point3D;
using PlatePoint = WPFPlateControl.Points.Point3D;

namespace WPFPlateControl.Control3D.Elements {
    /// <summary>
    /// Holds two child groups under one content group, the boxes first and then their outlines.
    /// Changes reach it either through the dependency properties below or by assigning Points.
    /// </summary>
    internal sealed class XYZPlate : Shape3D {
        #region Declaring Dependency Properties
        #region xProperty

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty xProperty =
            DependencyProperty.Register("X", typeof(double), typeof(XYZPlate),
                new PropertyMetadata((double)0, EverythingChanged));
        #endregion
        #region yProperty

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty yProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(XYZPlate),
                new PropertyMetadata((double)0,EverythingChanged));

        #endregion
        #region zProperty

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty zProperty =
            DependencyProperty.Register("Z", typeof(double), typeof(XYZPlate),
                new PropertyMetadata((double)0,EverythingChanged));

        #endregion
        #region pointNumProperty

        /// <summary>
        /// In point mode, only the point whose Num equals this value gets a nonzero height. Every
        /// other point collapses to an empty mesh.
        /// </summary>
        public static readonly DependencyProperty pointNumProperty =
        DependencyProperty.Register("PointNum", typeof(uint), typeof(XYZPlate),
            new PropertyMetadata((uint)1,EverythingChanged));

        #endregion
        #region pointDataProperty

        /// <summary>
        /// Picks which coordinate of a point supplies its value in point mode. The same choice
        /// governs both the height and the gradient's reference value.
        /// </summary>
        public static readonly DependencyProperty pointDataProperty =
        DependencyProperty.Register("PointData", typeof(PointDataType), typeof(XYZPlate),
            new PropertyMetadata(PointDataType.X, EverythingChanged));

        #endregion
        #region pointModeProperty

        /// <summary>
        /// When true, every box is drawn as one Size-by-Size square centred on X and Z, and only
        /// the PointNum point gets height. When false, points are laid out on an XYZMaxX by XYZMaxY
        /// grid.
        /// </summary>
        public static readonly DependencyProperty pointModeProperty =
        DependencyProperty.Register("PointMode", typeof(bool), typeof(XYZPlate),
            new PropertyMetadata(false,EverythingChanged));

        #endregion
        #region relativeChartsProperty

        /// <summary>
        /// When true, the gradient bands are measured against the plate maximum, so a short bar
        /// shows only the lower bands. When false, each bar is measured against its own value.
        /// </summary>
        public static readonly DependencyProperty relativeChartsProperty =
       DependencyProperty.Register("RelativeCharts", typeof(bool), typeof(XYZPlate),
           new PropertyMetadata(false,EverythingChanged));

        #endregion
        #region opacityProperty

        /// <summary>
        /// Copied onto every box brush and outline brush. A change only updates those brushes in
        /// place and does not rebuild any mesh.
        /// </summary>
        public static readonly DependencyProperty opacityProperty =
        DependencyProperty.Register("Opacity", typeof(double), typeof(XYZPlate),
            new PropertyMetadata(0.99999,  OpacityChanged));

        #endregion
        #region maxValuePlateProperty

        /// <summary>
        /// Each height is divided by a coordinate of this point, so it must hold the data's maxima
        /// before heights are meaningful. The default puts Double.MinValue in all three
        /// coordinates.
        /// </summary>
        public static readonly DependencyProperty maxValuePlateProperty =
        DependencyProperty.Register("MaxValuePlate", typeof(PlatePoint), typeof(XYZPlate),
            new PropertyMetadata(new PlatePoint(Double.MinValue, Double.MinValue, Double.MinValue,1), EverythingChanged));

        #endregion
        #region maxShapeHeightProperty

        /// <summary>
        /// The height, in scene units, of a point whose value equals the maximum. It is also the
        /// total span that the nine colour bands divide.
        /// </summary>
        public static readonly DependencyProperty maxShapeHeightProperty =
        DependencyProperty.Register("MaxShapeHeight", typeof(double), typeof(XYZPlate),
            new PropertyMetadata((double)0, EverythingChanged));

        #endregion
        #region sizeProperty

        /// <summary>
        /// The side length of the whole plate on the grid, or of the single box in point mode. It
        /// also sets the outline border width, Size/100.
        /// </summary>
        public static readonly DependencyProperty sizeProperty =
        DependencyProperty.Register("Size", typeof(double), typeof(XYZPlate),
            new PropertyMetadata((double)0, EverythingChanged));

        #endregion
        #region linearGradient

        public static readonly DependencyProperty linearGradient =
        DependencyProperty.Register("LinearGradient", typeof(LinearGradientBrush), typeof(XYZPlate),
            new PropertyMetadata(new LinearGradientBrush(Colors.Black, Colors.White, 0), MaterialChanged));

        #endregion
        #region OutLineProperty

        /// <summary>
        /// Switches the outline frames on and off. When false, GenerateOutLine still adds one empty
        /// model per point, so the outline list stays index-aligned with Points.
        /// </summary>
        public static readonly DependencyProperty OutLineProperty =
        DependencyProperty.Register("OutLine", typeof(bool), typeof(XYZPlate),
            new PropertyMetadata(true, OutLineChanged));

        #endregion
        #region IsReneringProperty

        /// <summary>
        /// While false, EverythingChanged, OpacityChanged and FactorChanged do nothing. Switching
        /// it back to true raises EverythingChanged itself, which applies all the changes made in
        /// the meantime in one rebuild.
        /// </summary>
        public static readonly DependencyProperty IsRenderingProperty =
        DependencyProperty.Register("IsRendering", typeof(bool), typeof(XYZPlate),
            new PropertyMetadata(true, EverythingChanged));

        #endregion
        #region SurfaceColorProperty

        /// <summary>
        /// Used as the fill of unflagged boxes in point mode. A change only rebuilds the materials.
        /// </summary>
        public static readonly DependencyProperty SurfaceColorProperty =
        DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(XYZPlate),
            new PropertyMetadata(Colors.Black, MaterialChanged));

        #endregion
        #region FactorProperty

        /// <summary>
        /// Multiplies every box and outline height. A change replaces only the mesh geometry and
        /// keeps the existing materials.
        /// </summary>
        public static readonly DependencyProperty FactorProperty =
            DependencyProperty.Register("Factor", typeof(double), typeof(XYZPlate),
                new PropertyMetadata(1d, FactorChanged));

        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Number of colour bands and the length of gradientColors. GetGradientColor also
        /// hard-codes 9 in its clamp and last-band checks, so changing this value means changing
        /// those checks as well.
        /// </summary>
        private int numcolorsXYZ;
        /// <summary>
        /// Filled once by SetGradientColors. Index 0 is the band at the bottom of a bar.
        /// </summary>
        private Color[] gradientColors;
        /// <summary>
        /// pointsModel holds the boxes and outlinesmodel holds their frames; both are children of
        /// commonModel, which is assigned as Content.
        /// </summary>
        private Model3DGroup pointsModel = new Model3DGroup();
        private Model3DGroup outlinesmodel = new Model3DGroup();
        private Model3DGroup commonModel = new Model3DGroup();
        /// <summary>
        /// Grid dimensions used for the cell size and centring. These are plain fields with no
        /// change callback, so they must be set before Points or a rendering property is assigned.
        /// </summary>
        private int xyzMaxX;
        private int xyzMaxY;
        /// <summary>
        /// One model per point, in the same order as Points. generateMeshPoints and
        /// GenerateMaterial pair the two lists by index.
        /// </summary>
        private List<GeometryModel3D> geometryPoints;
        private List<PlatePoint> points = new List<PlatePoint>();
        private Color colourInner;
        
        #endregion
        #region Constructors
        /// <summary>
        /// The gradient colours are created before anything else because material generation reads
        /// them. The two child groups are attached once here and are later only cleared and
        /// refilled, never replaced.
        /// </summary>
        public XYZPlate() {
            numcolorsXYZ = 9;

            SetGradientColors();

            geometryPoints = new List<GeometryModel3D>();
            commonModel.Children.Add(pointsModel);
            commonModel.Children.Add(outlinesmodel);
            Content = commonModel;
            ColourInner = Colors.White;
        }
        #endregion

        #region Properties
        public double X {
            get { return (double)GetValue(xProperty); }
            set { SetValue(xProperty, value); }
        }
        public double Y {
            get { return (double)GetValue(yProperty); }
            set { SetValue(yProperty, value); }
        }
        public double Z {
            get { return (double)GetValue(zProperty); }
            set { SetValue(zProperty, value); }
        }
        public bool PointMode {
            get { return (bool)GetValue(pointModeProperty); }
            set { SetValue(pointModeProperty, value); }
        }
        public uint PointNum {
            get { return (uint)GetValue(pointNumProperty); }
            set { SetValue(pointNumProperty, value); }
        }
        public PointDataType PointData {
            get { return (PointDataType)GetValue(pointDataProperty); }
            set { SetValue(pointDataProperty, value); }
        }
        public bool RelativeCharts {
            get { return (bool)GetValue(relativeChartsProperty); }
            set { SetValue(relativeChartsProperty, value); }
        }
        public double Opacity {
            get { return (double)GetValue(opacityProperty); }
            set { SetValue(opacityProperty, value); }
        }
        public PlatePoint MaxValuePlate {
            get { return (PlatePoint)GetValue(maxValuePlateProperty); }
            set { SetValue(maxValuePlateProperty, value); }
        }
        public double MaxShapeHeight {
            get { return (double)GetValue(maxShapeHeightProperty); }
            set { SetValue(maxShapeHeightProperty, value); }
        }
        public double Size {
            get { return (double)GetValue(sizeProperty); }
            set { SetValue(sizeProperty, value); }
        }
        public LinearGradientBrush LinearGradient {
            get { return (LinearGradientBrush)GetValue(linearGradient); }
            set { SetValue(linearGradient, value); }
        }
        public bool OutLine {
            get { return (bool)GetValue(OutLineProperty); }
            set { SetValue(OutLineProperty, value); }
        }
        public bool IsRendering {
            get { return (bool)GetValue(IsRenderingProperty); }
            set { SetValue(IsRenderingProperty, value); }
        }
        public Color SurfaceColor {
            get { return (Color)GetValue(SurfaceColorProperty); }
            set { SetValue(SurfaceColorProperty, value); }
        }

        /// <summary>
        /// Changing these does not trigger a redraw by itself.
        /// </summary>
        public int XYZMaxX {
            get { return xyzMaxX; }
            set { xyzMaxX = value; }
        }

        public int XYZMaxY {
            get { return xyzMaxY; }
            set { xyzMaxY = value; }
        }
        
        internal List<GeometryModel3D> GeometryPoints {
            get { return geometryPoints; }
            set { geometryPoints = value; }
        }

        /// <summary>
        /// Assigning a list always rebuilds boxes, materials, opacity and outlines, whatever
        /// IsRendering holds. GenerateOpacity runs before GenerateOutLine and may touch the old
        /// outline models, which is harmless because GenerateOutLine recreates them with the
        /// current Opacity.
        /// </summary>
        internal List<PlatePoint> Points {
            get { return points; }
            set {
                points = value;
                GenerateGeometryPoints();
                GenerateMaterial();
                GenerateOpacity();
                GenerateOutLine();
            }
        }

        internal double Factor {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        public Color ColourInner {
            get { return colourInner; }
            set { colourInner = value; }
        }
        #endregion
        
        #region Static Methods
        /// <summary>
        /// Full rebuild, in a fixed order: geometry first, because the material and opacity passes
        /// walk GeometryPoints, and outlines last, because they are independent models.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            XYZPlate customshape = (XYZPlate)obj;
            if (customshape.IsRendering) {
                customshape.GenerateGeometryPoints();
                customshape.GenerateMaterial();
                customshape.GenerateOpacity();    
                customshape.GenerateOutLine();
            }
        }

        /// <summary>
        /// Rebuilds materials even while IsRendering is false, unlike EverythingChanged.
        /// </summary>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            XYZPlate customshape = (XYZPlate) obj;
            customshape.GenerateMaterial();
        }

        /// <summary>
        /// Rebuilds the outlines regardless of IsRendering.
        /// </summary>
        private static void OutLineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            XYZPlate customshape = (XYZPlate) obj;
            customshape.GenerateOutLine();
        }

        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            XYZPlate customshape = (XYZPlate)obj;
            if (customshape.IsRendering)
                customshape.GenerateOpacity();
        }

        /// <summary>
        /// Only heights change with Factor, so this replaces each box mesh in place and regenerates
        /// the outlines, while the box materials stay as they are.
        /// </summary>
        private static void FactorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            XYZPlate customshape = (XYZPlate)obj;
           
            if (customshape.IsRendering) {
                customshape.generateMeshPoints();
                customshape.GenerateOutLine();
            }
        }
        #endregion

        #region Generating Geometry Metods
        /// <summary>
        /// Creates a model for every point, including points whose height is zero, which get an
        /// empty mesh. This keeps GeometryPoints and pointsModel the same length as Points.
        /// </summary>
        private void GenerateGeometryPoints() {
            GeometryPoints.Clear();
            pointsModel.Children.Clear();

            foreach (PlatePoint point3d in Points)
            {
                GeometryPoints.Add(getGeometryPoint(point3d));
                
            }
            foreach (GeometryModel3D geometry in GeometryPoints) {
                pointsModel.Children.Add(geometry);
            }
        }

        /// <summary>
        /// Relies on GeometryPoints having been built from the current Points. A list of a
        /// different length would throw or leave meshes stale.
        /// </summary>
        private void generateMeshPoints() {
            for (int i = 0; i < GeometryPoints.Count; i++) {
                GeometryPoints[i].Geometry = getMeshPoint(Points[i]);
            }
        }
        /// <summary>
        /// Builds the same box as getGeometryPoint but returns only the mesh. The two must stay
        /// identical, so that a Factor change matches a full rebuild.
        /// </summary>
        private MeshGeometry3D getMeshPoint(PlatePoint point3d) {
            MeshGeometry3D mesh = new MeshGeometry3D();
            double scale;
            double step;
            // In grid mode the footprint is one cell wide. For example, Size 10 with XYZMaxX 5
            // gives a cell of 2. The depth also uses this step.
            if (PointMode) step = Size; else step = Size / XYZMaxX;
            
            Point3D startPoint = getStartPoint3D(point3d);
            // A zero height, such as a non-selected point in point mode, returns an empty mesh
            // instead of a flat box.
            scale = getScale(point3d);
            double height = scale * MaxShapeHeight;
            if (height != 0) {
                // pp0 to pp3 are the bottom square at the start Y. pp4 to pp7 are the same corners
                // raised by height times Factor.
                Point3D pp0 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
                Point3D pp1 = new Point3D(startPoint.X + step, startPoint.Y, startPoint.Z);
                Point3D pp2 = new Point3D(startPoint.X + step, startPoint.Y, startPoint.Z + step);
                Point3D pp3 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z + step);

                Point3D pp4 = new Point3D(startPoint.X, startPoint.Y + height * Factor, startPoint.Z);
                Point3D pp5 = new Point3D(startPoint.X + step, startPoint.Y + height * Factor, startPoint.Z);
                Point3D pp6 = new Point3D(startPoint.X + step, startPoint.Y + height * Factor, startPoint.Z + step);
                Point3D pp7 = new Point3D(startPoint.X, startPoint.Y + height * Factor, startPoint.Z + step);

                // point1 maps to (0,0),(1,0),(1,1) and point0 to (0,0),(1,1),(0,1). On every side
                // face the bottom corners get v=0 and the top corners v=1, so the vertical
                // gradient's bands stack from the bar's base to its top.
                PointCollection point0 = new PointCollection();
                PointCollection point1 = new PointCollection();
                PointCollection point2 = new PointCollection();

                point0.Add(new System.Windows.Point(0, 0));
                point0.Add(new System.Windows.Point(1, 1));
                point0.Add(new System.Windows.Point(0, 1));

                point1.Add(new System.Windows.Point(0, 0));
                point1.Add(new System.Windows.Point(1, 0));
                point1.Add(new System.Windows.Point(1, 1

                    ));
                // All three top-face corners sample (1,1), so the top shows one solid colour: the
                // gradient's colour at offset 1, the highest band the bar reaches.
                point2.Add(new System.Windows.Point(1, 1));
                point2.Add(new System.Windows.Point(1, 1));
                point2.Add(new System.Windows.Point(1, 1));


                // Each call appends three new positions, so the box has 36 positions for 12
                // triangles and no shared vertices. This lets each face carry its own texture
                // coordinates.
                CreateTriangleModel(pp3, pp2, pp6, mesh, point1);
                CreateTriangleModel(pp3, pp6, pp7, mesh, point0);
                // (p2,p1,p5,p6)
                CreateTriangleModel(pp2, pp1, pp5, mesh, point1);
                CreateTriangleModel(pp2, pp5, pp6, mesh, point0);
                //(p1,p0,p4,pp5)
                CreateTriangleModel(pp1, pp0, pp4, mesh, point1);
                CreateTriangleModel(pp1, pp4, pp5, mesh, point0);
                //(p0,p3,p7,p4)
                CreateTriangleModel(pp0, pp3, pp7, mesh, point1);
                CreateTriangleModel(pp0, pp7, pp4, mesh, point0);
                // (p7,p6,p5,p4)
                CreateTriangleModel(pp7, pp6, pp5, mesh, point2);
                CreateTriangleModel(pp7, pp5, pp4, mesh, point2);
                // (p2,p1,p0,p3)
                CreateTriangleModel(pp2, pp3, pp0, mesh, point1);
                CreateTriangleModel(pp2, pp0, pp1, mesh, point0);

            }
            return mesh;
        }

        /// <summary>
        /// Same box geometry as getMeshPoint, wrapped in a model whose material comes from
        /// getMaterial with the current Opacity applied.
        /// </summary>
        private GeometryModel3D getGeometryPoint(PlatePoint point3d) {
            GeometryModel3D model = new GeometryModel3D();

            MeshGeometry3D mesh = new MeshGeometry3D();//create mesh
            Point3D startPoint = new Point3D();
            double scale;
            double step;
            if (PointMode) step = Size; else step = Size / XYZMaxX;
            startPoint = getStartPoint3D(point3d);
            scale = getScale(point3d);
            double height = scale * MaxShapeHeight;
            if (height != 0) {
                Point3D pp0 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
                Point3D pp1 = new Point3D(startPoint.X + step, startPoint.Y, startPoint.Z);
                Point3D pp2 = new Point3D(startPoint.X + step, startPoint.Y, startPoint.Z + step);
                Point3D pp3 = new Point3D(startPoint.X, startPoint.Y, startPoint.Z + step);

                Point3D pp4 = new Point3D(startPoint.X, startPoint.Y + height * Factor, startPoint.Z);
                Point3D pp5 = new Point3D(startPoint.X + step, startPoint.Y + height * Factor, startPoint.Z);
                Point3D pp6 = new Point3D(startPoint.X + step, startPoint.Y + height * Factor, startPoint.Z + step);
                Point3D pp7 = new Point3D(startPoint.X, startPoint.Y + height * Factor, startPoint.Z + step);

                PointCollection point0 = new PointCollection();
                PointCollection point1 = new PointCollection();
                PointCollection point2 = new PointCollection();

                point0.Add(new System.Windows.Point(0, 0));
                point0.Add(new System.Windows.Point(1, 1));
                point0.Add(new System.Windows.Point(0, 1));

                point1.Add(new System.Windows.Point(0, 0));
                point1.Add(new System.Windows.Point(1, 0));
                point1.Add(new System.Windows.Point(1, 

                    1));
                point2.Add(new System.Windows.Point(1, 1));
                point2.Add(new System.Windows.Point(1, 1));
                point2.Add(new System.Windows.Point(1, 1));


                CreateTriangleModel(pp3, pp2, pp6, mesh, point1);
                CreateTriangleModel(pp3, pp6, pp7, mesh, point0);
                // (p2,p1,p5,p6)
                CreateTriangleModel(pp2, pp1, pp5, mesh, point1);
                CreateTriangleModel(pp2, pp5, pp6, mesh, point0);
                //(p1,p0,p4,pp5)
                CreateTriangleModel(pp1, pp0, pp4, mesh, point1);
                CreateTriangleModel(pp1, pp4, pp5, mesh, point0);
                //(p0,p3,p7,p4)
                CreateTriangleModel(pp0, pp3, pp7, mesh, point1);
                CreateTriangleModel(pp0, pp7, pp4, mesh, point0);
                // (p7,p6,p5,p4)
                CreateTriangleModel(pp7, pp6, pp5, mesh, point2);
                CreateTriangleModel(pp7, pp5, pp4, mesh, point2);
                // (p2,p1,p0,p3)
                CreateTriangleModel(pp2, pp3, pp0, mesh, point1);
                CreateTriangleModel(pp2, pp0, pp1, mesh, point0);

            }
            model.Geometry = mesh;
            DiffuseMaterial myMaterial;
            myMaterial = getMaterial(point3d);
            myMaterial.Brush.Opacity = Opacity;
            model.Material = myMaterial;
            return model;
        }

        /// <summary>
        /// Start corner of a point's box; Y is left at 0. Grid indices are 1-based and centred on X
        /// and Z. For example, XYZMaxX 4, Size 8, X 0 gives cells of 2, column 1 starts at -4 and
        /// column 4 at 2, spanning -4 to 4. With XYZMaxX 3 and Size 6, column 1 starts at -3 and
        /// column 3 at 1.
        /// </summary>
        private Point3D getStartPoint3D(PlatePoint point3d) {
            Point3D startPoint = new Point3D();
            if (!PointMode) {
                double scaleX = Size / XYZMaxX;
                double scaleZ = Size / XYZMaxY;

                // XYZMaxX / 2 and (XYZMaxX + 1) / 2 are integer divisions. The even branch shifts
                // a whole cell and the odd branch half a cell, so that the grid is centred either
                // way.
                if (Math.IEEERemainder(XYZMaxX, 2) == 0) {
                    startPoint.X = X + (point3d.X - XYZMaxX / 2) * scaleX - scaleX;
                } else {
                    startPoint.X = X + (point3d.X - (XYZMaxX + 1) / 2) * scaleX - scaleX / 2;
                }

                // The point's Y index is laid out along the scene's Z axis, using XYZMaxY.
                if (Math.IEEERemainder(XYZMaxY, 2) == 0) {
                    startPoint.Z = Z + (point3d.Y - XYZMaxY / 2) * scaleZ - scaleZ;
                } else {
                    startPoint.Z = Z + (point3d.Y - (XYZMaxY + 1) / 2) * scaleZ - scaleZ / 2;
                }
            } else {
                // In point mode the point's own coordinates are ignored, and the box is centred on
                // X and Z.
                startPoint.X = X - Size / 2;
                startPoint.Z = Z - Size / 2;
            }


            return startPoint;
        }

        /// <summary>
        /// Returns the height fraction. For example, Z 5 against MaxValuePlate.Z 10 gives 0.5, and
        /// with MaxShapeHeight 4 the box is 2 tall before Factor is applied.
        /// </summary>
        private double getScale(PlatePoint point3d) {
            double scale=1;
            if (PointMode) {
                // Only the selected point is scaled, by the coordinate PointData picks. Others get
                // 0 and end up with empty meshes. A PointData value other than X, Y or Z leaves
                // the scale at 1.
                if (PointNum == point3d.Num) {
                    switch (PointData) {
                        case PointDataType.X:
                            scale = point3d.X/ MaxValuePlate.X;
                            break;
                        case PointDataType.Y:
                            scale = point3d.Y / MaxValuePlate.Y;
                            break;
                        case PointDataType.Z:
                            scale = point3d.Z/ MaxValuePlate.Z;
                            break;
                    }
                } else
                    scale = 0;
            } else
                scale =   point3d.Z/ MaxValuePlate.Z;
            return scale;
        }

        /// <summary>
        /// Appends a triangle with its own three positions and three texture coordinates. The
        /// indices are taken from Positions.Count before the positions are added, so they point at
        /// the new entries.
        /// </summary>
        private void CreateTriangleModel(Point3D point0, Point3D point1, Point3D point2, MeshGeometry3D mesh,PointCollection textureCollection) {
            mesh.TriangleIndices.Add(mesh.Positions.Count);
            mesh.TriangleIndices.Add(mesh.Positions.Count + 1);
            mesh.TriangleIndices.Add(mesh.Positions.Count + 2);
            mesh.Positions.Add(point0);
            mesh.Positions.Add(point1);
            mesh.Positions.Add(point2);
            mesh.TextureCoordinates.Add(textureCollection[0]);
            mesh.TextureCoordinates.Add(textureCollection[1]);
            mesh.TextureCoordinates.Add(textureCollection[2]);
        }

        /// <summary>
        /// Index-only variant for meshes whose positions are filled separately, as in
        /// GenerateOutLineOnePoint.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges) {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Returns the unnormalised cross product of the edges p0→p1 and p1→p2. Its length is twice
        /// the triangle's area, and its direction follows the winding order.
        /// </summary>
        private Vector3D CalculateNormal(Point3D point0, Point3D point1, Point3D point2) {
            Vector3D sideOne = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            Vector3D sindeTwo = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);
            return Vector3D.CrossProduct(sideOne, sindeTwo);
        }
        #endregion

        #region OutlineMethods
        /// <summary>
        /// Builds a black frame of thin strips around the top and the four sides of one box; the
        /// bottom gets no frame. The mesh has 28 positions and 40 triangles, eight per framed face.
        /// If height or Size is zero, or OutLine is false, the mesh stays empty but the model is
        /// still returned.
        /// </summary>
        private GeometryModel3D GenerateOutLineOnePoint(PlatePoint point3d) {
            MeshGeometry3D mesh = new MeshGeometry3D();
            GeometryModel3D model = new GeometryModel3D();
            Point3DCollection points3D = new Point3DCollection();
            Int32Collection trianges = new Int32Collection();
            // Width of each frame strip. For example, Size 10 gives 0.1, which on a grid with
            // XYZMaxX 10 is a tenth of a cell's side.
            double c = Size / 100;
            double scale;
            scale = getScale(point3d);
            double height = scale * MaxShapeHeight;
            // Pushes the outer frame corners 0.005 beyond the box faces, so the strips lie in
            // front of the box surface instead of in the same plane.
            double offset = 0.005;
            double step;
            if (PointMode) step = Size; else step = Size / XYZMaxX;
            Point3D startPoint = getStartPoint3D(point3d);
            if (height != 0 && OutLine && Size!=0) {
                // Indices 0 to 3 are the outer top corners, set slightly above and outside the
                // box, in the order: near-left, far-left, far-right, near-right.
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + height * Factor + offset, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + height * Factor + offset, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + offset + step, startPoint.Y + offset + height * Factor, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + offset + step, startPoint.Y + offset + height * Factor, startPoint.Z - offset));

                // Indices 4 to 7 are the same corners inset by c on the top plane. The band
                // between the outer and inner rings forms the top frame.
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + offset + height * Factor, startPoint.Z + c));
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + offset + height * Factor, startPoint.Z + step - c));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + offset + height * Factor, startPoint.Z + step - c));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + offset + height * Factor, startPoint.Z + c));

                // Indices 8 to 13 are the +Z face: 8 and 9 are its bottom outer corners, and 10 to
                // 13 form the inner rectangle inset by c. Indices 14 to 19 repeat this layout for
                // the -Z face.
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + offset + step, startPoint.Y, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + height * Factor - c, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + c, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + c, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + height * Factor - c, startPoint.Z + offset + step));
                points3D.Add(new Point3D(startPoint.X + offset + step, startPoint.Y, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + height * Factor - c, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X + c, startPoint.Y + c, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + c, startPoint.Z - offset));
                points3D.Add(new Point3D(startPoint.X + step - c, startPoint.Y + height * Factor - c, startPoint.Z - offset));

                // Indices 20 to 23 are the inner rectangle of the +X face. Its outer corners reuse
                // indices 2, 9, 14 and 3.
                points3D.Add(new Point3D(startPoint.X + step + offset, startPoint.Y + height * Factor - c, startPoint.Z + step - c));

                points3D.Add(new Point3D(startPoint.X + step + offset, startPoint.Y + c, startPoint.Z + step - c));

                points3D.Add(new Point3D(startPoint.X + step + offset, startPoint.Y + c, startPoint.Z + c));
                points3D.Add(new Point3D(startPoint.X + step + offset, startPoint.Y + height * Factor - c, startPoint.Z + c));
                // Indices 24 to 27 are the inner rectangle of the -X face. Its outer corners reuse
                // indices 0, 15, 8 and 1.
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + height * Factor - c, startPoint.Z + c));
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + c, startPoint.Z + c));
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + c, startPoint.Z + step - c));
                points3D.Add(new Point3D(startPoint.X - offset, startPoint.Y + height * Factor - c, startPoint.Z + step - c));



                // Top frame: two triangles for each side of the ring between outer 0 to 3 and
                // inner 4 to 7.
                CreateTriangleModel(0, 1, 4, trianges);
                CreateTriangleModel(4, 1, 5, trianges);
                CreateTriangleModel(1, 2, 6, trianges);
                CreateTriangleModel(1, 6, 5, trianges);
                CreateTriangleModel(2, 3, 6, trianges);
                CreateTriangleModel(6, 3, 7, trianges);
                CreateTriangleModel(3, 0, 4, trianges);
                CreateTriangleModel(3, 4, 7, trianges);
                // Each side face is a ring of four strips: left, bottom, right and top. Each strip
                // joins two outer corners to two inner corners.
                CreateTriangleModel(1, 11, 10, trianges);
                CreateTriangleModel(1, 8, 11, trianges);
                CreateTriangleModel(8, 9, 11, trianges);
                CreateTriangleModel(11, 9, 12, trianges);
                CreateTriangleModel(13, 12, 9, trianges);
                CreateTriangleModel(13, 9, 2, trianges);
                CreateTriangleModel(2, 1, 13, trianges);
                CreateTriangleModel(1, 10, 13, trianges);
                CreateTriangleModel(3, 14, 18, trianges);
                CreateTriangleModel(3, 18, 19, trianges);
                CreateTriangleModel(18, 14, 15, trianges);
                CreateTriangleModel(18, 15, 17, trianges);
                CreateTriangleModel(17, 15, 16, trianges);
                CreateTriangleModel(16, 15, 0, trianges);
                CreateTriangleModel(0, 3, 16, trianges);
                CreateTriangleModel(3, 19, 16, trianges);
                CreateTriangleModel(2, 9, 21, trianges);
                CreateTriangleModel(2, 21, 20, trianges);
                CreateTriangleModel(9, 14, 21, trianges);
                CreateTriangleModel(21, 14, 22, trianges);
                CreateTriangleModel(23, 22, 14, trianges);
                CreateTriangleModel(23, 14, 3, trianges);
                CreateTriangleModel(3, 2, 23, trianges);
                CreateTriangleModel(2, 20, 23, trianges);
                CreateTriangleModel(0, 15, 25, trianges);
                CreateTriangleModel(0, 25, 24, trianges);
                CreateTriangleModel(25, 15, 8, trianges);
                CreateTriangleModel(25, 8, 26, trianges);
                CreateTriangleModel(27, 26, 8, trianges);
                CreateTriangleModel(27, 8, 1, trianges);
                CreateTriangleModel(1, 0, 27, trianges);
                CreateTriangleModel(0, 24, 27, trianges);
            }

            // The collections are assigned whole after filling, instead of adding to the mesh's
            // own collections one item at a time.
            mesh.Positions = points3D;
            mesh.TriangleIndices = trianges;
            model.Geometry = mesh;
            // Both sides get a material, so the thin strips show from either side.
            model.Material = GetOutLineMaterial();
            model.BackMaterial = GetOutLineMaterial();

            return model;
        }

        /// <summary>
        /// Adds exactly one model per point, even an empty one. GenerateOpacity pairs outline
        /// models with boxes by this index.
        /// </summary>
        private void GenerateOutLine() {
            outlinesmodel.Children.Clear();
            foreach (PlatePoint point3d in Points)
            {
                outlinesmodel.Children.Add(GenerateOutLineOnePoint(point3d));
            }
        }

        /// <summary>
        /// A new unfrozen brush for each call, so GenerateOpacity can later change its Opacity in
        /// place.
        /// </summary>
        private Material GetOutLineMaterial() {
            DiffuseMaterial material = new DiffuseMaterial();
            SolidColorBrush brush = new SolidColorBrush();
            brush.Color = Colors.Black;
            brush.Opacity = Opacity;
            material.Brush = brush;
            return material;
        }
        #endregion

        #region Material Methods
        /// <summary>
        /// Assumes GeometryPoints was built from the current Points and in the same order.
        /// </summary>
        private void GenerateMaterial() {
            int count = 0;
            foreach (GeometryModel3D geometryModel in GeometryPoints)
            {
                geometryModel.Material = getMaterial(Points[count]);
                count ++;
            }
        }

        /// <summary>
        /// Precedence: flagged points are black, otherwise point mode uses SurfaceColor, otherwise
        /// the banded gradient. Opacity is always applied last.
        /// </summary>
        internal DiffuseMaterial getMaterial(PlatePoint point3D) {
            SolidColorBrush brush = new SolidColorBrush();
            DiffuseMaterial material = new DiffuseMaterial();
            if (point3D.IsFlagged) {
                brush.Color = Colors.Black;
                material.Brush = brush;
            } else {
                if (PointMode) {
                    brush.Color = SurfaceColor;
                    material.Brush = brush;
                } else {
                    material.Brush = GetGradientColor(point3D);
                }
            }
            material.Brush.Opacity = Opacity;
            return material;
        }

        /// <summary>
        /// Updates the opacity of existing brushes without rebuilding anything. Outline brushes are
        /// updated only when OutLine is on and an outline model exists at the same index.
        /// </summary>
        private void GenerateOpacity() {
            int count = 0;
            foreach (GeometryModel3D geometry in GeometryPoints)
            {
                ((DiffuseMaterial)geometry.Material).Brush.Opacity = Opacity;
                // The index check covers an outline list shorter than GeometryPoints, for example
                // when this runs from the Points setter before the outlines are regenerated.
                if (OutLine && count < outlinesmodel.Children.Count) {
                    ((DiffuseMaterial)((GeometryModel3D)outlinesmodel.Children[count]).Material).Brush.Opacity =
                        Opacity;
                    ((DiffuseMaterial)((GeometryModel3D)outlinesmodel.Children[count]).BackMaterial).Brush.Opacity =
                        Opacity;
                }
                count++;

            }
        }

        /// <summary>
        /// Builds a vertical gradient (0,0)→(0,1) whose stops mark where each of the nine equal
        /// bands of MaxShapeHeight ends. ratio maps the point's value onto that span. In relative
        /// mode the scaled value point3D.Z*ratio is the bar's own height without Factor, so the bar
        /// shows only the bands it reaches. In non-relative mode it comes out at MaxShapeHeight, up
        /// to rounding, so every band is spread over the bar.
        /// </summary>
        private LinearGradientBrush GetGradientColor(PlatePoint point3D) {
            LinearGradientBrush gradientBrush = new LinearGradientBrush();
            double ratio;
            double zValue = 0;
            // Selects the reference value: the plate maximum in relative mode, otherwise the
            // point's own value, using the coordinate chosen by PointData in point mode and Z
            // otherwise.
            if (RelativeCharts) {
                if (PointMode) {
                    switch (PointData) {
                        case PointDataType.X:
                            zValue = MaxValuePlate.X;
                            break;
                        case PointDataType.Y:
                            zValue = MaxValuePlate.Y;
                            break;
                        case PointDataType.Z:
                            zValue = MaxValuePlate.Z;
                            break;
                    }
                } else
                    zValue = MaxValuePlate.Z;
            } else {
                if (PointMode) {
                    switch (PointData) {
                        case PointDataType.X:
                            zValue = point3D.X;
                            break;
                        case PointDataType.Y:
                            zValue = point3D.Y;
                            break;
                        case PointDataType.Z:
                            zValue = point3D.Z;
                            break;
                    }
                } else
                    zValue = point3D.Z;
            }
            // A zero reference makes ratio 0, so the scaled value is 0, no band is counted, and no
            // stop is added.
            if (zValue != 0)
                ratio = MaxShapeHeight / zValue; else ratio = 0;

            gradientBrush.StartPoint = new System.Windows.Point(0, 0);
            gradientBrush.EndPoint = new System.Windows.Point(0, 1);
            // Band height. For example, MaxShapeHeight 9 gives bands of 1.
            double partEqualHeight = MaxShapeHeight / numcolorsXYZ;
            int numColor;
            if (partEqualHeight != 0)
                numColor = (int)(Math.Floor(point3D.Z * ratio / partEqualHeight)); else numColor = 0;
            // Counts the full bands the scaled value covers, clamping any count outside 0 to 9 to
            // 1. With MaxShapeHeight 9, MaxValuePlate.Z 10 and Z 5 in relative mode, ratio is 0.9,
            // the scaled value 4.5, and numColor 4.
            if (numColor > 9 || numColor < 0) numColor = 1;
            // Height left over in the partly filled top band: 4.5 - 4×1 = 0.5 in the example.
            double partShapeHeight = point3D.Z * ratio - numColor * partEqualHeight;
            int count = 0;

            // One stop at the top of each full band, as a fraction of the scaled value. The
            // example gives stops at 1/4.5, 2/4.5, 3/4.5 and 4/4.5 with colours 0 to 3.
            for (; count < numColor; count++) {
                GradientStop gradientStop = new GradientStop();
                gradientStop.Offset = partEqualHeight * (count + 1) / (point3D.Z * ratio);
                gradientStop.Color = gradientColors[count];
                gradientBrush.GradientStops.Add(gradientStop);
            }

            // The partly filled band gets a closing stop at offset 1, which is colour 4 in the
            // example. This stop is skipped when all nine bands are full, because gradientColors
            // has no index 9.
            if (partShapeHeight > 0 && numColor != 9) {
                GradientStop gradientStop = new GradientStop();
                gradientStop.Offset = 1;
                gradientStop.Color = gradientColors[numColor];
                gradientBrush.GradientStops.Add(gradientStop);
            }

            return gradientBrush;
        }

        /// <summary>
        /// Fills the nine band colours from fixed hex byte pairs. Each pair is parsed with the
        /// invariant culture, so the result does not depend on the current culture.
        /// </summary>
        private void SetGradientColors() {
            gradientColors = new Color[numcolorsXYZ];

            gradientColors[0] = Color.FromRgb(
                byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                byte.Parse("57", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[1] = Color.FromRgb(
               byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
               byte.Parse("ae", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
               byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[2] = Color.FromRgb(
               byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
               byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
               byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[3] = Color.FromRgb(
              byte.Parse("00", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
              byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
              byte.Parse("1f", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[4] = Color.FromRgb(
             byte.Parse("4d", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[5] = Color.FromRgb(
             byte.Parse("9a", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[6] = Color.FromRgb(
             byte.Parse("ef", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[7] = Color.FromRgb(
             byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("ba", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));

            gradientColors[8] = Color.FromRgb(
             byte.Parse("ff", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("62", NumberStyles.HexNumber, CultureInfo.InvariantCulture),
             byte.Parse("09", NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
