/*
 * Builds a black outline around a plate position as a 3D model: a hollow frame over the top and
 * four sides of a square box, or a flat ring for a round one. Each of the six dependency
 * properties routes its changes through EverythingChanged. That callback rebuilds the shared
 * material first and the mesh second, because the mesh copies the material as it is built. Scope,
 * the frame width, is a plain field, so setting it regenerates nothing until a dependency property
 * next changes. Each rebuild replaces Content with a new model group.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFPlateControl.Enumerations;

namespace WPFPlateControl.Control3D
{    
    internal sealed class OutLineShape : ModelVisualBase
    {
        /// <summary>
        /// This is multiplied by half of Scope to give the small offset that pushes the frame just
        /// outside the box faces; with Scope 2 the offset is 0.01 * 1 = 0.01.
        /// </summary>
        public static readonly double minDoubleVal = 0.01;
        /// <summary>
        /// Every property registers EverythingChanged, so any single change rebuilds both material
        /// and geometry; Height and Size default to 0, which gives a degenerate mesh until they are
        /// set.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(OutLineShape), new PropertyMetadata((double)0, EverythingChanged));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(OutLineShape), new PropertyMetadata((double)0, EverythingChanged));
        public static readonly DependencyProperty PosShapeProperty = DependencyProperty.Register("PosShape", typeof(PlateControlPosShape), typeof(OutLineShape), new PropertyMetadata(PlateControlPosShape.Circle, EverythingChanged));
        /// <summary>
        /// Slices is the number of angular steps in the round outline and must be positive: with 0
        /// the step angle is 360.0 / 0, and multiplying that infinity by 0 gives NaN.
        /// </summary>
        public static readonly DependencyProperty SlicesProperty = DependencyProperty.Register("Slices", typeof(int), typeof(OutLineShape), new PropertyMetadata(12, EverythingChanged));
        public static readonly DependencyProperty PointCenterProperty = DependencyProperty.Register("PointCenter", typeof(Point3D), typeof(OutLineShape), new PropertyMetadata(new Point3D(0, 1, 0), EverythingChanged));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(OutLineShape), new PropertyMetadata(0.9999, EverythingChanged));

        /// <summary>
        /// Width of the frame band: the square build uses half of it, and the round build scales it
        /// by the step vector. It is not a dependency property, so changing it triggers no rebuild.
        /// </summary>
        private double scope;

        public double Height
        {
            get
            {
                return (double)GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }

        public double Size
        {
            get
            {
                return (double)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        public PlateControlPosShape PosShape
        {
            get
            {
                return (PlateControlPosShape)GetValue(PosShapeProperty);
            }
            set
            {
                SetValue(PosShapeProperty, value);
            }
        }

        public int Slices
        {
            get
            {
                return (int)GetValue(SlicesProperty);
            }
            set
            {
                SetValue(SlicesProperty, value);
            }
        }

        public Point3D PointCenter
        {
            get
            {
                return (Point3D)GetValue(PointCenterProperty);
            }
            set
            {
                SetValue(PointCenterProperty, value);
            }
        }

        public double Opacity
        {
            get
            {
                return (double)GetValue(OpacityProperty);
            }
            set
            {
                SetValue(OpacityProperty, value);
            }
        }

        public double Scope
        {
            get
            {
                return scope;
            }
            set
            {
                scope = value;
            }
        }

        /// <summary>
        /// Material must be generated before position, because GeneratePosition assigns
        /// this.Material to each new GeometryModel3D; with the order swapped, the new mesh would
        /// get the previous material.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            OutLineShape cowmo = (OutLineShape)obj;
            cowmo.GenerateMaterial();
            cowmo.GeneratePosition();
        }

        private void GeneratePosition()
        {
            // A fresh group is built on each call and assigned to Content at the end, so the
            // previous model is replaced rather than edited.
            Model3DGroup cmdMain = new Model3DGroup();

            if (this.PosShape == PlateControlPosShape.Square)
            {
                Point3DCollection pc = new Point3DCollection();
                Int32Collection triangles = new Int32Collection();

                // Scope is halved for the square build and doubled back afterwards, so the inner
                // rectangles are inset by half the stored Scope while the property reads the same
                // after the call.
                this.Scope *= 0.5;

                double minDoublevalScope = minDoubleVal * this.Scope;
                // point3D1 is the box corner at minimum X and Z: X spans PointCenter.X plus or
                // minus Size/2, and Z spans PointCenter.Z + Size/2 to PointCenter.Z + 3*Size/2.
                // For example, Size 10 with PointCenter (0,1,0) gives the corner (-5, 1, 5).
                Point3D point3D1 = new Point3D(this.PointCenter.X - this.Size / 2, this.PointCenter.Y, this.PointCenter.Z + this.Size / 2);

                // Indices 0-3 are the outer top rectangle, raised and widened by the offset; with
                // Size 10, Height 5 and Scope 2 the first one is (-5.01, 6.01, 4.99).
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Height + minDoublevalScope, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Height + minDoublevalScope, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + minDoublevalScope + this.Size, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + minDoublevalScope + this.Size, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z - minDoublevalScope));

                // Indices 4-7 are the inner top rectangle, inset by half of Scope on every side;
                // with the same numbers the first one is (-4, 6.01, 6), which leaves a band about
                // 1 unit wide.
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z + this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z + this.Size - this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z + this.Size - this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + minDoublevalScope + this.Height, point3D1.Z + this.Scope));

                // Indices 8-13 serve the +Z face just beyond Z + Size. Points 8 and 9 are its
                // outer bottom corners at the base Y, and 10-13 form the inner rectangle inset by
                // half of Scope. The face's outer top corners are the existing points 1 and 2.
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + minDoublevalScope + this.Size, point3D1.Y, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + this.Height - this.Scope, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + this.Scope, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + this.Scope, point3D1.Z + minDoublevalScope + this.Size));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + this.Height - this.Scope, point3D1.Z + minDoublevalScope + this.Size));

                // Indices 14-19 do the same for the -Z face, whose outer top corners are the
                // existing points 0 and 3.
                pc.Add(new Point3D(point3D1.X + minDoublevalScope + this.Size, point3D1.Y, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + this.Height - this.Scope, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X + this.Scope, point3D1.Y + this.Scope, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + this.Scope, point3D1.Z - minDoublevalScope));
                pc.Add(new Point3D(point3D1.X + this.Size - this.Scope, point3D1.Y + this.Height - this.Scope, point3D1.Z - minDoublevalScope));

                // Indices 20-23 are the inner rectangle of the +X face, whose outer corners are 2,
                // 9, 14 and 3.
                pc.Add(new Point3D(point3D1.X + this.Size + minDoublevalScope, point3D1.Y + this.Height - this.Scope, point3D1.Z + this.Size - this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Size + minDoublevalScope, point3D1.Y + this.Scope, point3D1.Z + this.Size - this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Size + minDoublevalScope, point3D1.Y + this.Scope, point3D1.Z + this.Scope));
                pc.Add(new Point3D(point3D1.X + this.Size + minDoublevalScope, point3D1.Y + this.Height - this.Scope, point3D1.Z + this.Scope));

                // Indices 24-27 are the inner rectangle of the -X face, whose outer corners are 1,
                // 8, 15 and 0; no points lie on the bottom, so the frame has no underside.
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Height - this.Scope, point3D1.Z + this.Scope));
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Scope, point3D1.Z + this.Scope));
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Scope, point3D1.Z + this.Size - this.Scope));
                pc.Add(new Point3D(point3D1.X - minDoublevalScope, point3D1.Y + this.Height - this.Scope, point3D1.Z + this.Size - this.Scope));

                this.Scope *= 2;

                MeshGeometry3D mg = new MeshGeometry3D();
                mg.Positions = pc;

                // Each face gets eight triangles that join its four outer corners to its four
                // inner ones, forming a rectangular ring with an open centre; the order is top,
                // +Z, -Z, +X, then -X.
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
		
		mg.TriangleIndices = triangles;
                this.Geometry = mg;

                GeometryModel3D gm = new GeometryModel3D();
                gm.Geometry = mg;
                gm.Material = this.Material;
                // Front and back use the same material, so the frame looks the same whichever way
                // a triangle faces.
                gm.BackMaterial = this.Material;

                cmdMain.Children.Add(gm);
            }
            else
            {
                // The round outline is a flat ring in the plane Y = PointCenter.Y + Height,
                // centred at X = PointCenter.X and Z = PointCenter.Z + Size.
                Point3D centerDownAxis = new Point3D(this.PointCenter.X, this.PointCenter.Y + this.Height, this.PointCenter.Z + this.Size);               

                Point3DCollection positions = new Point3DCollection();
                Int32Collection triangleIndices = new Int32Collection();
                
                AxisAngleRotation3D axisAngle = new AxisAngleRotation3D();
                RotateTransform3D rotate = new RotateTransform3D(axisAngle);
                axisAngle.Axis = new Vector3D(0, -1, 0);
                axisAngle.Angle = 0;

                // The PointCenter.Z terms cancel, leaving a step vector of (0, 0, -Size/4), which
                // is rotated about the Y axis at each step; with Size 8 its length is 2.
                Vector3D point0 = new Vector3D(0, 0, this.PointCenter.Z - (this.Size / 4) - this.PointCenter.Z);

                double radiusUp = this.Size / 2;

                // Each step adds an inner point at radiusUp times the rotated vector and an outer
                // point a further Scope times it, so Size 8 with Scope 1 gives a ring from radius
                // 8 to radius 10. Running i up to Slices repeats the 0-degree pair at 360 degrees,
                // which closes the ring.
                for (int i = 0; i <= this.Slices; i++)
                {
                    axisAngle.Angle = (360.0 / this.Slices) * i;
                    Vector3D p0 = point0 * rotate.Value;
                    positions.Add(centerDownAxis + (radiusUp * p0));
                    positions.Add(centerDownAxis + (radiusUp * p0) + (this.Scope * p0));
                }

                // Pairs are stored as even inner and odd outer indices, so each step joins pair i
                // to pair i + 1 with two triangles that form one segment of the ring.
                for (int i = 0; i <= this.Slices; i++)
                {
                    int pom = i * 2;
                    triangleIndices.Add(pom + 0);
                    triangleIndices.Add(pom + 1);
                    triangleIndices.Add(pom + 2);
                    triangleIndices.Add(pom + 1);
                    triangleIndices.Add(pom + 2);
                    triangleIndices.Add(pom + 3);
                }

                MeshGeometry3D mg = new MeshGeometry3D();
                mg.Positions = positions;
                mg.TriangleIndices = triangleIndices;

                GeometryModel3D gm = new GeometryModel3D();
                gm.Geometry = mg;
                gm.Material = this.Material;
                gm.BackMaterial = this.Material;

                cmdMain.Children.Add(gm);
            }

            this.Content = cmdMain;
        }

        /// <summary>
        /// Appends one triangle's three indices; the order of the arguments sets the winding and so
        /// which side counts as front.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);          
        }

        /// <summary>
        /// Opacity is applied to the black brush rather than to the material, and one material
        /// object serves both front and back faces.
        /// </summary>
        private void GenerateMaterial()
        {
            DiffuseMaterial dm = new DiffuseMaterial();
            SolidColorBrush b = new SolidColorBrush();
            b.Color = Colors.Black;
            b.Opacity = this.Opacity;
            dm.Brush = b;

            this.Material = dm;
            this.BackMaterial = dm;
        }
    }
}
