/*
 * Builds a thin black outline mesh that marks a plate position in a 3D scene, either as a hollow
 * square box or as a flat ring, depending on PositionShape. Every dependency property routes to
 * one callback that rebuilds the material first and the mesh second, because the mesh code reads
 * Material when it creates its model. Scope is a plain property, so it is read at the next rebuild
 * but never starts one. Each rebuild replaces Content with a new Model3DGroup.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using WPFPlateControl.Control3D;
using WPFPlateControl.Enumerations;

namespace PlateControls
{
	sealed class PlatePositionVisual : ModelVisualBase
	{
        /// <summary>
        /// Fraction of the halved Scope by which the square's outer corners stand out past Size and
        /// Height; with Scope 0.2 the offset is 0.01 * 0.1 = 0.001.
        /// </summary>
        public static readonly double EdgeRatio = 0.01;

        /// <summary>
        /// Registered under FrameHeight while the wrapper is Height, and every property below
        /// likewise has a registered name that differs from its wrapper. All share the
        /// EverythingChanged callback, which WPF does not run for default values, so no mesh exists
        /// until a property is set to a different value.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
			DependencyProperty.Register("FrameHeight", typeof(double), typeof(PlatePositionVisual),
			new PropertyMetadata(0.0, EverythingChanged));
		
        public static readonly DependencyProperty SizeProperty =
			DependencyProperty.Register("FrameWidth", typeof(double), typeof(PlatePositionVisual),
			new PropertyMetadata(0.0, EverythingChanged));

        public static readonly DependencyProperty PositionShapeProperty =
			DependencyProperty.Register("FramePlace", typeof(PlateControlPosShape), typeof(PlatePositionVisual),
			new PropertyMetadata(PlateControlPosShape.Circle, EverythingChanged));

        /// <summary>
        /// Number of angular steps in the ring; the square ignores it. Zero yields one point pair
        /// and no triangles, and a negative count yields an empty mesh.
        /// </summary>
        public static readonly DependencyProperty SegmentCountProperty =
			DependencyProperty.Register("FrameCountOfTick", typeof(int), typeof(PlatePositionVisual),
			new PropertyMetadata(12, EverythingChanged));

        /// <summary>
        /// Both shapes are centred on X = Origin.X and Z = Origin.Z + Size; the square spans
        /// Origin.Y up to Origin.Y + Height, and the ring lies flat at Origin.Y + Height.
        /// </summary>
        public static readonly DependencyProperty OriginProperty =
			DependencyProperty.Register("FrameCenterPoint", typeof(Point3D), typeof(PlatePositionVisual),
			new PropertyMetadata(new Point3D(0, 1, 0), EverythingChanged));
		
        /// <summary>
        /// Applied as the opacity of the black brush in GenerateMaterial.
        /// </summary>
        public static readonly DependencyProperty SurfaceOpacityProperty =
			DependencyProperty.Register("FrameOpacity", typeof(double), typeof(PlatePositionVisual),
			new PropertyMetadata(0.9999, EverythingChanged));

		public double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		public double Size
		{
			get { return (double)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		public PlateControlPosShape PositionShape
		{
			get { return (PlateControlPosShape)GetValue(PositionShapeProperty); }
			set { SetValue(PositionShapeProperty, value); }
		}

		public int SegmentCount
		{
			get { return (int)GetValue(SegmentCountProperty); }
			set { SetValue(SegmentCountProperty, value); }
		}

		public Point3D Origin
		{
			get { return (Point3D)GetValue(OriginProperty); }
			set { SetValue(OriginProperty, value); }
		}

		public double SurfaceOpacity
		{
			get { return (double)GetValue(SurfaceOpacityProperty); }
			set { SetValue(SurfaceOpacityProperty, value); }
		}

        /// <summary>
        /// Thickness read by both shapes: the square uses half of it as the inset of each window,
        /// and the ring scales its band width by it. Setting it does not rebuild the mesh.
        /// </summary>
        public double Scope { get; set; }

        /// <summary>
        /// GenerateMaterial must run first so that the new Material is the one attached to the
        /// freshly built model.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			PlatePositionVisual frame = (PlatePositionVisual)obj;
			frame.GenerateMaterial();
			frame.GenerateModelVisual3D();
		}
        
        /// <summary>
        /// Builds one GeometryModel3D for the chosen shape and gives it the same Material on both
        /// sides, so triangle winding never hides a face.
        /// </summary>
        private void GenerateModelVisual3D()
		{
			Model3DGroup model3DGroup = new Model3DGroup();
            if (PositionShape == PlateControlPosShape.Square)
            {
                Point3DCollection point3DCollection = new Point3DCollection();
                Int32Collection int32Collection = new Int32Collection();

                // Scope is halved in place for the vertex math and doubled back once all vertices
                // are placed, so callers read the value they set; Scope 0.2 becomes 0.1 here,
                // which insets every window by 0.1.
                Scope = Scope / 2;
                double scopeBefore = EdgeRatio * Scope;

                // Corner with the lowest X and the Z where the box starts; with Origin (0,1,0) and
                // Size 2 it is (-1, 1, 1), so the box spans X -1 to 1 and Z 1 to 3.
                Point3D centerPoint = new Point3D(Origin.X - Size / 2, Origin.Y, Origin.Z + Size / 2);

                //*--------------------0--------------------
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Height + (scopeBefore), centerPoint.Z - (scopeBefore)));
                // With the point above, indices 0-3 are the top outer corners, widened in X and Z
                // and raised by scopeBefore.
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Height + (scopeBefore), centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + (scopeBefore) + Size, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + (scopeBefore) + Size, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z - (scopeBefore)));

                //*--------------------1--------------------
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z + Scope));
                // With the point above, indices 4-7 are the corners of the top window, inset by
                // the halved Scope and raised like the outer corners.
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z + Size - Scope));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z + Size - Scope));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + (scopeBefore) + Height, centerPoint.Z + Scope));

                //*--------------------2--------------------
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y, centerPoint.Z + (scopeBefore) + Size));
                // Indices 8-13 lie on the +Z face: 8 and 9 are its bottom outer corners and 10-13
                // its window corners; its top corners reuse 1 and 2.
                point3DCollection.Add(new Point3D(centerPoint.X + (scopeBefore) + Size, centerPoint.Y, centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + Height - Scope, centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + Scope, centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + Scope, centerPoint.Z + (scopeBefore) + Size));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + Height - Scope, centerPoint.Z + (scopeBefore) + Size));

                //*--------------------3--------------------
                point3DCollection.Add(new Point3D(centerPoint.X + (scopeBefore) + Size, centerPoint.Y, centerPoint.Z - (scopeBefore)));
                // Indices 14-19 mirror that on the -Z face: 14 and 15 are its bottom corners,
                // 16-19 its window, and its top corners reuse 0 and 3.
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y, centerPoint.Z - (scopeBefore)));
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + Height - Scope, centerPoint.Z - (scopeBefore)));
                point3DCollection.Add(new Point3D(centerPoint.X + Scope, centerPoint.Y + Scope, centerPoint.Z - (scopeBefore)));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + Scope, centerPoint.Z - (scopeBefore)));
                point3DCollection.Add(new Point3D(centerPoint.X + Size - Scope, centerPoint.Y + Height - Scope, centerPoint.Z - (scopeBefore)));

                //*--------------------4--------------------
                point3DCollection.Add(new Point3D(centerPoint.X + Size + (scopeBefore), centerPoint.Y + Height - Scope, centerPoint.Z + Size - Scope));
                // Indices 20-23 are only the window corners of the +X face; its outer corners are
                // the shared points 2, 3, 9 and 14.
                point3DCollection.Add(new Point3D(centerPoint.X + Size + (scopeBefore), centerPoint.Y + Scope, centerPoint.Z + Size - Scope));
                point3DCollection.Add(new Point3D(centerPoint.X + Size + (scopeBefore), centerPoint.Y + Scope, centerPoint.Z + Scope));
                point3DCollection.Add(new Point3D(centerPoint.X + Size + (scopeBefore), centerPoint.Y + Height - Scope, centerPoint.Z + Scope));

                //*--------------------5--------------------
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Height - Scope, centerPoint.Z + Scope));
                // Indices 24-27 do the same for the -X face, sharing 0, 1, 8 and 15.
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Scope, centerPoint.Z + Scope));
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Scope, centerPoint.Z + Size - Scope));
                point3DCollection.Add(new Point3D(centerPoint.X - (scopeBefore), centerPoint.Y + Height - Scope, centerPoint.Z + Size - Scope));

                Scope = Scope * 2;

                // Each face is a frame of eight triangles filling the four strips between its
                // outer rectangle and its window, so the window stays open. These eight are the
                // top; the bottom is never closed, which leaves an open-bottomed box with a hole
                // in every wall.
                AddIndicesToCollection(0, 1, 4, int32Collection);
                AddIndicesToCollection(4, 1, 5, int32Collection);

                AddIndicesToCollection(1, 2, 6, int32Collection);
                AddIndicesToCollection(1, 6, 5, int32Collection);

                AddIndicesToCollection(2, 3, 6, int32Collection);
                AddIndicesToCollection(6, 3, 7, int32Collection);

                AddIndicesToCollection(3, 0, 4, int32Collection);
                AddIndicesToCollection(3, 4, 7, int32Collection);


                // +Z face: left, bottom, right and top strips in that order.
                AddIndicesToCollection(1, 11, 10, int32Collection);
                AddIndicesToCollection(1, 8, 11, int32Collection);

                AddIndicesToCollection(8, 9, 11, int32Collection);
                AddIndicesToCollection(11, 9, 12, int32Collection);

                AddIndicesToCollection(13, 12, 9, int32Collection);
                AddIndicesToCollection(13, 9, 2, int32Collection);

                AddIndicesToCollection(2, 1, 13, int32Collection);
                AddIndicesToCollection(1, 10, 13, int32Collection);


                // -Z face, built the same way from 0, 3, 14, 15 and window points 16-19.
                AddIndicesToCollection(3, 14, 18, int32Collection);
                AddIndicesToCollection(3, 18, 19, int32Collection);

                AddIndicesToCollection(18, 14, 15, int32Collection);
                AddIndicesToCollection(18, 15, 17, int32Collection);

                AddIndicesToCollection(17, 15, 16, int32Collection);
                AddIndicesToCollection(16, 15, 0, int32Collection);

                AddIndicesToCollection(0, 3, 16, int32Collection);
                AddIndicesToCollection(3, 19, 16, int32Collection);


                // +X face, joining the shared corners to window points 20-23.
                AddIndicesToCollection(2, 9, 21, int32Collection);
                AddIndicesToCollection(2, 21, 20, int32Collection);

                AddIndicesToCollection(9, 14, 21, int32Collection);
                AddIndicesToCollection(21, 14, 22, int32Collection);

                AddIndicesToCollection(23, 22, 14, int32Collection);
                AddIndicesToCollection(23, 14, 3, int32Collection);

                AddIndicesToCollection(3, 2, 23, int32Collection);
                AddIndicesToCollection(2, 20, 23, int32Collection);


                // -X face, joining the shared corners to window points 24-27.
                AddIndicesToCollection(0, 15, 25, int32Collection);
                AddIndicesToCollection(0, 25, 24, int32Collection);

                AddIndicesToCollection(25, 15, 8, int32Collection);
                AddIndicesToCollection(25, 8, 26, int32Collection);

                AddIndicesToCollection(27, 26, 8, int32Collection);
                AddIndicesToCollection(27, 8, 1, int32Collection);

                AddIndicesToCollection(1, 0, 27, int32Collection);
                AddIndicesToCollection(0, 24, 27, int32Collection);

                MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
                meshGeometry3D.Positions = point3DCollection;
                meshGeometry3D.TriangleIndices = int32Collection;

                // Only the square branch also stores the mesh in the base Geometry property.
                Geometry = meshGeometry3D;

                GeometryModel3D mainGeometry = new GeometryModel3D();
                mainGeometry.Geometry = meshGeometry3D;
                mainGeometry.Material = Material;
                mainGeometry.BackMaterial = Material;

                model3DGroup.Children.Add(mainGeometry);
			}
            else
            {
                // Ring centre, level with the square's top.
                Point3D center= new Point3D(Origin.X, Origin.Y+Height, Origin.Z + Size);

                Point3DCollection point3DCollection = new Point3DCollection();
                Int32Collection int32Collection = new Int32Collection();
                RotateTransform3D rotateTransform = new RotateTransform3D();
                AxisAngleRotation3D axis3DRotation = new AxisAngleRotation3D();

                rotateTransform.Rotation = axis3DRotation;
                // Turning about the Y axis keeps every step in the horizontal plane through
                // center.
                axis3DRotation.Axis = new Vector3D(0, -1, 0);
                axis3DRotation.Angle = 0;

                // The Origin.Z terms cancel, leaving (0, 0, -Size/4); its length scales both
                // radii, so for Size 2 it is 0.5.
                Vector3D normal = new Vector3D(0, 0, Origin.Z - (Size / 4) - Origin.Z);
                // The inner radius is scop times the vector length, Size * Size / 8, which is 0.5
                // for Size 2.
                double scop = Size / 2;

                // Runs SegmentCount + 1 times so the ring ends on a repeated closing pair, adding
                // an inner point at index 2i and an outer one at 2i + 1. The i == 0 branch avoids
                // computing 0 / 0 when SegmentCount is zero.
                for (int i = 0; i <= SegmentCount; i++)
                {
                    // With 12 segments each step is 30 degrees; the last step always reaches 360.
                    axis3DRotation.Angle = i == 0 ? 0 : 360.0 * i / SegmentCount;

                    // rotateTransform.Value is read on each pass because axis3DRotation was just
                    // given a new angle.
                    Vector3D transformvector = normal * rotateTransform.Value;

                    point3DCollection.Add(center + scop * transformvector);

                    // The outer point extends the same direction by Scope times the vector length;
                    // for Size 2 and Scope 0.2 the band runs from radius 0.5 to 0.6.
                    point3DCollection.Add((center + scop * transformvector) + (Scope * transformvector));
                    
                }
                // The highest index used is 2 * SegmentCount + 1, the last outer point, so every
                // index stays within the 2 * (SegmentCount + 1) positions.
                for (int i = 0; i < SegmentCount; i++)
                {
                    int x = i * 2;

                    // Two triangles join step i to step i + 1. On the last pass, x + 2 and x + 3
                    // are the closing pair that repeats the first angle.
                    int32Collection.Add(x);
                    int32Collection.Add(x + 1);
                    int32Collection.Add(x + 2);

                    int32Collection.Add(x + 1);
                    int32Collection.Add(x + 2);
                    int32Collection.Add(x + 3);
                }

                MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
                meshGeometry3D.Positions = point3DCollection;
                meshGeometry3D.TriangleIndices = int32Collection;

                GeometryModel3D mainGeometry = new GeometryModel3D();
                mainGeometry.Geometry = meshGeometry3D;
                mainGeometry.Material = Material;
                mainGeometry.BackMaterial = Material;

                model3DGroup.Children.Add(mainGeometry);
            }
			// Replacing Content drops the previous model, so one mesh remains after each rebuild.
			Content = model3DGroup;
		}
        
		/// <summary>
		/// Appends one triangle; the order sets its winding, which has little effect here because
		/// both sides carry Material.
		/// </summary>
		private void AddIndicesToCollection(int i, int j, int k, Int32Collection int32Collection)
		{
			int32Collection.Add(i);
			int32Collection.Add(j);
			int32Collection.Add(k);
		}

		/// <summary>
		/// Creates a fresh black diffuse material. The local name shadows the inherited Material
		/// property, so the this-qualified lines are what store it, and GenerateModelVisual3D then
		/// copies it onto each model.
		/// </summary>
		private void GenerateMaterial()
		{
			DiffuseMaterial Material = new DiffuseMaterial();
            System.Windows.Media.SolidColorBrush solidColorBrush = new System.Windows.Media.SolidColorBrush();
            solidColorBrush.Color = System.Windows.Media.Colors.Black;
            solidColorBrush.Opacity = SurfaceOpacity;
            Material.Brush = solidColorBrush;
            
            this.Material = Material;
            this.BackMaterial = Material;
		}
	}
}
