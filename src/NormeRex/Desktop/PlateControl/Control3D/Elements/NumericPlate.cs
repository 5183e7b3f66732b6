/*
 * Builds the WPF 3D model for one plate position. The shape is either an upright cylinder or a
 * square box standing on (X, Y, Z), with height Height and width Size, and an optional black
 * outline frame. Each dependency property change runs a static callback that rebuilds the geometry
 * (PositionsChanged), the surface material (MaterialChanged) or both (EverythingChanged), but only
 * while IsRendering is true. Geometry rebuilds reuse the fields rotate, xform, geom and model:
 * each rebuild replaces the mesh and the model's children, then assigns model to Content. One
 * brush, outlineBrush, is shared by all outline materials, and a tooltip shows HoverText or the
 * formatted Value when IsToolTipVisible is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Globalization;
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.PlateControl.Control3D.Elements
{
    sealed class NumericPlate : Shape3D
    {
        #region MemberVariables
        /// <summary>
        /// Number of angular segments around the cylinder and its outline ring; the constructor
        /// sets it to 40, so each slice spans 9 degrees.
        /// </summary>
        private int slicesCount;
        /// <summary>
        /// Number of vertical bands on the cylinder side; 1 gives one quad per slice. Both the
        /// vertex layout in GenerateCylinderPositions and the index arithmetic in
        /// GenerateCylinderTriangleIndices depend on it.
        /// </summary>
        private int stacksCount;
        /// <summary>
        /// Rotation reused while computing cylinder vertices: its Axis and Angle are overwritten at
        /// each step, and xform picks them up through its Value matrix.
        /// </summary>
        private AxisAngleRotation3D rotate;
        private RotateTransform3D xform;
        private MeshGeometry3D mesh;
        /// <summary>
        /// Single surface model kept across rebuilds; only its Geometry and Material are replaced,
        /// so a material set by GenerateMaterial survives later geometry rebuilds.
        /// </summary>
        private GeometryModel3D geom;
        /// <summary>
        /// Group assigned to Content; each rebuild clears it and refills it with geom and, when
        /// enabled, an outline model.
        /// </summary>
        private Model3DGroup model;
        /// <summary>
        /// Shared by every material that GetOutLineMaterial returns, so GenerateMaterial can change
        /// the opacity of existing outlines by touching only this brush.
        /// </summary>
        private SolidColorBrush outlineBrush;
        private readonly ToolTip toolTip = new ToolTip();
        private bool isToolTipVisible;

        /// <summary>
        /// X, Y and Z give the centre of the plate's base; changing any of them rebuilds the
        /// geometry.
        /// </summary>
        public static readonly DependencyProperty xProperty =
            DependencyProperty.Register("X", typeof (double), typeof (NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty yProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty zProperty =
            DependencyProperty.Register("Z", typeof(double), typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));
        /// <summary>
        /// Opacity and SurfaceColor rebuild only the material, not the mesh.
        /// </summary>
        public static readonly DependencyProperty opacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(NumericPlate),
                                        new PropertyMetadata(1.0, MaterialChanged));
        public static readonly DependencyProperty SurfaceColorProperty =
            DependencyProperty.Register("SurfaceColor", typeof(Color), typeof(NumericPlate), new PropertyMetadata(Colors.White, MaterialChanged));
        /// <summary>
        /// CellColor has no change callback, so setting it alone starts no rebuild.
        /// </summary>
        public static readonly DependencyProperty CellColorProperty =
            DependencyProperty.Register("CellColor", typeof(System.Drawing.Color), typeof(NumericPlate));
        /// <summary>
        /// PosShape picks the cylinder (Circle) or the square box in GeneratePositions.
        /// </summary>
        public static readonly DependencyProperty posShapeProperty = DependencyProperty.Register("PosShape", typeof(PlateControlPosShape), typeof(NumericPlate), new PropertyMetadata(PlateControlPosShape.Circle, PositionsChanged));
        public static readonly DependencyProperty maxValuePlateProperty = DependencyProperty.Register("MaxValuePlate", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty valueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty valueStrProperty = DependencyProperty.Register("ValueStr", typeof(string), typeof(NumericPlate), new PropertyMetadata("", PositionsChanged));
        /// <summary>
        /// Height is the extent along Y from the base. A negative value makes the box grow
        /// downward, and zero suppresses the outline.
        /// </summary>
        public static readonly DependencyProperty heightProperty = DependencyProperty.Register("Height", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty scaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        public static readonly DependencyProperty maxShapeHeightProperty = DependencyProperty.Register("MaxShapeHeight", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        /// <summary>
        /// Size is the cylinder diameter or the box edge length along X and Z; it also scales the
        /// box outline width.
        /// </summary>
        public static readonly DependencyProperty sizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(NumericPlate), new PropertyMetadata(0.0, PositionsChanged));
        /// <summary>
        /// When true and Height is non-zero, an outline model is added next to the surface.
        /// </summary>
        public static readonly DependencyProperty OutLineProperty = DependencyProperty.Register("OutLine", typeof(bool), typeof(NumericPlate), new PropertyMetadata(true,PositionsChanged));
        /// <summary>
        /// While false, every change callback skips its rebuild. Setting it back to true runs
        /// EverythingChanged, which rebuilds material and geometry together to catch up on changes
        /// made meanwhile.
        /// </summary>
        public static readonly DependencyProperty IsRenderingProperty = DependencyProperty.Register("IsRendering", typeof(bool), typeof(NumericPlate), new PropertyMetadata(true, new PropertyChangedCallback(EverythingChanged)));

        public double X
        {
            set { SetValue(xProperty, value); }
            get { return (double)GetValue(xProperty); }
        }

        public double Y
        {
            set { SetValue(yProperty, value); }
            get { return (double)GetValue(yProperty); }
        }

        public double Z
        {
            set { SetValue(zProperty, value); }
            get { return (double)GetValue(zProperty); }
        }
        public Color SurfaceColor
        {
            set
            {         //Setting the CellColor to the same as the SurfaceColor
                // Copies the ARGB channels one by one from the WPF colour to the System.Drawing
                // colour. Only this CLR setter keeps the two in step; a binding or a direct
                // SetValue on SurfaceColorProperty bypasses it.
                CellColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
                SetValue(SurfaceColorProperty, value);  
                
            }
            get { return (Color)GetValue(SurfaceColorProperty); }
        }

        public double Opacity
        {
            set { SetValue(opacityProperty, value); }
            get { return (double)GetValue(opacityProperty); }
        }

        public PlateControlPosShape PosShape
        {
            set { SetValue(posShapeProperty, value); }
            get { return (PlateControlPosShape)GetValue(posShapeProperty); }

        }

        public double MaxValuePlate
        {
            set { SetValue(maxValuePlateProperty, value); }
            get { return (double)GetValue(maxValuePlateProperty); }
        }
        
        public double Value
        {
            set
            {
                // ValueStr is formatted with the current culture, so 2.5 becomes "2,5" under a
                // culture with a decimal comma. Both SetValue calls go through PositionsChanged
                // whenever their value differs.
                ValueStr = value.ToString(CultureInfo.CurrentCulture);
                SetValue(valueProperty, value);
            }
            get { return (double)GetValue(valueProperty); }
        }

        public string ValueStr
        {
            set
            {
                SetValue(valueStrProperty, value);
            }
            get { return (string)GetValue(valueStrProperty); }
        }

        public double Height
        {
            set { SetValue(heightProperty, value); }
            get { return (double)GetValue(heightProperty); }
        }

        public double Scale
        {
            set { SetValue(scaleProperty, value); }
            get { return (double)GetValue(scaleProperty); }
        }

        public double MaxShapeHeight
        {
            set { SetValue(maxShapeHeightProperty, value); }
            get { return (double)GetValue(maxShapeHeightProperty); }
        }
        public double Size
        {
            set { SetValue(sizeProperty, value); }
            get { return (double)GetValue(sizeProperty); }
        }

        public bool OutLine
        {
            set { SetValue(OutLineProperty, value); }
            get { return (bool)GetValue(OutLineProperty); }
        }

        public bool IsRendering
        {
            set { SetValue(IsRenderingProperty, value); }
            get { return (bool)GetValue(IsRenderingProperty); }
        }

        public System.Drawing.Color CellColor
        {
            set { SetValue(CellColorProperty, value); }
            get { return (System.Drawing.Color)GetValue(CellColorProperty); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Outline band width. It starts at 0.2; GenerateRectOutLine overwrites it with Size/20,
        /// and GenerateCylOutLine reads whatever value is current.
        /// </summary>
        private double Scope
        {
            get;
            set;
        }

        public string HoverText
        {
            get;
            set;
        }

        public Color ColourInner
        {
            get;
            set;
        }

        public Color ColourOuter
        {
            get;
            set;
        }


        public bool IsToolTipVisible
        {
            get
            {
                return isToolTipVisible;
            }
            set
            {
                // The tooltip is opened or closed before the flag is stored.
                setToolTip(value);
                isToolTipVisible = value;
            }
        }
        #endregion

        /// <summary>
        /// The objects created here are reused by every later rebuild, so they must exist before
        /// the first property change reaches GeneratePositions or GenerateMaterial.
        /// </summary>
        public NumericPlate()
        {
            stacksCount = 1;
            slicesCount = 40;

            //Scope of the simple rect plate
            Scope = 0.2;

            rotate = new AxisAngleRotation3D();
            xform = new RotateTransform3D(rotate);
            geom = new GeometryModel3D();
            model = new Model3DGroup();
            outlineBrush = new SolidColorBrush();

            // geom takes whatever Material holds at this point until GenerateMaterial replaces
            // both.
            geom.Material = Material;
            ColourInner = Colors.White;
        }


        #region Preparation
        /// <summary>
        /// Callback for IsRendering. It rebuilds material and geometry together, and does nothing
        /// when the flag has just turned false.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {

            NumericPlate plate = (NumericPlate)obj;

            //Prüfung ob der Plate aktuell in Rederphase steht, oder nicht
            if (plate.IsRendering)
            {
                plate.GenerateMaterial();
                plate.GeneratePositions();
            }
        }

        /// <summary>
        /// Callback for the properties that shape the mesh; it does nothing while IsRendering is
        /// false.
        /// </summary>
        private static void PositionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericPlate plate = (NumericPlate)obj;

            //Prüfung ob der Plate aktuell in Rederphase steht, oder nicht
            if (plate.IsRendering)
            {
                plate.GeneratePositions();
            }
        }

        /// <summary>
        /// Callback for Opacity and SurfaceColor; it leaves the mesh untouched.
        /// </summary>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var plate = (NumericPlate)obj;

            //Prüfung ob der Plate aktuell in Rederphase steht, oder nicht
            if (plate.IsRendering)
            {
                plate.GenerateMaterial();
            }
        }

        private void GeneratePositions()
        {
            // Child visuals are removed before the geometry is rebuilt into Content.
            Children.Clear();

            // Every PosShape value other than Circle takes the box path.
            if (PosShape == PlateControlPosShape.Circle)
            {
                GenerateCylinderPositions();
            }
            else
            {
                // Methode zum generieren des simple Plate Würfel
                GenerateRectPositions();
            }
        }

        private void GenerateCylinderPositions()
        {
            // Content is detached before model's children are cleared, and reattached only after
            // the new children have been added.
            Content = null;
            mesh = new MeshGeometry3D();
            var meshPositions = new Point3DCollection();

            model.Children.Clear();
            
            var normals = new Vector3DCollection();

            var startPoint = new Point3D(X, Y, Z);
            // The cylinder axis runs straight up Y from the base centre, so direction is (0,
            // Height, 0).
            var endPoint = new Point3D(X, Y + Height, Z);

            // The inner and outer radii are equal, so the side is a straight cylinder, not a cone,
            // and rad in the stack loop stays Size/2.
            var innerRad = Size / 2.0;
            var outerRad = Size / 2.0;

            var slices = slicesCount;
            var stacks = stacksCount;

            var direction = endPoint - startPoint;
            Vector3D normal;

            // Because direction has no X part, this test is true only when Height is 0; normal
            // then falls back to straight down.
            if (direction.X == 0.0 && direction.Y == 0.0)
            {
                normal = new Vector3D(0.0, -1.0, 0.0);
            }
            else
            {
                // For non-zero Height the axis direction × Z is ±X, and turning direction by -90°
                // about it gives a radial vector along -Z for either sign of Height. For example,
                // with Height 2 the axis is (2,0,0), and (0,2,0) turns to (0,0,-2), which
                // normalises to (0,0,-1).
                rotate.Axis = Vector3D.CrossProduct(direction, new Vector3D(0, 0, 1));
                rotate.Angle = -90.0;
                normal = direction * xform.Value;
                normal.Normalize();
            }

            // From here the same rotation spins normal around the cylinder axis.
            rotate.Axis = direction;
            // Slices run from 0 to slicesCount inclusive, so the last group repeats the first at
            // 360° and the seam closes without wrapping indices; 40 slices give 41 vertex groups.
            for (var slice = 0; slice <= slices; slice++)
            {
                // The multiplication happens before the integer division, so with 40 slices each
                // step is exactly 9°.
                rotate.Angle = slice * 360 / slices;
                var normal2 = normal * xform.Value;

                // Side vertices run from base to top, each with the outward radial normal.
                for (var stack = 0; stack <= stacks; stack++)
                {
                    var center = startPoint + stack * (endPoint - startPoint) / stacks;
                    var rad = innerRad + stack * (outerRad - innerRad) / stacks;

                    meshPositions.Add(center + rad * normal2);
                    normals.Add(normal2);
                }
                // Two rim vertices sit at the same places as the bottom and top side vertices but
                // carry down and up normals, so the caps shade flat. A slice block therefore holds
                // stacks+3 vertices: with 1 stack, indices 4s to 4s+3 are bottom side, top side,
                // bottom rim and top rim.
                meshPositions.Add(startPoint + innerRad * normal2);
                meshPositions.Add(endPoint + outerRad * normal2);

                normals.Add(startPoint - endPoint);
                normals.Add(endPoint - startPoint);
            }

            // Cap centre vertices follow all slice blocks, one base and one top vertex per slice,
            // starting at index (stacks+3)*(slices+1): 164 for 40 slices, followed by 80 more.
            for (var slice = 0; slice < slices; slice++)
            {
                meshPositions.Add(startPoint);
                meshPositions.Add(endPoint);

                normals.Add(startPoint - endPoint);
                normals.Add(endPoint - startPoint);
            }

            mesh.Normals = normals;
            mesh.Positions = meshPositions;
            GenerateCylinderTriangleIndices(mesh.TriangleIndices);

            geom.Geometry = mesh;

            model.Children.Add(geom);

            // With zero Height there is no outline.
            if (OutLine && Height!=0)
            {
                model.Children.Add(GenerateCylOutLine());
            }

            Content = model;
        }

        //Create the Triangle of the Cylinder
        private void GenerateCylinderTriangleIndices(Int32Collection indices)
        {
            // The indices mirror the vertex layout built in GenerateCylinderPositions, so any
            // change to the per-slice vertex order there needs the matching change here.
            indices.Clear();

            var slices = slicesCount;
            var stacks = stacksCount;
            // endV1 is the index of the first cap centre vertex: 4 × 41 = 164 for 40 slices and 1
            // stack.
            var endV1 = (stacks + 3) * (slices+1);

            for (int slice = 0; slice < slices; slice++)
            {
                for (int stack = 0; stack < stacks; stack++)
                {
                    // Two triangles per side quad join slice s to slice s+1, whose block starts
                    // stacks+3 later. For s = 0 and 1 stack they are (0,4,1) and (1,4,5).
                    indices.Add((stacks + 3) * slice + stack); // C1
                    indices.Add((stacks + 3) * slice  + stack+stacks+3);    // N1+1
                    indices.Add((stacks + 3) * slice  + stack+1); // N1
                    indices.Add((stacks + 3) * slice  + stack+1);    // N1+1
                    indices.Add((stacks + 3) * slice  + stack+stacks+3);    // N1+1
                    indices.Add((stacks + 3) * slice + stack + stacks + 3 + 1); // C1+1
                }
                // Bottom cap fan triangle: this slice's base centre, the next slice's bottom rim,
                // then this slice's bottom rim; for s = 0 that is (164,6,2). The top triangle
                // (165,3,7) uses the opposite order, so the two caps face opposite ways.
                indices.Add(endV1 + 2 * slice); // S1
                indices.Add((stacks + 3) * slice  + (stacks + 3) * 2 - 2);   // CN2
                indices.Add((stacks + 3) * slice + (stacks + 3) - 2);   // CN1

                indices.Add(endV1 + 2 * slice + 1); // S1+1
                indices.Add((stacks + 3) * slice  + (stacks + 3) -1); // CN1+1
                indices.Add((stacks + 3) * slice  + (stacks + 3) * 2 - 1); // CN2+1
            }
        }

        /// <summary>
        /// A new material is built on each call rather than recolouring the old one, and both the
        /// base Material and geom receive it. Opacity goes on the brush, so 0.5 makes the surface
        /// half transparent.
        /// </summary>
        private void GenerateMaterial()
        {
            //Set the new Colors of the plate's surface
            var dMaterial = new DiffuseMaterial();
            var mBrush = new SolidColorBrush {Color = SurfaceColor};
            mBrush.Opacity = Opacity;
            dMaterial.Brush = mBrush;
            Material = dMaterial;

            geom.Material = dMaterial;
            // Keeps existing outlines in step with the new opacity through the shared brush.
            outlineBrush.Opacity = Opacity;
        }

        private void GenerateRectPositions()
        {
            //Generate a rectangular Plate
            double x = X - Size/2, y = Y, z = Z - Size/2;

            mesh = new MeshGeometry3D();

            model.Children.Clear();

            var meshPositions = new Point3DCollection();
            var trianglesIndices = new Int32Collection();

            // Vertices 0–3 are the base square at y = Y and 4–7 the same corners at Y + Height. x
            // and z are shifted by Size/2 so the square is centred on (X, Z); for example, X 10
            // and Size 2 span x from 9 to 11.
            meshPositions.Add(new Point3D(x, y, z));
            meshPositions.Add(new Point3D(x + Size, y, z));
            meshPositions.Add(new Point3D(x + Size, y, z + Size));
            meshPositions.Add(new Point3D(x, y, z + Size));
            meshPositions.Add(new Point3D(x, y + Height, z));
            meshPositions.Add(new Point3D(x + Size, y + Height, z));
            meshPositions.Add(new Point3D(x + Size, y + Height, z + Size));
            meshPositions.Add(new Point3D(x, y + Height, z + Size));

            //Generate Triangles of the Plane

            if (Height >= 0)
            {
                //Generate One Side Material
                CreateTriangleModel(3, 2, 6, trianglesIndices);
                // Each face is two triangles wound so their front faces point out of the box; for
                // example, (3,2,6) on the z + Size face has a normal along +Z.
                CreateTriangleModel(3, 6, 7, trianglesIndices);

                //Generate right Side Material
                CreateTriangleModel(2, 1, 5, trianglesIndices);
                CreateTriangleModel(2, 5, 6, trianglesIndices);

                //Generate Front Side Material
                CreateTriangleModel(1, 0, 4, trianglesIndices);
                CreateTriangleModel(1, 4, 5, trianglesIndices);

                //Generate left Side Material
                CreateTriangleModel(0, 3, 7, trianglesIndices);
                CreateTriangleModel(0, 7, 4, trianglesIndices);

                //Generate Top Material
                CreateTriangleModel(7, 6, 5, trianglesIndices);
                CreateTriangleModel(7, 5, 4, trianglesIndices);

                //Generate Bottom Material
                CreateTriangleModel(2, 3, 0, trianglesIndices);
                CreateTriangleModel(2, 0, 1, trianglesIndices);
            }
            else
            {
                // With negative Height the top corners lie below the base, which mirrors the box.
                // Each triangle's winding is therefore reversed, so (3,2,6) becomes (3,6,2) and
                // front faces still point outward.
                CreateTriangleModel(3, 6, 2, trianglesIndices);
                CreateTriangleModel(3, 7, 6, trianglesIndices);

                CreateTriangleModel(2, 5, 1, trianglesIndices);
                CreateTriangleModel(2, 6, 5, trianglesIndices);

                CreateTriangleModel(1, 4, 0, trianglesIndices);
                CreateTriangleModel(1, 5, 4, trianglesIndices);

                CreateTriangleModel(0, 7, 3, trianglesIndices);
                CreateTriangleModel(0, 4, 7, trianglesIndices);

                CreateTriangleModel(7, 5, 6, trianglesIndices);
                CreateTriangleModel(7, 4, 5, trianglesIndices);

                CreateTriangleModel(2, 0, 3, trianglesIndices);
                CreateTriangleModel(2, 1, 0, trianglesIndices);
            }

            mesh.Positions = meshPositions;
            mesh.TriangleIndices = trianglesIndices;
            geom.Geometry = mesh;
            model.Children.Add(geom);

            if (OutLine && Height!=0)
            {
                model.Children.Add(GenerateRectOutLine());
            }

            Content = model;
        }

        /// <summary>
        /// Appends one triangle. WPF treats a counter-clockwise order, as seen from the front, as
        /// the front face, so the argument order decides which side shows Material.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        #endregion Preparation

        #region OutLine
        /// <summary>
        /// Builds a black frame around the box: a flat ring over the top and a frame on each of the
        /// four sides, each band Scope wide. Outer edges stand scopeDouble outside the box surface;
        /// the base gets no frame.
        /// </summary>
        private GeometryModel3D GenerateRectOutLine()
        {
            var mesh = new MeshGeometry3D();
            var geomA = new GeometryModel3D();
            var meshPositions = new Point3DCollection();
            var trianglesIndices = new Int32Collection();

            // Band width scales with the plate, so Size 2 gives Scope 0.1; this also changes the
            // Scope that GenerateCylOutLine reads.
            Scope = Size/20;

            var scopeDouble = OutLineShape.minDoubleVal*Scope;

            // po is the base corner with the smallest X and Z, the same point as vertex 0 in
            // GenerateRectPositions.
            var po = new Point3D(X-Size/2, Y , Z-Size/2); 

            // Vertices 0–3 are the outer corners of the top ring, raised scopeDouble above the
            // top; 4–7 are its inner corners, inset by Scope.
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y+Height + scopeDouble, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y+Height + scopeDouble, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + scopeDouble + Size, po.Y + scopeDouble + Height, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + scopeDouble + Size, po.Y + scopeDouble + Height, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + scopeDouble + Height, po.Z + Scope));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + scopeDouble + Height, po.Z + Size - Scope));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + scopeDouble + Height, po.Z + Size - Scope));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + scopeDouble + Height, po.Z + Scope));

            // Vertices 8–13 lie just beyond the +Z face. 8 and 9 are its outer base corners and
            // 10–13 the corners of the opening inset by Scope; the top edge of this frame reuses
            // top-ring vertices 1 and 2.
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + scopeDouble + Size, po.Y, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + Height - Scope, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + Scope, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + Scope, po.Z + scopeDouble + Size));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + Height - Scope, po.Z + scopeDouble + Size));

            // Vertices 14–19 do the same for the −Z face and share top vertices 0 and 3.
            meshPositions.Add(new Point3D(po.X + scopeDouble + Size, po.Y, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + Height - Scope, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X + Scope, po.Y + Scope, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + Scope, po.Z - scopeDouble));
            meshPositions.Add(new Point3D(po.X + Size - Scope, po.Y + Height - Scope, po.Z - scopeDouble));

            // Vertices 20–23 form the opening on the +X face and 24–27 the one on the −X face.
            // Their outer corners come from the ±Z frames (9 and 14, then 15 and 8) and the top
            // ring.
            meshPositions.Add(new Point3D(po.X + Size + scopeDouble, po.Y + Height - Scope, po.Z + Size - Scope));
            meshPositions.Add(new Point3D(po.X + Size + scopeDouble, po.Y + Scope, po.Z + Size - Scope));
            meshPositions.Add(new Point3D(po.X + Size + scopeDouble, po.Y + Scope, po.Z + Scope));
            meshPositions.Add(new Point3D(po.X + Size + scopeDouble, po.Y + Height - Scope, po.Z + Scope));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y + Height - Scope, po.Z + Scope));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y + Scope, po.Z + Scope));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y + Scope, po.Z +  Size-Scope));
            meshPositions.Add(new Point3D(po.X - scopeDouble, po.Y + Height - Scope, po.Z + Size - Scope));

            // Eight triangles form the top ring, two per side between the outer and inner corners.
            CreateTriangleModel(0, 1, 4, trianglesIndices);
            CreateTriangleModel(4, 1, 5, trianglesIndices);

            CreateTriangleModel(1, 2, 6, trianglesIndices);
            CreateTriangleModel(1, 6, 5, trianglesIndices);

            CreateTriangleModel(2, 3, 6, trianglesIndices);
            CreateTriangleModel(6, 3, 7, trianglesIndices);

            CreateTriangleModel(3, 0, 4, trianglesIndices);
            CreateTriangleModel(3, 4, 7, trianglesIndices);


            // Each side frame takes eight triangles, two for each band around its opening.
            CreateTriangleModel(1, 11, 10, trianglesIndices);
            CreateTriangleModel(1, 8, 11, trianglesIndices);
            CreateTriangleModel(8, 9, 11, trianglesIndices);
            CreateTriangleModel(11, 9, 12, trianglesIndices);
            CreateTriangleModel(13, 12, 9, trianglesIndices);
            CreateTriangleModel(13, 9, 2, trianglesIndices);
            CreateTriangleModel(2, 1, 13, trianglesIndices);
            CreateTriangleModel(1, 10, 13, trianglesIndices);
            
            
            CreateTriangleModel(3, 14, 18, trianglesIndices);
            CreateTriangleModel(3, 18, 19, trianglesIndices);
            CreateTriangleModel(18, 14, 15, trianglesIndices);
            CreateTriangleModel(18, 15, 17, trianglesIndices);
            CreateTriangleModel(17, 15, 16, trianglesIndices);
            CreateTriangleModel(16, 15, 0, trianglesIndices);
            CreateTriangleModel(0, 3, 16, trianglesIndices);
            CreateTriangleModel(3, 19, 16, trianglesIndices);

            CreateTriangleModel(2, 9, 21, trianglesIndices);
            CreateTriangleModel(2, 21, 20, trianglesIndices);
            CreateTriangleModel(9, 14, 21, trianglesIndices);
            CreateTriangleModel(21, 14, 22, trianglesIndices);
            CreateTriangleModel(23, 22, 14, trianglesIndices);
            CreateTriangleModel(23, 14, 3, trianglesIndices);
            CreateTriangleModel(3, 2, 23, trianglesIndices);
            CreateTriangleModel(2, 20, 23, trianglesIndices);

            CreateTriangleModel(0, 15, 25, trianglesIndices);
            CreateTriangleModel(0, 25, 24, trianglesIndices);
            CreateTriangleModel(25, 15, 8, trianglesIndices);
            CreateTriangleModel(25, 8, 26, trianglesIndices);
            CreateTriangleModel(27, 26, 8, trianglesIndices);
            CreateTriangleModel(27, 8, 1, trianglesIndices);
            CreateTriangleModel(1, 0, 27, trianglesIndices);
            CreateTriangleModel(0, 24, 27, trianglesIndices);

    
            mesh.Positions = meshPositions;
            mesh.TriangleIndices = trianglesIndices;
            geomA.Geometry = mesh;
            // Both Material and BackMaterial are set, so every band shows black whichever way its
            // triangles wind.
            geomA.Material = GetOutLineMaterial();
            geomA.BackMaterial = GetOutLineMaterial();

            return geomA;
        }

        /// <summary>
        /// Builds a flat black ring lying 0.01 above the cylinder top, from radius Size/2 - Scope
        /// out to Size/2, as a strip of two vertices per slice.
        /// </summary>
        private GeometryModel3D GenerateCylOutLine()
        {
            var startPoint = new Point3D(X, Y + Height + 0.01, Z);
            var meshPositions = new Point3DCollection();
            var trianglesIndices = new Int32Collection();

            Vector3D normal;
            // Local rotate and xform hide the fields of the same names, so building the outline
            // leaves the surface rotation untouched.
            var rotate = new AxisAngleRotation3D();
            var xform = new RotateTransform3D(rotate);

            rotate.Axis = new Vector3D(0.0, -1.0, 0.0);
            rotate.Angle = 0.0;
            // The radial vector at angle 0 points along -Z with unit length, so the radii below
            // are used as they are.
            normal = new Vector3D(0.0, 0.0, -1.0);

            // With Scope 0.2 and Size 2 the ring spans radius 0.8 to 1.0.
            var innerRd = Size / 2.0 - Scope;

            for (int slice = 0; slice <= slicesCount; slice++)
            {
                // 360 / slicesCount is integer division (9 for 40 slices), so slice 40 lands on
                // 360° and closes the ring.
                rotate.Angle = 360 / slicesCount * slice;

                Vector3D normal2 = normal * xform.Value;
                meshPositions.Add(startPoint + innerRd * normal2);
                meshPositions.Add(startPoint + innerRd * normal2 + Scope * normal2);
            }
            // For slice s the quad uses vertices 2s to 2s+3: the inner and outer vertex of slice
            // s, then those of slice s+1.
            for (int slice = 0; slice < slicesCount; slice++)
            {
                var end = slice * 2;
                trianglesIndices.Add(end);
                trianglesIndices.Add(end + 1);
                trianglesIndices.Add(end + 2);
                trianglesIndices.Add(end + 1);
                trianglesIndices.Add(end + 2);
                trianglesIndices.Add(end + 3);
            }

            var mesh = new MeshGeometry3D();
            mesh.Positions = meshPositions;
            mesh.TriangleIndices = trianglesIndices;

            var outline = new GeometryModel3D {Geometry = mesh, Material = GetOutLineMaterial(), BackMaterial = GetOutLineMaterial()};

            return outline;
        }

        /// <summary>
        /// Each call returns a new material, but all of them share outlineBrush, which is
        /// recoloured black and set to the current Opacity every time.
        /// </summary>
        private Material GetOutLineMaterial()
        {
            var mDiffuse = new DiffuseMaterial();
            outlineBrush.Color = Colors.Black;
            outlineBrush.Opacity = Opacity;
            mDiffuse.Brush = outlineBrush;

            return mDiffuse;
        }
        
        /// <summary>
        /// Opening the tooltip shows HoverText when it has text, otherwise Value in the current
        /// culture's format; the content is assigned after IsOpen is set.
        /// </summary>
        private void setToolTip(bool value)
        {
            if (value)
            {
                toolTip.IsOpen = true;
                if (string.IsNullOrEmpty(HoverText))
                {
                    toolTip.Content = Value.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    toolTip.Content = HoverText;   
                }

            }
            else
                toolTip.IsOpen = false;
        }
        #endregion OutLine
    }
}
