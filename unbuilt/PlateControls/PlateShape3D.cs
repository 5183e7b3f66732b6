/*
 * Draws a set of data points as 3D columns. Each point becomes a box: its footprint comes from the
 * point's grid position and its height from its value scaled by MaximumPoint, HeightScale and
 * StackFactor. An optional black frame model is drawn along the box edges. Box models live in
 * surfaceGroup and frame models in outlineGroup, and both groups sit under displayGroup, which
 * becomes Content. Setting Points, or changing most dependency properties while IsReady is true,
 * runs BuildSurfaceModels, UpdateMaterials, UpdateOpacity and BuildOutlines in that order.
 * GeometryPoints, outlineGroup's children and Points are kept index-aligned, and the update
 * methods rely on that pairing.
 */
namespace PlateControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using WPFPlateControl.Control3D;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using WPFPlateControl.Enumerations;

    /// <summary>
    /// Display settings are WPF dependency properties with change callbacks. XYZMaxX, XYZMaxY and
    /// Points are plain members with no change notification, so the grid sizes must be set before
    /// Points is assigned.
    /// </summary>
    internal sealed class PlateShape3D : Shape3D
    {
        #region Dependency Property
        /// <summary>
        /// The registered name comes from ErrorMessages.GetString, and WPF rejects a second
        /// registration of the same name for this owner type. A change reruns the full rebuild
        /// through EverythingChanged, and GetBasePosition adds OriginX to every box's X.
        /// </summary>
        public static readonly DependencyProperty OriginXProperty = DependencyProperty.Register(ErrorMessages.GetString(1131), typeof(double), typeof(PlateShape3D), new PropertyMetadata((double)0.0, new PropertyChangedCallback(EverythingChanged)));
        /// <summary>
        /// 中心X坐标
        /// </summary>
        public double OriginX
        {
            get
            {
                return (double)GetValue(OriginXProperty);
            }
            set
            {
                SetValue(OriginXProperty, value);
            }
        }

        /// <summary>
        /// As with the other EverythingChanged properties, a change here triggers a full rebuild
        /// only while IsReady is true.
        /// </summary>
        public static readonly DependencyProperty OriginYProperty = DependencyProperty.Register(ErrorMessages.GetString(1134), typeof(double), typeof(PlateShape3D), new PropertyMetadata((double)0.0, new PropertyChangedCallback(EverythingChanged)));
        /// <summary>
        /// 中心Y坐标
        /// </summary>
        public double OriginY
        {
            get
            {
                return (double)GetValue(OriginYProperty);
            }
            set
            {
                SetValue(OriginYProperty, value);
            }
        }

        /// <summary>
        /// Shifts the boxes along the 3D Z axis, which GetBasePosition fills from each point's Y
        /// index.
        /// </summary>
        public static readonly DependencyProperty OriginZProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1137), typeof(double), typeof(PlateShape3D), new PropertyMetadata((double)0.0, new PropertyChangedCallback(EverythingChanged)));
        /// <summary>
        /// 中心Z坐标
        /// </summary>
        public double OriginZ
        {
            get
            {
                return (double)GetValue(OriginZProperty);
            }
            set
            {
                SetValue(OriginZProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 1 and is read only when UseUniformScale is true. GetHeightRatio then draws
        /// the single point whose Num equals this value and gives every other point zero height,
        /// which leaves that point's mesh empty.
        /// </summary>
        public static readonly DependencyProperty DataIndexProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1462), typeof(uint), typeof(PlateShape3D), new PropertyMetadata((uint)1, new PropertyChangedCallback(EverythingChanged)));
        /// <summary>
        /// 使用X索引
        /// </summary>
        public bool UseUniformScale
        {
            get
            {
                return (bool)GetValue(UseUniformScaleProperty);
            }
            set
            {
                SetValue(UseUniformScaleProperty, value);
            }
        }

        /// <summary>
        /// Chooses which component of the point and of MaximumPoint is read in uniform mode. A
        /// value other than X, Y or Z leaves GetHeightRatio at 1 and the CreateGradientBrush
        /// reference at 0.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1479), typeof(PointDataType), typeof(PlateShape3D), new PropertyMetadata(PointDataType.X, new PropertyChangedCallback(EverythingChanged)));
        /// <summary>
        /// 使用某索引对应值
        /// </summary>
        public uint DataIndex
        {
            get
            {
                return (uint)GetValue(DataIndexProperty);
            }
            set
            {
                SetValue(DataIndexProperty, value);
            }
        }
        /// <summary>
        /// 使用对应值
        /// </summary>
        public PointDataType DataType
        {
            get
            {
                return (PointDataType)GetValue(DataTypeProperty);
            }
            set
            {
                SetValue(DataTypeProperty, value);
            }
        }

        /// <summary>
        /// False lays points out on an XYZMaxX by XYZMaxY grid with heights from point.Z. True puts
        /// one PlateSize-square box at the origin, sized from the DataType component of the
        /// DataIndex point and coloured with MaterialColour.
        /// </summary>
        public static readonly DependencyProperty UseUniformScaleProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1498), typeof(bool), typeof(PlateShape3D), new PropertyMetadata(false, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// When true, colour bands are measured against MaximumPoint, so a column shows only the
        /// colours its height reaches. When false, each column's own value is scaled to
        /// HeightScale, so each nonzero column spans about the full colour range.
        /// </summary>
        public bool UseRelativeGradient
        {
            get
            {
                return (bool)GetValue(UseRelativeGradientProperty);
            }
            set
            {
                SetValue(UseRelativeGradientProperty, value);
            }
        }

        public static readonly DependencyProperty UseRelativeGradientProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1600), typeof(bool), typeof(PlateShape3D), new PropertyMetadata(false, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// 透明度
        /// </summary>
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

        /// <summary>
        /// A change here only rewrites brush opacities through UpdateOpacity; geometry and
        /// materials stay in place.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1002), typeof(double), typeof(PlateShape3D), new PropertyMetadata(0.99999, new PropertyChangedCallback(OpacityChanged)));

        /// <summary>
        /// 最大值
        /// </summary>
        public WPFPlateControl.Points.Point3D MaximumPoint
        {
            get
            {
                return (WPFPlateControl.Points.Point3D)GetValue(MaximumPointProperty);
            }
            set
            {
                SetValue(MaximumPointProperty, value);
            }
        }

        /// <summary>
        /// Denominator for height ratios. A point whose chosen component equals the matching
        /// component here gets ratio 1 and is drawn HeightScale × StackFactor tall.
        /// </summary>
        public static readonly DependencyProperty MaximumPointProperty = DependencyProperty.Register(ErrorMessages.GetString(1157), typeof(WPFPlateControl.Points.Point3D), typeof(PlateShape3D), new PropertyMetadata(new WPFPlateControl.Points.Point3D(double.MinValue, double.MinValue, double.MinValue, 1), new PropertyChangedCallback(EverythingChanged)));


        /// <summary>
        /// 实际显示最大高度 
        /// </summary>
        public double HeightScale
        {
            get
            {
                return (double)GetValue(HeightScaleProperty);
            }
            set
            {
                SetValue(HeightScaleProperty, value);
            }
        }

        /// <summary>
        /// Display height for ratio 1; the drawn height is ratio × HeightScale × StackFactor. At 0
        /// the box and frame meshes are left empty, because both builders skip a zero height.
        /// </summary>
        public static readonly DependencyProperty HeightScaleProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1206), typeof(double), typeof(PlateShape3D), new PropertyMetadata(0.0d, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// 实际显示长宽
        /// </summary>
        public double PlateSize
        {
            get
            {
                return (double)GetValue(PlateSizeProperty);
            }
            set
            {
                SetValue(PlateSizeProperty, value);
            }
        }

        /// <summary>
        /// Side length of the whole plate. In grid mode cells are PlateSize / XYZMaxX apart along X
        /// and PlateSize / XYZMaxY apart along Z, and the box uses the X size for both its width
        /// and its depth. In uniform mode one box is PlateSize square.
        /// </summary>
        public static readonly DependencyProperty PlateSizeProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1235), typeof(double), typeof(PlateShape3D), new PropertyMetadata((double)0.0, new PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// 渐变色画刷
        /// </summary>
        public LinearGradientBrush GradientBrush
        {
            get
            {
                return (LinearGradientBrush)GetValue(GradientBrushProperty);
            }
            set
            {
                SetValue(GradientBrushProperty, value);
            }
        }

        /// <summary>
        /// Changes run MaterialChanged, which rebuilds surface materials even while IsReady is
        /// false.
        /// </summary>
        public static readonly DependencyProperty GradientBrushProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1629), typeof(LinearGradientBrush), typeof(PlateShape3D), new PropertyMetadata(new LinearGradientBrush(Colors.Black, Colors.White, 0.0), new PropertyChangedCallback(MaterialChanged)));

        /// <summary>
        /// 显示边界
        /// </summary>
        public bool ShowOutline
        {
            get
            {
                return (bool)GetValue(ShowOutlineProperty);
            }
            set
            {
                SetValue(ShowOutlineProperty, value);
            }
        }

        /// <summary>
        /// Toggling this rebuilds only the frame models. When it is false each point still gets a
        /// frame model with an empty mesh, which keeps outlineGroup aligned with GeometryPoints.
        /// </summary>
        public static readonly DependencyProperty ShowOutlineProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1244), typeof(bool), typeof(PlateShape3D), new PropertyMetadata(true, new PropertyChangedCallback(OutLineChanged)));

        /// <summary>
        /// While false, EverythingChanged, OpacityChanged and FactorChanged do nothing. Setting it
        /// back to true fires EverythingChanged itself, so several properties can be changed while
        /// false and applied with one rebuild. MaterialChanged, OutLineChanged and the Points
        /// setter ignore this flag.
        /// </summary>
        public static readonly DependencyProperty IsReadyProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1259), typeof(bool), typeof(PlateShape3D), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(EverythingChanged)));

        /// <summary>
        /// 显示
        /// </summary>
        public bool IsReady
        {
            get
            {
                return (bool)GetValue(IsReadyProperty);
            }
            set
            {
                SetValue(IsReadyProperty, value);
            }
        }


        /// <summary>
        /// Brush colour for flagged points in uniform mode; CreateMaterial still paints unflagged
        /// points black.
        /// </summary>
        public static readonly DependencyProperty MaterialColourProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(966), typeof(Color), typeof(PlateShape3D), new System.Windows.PropertyMetadata(Colors.Black, new System.Windows.PropertyChangedCallback(MaterialChanged)));
        /// <summary>
        /// 单色显示颜色
        /// </summary>
        public Color MaterialColour
        {
            get
            {
                return (Color)GetValue(MaterialColourProperty);
            }
            set
            {
                SetValue(MaterialColourProperty, value);
            }
        }

        /// <summary>
        /// Multiplies every box's scaled height. FactorChanged swaps only the meshes, and materials
        /// stay valid because texture coordinates are normalised to the box height, so the gradient
        /// stretches with it.
        /// </summary>
        public static readonly DependencyProperty StackFactorProperty = System.Windows.DependencyProperty.Register(ErrorMessages.GetString(1532), typeof(double), typeof(PlateShape3D), new System.Windows.PropertyMetadata((double)1.0, new System.Windows.PropertyChangedCallback(FactorChanged)));
        #endregion

        #region Properti
        /// <summary>
        /// X点位数
        /// </summary>
        public int XYZMaxX
        {
            // Column count along X, used as the divisor for cell size and to centre the grid.
            // Setting it raises no callback, so it must be in place before Points is assigned or
            // before another property triggers a rebuild.
            get;
            set;
        }

        /// <summary>
        /// Z点位数
        /// </summary>
        public int XYZMaxY
        {
            // Row count, laid out along the 3D Z axis and indexed by each point's Y; it follows
            // the same no-callback rule as XYZMaxX.
            get;
            set;
        }

        /// <summary>
        /// 渐变颜色数量
        /// </summary>
        int gradientColourCount;
        /// <summary>
        /// 渐变颜色
        /// </summary>
        Color[] gradientColours;

        /// <summary>
        /// Holds one surface model per entry of Points, in the same order. UpdateGeometries and
        /// UpdateMaterials pair GeometryPoints[i] with Points[i], so a replacement list must not be
        /// longer than Points.
        /// </summary>
        internal List<GeometryModel3D> GeometryPoints
        {
            get
            {
                return geometryPoints;
            }
            set
            {
                geometryPoints = value;
            }
        }
        List<GeometryModel3D> geometryPoints;

        /// <summary>
        /// 表面图形绑定点
        /// </summary>
        internal List<WPFPlateControl.Points.Point3D> Points
        {
            get
            {
                return points;
            }
            // Assigning a list runs the full rebuild at once, whatever IsReady holds.
            // BuildOutlines runs last, so each new frame brush takes Opacity as it is created.
            set
            {
                points = value;
                BuildSurfaceModels();
                UpdateMaterials();
                UpdateOpacity();
                BuildOutlines();
            }
        }

        /// <summary>
        /// 显示数据的三维图形绑定点
        /// </summary>
        List<WPFPlateControl.Points.Point3D> points = new List<WPFPlateControl.Points.Point3D>();

        /// <summary>
        /// 单位高度
        /// </summary>
        internal double StackFactor
        {
            get
            {
                return (double)GetValue(StackFactorProperty);
            }
            set
            {
                SetValue(StackFactorProperty, value);
            }
        }

        /// <summary>
        /// 内部颜色
        /// </summary>
        public Color ColourInner
        {
            get
            {
                return colourInner;
            }
            set
            {
                colourInner = value;
            }
        }
        Color colourInner;

        /// <summary>
        /// 表面模型组
        /// </summary>
        Model3DGroup surfaceGroup = new Model3DGroup();
        /// <summary>
        /// 下框图形模型组
        /// </summary>
        Model3DGroup outlineGroup = new Model3DGroup();
        /// <summary>
        /// 最终显示模型组
        /// </summary>
        Model3DGroup displayGroup = new Model3DGroup();

        #endregion

        public PlateShape3D()
        {
            // Must be set before InitializeGradientColours, which sizes the array from it and
            // fills indexes 0 to 8.
            gradientColourCount = 9;
            InitializeGradientColours();
            GeometryPoints = new List<GeometryModel3D>();

            // Both child groups are created once, and later only their children are replaced, so
            // Content never needs to be reassigned.
            displayGroup.Children.Add(surfaceGroup);
            displayGroup.Children.Add(outlineGroup);

            Content = displayGroup;
            ColourInner = Colors.White;
        }

        #region 事件处理

        /// <summary>
        /// When IsReady is true, runs the same four steps as the Points setter and recreates every
        /// surface and frame model.
        /// </summary>
        private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateShape3D plateShape3D = (PlateShape3D)obj;
            if (plateShape3D.IsReady)
            {
                plateShape3D.BuildSurfaceModels();
                plateShape3D.UpdateMaterials();
                plateShape3D.UpdateOpacity();
                plateShape3D.BuildOutlines();
            }
        }

        /// <summary>
        /// Replaces the material of each model in GeometryPoints from its point; geometry and
        /// frames are untouched.
        /// </summary>
        private static void MaterialChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateShape3D plateShape3D = (PlateShape3D)obj;
            plateShape3D.UpdateMaterials();
        }

        /// <summary>
        /// Frames are rebuilt from scratch because ShowOutline decides whether each frame mesh gets
        /// any triangles.
        /// </summary>
        private static void OutLineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateShape3D plateShape3D = (PlateShape3D)obj;
            plateShape3D.BuildOutlines();
        }

        /// <summary>
        /// Only brush opacities change, so no models are recreated.
        /// </summary>
        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateShape3D plateShape3D = (PlateShape3D)obj;
            if (plateShape3D.IsReady)
                plateShape3D.UpdateOpacity();
        }

        /// <summary>
        /// Keeps the surface models and their materials and swaps only their meshes. It then
        /// rebuilds the frames, whose top edge also depends on StackFactor.
        /// </summary>
        private static void FactorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PlateShape3D plateShape3D = (PlateShape3D)obj;
            if (plateShape3D.IsReady)
            {
                plateShape3D.UpdateGeometries();
                plateShape3D.BuildOutlines();
            }
        }
        #endregion

        #region 修改显示表面图形
        /// <summary>
        /// Clears both the list and surfaceGroup, then creates one model per point, so both match
        /// Points in length and order. A point with zero height still gets a model with an empty
        /// mesh, which keeps the indexes aligned.
        /// </summary>
        private void BuildSurfaceModels()
        {
            GeometryPoints.Clear();
            this.surfaceGroup.Children.Clear();
            foreach (WPFPlateControl.Points.Point3D m in Points)
            {
                GeometryPoints.Add(CreateModel(m));
            }
            foreach (GeometryModel3D m in GeometryPoints)
            {
                this.surfaceGroup.Children.Add(m);
            }
        }

        /// <summary>
        /// Regenerates each mesh from the point at the same index, relying on the alignment set up
        /// by BuildSurfaceModels.
        /// </summary>
        private void UpdateGeometries()
        {
            for (int i = 0; i < GeometryPoints.Count; i++)
            {
                // The new mesh replaces the old one on the existing model, so its material and
                // place in surfaceGroup are kept.
                GeometryPoints[i].Geometry = CreateMesh(Points[i]);
            }
        }

        /// <summary>
        /// Builds a box as twelve triangles with 36 unshared vertices, with its top ratio ×
        /// HeightScale × StackFactor above the base. Example: PlateSize 120, XYZMaxX 12,
        /// MaximumPoint.Z 200, point.Z 50, HeightScale 8 and StackFactor 1.5 give a 10 × 10 base
        /// and a top at Y = 0.25 × 8 × 1.5 = 3.
        /// </summary>
        private MeshGeometry3D CreateMesh(WPFPlateControl.Points.Point3D point)
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            double num = 0;
            // Box side is the whole plate in uniform mode and one X cell otherwise; the same value
            // sets the box's extent along Z.
            if (UseUniformScale) num = PlateSize; else num = PlateSize / XYZMaxX;
            // GetBasePosition leaves Y at 0, so boxes rest on the Y = 0 plane.
            Point3D point3D = GetBasePosition(point);
            double num2 = GetHeightRatio(point);
            double num3 = num2 * HeightScale;
            // A zero height returns an empty mesh instead of a flat square, which hides the point
            // while keeping its model.
            if (num3 != 0)
            {
                // p to p4 are the bottom corners, and p5 to p8 are the matching top corners
                // directly above them.
                Point3D p = new Point3D(point3D.X, point3D.Y, point3D.Z);
                Point3D p2 = new Point3D(point3D.X + num, point3D.Y, point3D.Z);
                Point3D p3 = new Point3D(point3D.X + num, point3D.Y, point3D.Z + num);
                Point3D p4 = new Point3D(point3D.X, point3D.Y, point3D.Z + num);
                Point3D p5 = new Point3D(point3D.X, point3D.Y + num3 * StackFactor, point3D.Z);
                Point3D p6 = new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor, point3D.Z);
                Point3D p7 = new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor, point3D.Z + num);
                Point3D p8 = new Point3D(point3D.X, point3D.Y + num3 * StackFactor, point3D.Z + num);
                // Side faces map v = 0 to the bottom corners and v = 1 to the top ones, so the
                // vertical gradient from CreateGradientBrush runs from the base (offset 0) to the
                // top (offset 1).
                PointCollection pointCollection = new PointCollection();
                PointCollection pointCollection2 = new PointCollection();
                PointCollection pointCollection3 = new PointCollection();
                pointCollection.Add(new Point(0.0, 0.0));
                pointCollection.Add(new Point(1.0, 1.0));
                pointCollection.Add(new Point(0.0, 1.0));
                pointCollection2.Add(new Point(0.0, 0.0));
                pointCollection2.Add(new Point(1.0, 0.0));
                pointCollection2.Add(new Point(1.0, 1.0));
                // All three top-face coordinates are (1, 1), so the top shows the single colour at
                // the gradient's end, the highest band the column reached.
                pointCollection3.Add(new Point(1.0, 1.0));
                pointCollection3.Add(new Point(1.0, 1.0));
                pointCollection3.Add(new Point(1.0, 1.0));
                // Faces are added as +Z side, +X side, −Z side, −X side, top and bottom, two
                // triangles each. Surface models set only Material, so WPF draws just the front of
                // each triangle as set by this vertex order, and reordering vertices can hide
                // faces.
                AddTriangle(p4, p3, p7, meshGeometry3D, pointCollection2);
                AddTriangle(p4, p7, p8, meshGeometry3D, pointCollection);
                AddTriangle(p3, p2, p6, meshGeometry3D, pointCollection2);
                AddTriangle(p3, p6, p7, meshGeometry3D, pointCollection);
                AddTriangle(p2, p, p5, meshGeometry3D, pointCollection2);
                AddTriangle(p2, p5, p6, meshGeometry3D, pointCollection);
                AddTriangle(p, p4, p8, meshGeometry3D, pointCollection2);
                AddTriangle(p, p8, p5, meshGeometry3D, pointCollection);
                AddTriangle(p8, p7, p6, meshGeometry3D, pointCollection3);
                AddTriangle(p8, p6, p5, meshGeometry3D, pointCollection3);
                AddTriangle(p3, p4, p, meshGeometry3D, pointCollection2);
                AddTriangle(p3, p, p2, meshGeometry3D, pointCollection);
            }
            return meshGeometry3D;
        }

        /// <summary>
        /// Builds the same box mesh as CreateMesh and attaches a material from CreateMaterial.
        /// StackFactor changes go through CreateMesh while full rebuilds go through here, so the
        /// two mesh builders must change together.
        /// </summary>
        private GeometryModel3D CreateModel(WPFPlateControl.Points.Point3D point)
        {
            GeometryModel3D geometryModel3D = new GeometryModel3D();

            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            Point3D point3D = new Point3D();
            double num = 0;
            if (UseUniformScale) num = PlateSize; else num = PlateSize / XYZMaxX;
            point3D = GetBasePosition(point);
            double num2 = GetHeightRatio(point);
            double num3 = num2 * HeightScale;
            if (num3 != 0)
            {
                Point3D p = new Point3D(point3D.X, point3D.Y, point3D.Z);
                Point3D p2 = new Point3D(point3D.X + num, point3D.Y, point3D.Z);
                Point3D p3 = new Point3D(point3D.X + num, point3D.Y, point3D.Z + num);
                Point3D p4 = new Point3D(point3D.X, point3D.Y, point3D.Z + num);
                Point3D p5 = new Point3D(point3D.X, point3D.Y + num3 * StackFactor, point3D.Z);
                Point3D p6 = new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor, point3D.Z);
                Point3D p7 = new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor, point3D.Z + num);
                Point3D p8 = new Point3D(point3D.X, point3D.Y + num3 * StackFactor, point3D.Z + num);
                PointCollection pointCollection = new PointCollection();
                PointCollection pointCollection2 = new PointCollection();
                PointCollection pointCollection3 = new PointCollection();
                pointCollection.Add(new Point(0.0, 0.0));
                pointCollection.Add(new Point(1.0, 1.0));
                pointCollection.Add(new Point(0.0, 1.0));
                pointCollection2.Add(new Point(0.0, 0.0));
                pointCollection2.Add(new Point(1.0, 0.0));
                pointCollection2.Add(new Point(1.0, 1.0));
                pointCollection3.Add(new Point(1.0, 1.0));
                pointCollection3.Add(new Point(1.0, 1.0));
                pointCollection3.Add(new Point(1.0, 1.0));
                AddTriangle(p4, p3, p7, meshGeometry3D, pointCollection2);
                AddTriangle(p4, p7, p8, meshGeometry3D, pointCollection);
                AddTriangle(p3, p2, p6, meshGeometry3D, pointCollection2);
                AddTriangle(p3, p6, p7, meshGeometry3D, pointCollection);
                AddTriangle(p2, p, p5, meshGeometry3D, pointCollection2);
                AddTriangle(p2, p5, p6, meshGeometry3D, pointCollection);
                AddTriangle(p, p4, p8, meshGeometry3D, pointCollection2);
                AddTriangle(p, p8, p5, meshGeometry3D, pointCollection);
                AddTriangle(p8, p7, p6, meshGeometry3D, pointCollection3);
                AddTriangle(p8, p6, p5, meshGeometry3D, pointCollection3);
                AddTriangle(p3, p4, p, meshGeometry3D, pointCollection2);
                AddTriangle(p3, p, p2, meshGeometry3D, pointCollection);
            }
            geometryModel3D.Geometry = meshGeometry3D;
            DiffuseMaterial material = CreateMaterial(point);
            material.Brush.Opacity = Opacity;
            geometryModel3D.Material = material;
            return geometryModel3D;
        }

        /// <summary>
        /// Returns the minimum-X, minimum-Z corner of a point's box. In grid mode, indexes 1 to
        /// XYZMaxX (and 1 to XYZMaxY) span the plate centred on (OriginX, OriginZ); in uniform mode
        /// every point maps to one PlateSize square centred there.
        /// </summary>
        private Point3D GetBasePosition(WPFPlateControl.Points.Point3D point)
        {
            Point3D point3D = new Point3D();
            if (!UseUniformScale)
            {
                double num = PlateSize / XYZMaxX;
                double num2 = PlateSize / XYZMaxY;
                // IEEERemainder(n, 2) is 0 only for even whole numbers. Even example: XYZMaxX 12,
                // PlateSize 120, cell 10. Index 1 gives OriginX + (1 − 6) × 10 − 10 = OriginX − 60
                // and index 12 gives OriginX + 50, so the boxes cover OriginX − 60 to OriginX +
                // 60.
                if (Math.IEEERemainder(XYZMaxX, 2) == 0)
                {
                    point3D.X = OriginX + (point.X - XYZMaxX / 2) * num - num;
                }
                else
                {
                    // Odd example: XYZMaxX 5, PlateSize 50, cell 10, and (5 + 1) / 2 = 3 by
                    // integer division. Index 1 gives OriginX − 20 − 5 = OriginX − 25, and index 3
                    // spans OriginX − 5 to OriginX + 5, so the middle column is centred on
                    // OriginX.
                    point3D.X = OriginX + (point.X - (XYZMaxX + 1) / 2) * num - num / 2;
                }
                // Rows follow the same rule along Z, taking the point's Y as the index and XYZMaxY
                // as the count.
                if (Math.IEEERemainder(XYZMaxY, 2) == 0)
                {
                    point3D.Z = OriginZ + (point.Y - XYZMaxY / 2) * num2 - num2;
                }
                else
                {
                    point3D.Z = OriginZ + (point.Y - (XYZMaxY + 1) / 2) * num2 - num2 / 2;
                }
            }
            else
            {
                // Uniform mode ignores the point's indexes and centres the single box on (OriginX,
                // OriginZ).
                point3D.X = OriginX - PlateSize / 2;
                point3D.Z = OriginZ - PlateSize / 2;
            }
            return point3D;
        }

        /// <summary>
        /// Returns the fraction of HeightScale a point is drawn at. In grid mode this is point.Z /
        /// MaximumPoint.Z, e.g. 50 / 200 = 0.25. The ratio is not clamped, so a value above the
        /// maximum rises past HeightScale and a negative one extends below Y = 0.
        /// </summary>
        private double GetHeightRatio(WPFPlateControl.Points.Point3D point)
        {
            double result = 1;
            if (UseUniformScale)
            {
                if (DataIndex == point.Num)
                {
                    switch (DataType)
                    {
                        case PointDataType.X:
                            result = point.X / MaximumPoint.X;
                            break;
                        case PointDataType.Y:
                            result = point.Y / MaximumPoint.Y;
                            break;
                        case PointDataType.Z:
                            result = point.Z / MaximumPoint.Z;
                            break;
                    }
                }
                else
                    result = 0;
            }
            else
                result = point.Z / MaximumPoint.Z;
            return result;
        }

        /// <summary>
        /// Appends one triangle with three new vertices and texture coordinates. Indices are read
        /// from Positions.Count before the positions are added, so a mesh holding 6 positions gets
        /// indices 6, 7 and 8. Vertices are not shared between faces, so the normals WPF generates
        /// are not averaged across box edges and each face is lit flat.
        /// </summary>
        private void AddTriangle(Point3D p1, Point3D p2, Point3D p3, MeshGeometry3D meshGeometry3D, PointCollection textureCoordinateCollection)
        {
            meshGeometry3D.TriangleIndices.Add(meshGeometry3D.Positions.Count);
            meshGeometry3D.TriangleIndices.Add(meshGeometry3D.Positions.Count + 1);
            meshGeometry3D.TriangleIndices.Add(meshGeometry3D.Positions.Count + 2);
            meshGeometry3D.Positions.Add(p1);
            meshGeometry3D.Positions.Add(p2);
            meshGeometry3D.Positions.Add(p3);
            meshGeometry3D.TextureCoordinates.Add(textureCoordinateCollection[0]);
            meshGeometry3D.TextureCoordinates.Add(textureCoordinateCollection[1]);
            meshGeometry3D.TextureCoordinates.Add(textureCoordinateCollection[2]);
        }

        /// <summary>
        /// Index-only variant for meshes whose Positions are filled first, as CreateOutlineModel
        /// does; the three indexes must refer to existing positions.
        /// </summary>
        private void AddTriangle(int positionIndex1, int positionIndex2, int positionIndex3, Int32Collection trianglePositionIndexCollection)
        {
            trianglePositionIndexCollection.Add(positionIndex1);
            trianglePositionIndexCollection.Add(positionIndex2);
            trianglePositionIndexCollection.Add(positionIndex3);
        }

        /// <summary>
        /// Returns (p2 − p1) × (p3 − p2), not normalised. Its length is twice the triangle's area
        /// and its direction follows the winding: (0,0,0), (1,0,0), (1,1,0) give (1,0,0) × (0,1,0)
        /// = (0,0,1).
        /// </summary>
        private Vector3D CalculateNormal(Point3D p1, Point3D p2, Point3D p3)
        {
            Vector3D a = new Vector3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            Vector3D b = new Vector3D(p3.X - p2.X, p3.Y - p2.Y, p3.Z - p2.Z);
            return Vector3D.CrossProduct(a, b);
        }
        #endregion

        #region  绘制模型下面框线
        /// <summary>
        /// Builds one indexed mesh of 28 positions that forms bands around the box's top face and
        /// around each of its four vertical sides, leaving the bottom bare. Bands are PlateSize /
        /// 100 wide: at PlateSize 120 they are 1.2 units beside a 10-unit grid box.
        /// </summary>
        private GeometryModel3D CreateOutlineModel(WPFPlateControl.Points.Point3D point)
        {
            MeshGeometry3D meshGeometry3D = new MeshGeometry3D();
            GeometryModel3D geometryModel3D = new GeometryModel3D();
            Point3DCollection point3DCollection = new Point3DCollection();
            Int32Collection int32Collection = new Int32Collection();
            // Band width is tied to the whole plate rather than to the box side.
            double num = PlateSize / 100;
            double num2 = GetHeightRatio(point);
            double num3 = num2 * HeightScale;
            // Places the frame 0.005 outside the side faces and 0.005 above the top, so it lies in
            // front of the box surfaces rather than in them.
            double num4 = 0.005;
            double num5 = 0;
            if (UseUniformScale) num5 = PlateSize; else num5 = PlateSize / XYZMaxX;
            Point3D point3D = GetBasePosition(point);
            // Triangles are added only when the box has height, outlines are on and the plate has
            // a size. Otherwise the model keeps an empty mesh but is still returned, which
            // preserves alignment with GeometryPoints.
            if (num3 != 0 && ShowOutline && PlateSize != 0)
            {
                // Positions 0 to 3 are the outer corners of the top ring, widened by 0.005 on each
                // side and lifted 0.005 above the box top.
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num3 * StackFactor + num4, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num3 * StackFactor + num4, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num4 + num5, point3D.Y + num4 + num3 * StackFactor, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num4 + num5, point3D.Y + num4 + num3 * StackFactor, point3D.Z - num4));

                // Positions 4 to 7 are the inner corners of the top ring, inset by the band width
                // at the same height.
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num4 + num3 * StackFactor, point3D.Z + num));
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num4 + num3 * StackFactor, point3D.Z + num5 - num));
                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num4 + num3 * StackFactor, point3D.Z + num5 - num));
                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num4 + num3 * StackFactor, point3D.Z + num));

                // Positions 8 to 13, together with 1 and 2, outline the +Z side. 8 and 9 are its
                // bottom corners, and 10 to 13 are the corners of a hole inset one band width from
                // each edge.
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num4 + num5, point3D.Y, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor - num, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num, point3D.Z + num4 + num5));

                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num, point3D.Z + num4 + num5));
                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num3 * StackFactor - num, point3D.Z + num4 + num5));

                // Positions 14 to 19 do the same for the −Z side, with 14 and 15 as bottom corners
                // and 0 and 3 as top corners.
                point3DCollection.Add(new Point3D(point3D.X + num4 + num5, point3D.Y, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num3 * StackFactor - num, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X + num, point3D.Y + num, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num, point3D.Z - num4));
                point3DCollection.Add(new Point3D(point3D.X + num5 - num, point3D.Y + num3 * StackFactor - num, point3D.Z - num4));

                // Positions 20 to 23 are the hole corners for the +X side, which reuses 2, 3, 9
                // and 14 as its outer corners.
                point3DCollection.Add(new Point3D(point3D.X + num5 + num4, point3D.Y + num3 * StackFactor - num, point3D.Z + num5 - num));
                point3DCollection.Add(new Point3D(point3D.X + num5 + num4, point3D.Y + num, point3D.Z + num5 - num));
                point3DCollection.Add(new Point3D(point3D.X + num5 + num4, point3D.Y + num, point3D.Z + num));
                point3DCollection.Add(new Point3D(point3D.X + num5 + num4, point3D.Y + num3 * StackFactor - num, point3D.Z + num));

                // Positions 24 to 27 are the hole corners for the −X side, whose outer corners are
                // 0, 1, 8 and 15.
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num3 * StackFactor - num, point3D.Z + num));
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num, point3D.Z + num));
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num, point3D.Z + num5 - num));
                point3DCollection.Add(new Point3D(point3D.X - num4, point3D.Y + num3 * StackFactor - num, point3D.Z + num5 - num));

                // Each pair joins one outer top edge (0–1, 1–2, 2–3, 3–0) to the inner edge inside
                // it, closing the top band.
                AddTriangle(0, 1, 4, int32Collection);
                AddTriangle(4, 1, 5, int32Collection);

                AddTriangle(1, 2, 6, int32Collection);
                AddTriangle(1, 6, 5, int32Collection);

                AddTriangle(2, 3, 6, int32Collection);
                AddTriangle(6, 3, 7, int32Collection);

                AddTriangle(3, 0, 4, int32Collection);
                AddTriangle(3, 4, 7, int32Collection);


                // These eight triangles fill the left, bottom, right and top bands between the +Z
                // side's outer rectangle and its hole. The next three groups repeat the pattern
                // for −Z, +X and −X.
                AddTriangle(1, 11, 10, int32Collection);
                AddTriangle(1, 8, 11, int32Collection);
                AddTriangle(8, 9, 11, int32Collection);
                AddTriangle(11, 9, 12, int32Collection);
                AddTriangle(13, 12, 9, int32Collection);
                AddTriangle(13, 9, 2, int32Collection);
                AddTriangle(2, 1, 13, int32Collection);
                AddTriangle(1, 10, 13, int32Collection);

                AddTriangle(3, 14, 18, int32Collection);
                AddTriangle(3, 18, 19, int32Collection);
                AddTriangle(18, 14, 15, int32Collection);
                AddTriangle(18, 15, 17, int32Collection);
                AddTriangle(17, 15, 16, int32Collection);
                AddTriangle(16, 15, 0, int32Collection);
                AddTriangle(0, 3, 16, int32Collection);
                AddTriangle(3, 19, 16, int32Collection);

                AddTriangle(2, 9, 21, int32Collection);
                AddTriangle(2, 21, 20, int32Collection);
                AddTriangle(9, 14, 21, int32Collection);
                AddTriangle(21, 14, 22, int32Collection);
                AddTriangle(23, 22, 14, int32Collection);
                AddTriangle(23, 14, 3, int32Collection);
                AddTriangle(3, 2, 23, int32Collection);
                AddTriangle(2, 20, 23, int32Collection);

                AddTriangle(0, 15, 25, int32Collection);
                AddTriangle(0, 25, 24, int32Collection);
                AddTriangle(25, 15, 8, int32Collection);
                AddTriangle(25, 8, 26, int32Collection);
                AddTriangle(27, 26, 8, int32Collection);
                AddTriangle(27, 8, 1, int32Collection);
                AddTriangle(1, 0, 27, int32Collection);
                AddTriangle(0, 24, 27, int32Collection);
            }
            meshGeometry3D.Positions = point3DCollection;
            meshGeometry3D.TriangleIndices = int32Collection;
            geometryModel3D.Geometry = meshGeometry3D;
            // Front and back get separate black brushes at the current Opacity, so the frame shows
            // from either side whatever the winding, and UpdateOpacity can set both.
            geometryModel3D.Material = CreateOutlineMaterial();
            geometryModel3D.BackMaterial = CreateOutlineMaterial();
            return geometryModel3D;
        }

        /// <summary>
        /// Discards every frame and creates one per point in Points order, so
        /// outlineGroup.Children[i] belongs to Points[i].
        /// </summary>
        private void BuildOutlines()
        {
            this.outlineGroup.Children.Clear();
            foreach (WPFPlateControl.Points.Point3D i in Points)
            {
                this.outlineGroup.Children.Add(CreateOutlineModel(i));
            }
        }

        /// <summary>
        /// Each call returns a new brush, so a frame's front and back brushes are separate objects.
        /// </summary>
        private Material CreateOutlineMaterial()
        {
            DiffuseMaterial diffuseMaterial = new DiffuseMaterial();
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            solidColorBrush.Color = Colors.Black;
            solidColorBrush.Opacity = Opacity;
            diffuseMaterial.Brush = solidColorBrush;
            return diffuseMaterial;
        }
        #endregion

        #region 修改数据显示图形
        /// <summary>
        /// Replaces each surface model's material from the point at the same index, so Points needs
        /// at least as many entries as GeometryPoints.
        /// </summary>
        private void UpdateMaterials()
        {
            int j = 0;

            foreach (GeometryModel3D i in GeometryPoints)
            {
                i.Material = CreateMaterial(Points[j]);
                j++;
            }
        }

        /// <summary>
        /// Chooses the surface brush: black when IsFlagged is false, MaterialColour in uniform
        /// mode, and otherwise a band gradient from CreateGradientBrush. Opacity is applied to
        /// whichever brush is chosen.
        /// </summary>
        internal DiffuseMaterial CreateMaterial(WPFPlateControl.Points.Point3D point)
        {
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            DiffuseMaterial diffuseMaterial = new DiffuseMaterial();
            if (!point.IsFlagged)
            {
                solidColorBrush.Color = Colors.Black;
                diffuseMaterial.Brush = solidColorBrush;
            }
            else if (UseUniformScale)
            {
                solidColorBrush.Color = MaterialColour;
                diffuseMaterial.Brush = solidColorBrush;
            }
            else
            {
                diffuseMaterial.Brush = CreateGradientBrush(point);
            }
            diffuseMaterial.Brush.Opacity = Opacity;
            return diffuseMaterial;
        }

        /// <summary>
        /// Sets Opacity on every surface brush and, when ShowOutline is true, on both brushes of
        /// the frame at the same index. The casts rely on materials coming from CreateMaterial and
        /// CreateOutlineMaterial, which both return DiffuseMaterial.
        /// </summary>
        private void UpdateOpacity()
        {
            int i = 0;
            foreach (GeometryModel3D g in GeometryPoints)
            {
                ((DiffuseMaterial)g.Material).Brush.Opacity = Opacity;
                // outlineGroup may hold a different number of models here, as in the Points
                // setter, which calls this before BuildOutlines.
                if (ShowOutline && i < outlineGroup.Children.Count)
                {
                    ((DiffuseMaterial)((GeometryModel3D)outlineGroup.Children[i]).Material).Brush.Opacity = Opacity;
                    ((DiffuseMaterial)((GeometryModel3D)outlineGroup.Children[i]).BackMaterial).Brush.Opacity = Opacity;
                }
                i++;
            }
        }

        /// <summary>
        /// Builds a vertical gradient of up to gradientColourCount stops from base to top. num
        /// turns a value into display height, num3 is one band's display height, and num4 counts
        /// the whole bands point.Z covers. Each full band adds a stop at its top edge, and a
        /// partial band adds a final stop at offset 1.
        /// </summary>
        private LinearGradientBrush CreateGradientBrush(WPFPlateControl.Points.Point3D point)
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            double num;
            double num2 = 0;
            // The reference value is MaximumPoint's component when relative and the point's own
            // value otherwise. If it is 0, the scale becomes 0 and no stops are added.
            if (UseRelativeGradient)
            {
                if (UseUniformScale)
                {
                    switch (DataType)
                    {
                        case PointDataType.X:
                            num2 = MaximumPoint.X;
                            break;
                        case PointDataType.Y:
                            num2 = MaximumPoint.Y;
                            break;
                        case PointDataType.Z:
                            num2 = MaximumPoint.Z;
                            break;
                    }
                }
                else
                    num2 = MaximumPoint.Z;
            }
            else
            {
                if (UseUniformScale)
                {
                    switch (DataType)
                    {
                        case PointDataType.X:
                            num2 = point.X;
                            break;
                        case PointDataType.Y:
                            num2 = point.Y;
                            break;
                        case PointDataType.Z:
                            num2 = point.Z;
                            break;
                    }
                }
                else
                    num2 = point.Z;
            }
            if (num2 != 0)
                num = HeightScale / num2;
            else
                num = 0;
            // The gradient runs along v, which CreateMesh maps from the base (0) to the top (1).
            linearGradientBrush.StartPoint = new Point(0, 0);
            linearGradientBrush.EndPoint = new Point(0, 1);

            // With HeightScale 9 and nine colours each band is 1 display unit. In the relative
            // example, MaximumPoint.Z 100 and point.Z 50 give num = 0.09, a scaled height of 4.5
            // and num4 = 4.
            double num3 = HeightScale / gradientColourCount;
            int num4;
            if (num3 != 0)
                num4 = (int)Math.Floor(point.Z * num / num3);
            else
                num4 = 0;

            // Out-of-range counts, such as a column taller than HeightScale or a negative value,
            // fall back to one band. A count equal to gradientColourCount is kept, and the num4 !=
            // gradientColourCount test below stops it from indexing past the array.
            if (num4 > gradientColourCount || num4 < 0)
                num4 = 1;
            // Height left above the last whole band, e.g. 4.5 − 4 × 1 = 0.5 in the relative
            // example.
            double num5 = point.Z * num - num4 * num3;
            // Stop i sits at the top of band i as a fraction of the scaled height. In the example
            // the stops land at 1/4.5, 2/4.5, 3/4.5 and 4/4.5 (about 0.22, 0.44, 0.67 and 0.89)
            // with colours 0 to 3.
            for (int i = 0; i < num4; i++)
            {
                GradientStop gradientStop = new GradientStop();
                gradientStop.Offset = num3 * (i + 1) / (point.Z * num);
                gradientStop.Color = gradientColours[i];
                linearGradientBrush.GradientStops.Add(gradientStop);
            }
            // The partial band takes the next colour up to the top, colour 4 in the example. It is
            // skipped when no height is left or every colour is already used.
            if (num5 > 0 && num4 != gradientColourCount)
            {
                GradientStop gradientStop = new GradientStop();
                gradientStop.Offset = 1;
                gradientStop.Color = gradientColours[num4];
                linearGradientBrush.GradientStops.Add(gradientStop);
            }
            return linearGradientBrush;
        }

        /// <summary>
        /// Fills the band colours, lowest band first, from hex strings returned by
        /// ErrorMessages.GetString. Each string is parsed as one red, green or blue byte with the
        /// invariant culture, and byte.Parse throws on a string that is not a hex value from 00 to
        /// FF. gradientColourCount must be at least 9 for these assignments.
        /// </summary>
        private void InitializeGradientColours()
        {
            gradientColours = new Color[gradientColourCount];
            gradientColours[0] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1545), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1550), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[1] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1545), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1560), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[2] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1545), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[3] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1545), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1565), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[4] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1570), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1575), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[5] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1580), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1575), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[6] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1585), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1575), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[7] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1590), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1575), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            gradientColours[8] = Color.FromRgb(byte.Parse(ErrorMessages.GetString(1555), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1595), NumberStyles.HexNumber, CultureInfo.InvariantCulture), byte.Parse(ErrorMessages.GetString(1575), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
