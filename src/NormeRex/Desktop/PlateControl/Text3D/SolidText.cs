namespace NormeRex.Desktop.PlateControl.Text3D
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// A text label in 3D: the text is painted on a flat box of the given Depth, standing in the
    /// XY plane with its lower left corner at Origin (moved by Offset) and FontSize high. Any
    /// change rebuilds the model.
    /// </summary>
    public class SolidText : ModelVisual3D
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(SolidText), new PropertyMetadata("", Changed));

        public static readonly DependencyProperty OriginProperty =
            DependencyProperty.Register(nameof(Origin), typeof(Point), typeof(SolidText), new PropertyMetadata(new Point(0, 0), Changed));

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(nameof(FontSize), typeof(double), typeof(SolidText), new PropertyMetadata(1.0, Changed));

        public static readonly DependencyProperty DepthProperty =
            DependencyProperty.Register(nameof(Depth), typeof(double), typeof(SolidText), new PropertyMetadata(0.0, Changed));

        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(nameof(Offset), typeof(Point3D), typeof(SolidText), new PropertyMetadata(new Point3D(0, 0, 0), Changed));

        public static readonly DependencyProperty IsNegativeProperty =
            DependencyProperty.Register(nameof(IsNegative), typeof(bool), typeof(SolidText), new PropertyMetadata(false, Changed));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(SolidText), new PropertyMetadata(Brushes.Black, Changed));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Point Origin
        {
            get => (Point)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double Depth
        {
            get => (double)GetValue(DepthProperty);
            set => SetValue(DepthProperty, value);
        }

        public Point3D Offset
        {
            get => (Point3D)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        /// <summary>
        /// The text is drawn facing the negative Z direction (read from behind).
        /// </summary>
        public bool IsNegative
        {
            get => (bool)GetValue(IsNegativeProperty);
            set => SetValue(IsNegativeProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        private static void Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((SolidText)obj).Build();
        }

        private void Build()
        {
            if (string.IsNullOrEmpty(Text) || FontSize <= 0)
            {
                Content = null;
                return;
            }

            var formatted = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Arial"), 10, Foreground);
            var width = FontSize * formatted.Width / formatted.Height;

            var x = Origin.X + Offset.X;
            var y = Origin.Y + Offset.Y;
            var z = Offset.Z;
            var front = IsNegative ? z - Depth : z + Depth;

            var mesh = new MeshGeometry3D();
            mesh.Positions.Add(new Point3D(x, y, front));
            mesh.Positions.Add(new Point3D(x + width, y, front));
            mesh.Positions.Add(new Point3D(x + width, y + FontSize, front));
            mesh.Positions.Add(new Point3D(x, y + FontSize, front));
            mesh.TextureCoordinates.Add(new Point(IsNegative ? 1 : 0, 1));
            mesh.TextureCoordinates.Add(new Point(IsNegative ? 0 : 1, 1));
            mesh.TextureCoordinates.Add(new Point(IsNegative ? 0 : 1, 0));
            mesh.TextureCoordinates.Add(new Point(IsNegative ? 1 : 0, 0));
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(3);

            var textBlock = new System.Windows.Controls.TextBlock { Text = Text, Foreground = Foreground };
            var material = new DiffuseMaterial(new VisualBrush(textBlock));
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }
    }
}
