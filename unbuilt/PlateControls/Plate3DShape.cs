/*
 * Builds a flat textured or solid-colored rectangle as a WPF 3D shape and rebuilds it whenever one
 * of its dependency properties changes. Size, offset and color changes go through a callback that
 * runs BuildMaterial and then BuildMesh, because the mesh copies whatever Material and
 * BackMaterial hold at that moment. Angle changes only rebuild the rotation transform. BuildMesh
 * also records the rectangle's center in protected fields that the read-only Center properties
 * return. A separate pair of tooltip properties opens or closes a tooltip showing HoverText, gated
 * by whether hovering is enabled.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace PlateControls
{
	internal class Plate3DShape : WPFPlateControl.Control3D.Shape3D
	{
        public Plate3DShape()
        {
        }

        #region dependency properties


		/// <summary>
		/// Height of the rectangle, measured upward from OffsetY; unlike Width it has no validation
		/// callback, so a negative value is accepted and flips the top edge below OffsetY.
		/// </summary>
		public virtual double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Full width of the rectangle, split evenly on both sides of OffsetX; negative values are
        /// rejected by LengthValid.
        /// </summary>
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// OffsetX, OffsetY and OffsetZ place the bottom-center point of the rectangle and also
        /// serve as pivots in BuildTransform.
        /// </summary>
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }
        public double OffsetZ
        {
            get { return (double)GetValue(OffsetZProperty); }
            set { SetValue(OffsetZProperty, value); }
        }
        /// <summary>
        /// The Center values are only refreshed by BuildMesh, so they read 0 until some property
        /// change has triggered a rebuild.
        /// </summary>
        public double CenterX
        {
            get { return ComputedCenterX; }
        }
        public double CenterY
        {
            get { return ComputedCenterY; }
        }
        public double CenterZ
        {
            get { return ComputedCenterZ; }
        }

		public virtual System.Windows.Media.Color FillColor
		{
			get { return (System.Windows.Media.Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
        } 		
        /// <summary>
        /// Applied to whichever brush BuildMaterial creates; must lie in 0..1 inclusive.
        /// </summary>
        public double BrushOpacity
        {
            get { return (double)GetValue(BrushOpacityProperty); }
            set { SetValue(BrushOpacityProperty, value); }
        }
        /// <summary>
        /// Source drawn through a VisualBrush when UseSolidColor is false; changing it rebuilds
        /// material and mesh.
        /// </summary>
        public System.Windows.Media.Visual BrushVisual
        {
            get { return (System.Windows.Media.Visual)GetValue( BrushVisualProperty); }
            set { SetValue( BrushVisualProperty, value); }
        }
        /// <summary>
        /// Rotation in degrees about an axis parallel to X; AngleY rotates about an axis parallel
        /// to Y.
        /// </summary>
        public double AngleX
        {
            get { return (double)GetValue(AngleXProperty); }
            set { SetValue(AngleXProperty, value); }
        }
        public double AngleY
        {
            get { return (double)GetValue(AngleYProperty); }
            set { SetValue(AngleYProperty, value); }
        }
        /// <summary>
        /// When true the rectangle is painted with FillColor, otherwise with BrushVisual.
        /// </summary>
        public bool UseSolidColor
        {
            get { return (bool)GetValue(UseSolidColorProperty); }
            set { SetValue(UseSolidColorProperty, value); }
        }
        /// <summary>
        /// When false the back face gets no material and is not drawn.
        /// </summary>
        public bool ShowBackMaterial
        {
            get { return (bool)GetValue(ShowBackMaterialProperty); }
            set { SetValue(ShowBackMaterialProperty, value); }
        }

        /// <summary>
        /// Plain auto-property, not a dependency property, so changing it triggers no rebuild; it
        /// is read only when the tooltip opens.
        /// </summary>
        public string HoverText
        {
            get;
            set;
        }
        public static readonly System.Windows.DependencyProperty HeightProperty =
            System.Windows.DependencyProperty.Register(
                "Height",
                typeof(double),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        0.0,
                        new System.Windows.PropertyChangedCallback(EverythingChanged))
                        );
        /// <summary>
        /// Setting a value that fails LengthValid makes SetValue throw instead of storing it.
        /// </summary>
        public static readonly System.Windows.DependencyProperty WidthProperty =
    System.Windows.DependencyProperty.Register(
        "Width",
        typeof(double),
        typeof(Plate3DShape),
        new System.Windows.PropertyMetadata(
                0.0,
                new System.Windows.PropertyChangedCallback(EverythingChanged)),
                new System.Windows.ValidateValueCallback(LengthValid)
                );
        public static readonly System.Windows.DependencyProperty OffsetXProperty =
    System.Windows.DependencyProperty.Register(
        "CentX",
        typeof(double),
        typeof(Plate3DShape),
        new System.Windows.PropertyMetadata(
                0.0,
                new System.Windows.PropertyChangedCallback(EverythingChanged))
                );
        public static readonly System.Windows.DependencyProperty OffsetYProperty =
    System.Windows.DependencyProperty.Register(
        "CentY",
        typeof(double),
        typeof(Plate3DShape),
        new System.Windows.PropertyMetadata(
                0.0,
                new System.Windows.PropertyChangedCallback(EverythingChanged))
                );
        public static readonly System.Windows.DependencyProperty OffsetZProperty =
    System.Windows.DependencyProperty.Register(
        "CentZ",
        typeof(double),
        typeof(Plate3DShape),
        new System.Windows.PropertyMetadata(
                0.0,
                new System.Windows.PropertyChangedCallback(EverythingChanged))
                );
        public static readonly System.Windows.DependencyProperty FillColorProperty =
			System.Windows.DependencyProperty.Register(
				"Color",
				typeof(System.Windows.Media.Color),
				typeof(Plate3DShape),
				new System.Windows.PropertyMetadata(
						System.Windows.Media.Colors.Lime,
						new System.Windows.PropertyChangedCallback(EverythingChanged))
						);
        /// <summary>
        /// The validation callback also covers this default, which lies inside 0..1.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BrushOpacityProperty =
            System.Windows.DependencyProperty.Register(
                "Opacity",
                typeof(double),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        0.99999,
                        new System.Windows.PropertyChangedCallback(EverythingChanged)),
                        new System.Windows.ValidateValueCallback(OpacityValid)
						);
        /// <summary>
        /// A null default is legal here; BuildMaterial passes it straight to the VisualBrush
        /// constructor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BrushVisualProperty =
        System.Windows.DependencyProperty.Register(
            "Visual",
            typeof(System.Windows.Media.Visual),
            typeof(Plate3DShape),
            new System.Windows.PropertyMetadata(
                    null,
                    new System.Windows.PropertyChangedCallback(VisualChanged))
                    );
        public static readonly System.Windows.DependencyProperty AngleXProperty =
            System.Windows.DependencyProperty.Register(
                "RotateX",
                typeof(double),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        0.0,
                        new System.Windows.PropertyChangedCallback(RotateChanged))
                          );
        public static readonly System.Windows.DependencyProperty AngleYProperty =
            System.Windows.DependencyProperty.Register(
                "RotateY",
                typeof(double),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        0.0,
                        new System.Windows.PropertyChangedCallback(RotateChanged))
                          );

        public static readonly System.Windows.DependencyProperty UseSolidColorProperty =
            System.Windows.DependencyProperty.Register(
                "Visualize",
                typeof(bool),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        false,
                        new System.Windows.PropertyChangedCallback(VisualChanged))
                          );
        public static readonly System.Windows.DependencyProperty ShowBackMaterialProperty =
            System.Windows.DependencyProperty.Register(
                "ShowBothSides",
                typeof(bool),
                typeof(Plate3DShape),
                new System.Windows.PropertyMetadata(
                        true,
                        new System.Windows.PropertyChangedCallback(VisualChanged))
                          );
        #endregion
        /// <summary>
        /// Written only by BuildMesh and exposed through CenterX, CenterY and CenterZ.
        /// </summary>
        protected double ComputedCenterX;
        protected double ComputedCenterY;
        protected double ComputedCenterZ;

        /// <summary>
        /// Zero is allowed; NaN fails because any comparison with NaN is false.
        /// </summary>
        private static bool LengthValid(Object value)
        {
            return (double)value >= 0;
        }
        /// <summary>
        /// Both bounds are inclusive, so 0 and 1 pass while NaN fails.
        /// </summary>
        private static bool OpacityValid(Object value)
        {
            double opacity = (double)value;
            return opacity >= 0 && opacity <= 1;
        }

        #region dependency class callbacks
        /// <summary>
        /// Order matters: BuildMesh reads Material and BackMaterial, so the material has to be
        /// rebuilt before the mesh.
        /// </summary>
        private static void EverythingChanged(System.Windows.DependencyObject obj,
                                    System.Windows.DependencyPropertyChangedEventArgs args)
        {
            Plate3DShape p = (Plate3DShape)obj;
            p.BuildMaterial();
            p.BuildMesh();
        }

        protected static void VisualChanged(System.Windows.DependencyObject obj,
            System.Windows.DependencyPropertyChangedEventArgs args)
        {
            Plate3DShape p = (Plate3DShape)obj;
            p.BuildMaterial();
            p.BuildMesh();
        }
        /// <summary>
        /// Only the transform is rebuilt; mesh and material stay as they are.
        /// </summary>
        protected static void RotateChanged(System.Windows.DependencyObject obj,
            System.Windows.DependencyPropertyChangedEventArgs args)
        {
            Plate3DShape p = (Plate3DShape)obj;
            p.BuildTransform();
        }

        #endregion dependency class properties

        #region virtual class functions
        /// <summary>
        /// Each call replaces Content with a new group holding one model, so previous geometry is
        /// discarded rather than modified.
        /// </summary>
        protected virtual void BuildMesh()
        {
            System.Windows.Media.Media3D.MeshGeometry3D triangleMesh = new System.Windows.Media.Media3D.MeshGeometry3D();
            System.Windows.Media.Media3D.GeometryModel3D mesh = new System.Windows.Media.Media3D.GeometryModel3D();
            System.Windows.Media.Media3D.Model3DGroup group = new System.Windows.Media.Media3D.Model3DGroup();

            // The center is midway up the rectangle: with OffsetY 2 and Height 6, ComputedCenterY
            // becomes 5.
            ComputedCenterX = OffsetX;
            ComputedCenterY = OffsetY + Height / 2;
            ComputedCenterZ = OffsetZ;

            // Corners run bottom-left, bottom-right, top-right, top-left in a plane of constant Z;
            // with OffsetX 10 and Width 4 the X range is 8 to 12.
            System.Windows.Media.Media3D.Point3D p1 = new System.Windows.Media.Media3D.Point3D(OffsetX - Width / 2d, OffsetY, OffsetZ);
            System.Windows.Media.Media3D.Point3D p2 = new System.Windows.Media.Media3D.Point3D(OffsetX + Width / 2d, OffsetY, OffsetZ);
            System.Windows.Media.Media3D.Point3D p3 = new System.Windows.Media.Media3D.Point3D(OffsetX + Width / 2d, OffsetY + Height, OffsetZ);
            System.Windows.Media.Media3D.Point3D p4 = new System.Windows.Media.Media3D.Point3D(OffsetX - Width / 2d, OffsetY + Height, OffsetZ);

            // Texture V grows downward, so the bottom corners get V 1 and the top corners V 0,
            // which keeps the brush image upright on the quad.
            triangleMesh.TextureCoordinates.Add(new System.Windows.Point(0, 1));
            triangleMesh.TextureCoordinates.Add(new System.Windows.Point(1, 1));
            triangleMesh.TextureCoordinates.Add(new System.Windows.Point(1, 0));
            triangleMesh.TextureCoordinates.Add(new System.Windows.Point(0, 0));
            triangleMesh.Positions.Add(p1);
            triangleMesh.Positions.Add(p2);
            triangleMesh.Positions.Add(p3);
            triangleMesh.Positions.Add(p4);

            // Both triangles, 0-2-3 and 0-1-2, wind counterclockwise when seen from +Z, which
            // makes that side the front face carrying Material.
            triangleMesh.TriangleIndices.Add(0);
            triangleMesh.TriangleIndices.Add(2);
            triangleMesh.TriangleIndices.Add(3);
            triangleMesh.TriangleIndices.Add(0);
            triangleMesh.TriangleIndices.Add(1);
            triangleMesh.TriangleIndices.Add(2);
            mesh.Geometry = triangleMesh;
            // These are the objects BuildMaterial just produced; when ShowBackMaterial is true
            // both sides share one DiffuseMaterial instance.
            mesh.Material = Material;
            mesh.BackMaterial = BackMaterial;
            group.Children.Add(mesh);
            Content = group;
        }
        /// <summary>
        /// Builds a fresh DiffuseMaterial on each call and assigns it, so edits made to the
        /// previous material are lost.
        /// </summary>
        protected virtual void BuildMaterial()
        {
            System.Windows.Media.Media3D.DiffuseMaterial mat = new System.Windows.Media.Media3D.DiffuseMaterial();

            // The VisualBrush path ignores FillColor, and the solid path ignores BrushVisual.
            if (!UseSolidColor)
            {
                System.Windows.Media.VisualBrush brush = new System.Windows.Media.VisualBrush(BrushVisual);
                brush.Opacity = BrushOpacity;

                mat.Brush = brush;
            }
            else
            {
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = FillColor;
                brush.Opacity = BrushOpacity;

                mat.Brush = brush;
            }
            Material = mat;
            // A null BackMaterial leaves the back face unrendered, so the quad disappears when
            // viewed from behind.
            if (ShowBackMaterial)
                BackMaterial = mat;
            else
                BackMaterial = null;
        }
        /// <summary>
        /// Applies rotX first and then rotY, since a Transform3DGroup applies its children in
        /// order; swapping them gives a different orientation for nonzero angles.
        /// </summary>
        protected virtual void BuildTransform()
        {
            // Pivots are taken from the offsets at this moment; offset changes alone do not call
            // this method, so the pivot moves only when an angle changes.
            Transform = null;
            System.Windows.Media.Media3D.Transform3DGroup transGroup = new Transform3DGroup();

            System.Windows.Media.Media3D.RotateTransform3D rotX = new RotateTransform3D();
            System.Windows.Media.Media3D.RotateTransform3D rotY = new RotateTransform3D();

            System.Windows.Media.Media3D.AxisAngleRotation3D rotRadX = new AxisAngleRotation3D();
            System.Windows.Media.Media3D.AxisAngleRotation3D rotRadY = new AxisAngleRotation3D();

            rotRadX.Angle = AngleX;
            rotRadY.Angle = AngleY;
            rotRadX.Axis = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
            rotRadY.Axis = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);

            // The X rotation pivots about the line through the bottom edge at OffsetY and OffsetZ,
            // while the Y rotation pivots about the vertical line through OffsetX and OffsetZ.
            rotX.CenterY = OffsetY;
            rotX.CenterZ = OffsetZ;
            rotY.CenterX = OffsetX;
            rotY.CenterZ = OffsetZ;

            rotX.Rotation = rotRadX;
            rotY.Rotation = rotRadY;

            transGroup.Children.Add(rotX);
            transGroup.Children.Add(rotY);

            Transform = transGroup;
        }
        #endregion virtual class functions
        #region implementation
        /// <summary>
        /// Setting this does nothing while TooltipEnabled is false, and in that case the stored
        /// hover state stays as it was.
        /// </summary>
        public bool TooltipOpen
		{
			get { return mIsHovering; }
			set { if (mHoverable) { Hover(value); mIsHovering = value; } }
        }
        /// <summary>
        /// Disabling closes the tooltip through Hover(false) but leaves mIsHovering unchanged.
        /// </summary>
        public bool TooltipEnabled
		{
			get { return mHoverable; }
			set { mHoverable = value; if (!value) Hover(false); }
        }
	    bool mIsHovering;
        bool mHoverable;
        /// <summary>
        /// One ToolTip instance is created per shape and reused for every open and close.
        /// </summary>
        System.Windows.Controls.ToolTip mToolTip = new System.Windows.Controls.ToolTip();
        /// <summary>
        /// Opens the tooltip before setting its content, so the content is replaced on every open.
        /// </summary>
        private void Hover(bool value)
        {
            if (value)
            {
                mToolTip.IsOpen = true;
                // A null or empty HoverText makes the tooltip fall back to the alternative value
                // instead of showing blank text.
                if (String.IsNullOrEmpty(HoverText))
                    mToolTip.Content = ReallyHeight;
                else
                    mToolTip.Content = HoverText;
            }
            else
                mToolTip.IsOpen = false;
        }
        #endregion implementation
    }
}
