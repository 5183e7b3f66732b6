/*
 * Builds a thin black outline mesh and shows it as this visual's content. Every registered
 * property shares one change callback, which rebuilds the material first and the geometry second,
 * because the geometry step copies the current material onto its new model. A Square shape
 * produces an open box: a framed top and four framed sides, each a border around an empty window,
 * with no bottom. Any other shape produces a flat ring of quads in the plane at PointCenter.Y +
 * Height. Scope, the border width, is a plain property, so changing it alone triggers no rebuild.
 */
using NormeRex.Desktop.PlateControl.Enumerations;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    /// <summary>
    /// Each property change replaces Content with a new Model3DGroup. The Material and BackMaterial
    /// it writes are not declared here and come from ModelVisualBase.
    /// </summary>
    sealed class OutLineShape : ModelVisualBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutLineShape" /> class.
        /// </summary>
        public OutLineShape()
        {
        }
        /// <summary>
        /// Outward margin per unit of Scope. The square's outer corners are pushed out by
        /// minDoubleVal * (Scope / 2), so with Scope 0.2 the margin is 0.001.
        /// </summary>
        public static readonly double minDoubleVal = 0.01;

        #region Properties

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double),
            typeof(OutLineShape), new PropertyMetadata(0.0, EverythingChanged));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double),
            typeof(OutLineShape), new PropertyMetadata(0.0, EverythingChanged));

        public static readonly DependencyProperty PosShapeProperty = DependencyProperty.Register("PosShape", typeof(PlateControlPosShape),
            typeof(OutLineShape), new PropertyMetadata(PlateControlPosShape.Circle, EverythingChanged));

        /// <summary>
        /// Number of angular steps in the ring outline. Only the non-square branch reads it, and a
        /// value of 0 or less yields no triangles.
        /// </summary>
        public static readonly DependencyProperty SlicesProperty = DependencyProperty.Register("Slices", typeof(int),
            typeof(OutLineShape), new PropertyMetadata(12, EverythingChanged));

        /// <summary>
        /// Both shapes are offset from this point. The ring's center lies at (X, Y + Height, Z +
        /// Size), and the square's near corner lies at (X - Size/2, Y, Z + Size/2).
        /// </summary>
        public static readonly DependencyProperty PointCenterProperty =
            DependencyProperty.Register("PointCenter", typeof(Point3D),
                typeof(OutLineShape), new PropertyMetadata(new Point3D(0, 1, 0), EverythingChanged));

        /// <summary>
        /// Opacity of the black brush built in GenerateMaterial. It reaches the model only through
        /// the rebuild that a change here triggers.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = 
            DependencyProperty.Register("Opacity", typeof(double), typeof(OutLineShape),
                new PropertyMetadata(0.9999, EverythingChanged));

        /// <summary>
        /// Gets or sets the height of the outline.
        /// </summary>
        public double Height
        {
            get { return (double)this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the outline.
        /// </summary>
        public double Size
        {
            get { return (double)this.GetValue(SizeProperty); }
            set { this.SetValue(SizeProperty, value); }
        }

        public PlateControlPosShape PosShape
        {
            get { return (PlateControlPosShape)GetValue(PosShapeProperty); }
            set { SetValue(PosShapeProperty, value);  }
        }

        public int Slices
        {
            get { return (int)GetValue(SlicesProperty); }
            set { SetValue(SlicesProperty, value); }
        }

        public Point3D PointCenter
        {
            get { return (Point3D)GetValue(PointCenterProperty); }
            set { SetValue(PointCenterProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        /// <summary>
        /// Border width of the outline. It is not a dependency property, so assigning it causes no
        /// rebuild; the new value is used at the next change of any registered property.
        /// </summary>
        public double Scope { get; set; }

        #endregion Properties

        #region Callbacks

        /// <summary>
        /// Shared change callback for all six registered properties. Material must be generated
        /// before geometry because GeneratePosition assigns the current Material to the new model;
        /// in the reverse order the model would get the previous material.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var self = (OutLineShape)obj;
            self.GenerateMaterial();
            self.GeneratePosition();
        }

        #endregion Callbacks

        #region Generator

        /// <summary>
        /// Rebuilds the whole outline into a fresh Model3DGroup and assigns it to Content, so
        /// nothing from the previous geometry is kept. Any PosShape other than Square takes the
        /// ring branch.
        /// </summary>
        private void GeneratePosition()
        {
            Model3DGroup outLineModel = new Model3DGroup();
            if(PosShape == PlateControlPosShape.Square)
            {
                Point3DCollection positions = new Point3DCollection();
                Int32Collection triangles = new Int32Collection();

                // Halves Scope for the duration of the square build, so the window inset below is
                // Scope / 2. The value is doubled back at the end, leaving the property as it was.
                Scope *= 0.5;

                // Outer corners are pushed this far beyond the Size x Height box on each axis, so
                // the outline's outer faces lie just outside it.
                double realMinDoubleVal = minDoubleVal * Scope;
                // firstPoint is the corner with the smallest X and Z, and the square extends Size
                // from it in +X and +Z. With Size 2 and PointCenter (0, 1, 0) it spans X -1..1 and
                // Z 1..3.
                Point3D firstPoint = new Point3D(PointCenter.X - Size / 2, PointCenter.Y, 
                    PointCenter.Z + Size / 2);

                // Vertices 0-3 are the outer corners of the top face at Y + Height + margin,
                // expanded outward by the margin. Vertices 4-7 are the matching corners of the top
                // window, inset by the halved Scope.
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Height + realMinDoubleVal,
                    firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Height + realMinDoubleVal,
                    firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + realMinDoubleVal + Size, firstPoint.Y + realMinDoubleVal + Height,
                    firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + realMinDoubleVal + Size, firstPoint.Y + realMinDoubleVal + Height,
                    firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + realMinDoubleVal + Height, firstPoint.Z + Scope));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + realMinDoubleVal + Height, firstPoint.Z + Size - Scope));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + realMinDoubleVal + Height, 
                    firstPoint.Z + Size - Scope));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + realMinDoubleVal + Height, firstPoint.Z + Scope));
                // Vertices 8-9 are the bottom corners of the +Z side. Vertices 10-13 are that
                // side's window corners, inset by the halved Scope from its edges, top and bottom.
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y, firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + realMinDoubleVal + Size, firstPoint.Y,
                    firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + Height - Scope, firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + Scope, firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + Scope, firstPoint.Z + realMinDoubleVal + Size));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + Height - Scope,
                    firstPoint.Z + realMinDoubleVal + Size));
                // Vertices 14-15 are the bottom corners of the -Z side, and 16-19 are its window
                // corners. Vertices 20-23 and 24-27 are the window corners of the +X and -X sides,
                // which reuse the top and bottom corners already listed.
                positions.Add(new Point3D(firstPoint.X + realMinDoubleVal + Size, firstPoint.Y, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + Height - Scope, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Scope, firstPoint.Y + Scope, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + Scope, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Size - Scope, firstPoint.Y + Height - Scope, firstPoint.Z - realMinDoubleVal));
                positions.Add(new Point3D(firstPoint.X + Size + realMinDoubleVal, firstPoint.Y + Height - Scope,
                    firstPoint.Z + Size - Scope));
                positions.Add(new Point3D(firstPoint.X + Size + realMinDoubleVal, firstPoint.Y + Scope,
                    firstPoint.Z + Size - Scope));
                positions.Add(new Point3D(firstPoint.X + Size + realMinDoubleVal, firstPoint.Y + Scope, firstPoint.Z + Scope));
                positions.Add(new Point3D(firstPoint.X + Size + realMinDoubleVal, firstPoint.Y + Height - Scope, firstPoint.Z + Scope));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Height - Scope, firstPoint.Z + Scope));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Scope, firstPoint.Z + Scope));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Scope, firstPoint.Z + Size - Scope));
                positions.Add(new Point3D(firstPoint.X - realMinDoubleVal, firstPoint.Y + Height - Scope,
                    firstPoint.Z + Size - Scope));

                // Restores Scope; every vertex that depends on the halved value has been computed
                // by now.
                Scope *= 2;

                MeshGeometry3D geometry = new MeshGeometry3D();
                geometry.Positions = positions;

                // Top frame: eight triangles join outer corners 0-3 to window corners 4-7, two per
                // edge, leaving the window open.
                CreateTriangleModel(0, 1, 4, triangles);
                CreateTriangleModel(4, 1, 5, triangles);
                CreateTriangleModel(1, 2, 6, triangles);
                CreateTriangleModel(1, 6, 5, triangles);
                CreateTriangleModel(2, 3, 6, triangles);
                CreateTriangleModel(6, 3, 7, triangles);
                CreateTriangleModel(3, 0, 4, triangles);
                CreateTriangleModel(3, 4, 7, triangles);

                // Each following block of eight triangles frames one side face around its window
                // with a left, bottom, right and top strip. The order is the +Z side here, then
                // -Z, +X and -X; no bottom face is built.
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

                geometry.TriangleIndices = triangles;
                // Also exposes the mesh through the inherited Geometry property, which the ring
                // branch does not set.
                Geometry = geometry;

                GeometryModel3D model = new GeometryModel3D();
                model.Geometry = geometry;
                model.Material = Material;
                // WPF draws the back side of a triangle only when BackMaterial is set, so this
                // keeps every part of the open frame visible whatever its winding.
                model.BackMaterial = Material;

                outLineModel.Children.Add(model);
            }
            else
            {
                // In the ring branch, lowerPoint is the ring's center, raised by Height and
                // shifted by Size along Z from PointCenter.
                Point3D lowerPoint = new Point3D(PointCenter.X, PointCenter.Y + Height, PointCenter.Z + Size);
                Point3DCollection positions = new Point3DCollection();
                Int32Collection triangles = new Int32Collection();
                var tangentCalc = new Vector3D();

                // Creating rotation operator.
                var rotator = new AxisAngleRotation3D();
                var rotationOperator = new RotateTransform3D(rotator);
                rotator.Axis = new Vector3D(0, -1, 0);
                rotator.Angle = 0;
                // The Z terms cancel, leaving (0, 0, -Size / 4). The ring radii scale with this
                // length, so with Size 2 the vector is 0.5 long.
                tangentCalc = new Vector3D(0, 0, PointCenter.Z - Size / 4 - PointCenter.Z);

                // The inner radius is offsetLength * |tangent| = Size * Size / 8, and the outer
                // radius adds Scope * Size / 4. With Size 2 and Scope 0.2 these are 0.5 and 0.6.
                double offsetLength = Size / 2;

                // Runs Slices + 1 times so the last pair returns to the starting angle.
                for (int i = 0; i <= Slices; i++)
                {
                    // Setting the angle on the shared rotator changes rotationOperator.Value, so
                    // no new transform is needed per slice. With 12 slices each step is 30
                    // degrees; the last step always reaches 360.
                    rotator.Angle = i == 0 ? 0 : 360.0 * i / Slices;
                    var tangent = tangentCalc * rotationOperator.Value;

                    // Even indices hold inner-ring points and odd indices hold outer-ring points,
                    // so slice i owns positions 2i and 2i + 1.
                    positions.Add(lowerPoint + offsetLength * tangent);
                    positions.Add(lowerPoint + offsetLength * tangent + Scope * tangent);
                }

                // Each slice joins its pair to the next pair with two triangles. The highest index
                // used is 2 * Slices + 1, which exists because the first loop added Slices + 1
                // pairs. The two triangles have opposite winding, so the BackMaterial below is
                // what lets both render.
                for (int i = 0; i < Slices; i++)
                {
                    int firstIndicator = i * 2;

                    triangles.Add(firstIndicator);
                    triangles.Add(firstIndicator + 1);
                    triangles.Add(firstIndicator + 2);

                    triangles.Add(firstIndicator + 1);
                    triangles.Add(firstIndicator + 2);
                    triangles.Add(firstIndicator + 3);
                }

                MeshGeometry3D geometry = new MeshGeometry3D();

                geometry.Positions = positions;

                geometry.TriangleIndices = triangles;

                GeometryModel3D model = new GeometryModel3D();

                model.Geometry = geometry;
                model.Material = Material;
                model.BackMaterial = Material;

                outLineModel.Children.Add(model);
            }

            // Replacing Content discards the previous outline model entirely.
            Content = outLineModel;
        }

        /// <summary>
        /// Appends one triangle's three vertex indices; their order decides which side WPF treats
        /// as the front face.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Builds a new black diffuse material with the current Opacity and stores it in both
        /// Material and BackMaterial. GeneratePosition reads Material afterwards, so this must run
        /// first.
        /// </summary>
        private void GenerateMaterial()
        {
            DiffuseMaterial material = new DiffuseMaterial();

            SolidColorBrush solidColorBrush = new SolidColorBrush();

            solidColorBrush.Color = Colors.Black;

            solidColorBrush.Opacity = Opacity;

            material.Brush = solidColorBrush;

            Material = material;

            BackMaterial = material;
        }
        #endregion Generator
    }
}
