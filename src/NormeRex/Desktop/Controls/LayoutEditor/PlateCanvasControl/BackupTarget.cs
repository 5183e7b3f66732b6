using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl
{
    /// <summary>
    /// The arrow the plate canvas draws over a fill drag, from the centre of the start well (X1, Y1) to the centre of
    /// the well under the mouse (X2, Y2); <see cref="ArrowEnds"/> says which ends carry a head of
    /// <see cref="HeadWidth"/>.
    /// </summary>
    internal class BackupTarget : Shape
    {
        public static readonly DependencyProperty X1Property = DependencyProperty.Register("X1", typeof(double), typeof(BackupTarget),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty Y1Property = DependencyProperty.Register("Y1", typeof(double), typeof(BackupTarget),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty X2Property = DependencyProperty.Register("X2", typeof(double), typeof(BackupTarget),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty Y2Property = DependencyProperty.Register("Y2", typeof(double), typeof(BackupTarget),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty HeadWidthProperty = DependencyProperty.Register("HeadWidth", typeof(double), typeof(BackupTarget),
            new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ArrowEndsProperty = DependencyProperty.Register("ArrowEnds", typeof(ArrowEnds), typeof(BackupTarget),
            new FrameworkPropertyMetadata(ArrowEnds.End, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double X1 { get { return (double)GetValue(X1Property); } set { SetValue(X1Property, value); } }

        public double Y1 { get { return (double)GetValue(Y1Property); } set { SetValue(Y1Property, value); } }

        public double X2 { get { return (double)GetValue(X2Property); } set { SetValue(X2Property, value); } }

        public double Y2 { get { return (double)GetValue(Y2Property); } set { SetValue(Y2Property, value); } }

        public double HeadWidth { get { return (double)GetValue(HeadWidthProperty); } set { SetValue(HeadWidthProperty, value); } }

        public ArrowEnds ArrowEnds { get { return (ArrowEnds)GetValue(ArrowEndsProperty); } set { SetValue(ArrowEndsProperty, value); } }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var start = new Point(X1, Y1);
                var end = new Point(X2, Y2);
                var geometry = new PathGeometry();
                geometry.Figures.Add(new PathFigure(start, new[] { new LineSegment(end, true) }, false));

                if ((ArrowEnds & ArrowEnds.Start) == ArrowEnds.Start)
                {
                    geometry.Figures.Add(Head(end, start));
                }

                if ((ArrowEnds & ArrowEnds.End) == ArrowEnds.End)
                {
                    geometry.Figures.Add(Head(start, end));
                }

                return geometry;
            }
        }

        /// <summary>
        /// A closed triangle with its tip on <paramref name="tip"/>, as long as it is wide, pointing away from
        /// <paramref name="from"/>; none when the two points are one.
        /// </summary>
        private PathFigure Head(Point from, Point tip)
        {
            Vector direction = tip - from;
            if (direction.Length < double.Epsilon)
            {
                return new PathFigure();
            }

            direction.Normalize();
            var normal = new Vector(-direction.Y, direction.X);
            var baseCentre = tip - direction * HeadWidth;
            var left = baseCentre + normal * (HeadWidth / 2);
            var right = baseCentre - normal * (HeadWidth / 2);
            return new PathFigure(tip, new PathSegment[] { new LineSegment(left, true), new LineSegment(right, true) }, true) { IsFilled = true };
        }
    }
}
