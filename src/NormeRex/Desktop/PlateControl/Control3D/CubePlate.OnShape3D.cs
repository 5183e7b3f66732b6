/*
 * Builds a box-shaped WPF 3D model from dependency properties that give a corner point, sizes
 * along X, Y and Z, a colour and an opacity. Every property shares one change callback,
 * EverythingChanged, which first rebuilds the diffuse material and then regenerates the geometry,
 * so new triangles pick up the current material. GeneratePositions computes the eight corners and
 * splits each of the six faces into two triangles. CreateTriangleModel wraps each triangle in its
 * own mesh, and CalculateNormal gives it a flat normal. A negative Height is allowed and handled
 * by reversing the winding of every triangle so that the faces still point outward.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    /// <summary>
    /// Строит трехмерный прямоугольный плоский объект.
    /// </summary>
    public class CubePlate : Shape3D
    {
        #region DescriptionParameters

        /// <summary>
        /// Длина объекта в напправлении оси Z.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof (double), typeof (CubePlate), new PropertyMetadata(0.0, EverythingChanged), ValidateSize);

        /// <summary>
        /// Ширина объекта в напправлении оси X.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(CubePlate), new PropertyMetadata(0.0, EverythingChanged), ValidateSize);

        /// <summary>
        /// Высота объекта в напправлении оси Y.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(CubePlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// X-координата первой точки объекта.
        /// </summary>
        public static readonly DependencyProperty FirstPointXProperty =
            DependencyProperty.Register("FirstPointX", typeof(double), typeof(CubePlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Y-координата первой точки объекта.
        /// </summary>
        public static readonly DependencyProperty FirstPointYProperty =
            DependencyProperty.Register("FirstPointY", typeof(double), typeof(CubePlate), new PropertyMetadata(0.0, EverythingChanged));

        /// <summary>
        /// Z-координата первой точки объекта.
        /// </summary>
        public static readonly DependencyProperty FirstPointZProperty =
            DependencyProperty.Register("FirstPointZ", typeof(double), typeof(CubePlate), new PropertyMetadata(0.0, EverythingChanged));
        
        /// <summary>
        /// Цвет поверхности объекта.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("SurfaceColor", typeof (String), typeof (CubePlate), new PropertyMetadata("Black", EverythingChanged), ValidateColor);

        /// <summary>
        /// Прозначность поверхности объекта.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register("Opacity", typeof (double), typeof (CubePlate), new PropertyMetadata(0.99999, EverythingChanged), ValidateOpacity);

        #region Свойства

        /// <summary>
        /// Длина объекта в напправлении оси Z.
        /// </summary>
        public double Length
        {
            // ValidateSize rejects a negative Length with an exception, so GeneratePositions never
            // sees a negative Z extent; zero is accepted and flattens the box into a plane of
            // constant Z.
            get { return (double) GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        /// <summary>
        /// Ширина объекта в напправлении оси X.
        /// </summary>
        public double Width
        {
            // Negative widths are rejected the same way; a width of zero collapses the box onto a
            // plane of constant X.
            get { return (double) GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Высота объекта в напправлении оси Y.
        /// </summary>
        public double Height
        {
            // Height has no validate callback, so it may be negative; the box then extends below
            // FirstPointY and GeneratePositions reverses the triangle winding to keep normals
            // outward.
            get { return (double) GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// X-координата первой точки объекта.
        /// </summary>
        public double FirstPointX
        {
            // The first point is the corner with the smallest X and Z; Width and Length extend
            // from it in positive X and Z, and Height extends along Y in either direction.
            get { return (double)GetValue(FirstPointXProperty); }
            set { SetValue(FirstPointXProperty, value); }
        }

        /// <summary>
        /// Y-координата первой точки объекта.
        /// </summary>
        public double FirstPointY
        {
            get { return (double)GetValue(FirstPointYProperty); }
            set { SetValue(FirstPointYProperty, value); }
        }

        /// <summary>
        /// Z-координата первой точки объекта.
        /// </summary>
        public double FirstPointZ
        {
            get { return (double)GetValue(FirstPointZProperty); }
            set { SetValue(FirstPointZProperty, value); }
        }

        /// <summary>
        /// Цвет поверхности объекта.
        /// </summary>
        public Color SurfaceColor
        {
            // The colour is stored as a string and only parsed here through ColorConverter, so a
            // non-empty string that names no colour passes ValidateColor and fails only when this
            // getter runs, for example inside GenerateMaterial.
            get { return (Color)ColorConverter.ConvertFromString((String)GetValue(ColorProperty)); }
            // Color.ToString yields the hex form, such as #FF0000FF, which ColorConverter parses
            // back to the same colour.
            set { SetValue(ColorProperty, value.ToString()); }
        }
        #endregion

        /// <summary>
        /// Прозначность поверхности объекта.
        /// </summary>
        public double Opacity
        {
            // The default of 0.99999 lies inside the open range that ValidateOpacity allows;
            // exactly 0 or 1 is rejected, so a fully opaque or fully transparent brush cannot be
            // set through this property.
            get { return (double) GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Проверяет, является ли входящая в функцию переменная value
        /// допустимым (неотрицательным) размером.
        /// </summary>
        /// <param name="value">Проверяемое значение.</param>
        /// <returns></returns>
        private static bool ValidateSize(object value)
        {
            // The cast holds because the properties using this check are registered as double; 0
            // passes, -0.1 fails.
            double size = (double)value;
            return size >= 0;
        }

        /// <summary>
        /// Проверяет, является ли входящая в функцию переменная value
        /// непустой строкой цвета.
        /// </summary>
        /// <param name="value">Проверяемое значение.</param>
        /// <returns></returns>
        private static bool ValidateColor(object value)
        {
            // Only null and empty strings fail; whitespace or an unknown colour name passes here.
            string size = (string)value;
            return !string.IsNullOrEmpty(size);
        }

        /// <summary>
        /// Проверяет, является ли входящая в функцию переменная value
        /// допустимой прозрачностью (строго между 0 и 1).
        /// </summary>
        /// <param name="value">Проверяемое значение.</param>
        /// <returns></returns>
        private static bool ValidateOpacity(object value)
        {
            // Both ends are excluded: 0.5 passes, while 0 and 1 fail.
            var size = (double)value;
            return size > 0 && size < 1;
        }
        #endregion

        #region Changed

        /// <summary>
        /// При изменении параметров объекта запускает перерасчет.
        /// </summary>
        /// <param name="obj">Является экземпляром класса CubePlate.</param>
        /// <param name="args">Параметр изменения.</param>
        protected static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The cast holds for CubePlate and derived types such as Header, since the properties
            // are registered with CubePlate as owner; the callback runs only when a value actually
            // changes, so nothing is generated from the defaults until some property is set to a
            // different value.
            var currentObject = (CubePlate)obj;
            // Material must come first, because CreateTriangleModel copies Material and
            // BackMaterial into each triangle while GeneratePositions runs.
            currentObject.GenerateMaterial();
            currentObject.GeneratePositions();
        }

        #endregion

        #region LocalMethods

        /// <summary>
        /// Создает объект на основе заданных параметров.
        /// </summary>
        protected virtual void GeneratePositions()
        {
            // Each call discards the previous model and builds a fresh group of twelve
            // single-triangle models, so nothing of the old shape survives a property change.
            Content = null;
            var model3DGroup = new Model3DGroup();
            var point3DCollection = new Point3DCollection();
            var int32Collection = new Int32Collection();
            var vector3DCollection = new Vector3DCollection();


            // Corners 1 to 4 lie in the plane Y = FirstPointY: 1 is the first point, 2 is shifted
            // by Width in X, 3 by Width and Length, and 4 by Length in Z.
            var currentPoint1 = new Point3D(FirstPointX, FirstPointY, FirstPointZ);
            var currentPoint2 = new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ);
            var currentPoint3 = new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ + Length);
            var currentPoint4 = new Point3D(FirstPointX, FirstPointY, FirstPointZ + Length);

            // Corners 5 to 8 repeat 1 to 4 shifted by Height along Y, so 5 sits above 1 and 8
            // above 4.
            var currentPoint5 = new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ);
            var currentPoint6 = new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ);
            var currentPoint7 = new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ + Length);
            var currentPoint8 = new Point3D(FirstPointX , FirstPointY + Height, FirstPointZ + Length);
            
            // Point order sets the normal that CalculateNormal returns. With Width 2 and Height 3,
            // triangle (4,3,7) gives u = (2,0,0) and v = (0,3,0), whose cross product (0,0,6)
            // points out of the far Z face. With Height -3 the same order gives (0,0,-6), pointing
            // inward, so the other branch uses (4,7,3), giving (0,0,6) again.
            if (Height >= 0)
            {
                // Face at Z = FirstPointZ + Length.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint4, currentPoint3, currentPoint7));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint4, currentPoint7, currentPoint8));

                // Face at X = FirstPointX + Width.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint2, currentPoint6));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint6, currentPoint7));


                // Face at Z = FirstPointZ.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint2, currentPoint1, currentPoint5));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint2, currentPoint5, currentPoint6));


                // Face at X = FirstPointX.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint1, currentPoint4, currentPoint8));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint1, currentPoint8, currentPoint5));

                // Face at Y = FirstPointY + Height.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint8, currentPoint7, currentPoint6));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint8, currentPoint6, currentPoint5));


                // Face at Y = FirstPointY.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint4, currentPoint1));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint1, currentPoint2));
            }
            else
            {

                // Same six faces in the same order, each triangle with its second and third points
                // swapped, which flips its normal back outward when Height is negative.
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint4, currentPoint7, currentPoint3));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint4, currentPoint8, currentPoint7));

                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint6, currentPoint2));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint7, currentPoint6));


                model3DGroup.Children.Add(CreateTriangleModel(currentPoint2, currentPoint5, currentPoint1));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint2, currentPoint6, currentPoint5));


                model3DGroup.Children.Add(CreateTriangleModel(currentPoint1, currentPoint8, currentPoint4));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint1, currentPoint5, currentPoint8));

                model3DGroup.Children.Add(CreateTriangleModel(currentPoint8, currentPoint6, currentPoint7));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint8, currentPoint5, currentPoint6));


                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint1, currentPoint4));
                model3DGroup.Children.Add(CreateTriangleModel(currentPoint3, currentPoint2, currentPoint1));
            }

            var meshGeometry3D = new MeshGeometry3D
                                     {
                                         Positions = point3DCollection,
                                         TriangleIndices = int32Collection,
                                         Normals = vector3DCollection
                                     };

            var geometryModel3D = new GeometryModel3D {Geometry = meshGeometry3D, Material = Material, BackMaterial = Material};

            // The new group replaces the content cleared at the start of the method.
            Content = model3DGroup;
        }

        /// <summary>
        /// Wraps one triangle in its own mesh and model, so every triangle carries its own three
        /// vertices and normals, and adjacent faces share no vertex, which keeps shading flat
        /// across the box edges.
        /// </summary>
        protected virtual Model3DGroup CreateTriangleModel(Point3D point0, Point3D point1, Point3D point2)
        {
            var meshGeometry3D = new MeshGeometry3D
            {
                Positions = { point0, point1, point2},
                TriangleIndices = { 0, 1, 2 }
            };
            // All three vertices get the same face normal, giving uniform lighting over the
            // triangle; the vector is not normalised, and its length is twice the triangle's area.
            var normal = CalculateNormal(point0, point1, point2);
            meshGeometry3D.Normals.Add(normal);
            meshGeometry3D.Normals.Add(normal);
            meshGeometry3D.Normals.Add(normal);

            // Fixed texture coordinates map vertices 0, 1 and 2 to (1,0), (0,0) and (1,1) whatever
            // the triangle's size; with the solid brush from GenerateMaterial they do not change
            // the colour.
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));

            // Material and BackMaterial are read at this moment, which is why EverythingChanged
            // calls GenerateMaterial first; both hold the same DiffuseMaterial, so both sides of
            // the triangle are painted.
            var geometryModel3D = new GeometryModel3D(meshGeometry3D, Material) {BackMaterial = BackMaterial};

            return new Model3DGroup { Children = { geometryModel3D } };

        }

        /// <summary>
        /// Appends three indices in the given order; that order sets the winding, and so the
        /// facing, of the triangle they describe.
        /// </summary>
        protected virtual void CreateTriangleModel(int num1, int num2, int num3, Int32Collection trianges)
        {
            trianges.Add(num1);
            trianges.Add(num2);
            trianges.Add(num3);
        }

        /// <summary>
        /// Рассчитывет нормаль поверхности.
        /// </summary>
        /// <param name="point0">Первая точка поверхности.</param>
        /// <param name="point1">Вторая точка поверхности.</param>
        /// <param name="point2">Третья точка поверхности.</param>
        /// <returns></returns>
        protected virtual Vector3D CalculateNormal(Point3D point0, Point3D point1, Point3D point2)
        {
            // The normal is the cross product of edge 0→1 and edge 1→2, so it follows the
            // right-hand rule over the point order: for (0,0,0), (1,0,0), (1,1,0) it is (0,0,1).
            var u = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            var v = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);

            return Vector3D.CrossProduct(u, v);
        }

        /// <summary>
        /// Computes the same cross product as the overload above and appends it to vectors instead
        /// of returning it.
        /// </summary>
        protected void CalculateNormal(Point3D point0, Point3D point1, Point3D point2, Vector3DCollection vectors)
        {
            var u = new Vector3D(point1.X - point0.X, point1.Y - point0.Y, point1.Z - point0.Z);
            var v = new Vector3D(point2.X - point1.X, point2.Y - point1.Y, point2.Z - point1.Z);
            var normal = Vector3D.CrossProduct(u, v);
            vectors.Add(normal);
        }


        #endregion

        #region Рисование материала.
        /// <summary>
        /// Создает материал.
        /// </summary>
        protected virtual void GenerateMaterial()
        {
            // Builds one solid diffuse material from SurfaceColor and Opacity; the brush's Opacity
            // scales the colour's own alpha.
            var material = new DiffuseMaterial();
            var solidBrush = new SolidColorBrush {Opacity = Opacity, Color = SurfaceColor};
            material.Brush = solidBrush;
            // The same instance is assigned to both sides, so the inside of the box looks like the
            // outside; the new material reaches the triangles only when GeneratePositions rebuilds
            // them.
            Material = material;
            BackMaterial = material;
        }
        #endregion
    }
}
