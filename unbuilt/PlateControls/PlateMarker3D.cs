/*
 * Draws one marker in WPF 3D, either as a cylinder (when PlateShape is Circle) or as a box, and
 * can add a black ring or open frame at the end that lies Height along Y from the centre. Changes
 * to the registered properties go through three static callbacks. While IsActive is true, these
 * callbacks rebuild the mesh through UpdateModel, replace the material through UpdateMaterial, or
 * do both. Both builders refill one persistent _model3DGroup around one persistent
 * _geometryModel3D and then assign the group to Content. The base models all share _baseBrush.
 * Scope is set by the box base and read by the round base. ShowTooltip opens or closes a private
 * ToolTip.
 */
using System;
using System.Globalization;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using WPFPlateControl.Control3D;
using WPFPlateControl.Enumerations;

namespace PlateControls
{
    /// <summary>
    /// Children, Content and Material are inherited members; this class only replaces the models
    /// assigned to Content and the material.
    /// </summary>
    sealed class PlateMarker3D : Shape3D
    {
        /// <summary>
        /// _steps is the number of angular segments around a circle, so 40 gives 9-degree steps.
        /// _thetaSteps is the number of bands along the height. CloseTopAndBottom reads these same
        /// fields, so they must match the values used to lay out the positions.
        /// </summary>
        private int _steps = 40;
        private int _thetaSteps = 1;

        // declare the various components of the data model
        private AxisAngleRotation3D _axisAngleRotation3D;
        /// <summary>
        /// _rotateTransform3D wraps _axisAngleRotation3D, so setting the rotation's Axis or Angle
        /// changes _rotateTransform3D.Value; CreateRoundModel reuses this pair for every angle it
        /// sweeps.
        /// </summary>
        private RotateTransform3D _rotateTransform3D;

        // Render the geometry
        private MeshGeometry3D _meshGeometry3D;
        /// <summary>
        /// _geometryModel3D is created once and kept across rebuilds, so the material set by
        /// UpdateMaterial survives a mesh change; only its Geometry is replaced.
        /// </summary>
        private GeometryModel3D _geometryModel3D;
        // Combine the model into a group
        private Model3DGroup _model3DGroup;

        /// <summary>
        /// One brush shared by every material that CreateBaseMaterial returns, so UpdateMaterial
        /// can change the base opacity without rebuilding the base.
        /// </summary>
        private SolidColorBrush _baseBrush = new SolidColorBrush();

        private bool _showTooltip;
        /// <summary>
        /// Width of the base ring or frame inset; starts at 0.2 and is overwritten with Diameter /
        /// 20 on each CreateBoxBase call.
        /// </summary>
        private double _scope;
        private string _hoverText;
        private Color _colourInner;
        private Color _colourOuter;
        private ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// No geometry is built here. WPF does not run change callbacks for default values, so
        /// Content stays unset until a registered property changes while IsActive is true. The main
        /// model takes the inherited Material as it is at this point until UpdateMaterial replaces
        /// it.
        /// </summary>
        public PlateMarker3D() : base() 
        {
            Scope = 0.2;

            _axisAngleRotation3D = new AxisAngleRotation3D();
            _rotateTransform3D = new RotateTransform3D(_axisAngleRotation3D);

            _geometryModel3D = new GeometryModel3D();
            _model3DGroup = new Model3DGroup();
            _geometryModel3D.Material = Material;

            ColourInner = Colors.White;
        }

        #region DependencyProperties

        /// <summary>
        /// Registered under "X" while the wrapper is named CenterX; the wrappers pass the field to
        /// GetValue and SetValue, so they work whatever the registered name is. All three centre
        /// coordinates rebuild the mesh through PositionsChanged.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("X",
              typeof(double),
              typeof(PlateMarker3D),
              new PropertyMetadata(0.0, PositionsChanged));
        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }

        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("Y",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }

        public static readonly DependencyProperty CenterZProperty = DependencyProperty.Register("Z",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double CenterZ
        {
            get { return (double)GetValue(CenterZProperty); }
            set { SetValue(CenterZProperty, value); }
        }

        /// <summary>
        /// Colour and opacity only rebuild the material, never the mesh.
        /// </summary>
        public static readonly DependencyProperty MaterialColourProperty = DependencyProperty.Register("Colour",
            typeof(Color),
            typeof(PlateMarker3D),
            new PropertyMetadata(Colors.White, MaterialChanged));
        public Color MaterialColour
        {
            get { return (Color)GetValue(MaterialColourProperty); }
            set { SetValue(MaterialColourProperty, value); }
        }

        public static readonly DependencyProperty MaterialOpacityProperty = DependencyProperty.Register("Opacity",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(1.0, MaterialChanged));
        public double MaterialOpacity
        {
            get { return (double)GetValue(MaterialOpacityProperty); }
            set { SetValue(MaterialOpacityProperty, value); }
        }

        /// <summary>
        /// Circle selects the cylinder; every other value of PlateControlPosShape selects the box.
        /// </summary>
        public static readonly DependencyProperty PlateShapeProperty = DependencyProperty.Register("HeadShape",
            typeof(PlateControlPosShape),
            typeof(PlateMarker3D),
            new PropertyMetadata(PlateControlPosShape.Circle, PositionsChanged));
        public PlateControlPosShape PlateShape
        {
            get { return (PlateControlPosShape)GetValue(PlateShapeProperty); }
            set { SetValue(PlateShapeProperty, value); }
        }

        /// <summary>
        /// Changing Spacing, like Thickness and Inset below, triggers a full mesh rebuild through
        /// PositionsChanged.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register("HeadThicknessX",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        /// <summary>
        /// Changing this also rebuilds the mesh through PositionsChanged; the tooltip text is read
        /// from it only when ShowTooltip is set to true.
        /// </summary>
        public static readonly DependencyProperty TooltipValueProperty = DependencyProperty.Register("HeadThicknessY",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double TooltipValue
        {
            get { return (double)GetValue(TooltipValueProperty); }
            set { SetValue(TooltipValueProperty, value); }
        }

        /// <summary>
        /// Measured along Y from CenterY and may be negative, a case the box builder handles by
        /// reversing its windings. A Height of zero suppresses the base for both shapes.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("HeadThicknessZ",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("HeadDiameter",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public static readonly DependencyProperty InsetProperty = DependencyProperty.Register("HeadRoundness",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double Inset
        {
            get { return (double)GetValue(InsetProperty); }
            set { SetValue(InsetProperty, value); }
        }

        /// <summary>
        /// The cylinder's diameter, or the box's side length in X and Z, centred on CenterX and
        /// CenterZ in both cases.
        /// </summary>
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register("HeadSize",
            typeof(double),
            typeof(PlateMarker3D),
            new PropertyMetadata(0.0, PositionsChanged));
        public double Diameter
        {
            get { return (double)GetValue(DiameterProperty); }
            set { SetValue(DiameterProperty, value); }
        }

        /// <summary>
        /// Read only during a rebuild, together with a nonzero Height, to decide whether the base
        /// model is added.
        /// </summary>
        public static readonly DependencyProperty ShowBaseProperty = DependencyProperty.Register("ShowHalf",
            typeof(bool),
            typeof(PlateMarker3D),
            new PropertyMetadata(true, PositionsChanged));
        public bool ShowBase
        {
            get { return (bool)GetValue(ShowBaseProperty); }
            set { SetValue(ShowBaseProperty, value); }
        }

        /// <summary>
        /// Every callback checks IsActive, so edits made while it is false are not drawn. Setting
        /// it back to true rebuilds both the material and the mesh. Setting it to false leaves the
        /// last Content in place.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("HeadVisible",
    typeof(bool),
    typeof(PlateMarker3D),
    new PropertyMetadata(true, EverythingChanged));
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private double Scope { get => _scope; set => _scope = value; }

        /// <summary>
        /// Plain CLR properties: setting them triggers no rebuild.
        /// </summary>
        public string HoverText { get => _hoverText; set => _hoverText = value; }
        public Color ColourInner { get => _colourInner; set => _colourInner = value; }
        public Color ColourOuter { get => _colourOuter; set => _colourOuter = value; }

        /// <summary>
        /// The tooltip is updated before the field is stored, and the update runs even when the
        /// value is unchanged, which refreshes the shown text.
        /// </summary>
        public bool ShowTooltip
        {
            get { return _showTooltip; }
            set { UpdateToolTip(value); _showTooltip = value; }
        }

        /// <summary>
        /// The material is updated first; the mesh rebuild then reuses _geometryModel3D, so the new
        /// material carries over to the new geometry.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateMarker3D damper = (PlateMarker3D)obj;
            if (damper.IsActive)
            {
                damper.UpdateMaterial();
                damper.UpdateModel();
            }
        }

        /// <summary>
        /// Shared callback for every geometric property; an inactive marker ignores the change.
        /// </summary>
        private static void PositionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateMarker3D damper = (PlateMarker3D)obj;
            if (damper.IsActive)
            {
                damper.UpdateModel();
            }
        }

        /// <summary>
        /// Only the material is replaced; the mesh and the base geometry stay as they are.
        /// </summary>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateMarker3D damper = (PlateMarker3D)obj;
            if (damper.IsActive)
            {
                damper.UpdateMaterial();
            }
        }

        #endregion DependencyProperties

        /// <summary>
        /// Children is cleared before either builder runs; each builder then replaces the group's
        /// children and assigns Content itself.
        /// </summary>
        private void UpdateModel()
        {
            Children.Clear();

            if (PlateShape == PlateControlPosShape.Circle)
            {
                CreateRoundModel();
            }
            else
            {
                CreateBoxModel();
            }

        }

        private void CreateRoundModel()
        {
            // Content is cleared here and the same group is assigned again at the end, so the
            // visual holds no model while the group's children are replaced.
            Content = null;

            _meshGeometry3D = new MeshGeometry3D();
            Point3DCollection point3DCollection = new Point3DCollection();
            _model3DGroup.Children.Clear();

            Vector3DCollection normals = new Vector3DCollection();

            // The cylinder axis runs from CenterY to CenterY + Height. Both end radii are Diameter
            // / 2, so the radius interpolated below is constant.
            Point3D topLocation = new Point3D(CenterX, CenterY, CenterZ);
            Point3D bottomLocation = new Point3D(CenterX, CenterY + Height, CenterZ);
            double topHeadSize = Diameter / 2.0;
            double bottomHeadSize = Diameter / 2.0;
            int steps = _steps;
            int thetaSteps = _thetaSteps;

            Vector3D vector = bottomLocation - topLocation;
            Vector3D orthogonalVector;
            // Because vector is always (0, Height, 0), this branch is taken only when Height is 0.
            if (vector.X == 0.0 && vector.Y == 0.0)
            {
                orthogonalVector = new Vector3D(0.0, -1.0, 0.0);
            }
            else
            {

                // Example: with Height 2, the cross product with Z is (2, 0, 0). Turning (0, 2, 0)
                // by 90 degrees about X gives a vector along Z, which is normalized to length 1.
                // That unit vector, perpendicular to the axis, is the spoke that is swept around
                // the cylinder.
                _axisAngleRotation3D.Axis = Vector3D.CrossProduct(vector, new Vector3D(0.0, 0.0, 1.0));
                _axisAngleRotation3D.Angle = -90.0;
                orthogonalVector = vector * _rotateTransform3D.Value;
                orthogonalVector.Normalize();
            }
            // From this point on, the shared rotation turns about the cylinder axis.
            _axisAngleRotation3D.Axis = vector;

            // Generate the circles
            for (int n = 0; n <= steps; n++)
            {
                // Multiplying before dividing puts the last ring at exactly 360 degrees. With
                // steps 40, n = 40 gives 14400 / 40 = 360, so the last ring repeats the first
                // one's position.
                _axisAngleRotation3D.Angle = (double)(n * 360 / steps);
                Vector3D rotatedVector = orthogonalVector * _rotateTransform3D.Value;

                // Each ring holds thetaSteps + 1 side vertices with radial normals, followed by a
                // top rim copy and a bottom rim copy with axial normals. That makes thetaSteps + 3
                // vertices per ring, which is 4 with the defaults. The copies let the caps shade
                // flat while the sides shade smooth.
                for (int i = 0; i <= thetaSteps; i++)
                {
                    Point3D point = topLocation + (double)i * (bottomLocation - topLocation) / (double)thetaSteps;
                    double radius = topHeadSize + (double)i * (bottomHeadSize - topHeadSize) / thetaSteps;
                    point3DCollection.Add(point + radius * rotatedVector);
                    normals.Add(rotatedVector);
                }
                // The rim copies sit at offsets thetaSteps + 1 and thetaSteps + 2 within each
                // ring; CloseTopAndBottom depends on that layout.
                point3DCollection.Add(topLocation + topHeadSize * rotatedVector);
                point3DCollection.Add(bottomLocation + bottomHeadSize * rotatedVector);
                normals.Add(topLocation - bottomLocation);
                normals.Add(bottomLocation - topLocation);
            }
            // The cap centre copies start after the (steps + 1) rings, at index 164 with the
            // defaults. Pair m holds the top centre and then the bottom centre for the wedge
            // between rings m and m + 1.
            for (int m = 0; m < steps; m++)
            {
                point3DCollection.Add(topLocation);
                point3DCollection.Add(bottomLocation);
                normals.Add(topLocation - bottomLocation);
                normals.Add(bottomLocation - topLocation);
            }

            _meshGeometry3D.Normals = normals;
            _meshGeometry3D.Positions = point3DCollection;
            // The positions must already be laid out as above; indices are written into the new
            // mesh's own TriangleIndices collection.
            CloseTopAndBottom(_meshGeometry3D.TriangleIndices);

            _geometryModel3D.Geometry = _meshGeometry3D;

            _model3DGroup.Children.Add(_geometryModel3D);

            // A flat cylinder (Height 0) gets no ring.
            if (ShowBase && Height != 0.0)
                _model3DGroup.Children.Add(CreateRoundBase());

            Content = _model3DGroup;
        }

        /// <summary>
        /// The stride is thetaSteps + 3 vertices per ring. With the defaults, j = 0 and i = 0 give
        /// the side quad as triangles (0, 4, 1) and (1, 4, 5), joining ring 0 to ring 1.
        /// </summary>
        private void CloseTopAndBottom(Int32Collection triangleIndices)
        {
            triangleIndices.Clear();
            int nSteps = _steps;
            int nStepsTheta = _thetaSteps;
            int capStart = (nStepsTheta + 3) * (nSteps + 1);
            for (int j = 0; j < nSteps; j++)
            {
                for (int i = 0; i < nStepsTheta; i++)
                {
                    triangleIndices.Add((nStepsTheta + 3) * j + i);
                    triangleIndices.Add((nStepsTheta + 3) * j + i + nStepsTheta + 3);
                    triangleIndices.Add((nStepsTheta + 3) * j + i + 1);
                    triangleIndices.Add((nStepsTheta + 3) * j + i + 1);
                    triangleIndices.Add((nStepsTheta + 3) * j + i + nStepsTheta + 3);
                    triangleIndices.Add((nStepsTheta + 3) * j + i + nStepsTheta + 3 + 1);
                }
                // Top wedge j uses the centre copy capStart + 2j with the top rim copies of rings
                // j + 1 and j, which are 4j + 6 and 4j + 2 with the defaults. The bottom wedge
                // lists its rim vertices in the opposite order, so the two caps are wound in
                // opposite directions to match their opposite axial normals.
                triangleIndices.Add(capStart + 2 * j);
                triangleIndices.Add((nStepsTheta + 3) * j + (nStepsTheta + 3) * 2 - 2);
                triangleIndices.Add((nStepsTheta + 3) * j + (nStepsTheta + 3) - 2);
                triangleIndices.Add(capStart + 2 * j + 1);
                triangleIndices.Add((nStepsTheta + 3) * j + (nStepsTheta + 3) - 1);
                triangleIndices.Add((nStepsTheta + 3) * j + (nStepsTheta + 3) * 2 - 1);
            }
        }

        /// <summary>
        /// A new brush and material are made on each call, and the inherited Material and the main
        /// model receive the same instance. Only the opacity of the shared base brush changes here;
        /// its colour stays black, as set by CreateBaseMaterial.
        /// </summary>
        private void UpdateMaterial()
        {

            DiffuseMaterial diffuseMaterial = new DiffuseMaterial();

            SolidColorBrush solidColorBrush = new SolidColorBrush();
            solidColorBrush.Color = MaterialColour;
            solidColorBrush.Opacity = MaterialOpacity;
            diffuseMaterial.Brush = solidColorBrush;

            Material = diffuseMaterial;
            _geometryModel3D.Material = diffuseMaterial;
            _baseBrush.Opacity = MaterialOpacity;
        }

        /// <summary>
        /// XPos and ZPos form the box's minimum corner. Example: with Diameter 2 centred at the
        /// origin and Height 1, the corners run from (-1, 0, -1) to (1, 1, 1). Vertices 0-3 are the
        /// face at CenterY and 4-7 the face at CenterY + Height, each listed in the same order
        /// around X and Z.
        /// </summary>
        private void CreateBoxModel()
        {
            double XPos = CenterX - Diameter / 2.0;
            double YPos = CenterY;
            double ZPos = CenterZ - Diameter / 2.0;

            _meshGeometry3D = new MeshGeometry3D();
            _model3DGroup.Children.Clear();

            //triangle indecies 
            Point3DCollection point3DCollection = new Point3DCollection();
            Int32Collection int32Collection = new Int32Collection();

            point3DCollection.Add(new Point3D(XPos, YPos, ZPos));
            point3DCollection.Add(new Point3D(XPos + Diameter, YPos, ZPos));
            point3DCollection.Add(new Point3D(XPos + Diameter, YPos, ZPos + Diameter));
            point3DCollection.Add(new Point3D(XPos, YPos, ZPos + Diameter));
            point3DCollection.Add(new Point3D(XPos, YPos + Height, ZPos));
            point3DCollection.Add(new Point3D(XPos + Diameter, YPos + Height, ZPos));
            point3DCollection.Add(new Point3D(XPos + Diameter, YPos + Height, ZPos + Diameter));
            point3DCollection.Add(new Point3D(XPos, YPos + Height, ZPos + Diameter));

            // With Height >= 0, the listed windings face outward: (7, 6, 5) has a +Y normal on the
            // upper face, and (2, 3, 0) has a -Y normal on the face at CenterY. A negative Height
            // swaps the heights of those two faces. A Height of 0 also takes this branch and
            // yields two coincident flat faces.
            if (Height >= 0)
            {
                //outside
                AddTriangle(3, 2, 6, int32Collection);
                AddTriangle(3, 6, 7, int32Collection);
                AddTriangle(2, 1, 5, int32Collection);
                AddTriangle(2, 5, 6, int32Collection);
                AddTriangle(1, 0, 4, int32Collection);
                AddTriangle(1, 4, 5, int32Collection);
                AddTriangle(0, 3, 7, int32Collection);
                AddTriangle(0, 7, 4, int32Collection);
                AddTriangle(7, 6, 5, int32Collection);
                AddTriangle(7, 5, 4, int32Collection);
                //inside
                AddTriangle(2, 3, 0, int32Collection);
                AddTriangle(2, 0, 1, int32Collection);
            }
            else
            {
                //Turn Inside Out

                // Reverse Triangle Windings
                AddTriangle(3, 6, 2, int32Collection);
                // Each triangle in this branch is the matching one above with its last two indices
                // swapped, which flips its facing.
                AddTriangle(3, 7, 6, int32Collection);
                AddTriangle(2, 5, 1, int32Collection);
                AddTriangle(2, 6, 5, int32Collection);
                AddTriangle(1, 4, 0, int32Collection);
                AddTriangle(1, 5, 4, int32Collection);
                AddTriangle(0, 7, 3, int32Collection);
                AddTriangle(0, 4, 7, int32Collection);
                AddTriangle(7, 5, 6, int32Collection);
                AddTriangle(7, 4, 5, int32Collection);
                AddTriangle(2, 0, 3, int32Collection);
                AddTriangle(2, 1, 0, int32Collection);
            }

            // The mesh is new on each rebuild, so no stale positions or indices remain from the
            // previous shape.
            _meshGeometry3D.Positions = point3DCollection;
            _meshGeometry3D.TriangleIndices = int32Collection;

            _geometryModel3D.Geometry = _meshGeometry3D;

            _model3DGroup.Children.Add(_geometryModel3D);

            // box Thickness
            if (ShowBase && Height != 0.0)
                _model3DGroup.Children.Add(CreateBoxBase());

            // Main Model
            Content = _model3DGroup;
        }

        /// <summary>
        /// The order of the three indices fixes which side of the triangle WPF treats as its front.
        /// </summary>
        private void AddTriangle(int first, int second, int third, Int32Collection indices)
        {
            indices.Add(first);
            indices.Add(second);
            indices.Add(third);
        }

        /// <summary>
        /// Builds a black open frame around the box. Its top is a flat square ring at CenterY +
        /// Height + edge, lying between an outer square grown by edge and an inner square inset by
        /// Scope. Four walls reach down to CenterY, each with a rectangular window, inset by Scope,
        /// that is left open.
        /// </summary>
        private GeometryModel3D CreateBoxBase()
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            GeometryModel3D geometryModel3D = new GeometryModel3D();

            //triangle indecies 
            Point3DCollection point3DCollection = new Point3DCollection();
            Int32Collection int32Collection = new Int32Collection();

            // Side effect: this value also sets the width of the round base on later round
            // rebuilds. Example: Diameter 2 gives Scope 0.1.
            Scope = Diameter / 20.0;
            double edge = PlatePositionVisual.EdgeRatio * Scope;
            // The box's minimum corner at the height of CenterY, matching XPos, YPos and ZPos in
            // CreateBoxModel.
            Point3D point3D = new Point3D(CenterX - Diameter / 2.0, CenterY, CenterZ - Diameter / 2.0);

            // Back
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Height + edge, point3D.Z - edge));
            // Vertices 0-3 are the outer square and 4-7 the inner square of the top ring, all at
            // height CenterY + Height + edge.
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Height + edge, point3D.Z + edge + Diameter));
            point3DCollection.Add(new Point3D(point3D.X + edge + Diameter, point3D.Y + edge + Height, point3D.Z + edge + Diameter));
            point3DCollection.Add(new Point3D(point3D.X + edge + Diameter, point3D.Y + edge + Height, point3D.Z - edge));
            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + edge + Height, point3D.Z + Scope));

            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + edge + Height, point3D.Z + Diameter - Scope));
            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + edge + Height, point3D.Z + Diameter - Scope));
            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + edge + Height, point3D.Z + Scope));

            // Front
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y, point3D.Z + edge + Diameter));
            // Vertices 8-13 lie on the plane Z + Diameter + edge: 8 and 9 are the lower outer
            // corners, and 10-13 are the window corners. The upper outer corners reuse vertices 1
            // and 2.
            point3DCollection.Add(new Point3D(point3D.X + edge + Diameter, point3D.Y, point3D.Z + edge + Diameter));
            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + Height - Scope, point3D.Z + edge + Diameter));
            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + Scope, point3D.Z + edge + Diameter));
            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + Scope, point3D.Z + edge + Diameter));

            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + Height - Scope, point3D.Z + edge + Diameter));
            // Vertices 14 and 15 are the lower outer corners of the wall on the plane Z - edge,
            // and 16-19 are its window; its upper corners reuse 3 and 0.
            point3DCollection.Add(new Point3D(point3D.X + edge + Diameter, point3D.Y, point3D.Z - edge));
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y, point3D.Z - edge));

            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + Height - Scope, point3D.Z - edge));
            point3DCollection.Add(new Point3D(point3D.X + Scope, point3D.Y + Scope, point3D.Z - edge));
            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + Scope, point3D.Z - edge));

            point3DCollection.Add(new Point3D(point3D.X + Diameter - Scope, point3D.Y + Height - Scope, point3D.Z - edge));

            // Vertices 20-23 are the window of the wall at X + Diameter + edge, whose outer
            // corners are 2, 3, 9 and 14. Vertices 24-27 are the window of the wall at X - edge,
            // whose outer corners are 0, 1, 8 and 15.
            point3DCollection.Add(new Point3D(point3D.X + Diameter + edge, point3D.Y + Height - Scope, point3D.Z + Diameter - Scope));
            point3DCollection.Add(new Point3D(point3D.X + Diameter + edge, point3D.Y + Scope, point3D.Z + Diameter - Scope));
            point3DCollection.Add(new Point3D(point3D.X + Diameter + edge, point3D.Y + Scope, point3D.Z + Scope));
            point3DCollection.Add(new Point3D(point3D.X + Diameter + edge, point3D.Y + Height - Scope, point3D.Z + Scope));

            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Height - Scope, point3D.Z + Scope));
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Scope, point3D.Z + Scope));
            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Scope, point3D.Z + Diameter - Scope));

            point3DCollection.Add(new Point3D(point3D.X - edge, point3D.Y + Height - Scope, point3D.Z + Diameter - Scope));

            // These eight triangles fill the top ring between the outer and inner squares.
            AddTriangle(0, 1, 4, int32Collection);
            AddTriangle(4, 1, 5, int32Collection);
            AddTriangle(1, 2, 6, int32Collection);
            AddTriangle(1, 6, 5, int32Collection);
            AddTriangle(2, 3, 6, int32Collection);
            AddTriangle(6, 3, 7, int32Collection);
            AddTriangle(3, 0, 4, int32Collection);
            AddTriangle(3, 4, 7, int32Collection);
            //Left////////
            AddTriangle(1, 11, 10, int32Collection);
            AddTriangle(1, 8, 11, int32Collection);
            AddTriangle(8, 9, 11, int32Collection);
            AddTriangle(11, 9, 12, int32Collection);
            //Right/////
            AddTriangle(13, 12, 9, int32Collection);
            AddTriangle(13, 9, 2, int32Collection);
            AddTriangle(2, 1, 13, int32Collection);
            AddTriangle(1, 10, 13, int32Collection);

            //Left///////
            AddTriangle(3, 14, 18, int32Collection);
            AddTriangle(3, 18, 19, int32Collection);

            AddTriangle(18, 14, 15, int32Collection);
            AddTriangle(18, 15, 17, int32Collection);
            AddTriangle(17, 15, 16, int32Collection);
            AddTriangle(16, 15, 0, int32Collection);
            AddTriangle(0, 3, 16, int32Collection);
            AddTriangle(3, 19, 16, int32Collection);

            //Right/////
            AddTriangle(2, 9, 21, int32Collection);
            AddTriangle(2, 21, 20, int32Collection);
            AddTriangle(9, 14, 21, int32Collection);
            AddTriangle(21, 14, 22, int32Collection);
            AddTriangle(23, 22, 14, int32Collection);
            AddTriangle(23, 14, 3, int32Collection);
            AddTriangle(3, 2, 23, int32Collection);
            AddTriangle(2, 20, 23, int32Collection);

            //Front
            AddTriangle(0, 15, 25, int32Collection);
            AddTriangle(0, 25, 24, int32Collection);

            AddTriangle(25, 15, 8, int32Collection);
            AddTriangle(25, 8, 26, int32Collection);
            AddTriangle(27, 26, 8, int32Collection);
            AddTriangle(27, 8, 1, int32Collection);
            //Back/
            AddTriangle(1, 0, 27, int32Collection);
            AddTriangle(0, 24, 27, int32Collection);

            meshGeometry3D.Positions = point3DCollection;
            meshGeometry3D.TriangleIndices = int32Collection;

            geometryModel3D.Geometry = meshGeometry3D;
            // Material and BackMaterial are both set, so the frame shows from either side whatever
            // its winding.
            geometryModel3D.Material = CreateBaseMaterial();
            geometryModel3D.BackMaterial = CreateBaseMaterial();
            return geometryModel3D;
        }

        /// <summary>
        /// Builds a flat black ring from radius Diameter / 2 - Scope out to Diameter / 2. It is
        /// lifted 0.01 above the cylinder end at CenterY + Height so that it does not share a plane
        /// with that cap. Scope here is either 0.2 or the last value set by CreateBoxBase.
        /// </summary>
        private GeometryModel3D CreateRoundBase()
        {
            Point3D position = new Point3D(CenterX, CenterY + Height + 0.01, CenterZ);
            Point3DCollection collection = new Point3DCollection();
            Int32Collection int32Collection = new Int32Collection();

            Vector3D direction;
            // A local rotation pair is used, so the shared pair used by CreateRoundModel is left
            // untouched.
            AxisAngleRotation3D axisAngleRotation3D = new AxisAngleRotation3D();
            RotateTransform3D rotateTransform3D = new RotateTransform3D(axisAngleRotation3D);

            axisAngleRotation3D.Axis = new Vector3D(0.0, -1.0, 0.0);
            axisAngleRotation3D.Angle = 0.0;
            // Points along -Z with unit length, so the radii below are used as they are.
            direction = new Vector3D(0.0, 0.0, -1.0);
            double innerRadius = Diameter / 2.0 - Scope;
            for (int i = 0; i <= _steps; i++)
            {
                // Here 360 / _steps is integer division done before the multiply. With _steps 40
                // it is 9, so the angles run 0, 9, ..., 360.
                axisAngleRotation3D.Angle = (double)(360 / _steps * i);
                Vector3D vector = direction * rotateTransform3D.Value;
                // Vertex 2i is on the inner circle and 2i + 1 is on the outer one, Scope further
                // along the same direction.
                collection.Add(position + innerRadius * vector);
                collection.Add(position + innerRadius * vector + Scope * vector);
            }
            // Pair j is joined to pair j + 1 as triangles (2j, 2j + 1, 2j + 2) and (2j + 1, 2j +
            // 2, 2j + 3).
            for (int j = 0; j <= _steps; j++)
            {
                int baseIndex = j * 2;
                int32Collection.Add(baseIndex);
                int32Collection.Add(baseIndex + 1);
                int32Collection.Add(baseIndex + 2);
                int32Collection.Add(baseIndex + 1);
                int32Collection.Add(baseIndex + 2);
                int32Collection.Add(baseIndex + 3);
            }
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            meshGeometry3D.Positions = collection;
            meshGeometry3D.TriangleIndices = int32Collection;
            GeometryModel3D geometryModel3D = new GeometryModel3D();
            geometryModel3D.Geometry = meshGeometry3D;
            // Both sides get a material, so the ring is visible from above and below.
            geometryModel3D.Material = CreateBaseMaterial();
            geometryModel3D.BackMaterial = CreateBaseMaterial();
            return geometryModel3D;
        }

        /// <summary>
        /// Each call returns a new DiffuseMaterial that points at the one _baseBrush, after
        /// resetting that brush to black and the current opacity. As a result, all base faces share
        /// one colour and opacity, and the opacity change in UpdateMaterial reaches them all.
        /// </summary>
        private System.Windows.Media.Media3D.Material CreateBaseMaterial()
        {
            DiffuseMaterial diffuseMaterial = new DiffuseMaterial();
            _baseBrush.Color = Colors.Black;
            _baseBrush.Opacity = MaterialOpacity;
            diffuseMaterial.Brush = _baseBrush;
            return diffuseMaterial;
        }

        /// <summary>
        /// When shown, a non-empty HoverText takes priority; otherwise TooltipValue is formatted
        /// with the current culture, so 2.5 appears as "2,5" under a culture that uses a decimal
        /// comma. Hiding only closes the tooltip and keeps its content.
        /// </summary>
        private void UpdateToolTip(bool show)
        {
            if (show)
            {
                _toolTip.IsOpen = true;
                if (string.IsNullOrEmpty(HoverText))
                {
                    _toolTip.Content = TooltipValue.ToString(CultureInfo.CurrentCulture);
                }
                else
                    _toolTip.Content = HoverText;
            }
            else
                _toolTip.IsOpen = false;
        }
    }
}
