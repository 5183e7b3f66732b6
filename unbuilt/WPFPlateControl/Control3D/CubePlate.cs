/*
 * Builds a WPF 3D box from a corner point and three extents, colored by a color string and an
 * opacity. Every registered dependency property shares one change callback. That callback first
 * rebuilds the material from Color and Opacity, then rebuilds all twelve triangles from the corner
 * and extents. Each triangle is a separate Model3DGroup with its own mesh, its own normal and the
 * material it took when it was created, so the material must be current before the positions are
 * rebuilt.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFPlateControl.Control3D
{
    public class CubePlate : Shape3D
    {
        public CubePlate()
        {
        }
        /// <summary>
        /// Gets or sets PlateLength value
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register
            (
                "Length",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)) { },
                delegate(object value) { return (double)value >= 0; }
            );
        /// <summary>
        /// Width follows the same rule as Length: zero or positive only.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register
            (
                "Width",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)) { },
                delegate(object value) { return (double)value >= 0; }
            );
        /// <summary>
        /// Height has no validation callback, so it alone may be negative; GeneratePositions
        /// handles that case by reversing the triangle winding.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register
            (
                "Height",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged))
            );
        /// <summary>
        /// FirstPointX, FirstPointY and FirstPointZ give the corner from which Width, Height and
        /// Length extend along X, Y and Z.
        /// </summary>
        public static readonly DependencyProperty FirstPointXProperty = DependencyProperty.Register
            (
                "FirstPointX",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged))
            );
        public static readonly DependencyProperty FirstPointYProperty = DependencyProperty.Register
            (
                "FirstPointY",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged))
            );
        public static readonly DependencyProperty FirstPointZProperty = DependencyProperty.Register
            (
                "FirstPointZ",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.0,new PropertyChangedCallback(EverythingChanged))
            );
        /// <summary>
        /// The color is stored as a string that SurfaceColor parses; the validator rejects null and
        /// empty strings.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register
            (
                "Color",
                typeof(string),
                typeof(CubePlate),
                new PropertyMetadata("#FF92979A", new PropertyChangedCallback(EverythingChanged)) { },
                delegate(object value) { return !string.IsNullOrEmpty((string)value); }
            );
        /// <summary>
        /// Opacity must lie strictly between 0 and 1, so both 0 and 1 are rejected; the default
        /// 0.99999 sits just below the rejected upper bound.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register
            (
                "Opacity",
                typeof(double),
                typeof(CubePlate),
                new PropertyMetadata(0.99999, new PropertyChangedCallback(EverythingChanged)) { },
                delegate(object value)
                {
                    double v = (double)value;
                    return v > 0 && v < 1;
                }
            );

        /// <summary>
        /// Gets or sets PlateLength value
        /// </summary>
        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public double FirstPointX
        {
            get { return (double)GetValue(FirstPointXProperty); }
            set { SetValue(FirstPointXProperty, value); }
        }
        public double FirstPointY
        {
            get { return (double)GetValue(FirstPointYProperty); }
            set { SetValue(FirstPointYProperty, value); }
        }
        public double FirstPointZ
        {
            get { return (double)GetValue(FirstPointZProperty); }
            set { SetValue(FirstPointZProperty, value); }
        }
        /// <summary>
        /// The getter parses the Color string with ColorConverter on every read. The setter writes
        /// Color.ToString(), a hex string, back through ColorProperty, so the change callback still
        /// fires.
        /// </summary>
        public Color SurfaceColor
        {
            get { return (Color)ColorConverter.ConvertFromString((string)GetValue(ColorProperty)); }
            set { SetValue(ColorProperty, value.ToString()); }
        }
        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }
        /// <summary>
        /// Runs on every property change. GenerateMaterial must come first because
        /// CreateTriangleModel copies Material and BackMaterial into each triangle as it builds it;
        /// in the other order the new triangles would keep the previous material.
        /// </summary>
        protected static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CubePlate t = (CubePlate)obj;
            t.GenerateMaterial();
            t.GeneratePositions();
        }
        protected virtual void GeneratePositions()
        {
            Content = null;
            Model3DGroup gr = new Model3DGroup();
            Point3DCollection points = new Point3DCollection();
            Int32Collection triangleIndices = new Int32Collection();
            Vector3DCollection normals = new Vector3DCollection();
            // Corners 0-3 lie on the base plane y = FirstPointY, and corners 4-7 lie on y =
            // FirstPointY + Height, each directly above its base corner; with corner (0,0,0),
            // Width 2, Height 1 and Length 3, point6 is (2,1,3).
            Point3D point0 = new Point3D(FirstPointX,FirstPointY,FirstPointZ);
            Point3D point1 = new Point3D(FirstPointX+Width,FirstPointY,FirstPointZ);
            Point3D point2 = new Point3D(FirstPointX+Width,FirstPointY,FirstPointZ + Length);
            Point3D point3 = new Point3D(FirstPointX,FirstPointY,FirstPointZ +Length);
            Point3D point4 = new Point3D(FirstPointX,FirstPointY + Height,FirstPointZ);
            Point3D point5 = new Point3D(FirstPointX +Width,FirstPointY+Height,FirstPointZ);
            Point3D point6 = new Point3D(FirstPointX +Width,FirstPointY+Height,FirstPointZ+Length);
            Point3D point7 = new Point3D(FirstPointX,FirstPointY+Height,FirstPointZ +Length);
            
            // Each pair of triangles below forms one of the six faces, wound so that the
            // cross-product normal points out of the box. For example, on face 3,2,6 with Height 1
            // the edges (Width,0,0) and (0,1,0) give a normal along +Z, out of the face at z =
            // FirstPointZ + Length.
            if (Height >= 0)
            {
                gr.Children.Add(CreateTriangleModel(point3, point2, point6));
                gr.Children.Add(CreateTriangleModel(point3, point6, point7));

                gr.Children.Add(CreateTriangleModel(point2, point1, point5));
                gr.Children.Add(CreateTriangleModel(point2, point5, point6));

                gr.Children.Add(CreateTriangleModel(point1, point0, point4));
                gr.Children.Add(CreateTriangleModel(point1, point4, point5));

                gr.Children.Add(CreateTriangleModel(point0, point3, point7));
                gr.Children.Add(CreateTriangleModel(point0, point7, point4));

                gr.Children.Add(CreateTriangleModel(point7, point6, point5));
                gr.Children.Add(CreateTriangleModel(point7, point5, point4));

                gr.Children.Add(CreateTriangleModel(point2, point3, point0));
                gr.Children.Add(CreateTriangleModel(point2, point0, point1));
            }
            else
            {
                // A negative Height puts the top corners below the base, which mirrors the box and
                // would turn every normal inward, so each triangle here lists the same corners
                // with the last two swapped.
                gr.Children.Add(CreateTriangleModel(point3, point6, point2));
                gr.Children.Add(CreateTriangleModel(point3, point7, point6));

                gr.Children.Add(CreateTriangleModel(point2, point5, point1));
                gr.Children.Add(CreateTriangleModel(point2, point6, point5));

                gr.Children.Add(CreateTriangleModel(point1, point4, point0));
                gr.Children.Add(CreateTriangleModel(point1, point5, point4));

                gr.Children.Add(CreateTriangleModel(point0, point7, point3));
                gr.Children.Add(CreateTriangleModel(point0, point4, point7));

                gr.Children.Add(CreateTriangleModel(point7, point5, point6));
                gr.Children.Add(CreateTriangleModel(point7, point4, point5));

                gr.Children.Add(CreateTriangleModel(point2, point0, point3));
                gr.Children.Add(CreateTriangleModel(point2, point1, point0));
            }
            MeshGeometry3D plateGeometry = new MeshGeometry3D();
            plateGeometry.Positions = points;
            plateGeometry.TriangleIndices = triangleIndices;
            plateGeometry.Normals = normals;
            GeometryModel3D plateModel = new GeometryModel3D();
            plateModel.Geometry = plateGeometry;
            plateModel.Material = Material;
            plateModel.BackMaterial = Material;
            Content = gr;
        }
        /// <summary>
        /// Gives each triangle its own three vertices instead of sharing corners, so all three
        /// carry the same face normal and the face is shaded flat. Every triangle gets the same
        /// fixed three texture coordinates. The returned group holds one GeometryModel3D with the
        /// current Material and BackMaterial.
        /// </summary>
        protected virtual Model3DGroup CreateTriangleModel
            (Point3D point0, Point3D point1, Point3D point2)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            mesh.Positions.Add(point0);
            mesh.Positions.Add(point1);
            mesh.Positions.Add(point2);
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(2);
            Vector3D normal = CalculateNormal(point0, point1, point2); 
            mesh.Normals.Add(normal);
            mesh.Normals.Add(normal); 
            mesh.Normals.Add(normal); 
            mesh.TextureCoordinates.Add(new System.Windows.Point(1, 0));
            mesh.TextureCoordinates.Add(new System.Windows.Point(0, 0));
            mesh.TextureCoordinates.Add(new System.Windows.Point(1, 1)); 
            GeometryModel3D model = new GeometryModel3D(mesh, Material);
            model.BackMaterial = BackMaterial;
            Model3DGroup gr = new Model3DGroup();
            gr.Children.Add(model);
            return gr;
        }
        /// <summary>
        /// Appends three vertex indices to an index collection, as one triangle of a shared mesh,
        /// without creating any model.
        /// </summary>
        protected virtual void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }
        /// <summary>
        /// Returns the cross product of the edges point0 to point1 and point1 to point2 without
        /// normalizing it. Its length is twice the triangle's area and its direction follows the
        /// corner order. A face that collapses when an extent is zero gets the zero vector.
        /// </summary>
        protected virtual Vector3D CalculateNormal(Point3D point0, Point3D point1, Point3D point2)
        {
            Vector3D v0 = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            Vector3D v1 = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);
            return Vector3D.CrossProduct(v0,v1);
        }
        /// <summary>
        /// Computes the same normal as the overload above but appends it to the given collection
        /// instead of returning it.
        /// </summary>
        protected void CalculateNormal(Point3D point0, Point3D point1, Point3D point2, Vector3DCollection vectors)
        {
            Vector3D v0 = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            Vector3D v1 = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);
            Vector3D normal = Vector3D.CrossProduct(v0, v1);
            vectors.Add(normal);
        }
        /// <summary>
        /// One DiffuseMaterial serves both sides, so back faces look like front faces; the opacity
        /// is applied through the brush.
        /// </summary>
        protected virtual void GenerateMaterial()
        {
            DiffuseMaterial plateMaterial = new DiffuseMaterial();
            SolidColorBrush brush = new SolidColorBrush();
            brush.Opacity = Opacity;
            brush.Color = SurfaceColor;
            plateMaterial.Brush = brush;
            Material = plateMaterial;
            BackMaterial = plateMaterial;
        }
    }
}
