#pragma warning disable 1591

namespace Charting {
    internal static class MarkerShapeFactory {
        public static System.Windows.FrameworkElement CreateMarkerShape(NormeRex.Data.Xml.Marker marker, double height, System.Windows.Media.Brush colour) {
            System.Windows.FrameworkElement mark = null;
            switch (marker) {
                case NormeRex.Data.Xml.Marker.Circle:
                    mark = new System.Windows.Shapes.Ellipse {
                        Width = height,
                        Height = height,
                        Fill = colour,
                        IsHitTestVisible = false
                    };
                    break;
                case NormeRex.Data.Xml.Marker.Triangle:
                    mark = new System.Windows.Shapes.Polygon {
                        Fill = colour,
                        IsHitTestVisible = false,
                        Points = new System.Windows.Media.PointCollection(new System.Collections.Generic.List<System.Windows.Point> {
                        new System.Windows.Point(height / 2, 0),
                        new System.Windows.Point(0, height),
                        new System.Windows.Point(height, height),
                    }),
                        Stretch = System.Windows.Media.Stretch.Fill
                    };
                    break;
                case NormeRex.Data.Xml.Marker.Diamond:
                    mark = new System.Windows.Shapes.Polygon {
                        Fill = colour,
                        IsHitTestVisible = false,
                        Points = new System.Windows.Media.PointCollection(new System.Collections.Generic.List<System.Windows.Point> {
                        new System.Windows.Point(height / 2, 0),
                        new System.Windows.Point(0, height / 2),
                        new System.Windows.Point(height / 2, height),
                        new System.Windows.Point(height, height / 2),
                    }),
                        Stretch = System.Windows.Media.Stretch.Fill,
                        SnapsToDevicePixels = true
                    };
                    break;
                case NormeRex.Data.Xml.Marker.Square:
                    mark = new System.Windows.Shapes.Polygon {
                        Fill = colour,
                        IsHitTestVisible = false,
                        Points = new System.Windows.Media.PointCollection(new System.Collections.Generic.List<System.Windows.Point>
                    {
                        new System.Windows.Point(0, 0),
                        new System.Windows.Point(0, height),
                        new System.Windows.Point(height, height),
                        new System.Windows.Point(height, 0),
                    }),
                        Stretch = System.Windows.Media.Stretch.Fill,
                    };
                    break;
                default:
                    mark = null;
                    break;
            }


            if (mark != null)
            {
                mark.ToolTip = new System.Windows.Controls.ToolTip();
            }
            return mark;
        }
    }
}
