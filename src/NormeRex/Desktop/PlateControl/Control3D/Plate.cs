/*
 * Draws a box-shaped plate as two meshes in one Model3DGroup: a colored carcass made of the four
 * sides and the bottom, and a separate top quad textured with a WPF Visual. The constructor
 * creates both models once and sets Content, and the generators later only swap their Geometry and
 * Material. Changing IsHidden rebuilds geometry, color and texture, while changing VisualPlate
 * rebuilds only the texture. When IsHidden is true the meshes keep their vertices but get no
 * triangles, so nothing is drawn.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    /// <summary>
    /// Width, Height, Length, the FirstPoint coordinates and SurfaceColor are inherited; this class
    /// overrides how they become meshes.
    /// </summary>
    class Plate: CubePlate
    {
        #region Variables

        // Settings.
        GeometryModel3D carcassGeometry;
        /// <summary>
        /// Holds only the textured top quad, kept apart from the carcass so it can carry its own
        /// VisualBrush material.
        /// </summary>
        GeometryModel3D topGeometry;
        Model3DGroup plateModel;

        #endregion Variables

        /// <summary>
        /// Initializes a new instance of the <see cref="Plate"/> class.
        /// </summary>
        public Plate()
        {
            carcassGeometry = new GeometryModel3D();
            topGeometry = new GeometryModel3D();
            plateModel = new Model3DGroup();
            plateModel.Children.Add(carcassGeometry);
            plateModel.Children.Add(topGeometry);
            // Content is set once here; later rebuilds mutate the two child models in place.
            Content = plateModel;
        }

        #region Properties

        /// <summary>
        /// Changing IsHidden runs the full rebuild of positions, material and texture.
        /// </summary>
        public static readonly DependencyProperty isHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(Plate), new PropertyMetadata(false, EverythingChanged));

        /// <summary>
        /// Changing VisualPlate regenerates only the top texture.
        /// </summary>
        public static readonly DependencyProperty VisualPlateProperty = DependencyProperty.Register("VisualPlate", typeof(Visual), typeof(Plate), new PropertyMetadata(null, VisualChanged));

        public bool IsHidden
        {
            get { return (bool)GetValue(isHiddenProperty); }
            set { SetValue(isHiddenProperty, value); }
        }

        public Visual VisualPlate
        {
            get { return (Visual)GetValue(VisualPlateProperty); }
            set { SetValue(VisualPlateProperty, value); }
        }
        #endregion Properties

        #region Callbacks

        protected static void VisualChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Plate self = (Plate)obj;
            self.GenerateVisual();
        }

        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var self = (Plate)obj;
            self.GeneratePositions();
            self.GenerateMaterial();
            self.GenerateVisual();
        }

        #endregion Callbacks

        #region Generator

        /// <summary>
        /// Vertices 0-3 are the bottom corners and 4-7 the top corners of a Width x Height x Length
        /// box starting at FirstPoint. The top quad gets its own copy of corners 4-7 so it can
        /// carry texture coordinates.
        /// </summary>
        protected override void GeneratePositions()
        {
            Point3DCollection points = new Point3DCollection();
            Point3DCollection pointsVisual = new Point3DCollection();

            Int32Collection triangles = new Int32Collection();
            Int32Collection trianglesVisual = new Int32Collection();

            PointCollection texCoords = new PointCollection();

            // Building points.
            points.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ));
            points.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ));
            points.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ + Length));
            points.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ + Length));
            points.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ));
            points.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ));
            points.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ + Length));
            points.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ + Length));

            pointsVisual.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ));
            pointsVisual.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ));
            pointsVisual.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ + Length));
            pointsVisual.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ + Length));

            // When hidden, both index lists and the texture coordinates stay empty, so the meshes
            // keep their positions but draw no triangles.
            if (!IsHidden)
            {
                // Building triangles.
                CreateTriangleModel(3, 2, 6, triangles);
                CreateTriangleModel(3, 6, 7, triangles);

                CreateTriangleModel(2, 1, 5, triangles);
                CreateTriangleModel(2, 5, 6, triangles);

                CreateTriangleModel(1, 0, 4, triangles);
                CreateTriangleModel(1, 4, 5, triangles);

                CreateTriangleModel(0, 3, 7, triangles);
                CreateTriangleModel(0, 7, 4, triangles);

                // Bottom face. The carcass has no top face; the textured quad is drawn there
                // instead.
                CreateTriangleModel(2, 3, 0, triangles);
                CreateTriangleModel(2, 0, 1, triangles);

                CreateTriangleModel(3, 2, 1, trianglesVisual);
                CreateTriangleModel(3, 1, 0, trianglesVisual);
                // Maps top corners 0-3 to the unit square in order, stretching the whole visual
                // once across the top face.
                texCoords.Add(new Point(0, 0));
                texCoords.Add(new Point(1, 0));
                texCoords.Add(new Point(1, 1));
                texCoords.Add(new Point(0, 1));
            }

            // Assembling 3D model.
            MeshGeometry3D geometry = new MeshGeometry3D();
            MeshGeometry3D geometryVisual = new MeshGeometry3D();

            geometry.Positions = points;
            geometry.TriangleIndices = triangles;

            geometryVisual.Positions = pointsVisual;
            geometryVisual.TriangleIndices = trianglesVisual;
            geometryVisual.TextureCoordinates = texCoords;

            carcassGeometry.Geometry = geometry;
            topGeometry.Geometry = geometryVisual;
        }

        /// <summary>
        /// Only the carcass is colored here; the top's material comes from GenerateVisual.
        /// </summary>
        protected override void GenerateMaterial()
        {
            carcassGeometry.Material = new DiffuseMaterial(new SolidColorBrush(SurfaceColor));
        }

        /// <summary>
        /// Wraps VisualPlate in a VisualBrush on a new material each time, so the top shows
        /// whichever visual is currently assigned.
        /// </summary>
        private void GenerateVisual()
        {
            DiffuseMaterial topMaterial = new DiffuseMaterial();
            topMaterial.Brush = new VisualBrush(VisualPlate);
            topGeometry.Material = topMaterial;
        }
        #endregion Generator
    }
}
