/*
 * Defines a flat rectangle in WPF 3D whose geometry, material and rotation are all driven by
 * dependency properties. A change to size, anchor point, colour, opacity, background visual,
 * IsColor or IsBackMaterial runs GenerateMaterial and then GeneratePositions, which builds a fresh
 * mesh and replaces Content. A change to RotateX or RotateY only rebuilds the Transform through
 * RotateRect. The rectangle is built upright in the plane Z = FirstPointZ, centred horizontally on
 * FirstPointX and rising Height above FirstPointY. A separate tooltip opens or closes through
 * IsToolTipVisible, gated by IsAllowToolTip, and shows HoverText or, when that is empty,
 * ReallyHeight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class Rectangle3D : Shape3D
    {
        public Rectangle3D()
        {
        }

        /// <summary>
        /// Width is the full horizontal extent, split equally on both sides of FirstPointX.
        /// ValidateSize rejects negative values, so SetValue throws an ArgumentException for them.
        /// </summary>
        public static readonly DependencyProperty width =
               DependencyProperty.Register("Width", typeof(double), typeof(Rectangle3D),
                   new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)),
                   new ValidateValueCallback(ValidateSize));

        /// <summary>
        /// Height has no validation callback. The rectangle spans FirstPointY to FirstPointY +
        /// Height, so a negative value places it below the anchor.
        /// </summary>
        public static readonly DependencyProperty heightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// FirstPointX, FirstPointY and FirstPointZ mark the midpoint of the bottom edge and also
        /// serve as the pivot used by RotateRect.
        /// </summary>
        public static readonly DependencyProperty firstPointX =
            DependencyProperty.Register("FirstPointX", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        public static readonly DependencyProperty firstPointY =
            DependencyProperty.Register("FirstPointY", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        public static readonly DependencyProperty firstPointZ =
            DependencyProperty.Register("FirstPointZ", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Read only when IsColor is true; defaults to lime.
        /// </summary>
        public static readonly DependencyProperty colorProperty =
            DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(Rectangle3D),
                new PropertyMetadata(Colors.Lime, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// Applied to whichever brush GenerateMaterial builds; ValidateOpacity limits it to the
        /// range 0 to 1 inclusive.
        /// </summary>
        public static readonly DependencyProperty opacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.99999, new PropertyChangedCallback(EverythingChanged)),
                new ValidateValueCallback(ValidateOpacity));

        /// <summary>
        /// The visual painted onto the face through a VisualBrush when IsColor is false.
        /// </summary>
        public static readonly DependencyProperty visualBackground =
            DependencyProperty.Register("VisualBackground", typeof(Visual),
                typeof(Rectangle3D), new PropertyMetadata(null,
                    new PropertyChangedCallback(VisualChanged)));

        /// <summary>
        /// RotateX and RotateY are in degrees and are passed straight to AxisAngleRotation3D. They
        /// trigger only RotateRect, so the mesh is not rebuilt when they change.
        /// </summary>
        public static readonly DependencyProperty rotateY =
           DependencyProperty.Register("RotateY", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(RotateChanged)));

        public static readonly DependencyProperty rotateX =
           DependencyProperty.Register("RotateX", typeof(double), typeof(Rectangle3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(RotateChanged)));

        /// <summary>
        /// Selects the brush: false uses VisualBackground, true uses SurfaceColor.
        /// </summary>
        public static readonly DependencyProperty IsColorProperty =
           DependencyProperty.Register("IsColor", typeof(bool), typeof(Rectangle3D),
                new PropertyMetadata(false, new PropertyChangedCallback(VisualChanged)));

        /// <summary>
        /// When true, the back face reuses the front material.
        /// </summary>
        public static readonly DependencyProperty IsBackMaterialProperty =
            DependencyProperty.Register("IsBackMaterial", typeof(bool), typeof(Rectangle3D),
                 new PropertyMetadata(true, new PropertyChangedCallback(VisualChanged)));

        public double Width
        {
            get { return (double)GetValue(width); }
            set { SetValue(width, value); }
        }

        public virtual double Height
        {
            get { return (double)GetValue(heightProperty); }
            set { SetValue(heightProperty, value); }
        }

        public double FirstPointX
        {
            get { return (double)GetValue(firstPointX); }
            set { SetValue(firstPointX, value); }
        }

        public double FirstPointY
        {
            get { return (double)GetValue(firstPointY); }
            set { SetValue(firstPointY, value); }
        }

        public double FirstPointZ
        {
            get { return (double)GetValue(firstPointZ); }
            set { SetValue(firstPointZ, value); }
        }

        /// <summary>
        /// Centre of the rectangle before rotation, recomputed only in GeneratePositions. Each
        /// value stays 0 until the first property change triggers a rebuild, and RotateX and
        /// RotateY do not move it.
        /// </summary>
        public double CentralPointX
        {
            get { return centralPointX; }
        }

        public double CentralPointY
        {
            get { return centralPointY; }
        }

        public double CentralPointZ
        {
            get { return centralPointZ; }
        }

        protected double centralPointX;

        protected double centralPointY;

        protected double centralPointZ;

        public virtual Color SurfaceColor
        {
            get { return (Color)GetValue(colorProperty); }
            set { SetValue(colorProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(opacityProperty); }
            set { SetValue(opacityProperty, value); }
        }

        public Visual VisualBackground
        {
            get { return (Visual)GetValue(visualBackground); }
            set { SetValue(visualBackground, value); }
        }

        public double RotateY
        {
            get { return (double)GetValue(rotateY); }
            set { SetValue(rotateY, value); }
        }

        public double RotateX
        {
            get { return (double)GetValue(rotateX); }
            set { SetValue(rotateX, value); }
        }

        public bool IsColor
        {
            get { return (bool)GetValue(IsColorProperty); }
            set { SetValue(IsColorProperty, value); }
        }

        public bool IsBackMaterial
        {
            get { return (bool)GetValue(IsBackMaterialProperty); }
            set { SetValue(IsBackMaterialProperty, value); }
        }

        /// <summary>
        /// Shown by the tooltip; when it is null or empty the tooltip shows ReallyHeight instead.
        /// </summary>
        public string HoverText { get; set; }

        /// <summary>
        /// A single ToolTip instance, reused for every open and close.
        /// </summary>
        ToolTip toolTip = new ToolTip();

        bool isToolTipVisible = false;

        /// <summary>
        /// Gate for IsToolTipVisible. It is false by default, so the tooltip cannot open until
        /// IsAllowToolTip is set.
        /// </summary>
        bool isAllowToolTip = false;

        public bool IsToolTipVisible
        {
            get
            {
                return this.isToolTipVisible;
            }

            // While tooltips are not allowed, the assignment has no effect: neither the tooltip
            // nor the stored flag changes.
            set
            {
                if(this.isAllowToolTip)
                {
                    setToolTip(value);
                    this.isToolTipVisible = value;
                }
            }
        }

        public bool IsAllowToolTip
        {
            get
            {
                return isAllowToolTip;
            }

            // Turning tooltips off closes the tooltip at once; the stored IsToolTipVisible flag
            // keeps its previous value.
            set
            {
                isAllowToolTip = value;
                if(!value)
                {
                    setToolTip(false);
                }
            }
        }

        private static bool ValidateSize(object value)
        {
            return (double)value >= 0;
        }

        private static bool ValidateOpacity(object value)
        {
            double d = (double)value;
            return d >= 0 && d <= 1;
        }

        /// <summary>
        /// Material must be built before positions, because GeneratePositions copies the current
        /// Material and BackMaterial into the new model. In the reverse order the new mesh would
        /// carry the previous material.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs args)
        {
            Rectangle3D rect3D = (Rectangle3D)obj;
            rect3D.GenerateMaterial();
            rect3D.GeneratePositions();
        }

        /// <summary>
        /// Does the same rebuild as EverythingChanged and is used by VisualBackground, IsColor and
        /// IsBackMaterial. It is protected, so subclasses can attach it to their own properties.
        /// </summary>
        protected static void VisualChanged(DependencyObject obj,
         DependencyPropertyChangedEventArgs args)
        {
            Rectangle3D rect3D = (Rectangle3D)obj;
            rect3D.GenerateMaterial();
            rect3D.GeneratePositions();
        }

        /// <summary>
        /// A rotation change only replaces the Transform; geometry and material stay as they are.
        /// </summary>
        protected static void RotateChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            Rectangle3D rect3D = (Rectangle3D)obj;
            rect3D.RotateRect();
        }

        /// <summary>
        /// Each call builds a new mesh and assigns a new Model3DGroup to Content, dropping the
        /// previous model. Example: FirstPoint (0,0,0), Width 2 and Height 1 give vertices
        /// (-1,0,0), (1,0,0), (1,1,0), (-1,1,0) and central point (0, 0.5, 0).
        /// </summary>
        protected virtual void GeneratePositions()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            GeometryModel3D model = new GeometryModel3D();
            Model3DGroup group = new Model3DGroup();

            centralPointX = FirstPointX;
            centralPointY = FirstPointY + Height / 2;
            centralPointZ = FirstPointZ;

            Point3D vertex1 = new Point3D(FirstPointX - Width / 2,
                FirstPointY, FirstPointZ);
            Point3D vertex2 = new Point3D(FirstPointX + Width / 2,
                FirstPointY, FirstPointZ);
            Point3D vertex3 = new Point3D(FirstPointX + Width / 2,
                FirstPointY + Height, FirstPointZ);
            Point3D vertex4 = new Point3D(FirstPointX - Width / 2,
                FirstPointY + Height, FirstPointZ);

            // Texture V runs top-down, so the bottom vertices get V = 1 and the top ones V = 0,
            // which keeps the VisualBrush image upright.
            Point tCoord1 = new Point(0, 1);
            Point tCoord2 = new Point(1, 1);
            Point tCoord3 = new Point(1, 0);
            Point tCoord4 = new Point(0, 0);

            mesh.TextureCoordinates.Add(tCoord1);
            mesh.TextureCoordinates.Add(tCoord2);
            mesh.TextureCoordinates.Add(tCoord3);
            mesh.TextureCoordinates.Add(tCoord4);

            mesh.Positions.Add(vertex1);
            mesh.Positions.Add(vertex2);
            mesh.Positions.Add(vertex3);
            mesh.Positions.Add(vertex4);
            // Both triangles, 0-2-3 and 0-1-2, wind counter-clockwise when seen from +Z. The front
            // face, which gets Material, therefore points toward +Z, and BackMaterial covers the
            // -Z side.
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(3);
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(2);

            model.Geometry = mesh;
            // Uses the materials just assigned by the preceding GenerateMaterial call.
            model.Material = this.Material;
            model.BackMaterial = this.BackMaterial;
            group.Children.Add(model);

            this.Content = group;
        }

        /// <summary>
        /// Creates one DiffuseMaterial whose brush carries Opacity. The same instance becomes
        /// Material and, when IsBackMaterial is true, also BackMaterial. When IsBackMaterial is
        /// false, BackMaterial keeps its previous value.
        /// </summary>
        protected virtual void GenerateMaterial()
        {
            DiffuseMaterial diffuseMaterial = new DiffuseMaterial();
            if (!IsColor)
            {
                VisualBrush visualBrush = new VisualBrush(VisualBackground);
                visualBrush.Opacity = Opacity;
                diffuseMaterial.Brush = visualBrush;
            }
            else
            {
                SolidColorBrush backColor = new SolidColorBrush();
                backColor.Color = SurfaceColor;
                backColor.Opacity = Opacity;
                diffuseMaterial.Brush = backColor;
            }
            this.Material = diffuseMaterial;

            if(IsBackMaterial)
            {
                this.BackMaterial = diffuseMaterial;
            }
        }

        /// <summary>
        /// Clears the transform, then builds a group that first turns by RotateX about the X axis
        /// through (FirstPointY, FirstPointZ). It then turns by RotateY about the Y axis through
        /// (FirstPointX, FirstPointZ); Transform3DGroup applies its children in order. The local
        /// names cross: rotate1 holds rotation2 (the X axis) and rotate2 holds rotation1 (the Y
        /// axis).
        /// </summary>
        protected virtual void RotateRect()
        {
            this.Transform = null;
            Transform3DGroup transformGroup = new Transform3DGroup();
            RotateTransform3D rotate1 = new RotateTransform3D();
            RotateTransform3D rotate2 = new RotateTransform3D();
            AxisAngleRotation3D rotation1 = new AxisAngleRotation3D();
            AxisAngleRotation3D rotation2 = new AxisAngleRotation3D();

            rotation2.Angle = RotateX;
            rotation1.Angle = RotateY;
            rotation2.Axis = new Vector3D(1, 0, 0);
            rotation1.Axis = new Vector3D(0, 1, 0);
            // Only the centre components off each rotation axis matter: the X rotation needs Y and
            // Z, the Y rotation needs X and Z. The unset components stay 0.
            rotate1.CenterY = FirstPointY;
            rotate1.CenterZ = FirstPointZ;
            rotate2.CenterX = FirstPointX;
            rotate2.CenterZ = FirstPointZ;
            rotate1.Rotation = rotation2;
            rotate2.Rotation = rotation1;
            transformGroup.Children.Add(rotate1);
            transformGroup.Children.Add(rotate2);
            this.Transform = transformGroup;
        }

        /// <summary>
        /// True opens the shared tooltip and fills its content, preferring HoverText and falling
        /// back to the numeric ReallyHeight. False only closes it and leaves the content as it was.
        /// </summary>
        private void setToolTip(bool value)
        {
            if (value)
            {
                toolTip.IsOpen = true;
                if (string.IsNullOrEmpty(this.HoverText))
                {
                    toolTip.Content = this.ReallyHeight;
                }
                else
                {
                    toolTip.Content = this.HoverText;
                }
            }
            else
            {
                toolTip.IsOpen = false;
            }
        }

    }
}
