/*
 * Draws a plate as a box in 3D from two models held in one group: a coloured carcass with four
 * sides and a bottom, and a separate top face textured with a WPF visual. The constructor creates
 * both models once and sets the group as Content. Later regeneration only replaces their Geometry
 * and Material. A change to IsHidden rebuilds the positions, the carcass colour and the top
 * texture, while a change to VisualPlate rebuilds only the top texture.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFPlateControl.Control3D
{
    /// <summary>
    /// Class for creating a plate in form of cube in 3D space.
    /// </summary>
    internal class Plate : CubePlate
    {
        public static readonly DependencyProperty isHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(Plate), new PropertyMetadata(false, EverythingChanged));
        public static readonly DependencyProperty VisualPlateProperty = DependencyProperty.Register("VisualPlate", typeof(Visual), typeof(Plate), new PropertyMetadata(null, VisualChanged));

        /// <summary>
        /// The carcass and top are separate models so the top can carry a visual brush while the
        /// rest uses a plain colour.
        /// </summary>
        private GeometryModel3D carcassGeometry; 
        private GeometryModel3D topGeometry;  
        private Model3DGroup plateModel;
        
        public Plate()
        {
            carcassGeometry = new GeometryModel3D();
            topGeometry = new GeometryModel3D();

            plateModel = new Model3DGroup();
            plateModel.Children.Add(carcassGeometry);
            plateModel.Children.Add(topGeometry);

            this.Content = plateModel;
        }

        public bool IsHidden
        {
            get 
            { 
                return (bool)GetValue(isHiddenProperty);
            }
            set 
            {
                SetValue(isHiddenProperty, value);
            }
        }

        public Visual VisualPlate
        {
            get 
            { 
                return (Visual)GetValue(VisualPlateProperty);
            }
            set 
            {
                SetValue(VisualPlateProperty, value);
            }
        }
        
        protected static void VisualChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Plate cowmo = (Plate)(obj);

            cowmo.GenerateVisual();
        }

        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Plate cowmo = (Plate)obj;
            cowmo.GeneratePositions();
            cowmo.GenerateMaterial();
            cowmo.GenerateVisual();
        }

        /// <summary>
        /// Calculates position cube points and generates cubes
        /// </summary>
        protected override void GeneratePositions()
        {
            Point3DCollection positions = new Point3DCollection();
            Point3DCollection topPositions = new Point3DCollection();
            Int32Collection triangleIndices = new Int32Collection();
            Int32Collection topTriangleIndices = new Int32Collection();
            PointCollection PosTextCoord = new PointCollection();

            positions.Add(new Point3D(this.FirstPointX, this.FirstPointY, this.FirstPointZ));
            positions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY, this.FirstPointZ));
            positions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY, this.FirstPointZ + this.Length));
            positions.Add(new Point3D(this.FirstPointX, this.FirstPointY, this.FirstPointZ + this.Length));

            positions.Add(new Point3D(this.FirstPointX, this.FirstPointY + this.Height, this.FirstPointZ));
            positions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY + this.Height, this.FirstPointZ));
            positions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY + this.Height, this.FirstPointZ + this.Length));
            positions.Add(new Point3D(this.FirstPointX, this.FirstPointY + this.Height, this.FirstPointZ + this.Length));

            topPositions.Add(new Point3D(this.FirstPointX, this.FirstPointY + this.Height, this.FirstPointZ));
            topPositions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY + this.Height, this.FirstPointZ));
            topPositions.Add(new Point3D(this.FirstPointX + this.Width, this.FirstPointY + this.Height, this.FirstPointZ + this.Length));
            topPositions.Add(new Point3D(this.FirstPointX, this.FirstPointY + this.Height, this.FirstPointZ + this.Length));

            // When the plate is hidden, the index and texture collections stay empty, so both
            // meshes keep their points but have no triangles and nothing is drawn.
            if (!IsHidden)
            {
                // Each of the four side faces is split into two triangles over a bottom corner
                // pair and the matching top pair, then the bottom face at FirstPointY follows. The
                // carcass has no top face; the top mesh draws it.
                CreateTriangleModel(3, 2, 6, triangleIndices);
                CreateTriangleModel(3, 6, 7, triangleIndices);

                CreateTriangleModel(2, 1, 5, triangleIndices);
                CreateTriangleModel(2, 5, 6, triangleIndices);

                CreateTriangleModel(1, 0, 4, triangleIndices);
                CreateTriangleModel(1, 4, 5, triangleIndices);

                CreateTriangleModel(0, 3, 7, triangleIndices);
                CreateTriangleModel(0, 7, 4, triangleIndices);

                CreateTriangleModel(2, 3, 0, triangleIndices);
                CreateTriangleModel(2, 0, 1, triangleIndices);

                // The top face uses the corner order of topPositions, so index 0 is at
                // FirstPointX, FirstPointZ and index 2 at the opposite corner.
                CreateTriangleModel(3, 2, 1, topTriangleIndices);
                CreateTriangleModel(3, 1, 0, topTriangleIndices); 

                // Texture coordinates follow topPositions one to one, mapping (0,0) to
                // FirstPointX, FirstPointZ and (1,1) to the corner at plus Width and plus Length,
                // so the whole visual covers the top exactly once.
                PosTextCoord.Add(new Point(0.0, 0.0));
                PosTextCoord.Add(new Point(1.0, 0.0));
                PosTextCoord.Add(new Point(1.0, 1.0));
                PosTextCoord.Add(new Point(0.0, 1.0));
            }

            MeshGeometry3D carcassMeshGeometry = new MeshGeometry3D();
            MeshGeometry3D topMeshGeometry = new MeshGeometry3D();
            
            carcassMeshGeometry.Positions = positions;
            carcassMeshGeometry.TriangleIndices = triangleIndices;

            topMeshGeometry.Positions = topPositions;
            topMeshGeometry.TriangleIndices = topTriangleIndices;
            topMeshGeometry.TextureCoordinates = PosTextCoord;

            this.carcassGeometry.Geometry = carcassMeshGeometry;
            this.topGeometry.Geometry = topMeshGeometry;
        }

        protected override void GenerateMaterial()
        {
            // Only the carcass takes its colour from SurfaceColor; the top keeps the material that
            // GenerateVisual sets.
            this.carcassGeometry.Material = new DiffuseMaterial(new SolidColorBrush(this.SurfaceColor));
        }

        private void GenerateVisual()
        {
            DiffuseMaterial mat = new DiffuseMaterial();
            // A VisualBrush paints VisualPlate as it currently looks, stretched over the top
            // face's texture coordinates.
            mat.Brush = new VisualBrush(this.VisualPlate);
            
            this.topGeometry.Material = mat;
        }
    }
}
