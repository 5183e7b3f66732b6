/*
 * A base 3D plate whose dependency properties for corner, size and material each rebuild its
 * geometry through the virtual GeneratePositions. The base version adds one cuboid child built
 * from FirstPoint. Derived classes such as Axis override it and read the protected FirstPointX/Y/Z
 * fields instead, which only generatePosition sets from grid indices. Cuboids come from getCube,
 * which turns eight ordered corners into a twelve-triangle mesh.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    public class CubePlate : ModelVisual3D
    {
        /// <summary>
        /// Corner used by derived geometry. These fields change only in generatePosition, so
        /// setting FirstPoint alone does not move them.
        /// </summary>
        protected double FirstPointX;
        protected double FirstPointY;
        protected double FirstPointZ;

        /// <summary>
        /// FirstPoint and every size and material property share EverythingChanged, so any change
        /// rebuilds all geometry.
        /// </summary>
        public static readonly DependencyProperty FirstPointProperty =
            DependencyProperty.Register(nameof(FirstPoint), typeof(Point3D), typeof(CubePlate), 
            new PropertyMetadata(new Point3D(0,0,0), EverythingChanged));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double), typeof(CubePlate), 
            new PropertyMetadata(App.MyConstants.PlateHeight3D, EverythingChanged));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(double), typeof(CubePlate), 
            new PropertyMetadata(App.MyConstants.PlateWidth3D, EverythingChanged));

        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register(nameof(Length), typeof(double), typeof(CubePlate), 
            new PropertyMetadata(App.MyConstants.PlateLength3D, EverythingChanged));

        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register(nameof(Material), typeof(Material), typeof(CubePlate), 
            new PropertyMetadata(Materials.LightGray, EverythingChanged));

        public Point3D FirstPoint
        {
            get => (Point3D)GetValue(FirstPointProperty);
            set => SetValue(FirstPointProperty, value);
        }
        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }
        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }
        public double Length
        {
            get => (double)GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }
        public Material Material
        {
            get => (Material)GetValue(MaterialProperty);
            set => SetValue(MaterialProperty, value);
        }

        #region PointPositionSetup

        /// <summary>
        /// Dispatches to the virtual GeneratePositions, so for an Axis its override runs.
        /// </summary>
        protected static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((CubePlate)obj).GeneratePositions();
        }

        /// <summary>
        /// Places the corner on a grid of Width × Height cells: X = (i − scale)·Width, Y =
        /// j·Height, and Z is taken from FirstPoint. Example: i 3, scale 1 and Width 2 give X 4.
        /// </summary>
        protected void generatePosition(int i, int j, int scale)
        {
            FirstPointX = (i * Width) - (scale * Width);
            FirstPointY = (j * Height);
            FirstPointZ = FirstPoint.Z;
        }

        protected virtual void GeneratePositions()
        {
            // Clearing first keeps repeated property changes from stacking cubes.
            Children.Clear();

            // The cuboid spans Width along +X, Height along +Y and Length back toward −Z from
            // FirstPoint.
            var point = new Point3DCollection
            {
                new Point3D(FirstPoint.X, FirstPoint.Y + Height, FirstPoint.Z),
                new Point3D(FirstPoint.X, FirstPoint.Y, FirstPoint.Z),
                new Point3D(FirstPoint.X + Width, FirstPoint.Y, FirstPoint.Z),
                new Point3D(FirstPoint.X + Width, FirstPoint.Y + Height, FirstPoint.Z),
                new Point3D(FirstPoint.X, FirstPoint.Y + Height, FirstPoint.Z - Length),
                new Point3D(FirstPoint.X, FirstPoint.Y, FirstPoint.Z - Length),
                new Point3D(FirstPoint.X + Width, FirstPoint.Y, FirstPoint.Z - Length),
                new Point3D(FirstPoint.X + Width, FirstPoint.Y + Height, FirstPoint.Z - Length)
            };

            Children.Add(new ModelVisual3D { Content = getCube(point) });
        }

        #endregion

        #region Triangles
        /// <summary>
        /// Appends one triangle's three vertex indices; their order sets the winding and so which
        /// side of the triangle faces out.
        /// </summary>
        protected void CreateTriangleModel(int p0, int p1, int p2, Int32Collection triangleIndices)
        {
            triangleIndices.Add(p0);
            triangleIndices.Add(p1);
            triangleIndices.Add(p2);
        }
        #endregion

        #region CubeCreation

        /// <summary>
        /// Corners 0–3 are one face and 4–7 the matching corners of the opposite face, so corners i
        /// and i + 4 share X and Y. The twelve triangles cover the six faces, two each.
        /// </summary>
        protected virtual GeometryModel3D getCube(Point3DCollection p)
        {
            var TriangleIndices = new Int32Collection();
            CreateTriangleModel(0, 1, 3, TriangleIndices);
            CreateTriangleModel(3, 1, 2, TriangleIndices);
            CreateTriangleModel(2, 6, 3, TriangleIndices);
            CreateTriangleModel(7, 3, 6, TriangleIndices);
            CreateTriangleModel(7, 6, 5, TriangleIndices);
            CreateTriangleModel(7, 5, 4, TriangleIndices);
            CreateTriangleModel(4, 5, 0, TriangleIndices);
            CreateTriangleModel(5, 1, 0, TriangleIndices);
            CreateTriangleModel(3, 4, 0, TriangleIndices);
            CreateTriangleModel(3, 7, 4, TriangleIndices);
            CreateTriangleModel(2, 1, 5, TriangleIndices);
            CreateTriangleModel(6, 2, 5, TriangleIndices);

            var cube = new GeometryModel3D();
            var _meshGeometry3D = new MeshGeometry3D()
            {
                Positions = p,
                TriangleIndices = TriangleIndices
            };

            cube.Geometry = _meshGeometry3D;
            cube.Material = Material;
            return cube;
        }
        #endregion
    }
}
