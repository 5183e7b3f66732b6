/*
 * Builds one WPF 3D plate whose shape depends on PosShape: a cylinder when it is Circle, otherwise
 * a box. Position, size, height, colour and opacity are dependency properties, and the plate can
 * carry a thin black outline, a ring on the cylinder's top or a frame around the box's top and
 * four sides. Each property change goes through one of three static callbacks that, while
 * IsRendering is true, rebuild the geometry, the material or both. The builders rewrite shared
 * instance state: the reused geom and model objects, the mesh field, and a rotation whose
 * transform wraps the rotate field. They finish by assigning model to Content, and all outline
 * meshes paint with one shared brush. A tooltip shows HoverText, or the numeric Value, while
 * IsToolTipVisible is true.
 */
namespace WPFPlateControl.Control3D.Elements
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using WPFPlateControl.Enumerations;
    using WPFPlateControl.Control3D.HelperClasses;
    using System.Globalization;
    using WPFPlateControl.Control3D.GeometryObject;

    /// <summary>
    /// Builds its output into inherited members: Content receives the model group, Material
    /// receives the surface material, and Children is cleared before each geometry rebuild.
    /// </summary>
    internal sealed class NumericPlate: Shape3D
    {
        #region " fields "

        #region attached properties

        /// <summary>
        /// X, Y and Z place the plate. The cylinder axis runs from (X, Y, Z) to (X, Y + Height, Z),
        /// and the box is centred on X and Z with its base at Y. Changing any of the three runs
        /// PositionsChanged.
        /// </summary>
        public static readonly DependencyProperty xProperty =
            DependencyProperty.Register("X",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        public static readonly DependencyProperty yProperty =
            DependencyProperty.Register("Y",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        public static readonly DependencyProperty zProperty =
            DependencyProperty.Register("Z",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        /// <summary>
        /// Opacity runs MaterialChanged, which applies it both to the surface brush and to the
        /// shared outline brush.
        /// </summary>
        public static readonly DependencyProperty opacityProperty =
            DependencyProperty.Register("Opacity",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(1.0, MaterialChanged));

        /// <summary>
        /// SurfaceColor runs MaterialChanged only, so the geometry is not rebuilt when the colour
        /// changes.
        /// </summary>
        public static readonly DependencyProperty SurfaceColorProperty =
            DependencyProperty.Register("SurfaceColor",
                                        typeof(Color),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(Colors.White, MaterialChanged));

        /// <summary>
        /// Circle selects the cylinder builder; every other PosShape value selects the box builder.
        /// </summary>
        public static readonly DependencyProperty posShapeProperty =
            DependencyProperty.Register("PosShape",
                                        typeof(PlateControlPosShape),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(PlateControlPosShape.Circle, PositionsChanged));

        /// <summary>
        /// MaxValuePlate, like Scale and MaxShapeHeight below, rebuilds the geometry through
        /// PositionsChanged whenever its value changes.
        /// </summary>
        public static readonly DependencyProperty maxValuePlateProperty =
            DependencyProperty.Register("MaxValuePlate",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        /// <summary>
        /// Value is the tooltip text when HoverText is null or empty, and a change to it rebuilds
        /// the geometry through PositionsChanged.
        /// </summary>
        public static readonly DependencyProperty valueProperty =
            DependencyProperty.Register("Value",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        /// <summary>
        /// Height runs from Y along the Y axis. A negative value puts the top below the base, and
        /// the box builder flips its winding for that case. At zero, neither builder adds an
        /// outline.
        /// </summary>
        public static readonly DependencyProperty heightProperty =
            DependencyProperty.Register("Height",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        public static readonly DependencyProperty scaleProperty =
            DependencyProperty.Register("Scale",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        public static readonly DependencyProperty maxShapeHeightProperty =
            DependencyProperty.Register("MaxShapeHeight",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        /// <summary>
        /// Size is the cylinder's diameter or the box's edge length in X and Z. The box outline
        /// also takes its band width from it (Size / 20).
        /// </summary>
        public static readonly DependencyProperty sizeProperty =
            DependencyProperty.Register("Size",
                                        typeof(double),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(0.0, PositionsChanged));

        /// <summary>
        /// OutLine defaults to true. The outline is still skipped whenever Height is 0.
        /// </summary>
        public static readonly DependencyProperty OutLineProperty =
            DependencyProperty.Register("OutLine",
                                        typeof(bool),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(true, PositionsChanged));

        /// <summary>
        /// IsRendering gates all three callbacks. While it is false, property changes leave the
        /// current model untouched. Switching it back to true runs EverythingChanged once and
        /// rebuilds the material and geometry from the current values, so a batch of changes costs
        /// a single rebuild.
        /// </summary>
        public static readonly DependencyProperty IsRenderingProperty =
            DependencyProperty.Register("IsRendering",
                                        typeof(bool),
                                        typeof(NumericPlate),
                                        new PropertyMetadata(true, EverythingChanged));

        #endregion

        /// <summary>
        /// Number of iterations around the cylinders circumference
        /// This is a soft limit only...
        /// </summary>
        private int slicesCount;

        /// <summary>
        /// Number of iterations along the height of the cylinder
        /// This is a soft limit only...
        /// </summary>
        private int stacksCount;

        /// <summary>
        /// Temporary store for rotation angle
        /// </summary>
        private AxisAngleRotation3D rotate;

        /// <summary>
        /// Temporary store for rotation transformation
        /// </summary>
        private RotateTransform3D xform;

        /// <summary>
        /// The 3D mesh geometry being generated
        /// </summary>
        private MeshGeometry3D mesh;

        /// <summary>
        /// The 3D geometry model being generated
        /// </summary>
        private GeometryModel3D geom;

        /// <summary>
        /// The 3D group model being generated
        /// </summary>
        private Model3DGroup model;

        /// <summary>
        /// Used for OutLine Shape
        /// </summary>
        private SolidColorBrush outlineBrush;

        /// <summary>
        /// Backing field for Scope, the width of the outline band. It is shared by both outline
        /// builders.
        /// </summary>
        private double scope;
        private string hoverText;

        /// <summary>
        /// ColourInner and ColourOuter are plain fields, not dependency properties, so setting them
        /// starts no callback and no rebuild.
        /// </summary>
        private System.Windows.Media.Color colourInner;
        private System.Windows.Media.Color colourOuter;
                
        /// <summary>
        /// The single tooltip for this plate. setToolTip opens and closes it, and its content is
        /// refreshed only when it opens.
        /// </summary>
        private ToolTip toolTip= new ToolTip();
        /// <summary>
        /// Stored only after setToolTip has acted on the new value.
        /// </summary>
        private bool isToolTipVisible;       

        #endregion

        #region " ctor "

        public NumericPlate()
        {
            // One stack gives the cylinder body a single band of quads. Forty slices with
            // whole-degree angles give 9 degree steps (360 / 40).
            this.stacksCount = 1;
            this.slicesCount = 40;
            // Starting outline width. The cylinder ring keeps using 0.2 until a box outline is
            // built, which sets Scope to Size / 20; after that the ring uses the last value set.
            this.Scope = 0.2d;

            this.rotate = new AxisAngleRotation3D();
            // xform wraps rotate, so any later change to rotate.Axis or rotate.Angle changes
            // xform.Value. The cylinder builder depends on this to rotate vectors by setting only
            // rotate.
            this.xform = new RotateTransform3D(rotate);            
            // geom and model are created once and reused by every rebuild. Their contents are
            // replaced, but the objects themselves are not.
            this.geom = new GeometryModel3D();            
            this.model = new Model3DGroup();          
                     
            // A single brush instance is handed to every outline material, so changing its Opacity
            // updates existing outlines in place.
            this.outlineBrush = new SolidColorBrush();

            // Until GenerateMaterial runs after an Opacity, SurfaceColor or IsRendering change,
            // the plate mesh uses whatever the inherited Material held at construction.
            this.geom.Material = this.Material;
            this.ColourInner = Colors.White;
        }
        #endregion

        #region " properties "

        /// <summary>
        /// Bindings and styles call SetValue directly and skip these wrappers, so rebuild logic
        /// must stay in the registered callbacks, not in the setters.
        /// </summary>
        public double X
        {
            get { return (double)GetValue(xProperty); }
            set { SetValue(xProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(yProperty); }
            set { SetValue(yProperty, value); }
        }

        public double Z
        {
            get { return (double)GetValue(zProperty); }
            set { SetValue(zProperty, value); }
        }

        public Color SurfaceColor
        {
            get { return (Color)GetValue(SurfaceColorProperty); }
            set { SetValue(SurfaceColorProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(opacityProperty); }
            set { SetValue(opacityProperty, value); }
        }

        public PlateControlPosShape PosShape
        {
            get { return (PlateControlPosShape)GetValue(posShapeProperty); }
            set { SetValue(posShapeProperty, value); }
        }

        public double MaxValuePlate
        {
            get { return (double)GetValue(maxValuePlateProperty); }
            set { SetValue(maxValuePlateProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(valueProperty); }
            set { SetValue(valueProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(heightProperty); }
            set { SetValue(heightProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(scaleProperty); }
            set { SetValue(scaleProperty, value); }
        }

        public double MaxShapeHeight
        {
            get { return (double)GetValue(maxShapeHeightProperty); }
            set { SetValue(maxShapeHeightProperty, value); }
        }

        public double Size
        {
            get { return (double)GetValue(sizeProperty); }
            set { SetValue(sizeProperty, value); }
        }

        public bool OutLine
        {
            get { return (bool)GetValue(OutLineProperty); }
            set { SetValue(OutLineProperty, value); }
        }

        public bool IsRendering
        {
            get { return (bool)GetValue(IsRenderingProperty); }
            set { SetValue(IsRenderingProperty, value); }
        }

        /// <summary>
        /// Read by both outline builders. Only GenerateRectOutLine writes it after construction.
        /// </summary>
        private double Scope { get => scope; set => scope = value; }
        /// <summary>
        /// Read only when the tooltip opens; changing it while the tooltip is open does not update
        /// the shown text.
        /// </summary>
        public string HoverText { get => hoverText; set => hoverText = value; }
        public System.Windows.Media.Color ColourInner { get => colourInner; set => colourInner = value; }
        public System.Windows.Media.Color ColourOuter { get => colourOuter; set => colourOuter = value; }

        /// <summary>
        /// Every assignment calls setToolTip, even when the value is unchanged. Assigning true
        /// again therefore refreshes the tooltip text.
        /// </summary>
        public bool IsToolTipVisible
        {
            get { return isToolTipVisible; }
            set
            {
                setToolTip(value);
                isToolTipVisible = value;
            }
        }       
        #endregion
    
        #region " methods "     

        /// <summary>
        /// Registered only on IsRendering, and reached only when its value changes. Switching to
        /// false does nothing. Switching to true rebuilds the material first, so the reused geom
        /// already holds the new material when the geometry is regenerated.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericPlate numericPlate = (NumericPlate)obj;
            if (numericPlate.IsRendering)
            {
                numericPlate.GenerateMaterial();
                numericPlate.GeneratePositions();
            }
        }

        /// <summary>
        /// Rebuilds only geometry. The plate keeps its material because the same geom object, with
        /// its Material, is reattached to the new mesh.
        /// </summary>
        private static void PositionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericPlate numericPlate = (NumericPlate)obj;
            if (numericPlate.IsRendering)
                numericPlate.GeneratePositions();
        }

        /// <summary>
        /// Rebuilds only the material. Existing outline meshes follow the new opacity through the
        /// shared outline brush, so no geometry rebuild is needed.
        /// </summary>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericPlate numericPlate = (NumericPlate)obj;
            if (numericPlate.IsRendering)
                numericPlate.GenerateMaterial();
        }

        #region " create cylinder & outline "

        /// <summary>
        /// Generates a cylinder or a box, depending on the position shape.
        /// </summary>
        private void GeneratePositions()
        {
            // Both shapes empty the inherited Children before rebuilding.
            this.Children.Clear();
            if (PosShape == PlateControlPosShape.Circle)
                GenerateCylinderPositions();
            else
                GenerateRectPositions();
        }

        /// <summary>
        /// Builds the cylinder mesh. Each slice contributes stacks + 3 vertices: one per stack
        /// ring, plus two cap-edge copies. The ring vertices carry radial normals and the cap-edge
        /// copies carry axial normals, so lighting shows a hard edge where the sides meet the caps.
        /// </summary>
        private void GenerateCylinderPositions()
        {
            // Content is detached while model is emptied and refilled, then reassigned at the end.
            this.Content = null;
            this.mesh = new MeshGeometry3D();
            Point3DCollection verts3d = new Point3DCollection();
            model.Children.Clear();

            Vector3DCollection norms = new Vector3DCollection();

            // Example: X = Y = Z = 0, Height = 3 and Size = 4 give from (0,0,0), to (0,3,0) and
            // radius 2.
            Point3D from = new Point3D(X, Y, Z);
            Point3D to = new Point3D(X, Y + Height, Z);

            // radius and radius2 are equal, so the per-stack interpolation below always yields
            // Size / 2 and the body is a straight cylinder.
            double radius = Size / 2;
            double radius2 = Size / 2;
            int slices = slicesCount;
            int stacks = stacksCount;
            // get direction vector from start to end.
            Vector3D dir = to - from;

            Vector3D rotated;
            // dir is (0, Height, 0), so this branch runs only when Height is 0 and no
            // perpendicular can be derived from dir.
            if (dir.X == 0 && dir.Y == 0)
            {
                rotated = new Vector3D(0, -1, 0);
            }
            else
            {
                // Work out a vector at right angles to dir
                this.rotate.Axis = Vector3D.CrossProduct(dir, new Vector3D(0, 0, 1));
                this.rotate.Angle = -90;
                // dir lies on Y and the rotation axis (dir × Z) lies on X. Turning dir by 90
                // degrees about that axis gives a vector along Z, and normalizing it lets radius
                // alone set the distance from the axis.
                rotated = dir * xform.Value;
                rotated.Normalize();
            }

            //now calc for rotations around direction vector
            this.rotate.Axis = dir;
            // The loop is inclusive. Slice == slices lands on 360 degrees and duplicates slice 0,
            // so the last body quad has a next slice to index.
            for (int slice = 0; slice <= slices; slice++)
            {
                // Integer arithmetic with multiplication first. For example, slice 3 gives 1080 /
                // 40 = 27 degrees, and slice 40 gives 360.
                this.rotate.Angle = slice * 360 / slices;
                // calc rotated vector
                Vector3D rotated2 = rotated * xform.Value;
                // for each stack-division
                for (int stack = 0; stack <= stacks; stack++)
                {
                    // calc intermediate point
                    Point3D interm = from + stack * (to - from) / stacks;
                    // get intermediate radius
                    double stackradius = radius + stack * (radius2 - radius) / stacks;
                    // A point on the side surface with a radial normal. With stacks = 1, these are
                    // the from-end and to-end vertices of this slice.
                    verts3d.Add(interm + stackradius * rotated2);
                    norms.Add(rotated2);
                }
                // Same positions as the ring vertices at the from and to ends, but carrying cap
                // normals along the axis.
                verts3d.Add(from + radius * rotated2);
                verts3d.Add(to + radius2 * rotated2);
                norms.Add(from - to);
                norms.Add(to - from);
            }

            // One from/to centre pair per slice, starting at index (stacks + 3) * (slices + 1).
            // Each cap triangle gets its own centre pair.
            for (int slice = 0; slice < slices; slice++)
            {
                verts3d.Add(from);
                verts3d.Add(to);
                norms.Add(from - to);
                norms.Add(to - from);
            }
            mesh.Normals = norms;
            mesh.Positions = verts3d;
            // The index builder works on the new mesh's own TriangleIndices collection and clears
            // it first.
            GenerateCylinderTriangleIndices(mesh.TriangleIndices);
            this.geom.Geometry = this.mesh;
            this.model.Children.Add(this.geom);

            // The ring outline is added only for a nonzero height.
            if (this.OutLine && this.Height != 0)
                this.model.Children.Add(this.GenerateCylOutLine());

            this.Content = this.model;
        }

        private void GenerateCylinderTriangleIndices(Int32Collection indices)
        {
            indices.Clear();
            int slices = slicesCount;
            int stacks = stacksCount;
            // With stacks = 1 and slices = 40, slice s owns vertices 4s (from ring), 4s+1 (to
            // ring), 4s+2 (from cap edge) and 4s+3 (to cap edge). The 41 groups fill indices 0 to
            // 163, so capStart is 164; the centres sit at 164 + 2s (from) and 165 + 2s (to).
            int capStart = (stacks + 3) * (slices + 1);

            // the body of the cylinder
            for (int slice = 0; slice < slices; slice++)
            {
                for (int stack = 0; stack < stacks; stack++)
                {
                    // Two triangles join this slice's ring vertices to the next slice's vertices,
                    // one group (stacks + 3) further on.
                    indices.Add((stacks + 3) * slice + stack);
                    indices.Add((stacks + 3) * slice + stack + stacks + 3);
                    indices.Add((stacks + 3) * slice + stack + 1);
                    indices.Add((stacks + 3) * slice + stack + 1);
                    indices.Add((stacks + 3) * slice + stack + stacks + 3);
                    indices.Add((stacks + 3) * slice + stack + stacks + 3 + 1);
                }
                // From-end cap triangle: centre, next slice's cap-edge vertex, this slice's
                // cap-edge vertex. For s = 0 that is 164, 6, 2.
                indices.Add(capStart + 2 * slice);
                indices.Add((stacks + 3) * slice + (stacks + 3) * 2 - 2);
                indices.Add((stacks + 3) * slice + (stacks + 3) - 2);
                // To-end cap triangle: centre, this slice's edge vertex, next slice's edge vertex.
                // The order is the reverse of the from-end cap, so the two caps face opposite
                // ways.
                indices.Add(capStart + 2 * slice + 1);
                indices.Add((stacks + 3) * slice + (stacks + 3) - 1);
                indices.Add((stacks + 3) * slice + (stacks + 3) * 2 - 1);
            }
        }

        /// <summary>
        /// Creates a fresh diffuse material on each call instead of editing the old brush.
        /// </summary>
        private void GenerateMaterial()
        {
            DiffuseMaterial mat = new DiffuseMaterial();

            SolidColorBrush brush = new SolidColorBrush();
            brush.Color = this.SurfaceColor;
            brush.Opacity = this.Opacity;
            mat.Brush = brush;

            // The inherited Material and geom get the same new material. geom keeps it across
            // later geometry rebuilds.
            this.Material = mat;

            this.geom.Material = mat;
            // Updates the shared outline brush so existing outlines follow the new opacity.
            outlineBrush.Opacity = this.Opacity;
        }

        /// <summary>
        /// Builds the box as eight corners and twelve triangles, without explicit normals, so WPF
        /// generates them from the triangles.
        /// </summary>
        private void GenerateRectPositions()
        {
            // Example: X = 0, Y = 1, Z = 0, Size = 4 place the corners at x and z of −2 and 2,
            // with the base at y = 1.
            double left = X - Size / 2;
            double bottom = Y;
            double front = Z - Size / 2;

            this.mesh = new MeshGeometry3D();
            model.Children.Clear();

            Point3DCollection verts = new Point3DCollection();
            Int32Collection triangleIndices = new Int32Collection();

            // Define the vertices
            verts.Add(new Point3D(left, bottom, front));
            verts.Add(new Point3D(left + Size, bottom, front));
            verts.Add(new Point3D(left + Size, bottom, front + Size));
            verts.Add(new Point3D(left, bottom, front + Size));
            verts.Add(new Point3D(left, bottom + Height, front));
            verts.Add(new Point3D(left + Size, bottom + Height, front));
            verts.Add(new Point3D(left + Size, bottom + Height, front + Size));
            verts.Add(new Point3D(left, bottom + Height, front + Size));

            // Vertices 0 to 3 form the base and 4 to 7 sit directly above them. Each face is two
            // triangles wound so they are front faces when seen from outside.
            if (Height >= 0)
            {
                CreateTriangleModel(3, 2, 6, triangleIndices);
                CreateTriangleModel(3, 6, 7, triangleIndices);
                CreateTriangleModel(2, 1, 5, triangleIndices);
                CreateTriangleModel(2, 5, 6, triangleIndices);
                CreateTriangleModel(1, 0, 4, triangleIndices);
                CreateTriangleModel(1, 4, 5, triangleIndices);
                CreateTriangleModel(0, 3, 7, triangleIndices);
                CreateTriangleModel(0, 7, 4, triangleIndices);
                CreateTriangleModel(7, 6, 5, triangleIndices);
                CreateTriangleModel(7, 5, 4, triangleIndices);
                CreateTriangleModel(2, 3, 0, triangleIndices);
                CreateTriangleModel(2, 0, 1, triangleIndices);
            }
            else
            {
                // A negative Height mirrors the top below the base, which would turn the faces
                // inside out. Each triangle is listed in reverse order to keep the outside
                // visible.
                CreateTriangleModel(3, 6, 2, triangleIndices);
                CreateTriangleModel(3, 7, 6, triangleIndices);
                CreateTriangleModel(2, 5, 1, triangleIndices);
                CreateTriangleModel(2, 6, 5, triangleIndices);
                CreateTriangleModel(1, 4, 0, triangleIndices);
                CreateTriangleModel(1, 5, 4, triangleIndices);
                CreateTriangleModel(0, 7, 3, triangleIndices);
                CreateTriangleModel(0, 4, 7, triangleIndices);
                CreateTriangleModel(7, 5, 6, triangleIndices);
                CreateTriangleModel(7, 4, 5, triangleIndices);
                CreateTriangleModel(2, 0, 3, triangleIndices);
                CreateTriangleModel(2, 1, 0, triangleIndices);
            }

            mesh.Positions = verts;
            mesh.TriangleIndices = triangleIndices;
            this.geom.Geometry = mesh;

            this.model.Children.Add(this.geom);

            // The frame outline is added only for a nonzero height.
            if (this.OutLine && this.Height != 0)
                this.model.Children.Add(this.GenerateRectOutLine());

            this.Content = this.model;
        }

        /// <summary>
        /// Appends one triangle. The order of the three indices sets which side WPF treats as the
        /// front face.
        /// </summary>
        private void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Builds a black frame just outside the box: one band around the top and one band around
        /// each of the four side faces, each band Scope wide at its inner edge. The bottom gets no
        /// frame.
        /// </summary>
        private GeometryModel3D GenerateRectOutLine()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            GeometryModel3D geomModel = new GeometryModel3D();
            Point3DCollection verts = new Point3DCollection();
            Int32Collection trianglesIndices = new Int32Collection();
            // Example: Size = 4 gives Scope = 0.2, so each frame opening is inset 0.2 from the box
            // edges. The value also stays in Scope for the cylinder ring.
            this.Scope = Size / 20;
            // Pushes the outer frame edges and the face planes out by a margin scaled by Scope,
            // with the factor taken from OutLineShape. This keeps the frame off the box's own
            // faces.
            double sizeAdd = OutLineShape.minDoubleVal * this.Scope;
            // Same corner as the box's left/bottom/front, so the frame lines up with
            // GenerateRectPositions.
            Point3D startPoint = new Point3D(this.X - (this.Size / 2), Y, this.Z - (this.Size / 2));

            #region Create verticies
            //Hide on back
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Height + sizeAdd, startPoint.Z - sizeAdd)); //Vertex0 => back-leftoben

            // Vertices 0 to 3 are the outer square of the top frame at Y + Height + sizeAdd,
            // widened by sizeAdd in X and Z. They also serve as the upper outer corners of the
            // side frames.
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Height + sizeAdd, startPoint.Z + sizeAdd + Size)); //Vertex1 => back-linksunten

            verts.Add(new Point3D(startPoint.X + sizeAdd + Size, startPoint.Y + sizeAdd + Height, startPoint.Z + sizeAdd + Size)); //Vertex2 => back-rechtsunten

            verts.Add(new Point3D(startPoint.X + sizeAdd + Size, startPoint.Y + sizeAdd + Height, startPoint.Z - sizeAdd)); //Vertex3 => back-rechtsoben

            // Vertices 4 to 7 are the inner square of the top frame at the same height, inset by
            // Scope.
            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + sizeAdd + Height, startPoint.Z + Scope)); //Vertex4

            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + sizeAdd + Height, startPoint.Z + Size - Scope)); //Vertex5

            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + sizeAdd + Height, startPoint.Z + Size - Scope)); //Vertex6
             
            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + sizeAdd + Height, startPoint.Z + Scope)); //Vertex7

            //Hide ObenVorne
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y, startPoint.Z + sizeAdd + Size)); //Vertex8 => linksunten

            // Vertices 8 to 13 lie in the +Z face plane: two lower outer corners, then an inner
            // rectangle inset by Scope. Vertices 1 and 2 close the outer edge.
            verts.Add(new Point3D(startPoint.X + sizeAdd + Size, startPoint.Y, startPoint.Z + sizeAdd + Size)); //Vertex9 => rechtsunten

            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + Height - Scope, startPoint.Z + sizeAdd + Size)); //Vertex10

            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + Scope, startPoint.Z + sizeAdd + Size)); //Vertex11

            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + Scope, startPoint.Z + sizeAdd + Size)); //Vertex12

            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + Height - Scope, startPoint.Z + sizeAdd + Size)); //Vertex13

            //Hide hinterUnten
            verts.Add(new Point3D(startPoint.X + sizeAdd + Size, startPoint.Y, startPoint.Z - sizeAdd)); //Vertex14 => rechts

            // Vertices 14 to 19 lie in the −Z face plane and reuse 0 and 3 as upper outer corners.
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y, startPoint.Z - sizeAdd)); //Vertex15 => links

            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + Height - Scope, startPoint.Z - sizeAdd)); //Vertex16

            verts.Add(new Point3D(startPoint.X + Scope, startPoint.Y + Scope, startPoint.Z - sizeAdd)); //Vertex17

            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + Scope, startPoint.Z - sizeAdd)); //Vertex18

            verts.Add(new Point3D(startPoint.X + Size - Scope, startPoint.Y + Height - Scope, startPoint.Z - sizeAdd)); //Vertex19

            //Hide Front
            verts.Add(new Point3D(startPoint.X + Size + sizeAdd, startPoint.Y + Height - Scope, startPoint.Z + Size - Scope)); //Vertex20

            // Vertices 20 to 23 are the inner rectangle of the +X face. That frame's outer corners
            // are 2, 3, 9 and 14.
            verts.Add(new Point3D(startPoint.X + Size + sizeAdd, startPoint.Y + Scope, startPoint.Z + Size - Scope)); //Vertex21

            verts.Add(new Point3D(startPoint.X + Size + sizeAdd, startPoint.Y + Scope, startPoint.Z + Scope)); //Vertex22

            verts.Add(new Point3D(startPoint.X + Size + sizeAdd, startPoint.Y + Height - Scope, startPoint.Z + Scope)); //Vertex23

            //Hide Back
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Height - Scope, startPoint.Z + Scope)); //Vertex24

            // Vertices 24 to 27 are the inner rectangle of the −X face. That frame's outer corners
            // are 0, 1, 8 and 15.
            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Scope, startPoint.Z + Scope)); //Vertex25

            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Scope, startPoint.Z + Size - Scope)); //Vertex26

            verts.Add(new Point3D(startPoint.X - sizeAdd, startPoint.Y + Height - Scope, startPoint.Z + Size - Scope)); //Vertex27
            
            #endregion

            #region create Triangles

            //Back Left
            CreateTriangleModel(0, 1, 4, trianglesIndices);
            // The top band is built from four pairs of triangles between the outer square (0 to 3)
            // and the inner square (4 to 7).
            CreateTriangleModel(4, 1, 5, trianglesIndices);

            //Back Right
            CreateTriangleModel(1, 2, 6, trianglesIndices);
            CreateTriangleModel(1, 6, 5, trianglesIndices);
            
            //Side Right
            CreateTriangleModel(2, 3, 6, trianglesIndices);
            CreateTriangleModel(6, 3, 7, trianglesIndices);

            //Side Left
            CreateTriangleModel(3, 0, 4, trianglesIndices);
            CreateTriangleModel(3, 4, 7, trianglesIndices);

            //Oben Vorne Außen
            CreateTriangleModel(1, 11, 10, trianglesIndices);
            // The triangles around the +Z opening cover the strips left, below, right and above
            // the inner rectangle 10 to 13.
            CreateTriangleModel(1, 8, 11, trianglesIndices);

            //Oben Vorne Innen
            CreateTriangleModel(8, 9, 11, trianglesIndices);
            CreateTriangleModel(11, 9, 12, trianglesIndices);

            //Oben Vorne Außen
            CreateTriangleModel(13, 12, 9, trianglesIndices);
            CreateTriangleModel(13, 9, 2, trianglesIndices);
            CreateTriangleModel(2, 1, 13, trianglesIndices);
            CreateTriangleModel(1, 10, 13, trianglesIndices);

            //Hinten Unten Außen
            CreateTriangleModel(3, 14, 18, trianglesIndices);
            // The triangles around the −Z opening join corners 0, 3, 14 and 15 to the inner
            // rectangle 16 to 19.
            CreateTriangleModel(3, 18, 19, trianglesIndices);
            CreateTriangleModel(18, 14, 15, trianglesIndices);
            CreateTriangleModel(18, 15, 17, trianglesIndices);

            //Hinten Unten Innen
            CreateTriangleModel(17, 15, 16, trianglesIndices);
            CreateTriangleModel(16, 15, 0, trianglesIndices);
            CreateTriangleModel(0, 3, 16, trianglesIndices);
            CreateTriangleModel(3, 19, 16, trianglesIndices);

            //Unten Vorne Außen
            CreateTriangleModel(2, 9, 21, trianglesIndices);
            // The triangles around the +X opening join corners 2, 3, 9 and 14 to the inner
            // rectangle 20 to 23.
            CreateTriangleModel(2, 21, 20, trianglesIndices);

            //Unten Vorne Innen
            CreateTriangleModel(9, 14, 21, trianglesIndices);
            CreateTriangleModel(21, 14, 22, trianglesIndices);

            //Unten Vorne Außen
            CreateTriangleModel(23, 22, 14, trianglesIndices);
            CreateTriangleModel(23, 14, 3, trianglesIndices);
            CreateTriangleModel(3, 2, 23, trianglesIndices);
            CreateTriangleModel(2, 20, 23, trianglesIndices);

            //Unten Hinten Außen
            CreateTriangleModel(0, 15, 25, trianglesIndices);
            // The triangles around the −X opening join corners 0, 1, 8 and 15 to the inner
            // rectangle 24 to 27.
            CreateTriangleModel(0, 25, 24, trianglesIndices);

            //Unten Hinten Innen
            CreateTriangleModel(25, 15, 8, trianglesIndices);
            CreateTriangleModel(25, 8, 26, trianglesIndices);

            //Oben Hinten Innen
            CreateTriangleModel(27, 26, 8, trianglesIndices);
            CreateTriangleModel(27, 8, 1, trianglesIndices);

            //Oben Hinten Außen
            CreateTriangleModel(1, 0, 27, trianglesIndices);
            CreateTriangleModel(0, 24, 27, trianglesIndices);
            #endregion

            //Creating mesh
            mesh.Positions = verts;
            mesh.TriangleIndices = trianglesIndices;

            //Converting mesh to GeometryModel
            geomModel.Geometry = mesh;
            geomModel.Material = GetOutLineMaterial();
            // Setting BackMaterial as well keeps every frame triangle visible whichever way it is
            // wound.
            geomModel.BackMaterial = GetOutLineMaterial();

            return geomModel;
        }

        /// <summary>
        /// Builds a flat black ring around the top rim of the cylinder, reaching from Size / 2 −
        /// Scope out to Size / 2.
        /// </summary>
        private GeometryModel3D GenerateCylOutLine()
        {
            // The extra 0.01 lifts the ring just above the top cap, so it does not share the cap's
            // plane.
            Point3D center = new Point3D(X, Y + Height + 0.01, Z);
            Point3DCollection verts = new Point3DCollection();

            Int32Collection indices = new Int32Collection();
            Vector3D vector;

            AxisAngleRotation3D rotate = new AxisAngleRotation3D();
            RotateTransform3D xForm = new RotateTransform3D(rotate);
            rotate.Axis = new Vector3D(0, -1, 0);
            rotate.Angle = 0;
            // A unit vector along -Z, so both radius terms below give the ring's radii directly.
            vector = new Vector3D(0, 0, -1);
            // Example: Size = 4 with Scope = 0.2 gives an inner radius of 1.8 and an outer radius
            // of 2.0.
            double circleRadius = Size / 2 - Scope;
            for (int divNr = 0; divNr <= slicesCount; divNr++)
            {
                // Division comes first here, so the step is 360 / 40 = 9 whole degrees, and divNr
                // = 40 reaches 360.
                rotate.Angle = 360 / slicesCount * divNr;
                Vector3D actVector = vector * xForm.Value;

                verts.Add(center + circleRadius * (actVector)); //Hiding-Pointdown
                // The outer vertex of the pair, at circleRadius + Scope from the centre. Each
                // division therefore adds two vertices: inner at 2·divNr and outer at 2·divNr + 1.
                verts.Add(center + circleRadius * (actVector) + Scope * (actVector));
            }

            for (int divNr = 0; divNr <= slicesCount; divNr++)
            {
                // Two triangles per step: (inner, outer, next inner) and (outer, next inner, next
                // outer). Listed this way, the second triangle faces the opposite side from the
                // first.
                int startNum = divNr * 2;
                indices.Add(startNum);
                indices.Add(startNum + 1);
                indices.Add(startNum + 2);
                indices.Add(startNum + 1);
                indices.Add(startNum + 2);
                indices.Add(startNum + 3);
            }

            var mesh = new MeshGeometry3D();
            mesh.Positions = verts;
            mesh.TriangleIndices = indices;
            GeometryModel3D geomModel = new GeometryModel3D(); 
            geomModel.Geometry = mesh;
            geomModel.Material = GetOutLineMaterial();
            // Both sides get the outline material because the paired triangles face opposite ways.
            geomModel.BackMaterial = GetOutLineMaterial();

            return geomModel;
        }

        /// <summary>
        /// Each call returns a new material that holds the one shared outlineBrush, resetting its
        /// colour to black and copying the current Opacity.
        /// </summary>
        private Material GetOutLineMaterial()
        {
            DiffuseMaterial material = new DiffuseMaterial();

            outlineBrush.Color = Colors.Black;
            outlineBrush.Opacity = this.Opacity;
            material.Brush = outlineBrush;

            return material;
        }
        #endregion

        /// <summary>
        /// Opens or closes the shared tooltip. On opening it also resets the content.
        /// </summary>
        private void setToolTip(bool value)
        {
            if (value)
            {
                toolTip.IsOpen = true;
                // HoverText wins when it is set. Otherwise Value is formatted for the current
                // culture, so 12.5 shows as "12.5" under en-US and "12,5" under de-DE.
                if (string.IsNullOrEmpty(HoverText))
                    toolTip.Content = this.Value.ToString(CultureInfo.CurrentCulture);
                else
                    toolTip.Content = this.HoverText;

            }
            else
                toolTip.IsOpen = false;
        }
        #endregion
    }
}
