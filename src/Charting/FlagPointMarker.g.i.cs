#pragma warning disable 1591

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Drawing.Common;

namespace Charting {
    internal class FlagPointMarker : BasePointMarker {
        private Marker type;

        private FlagSizeEnum flagType;

        private const double SpriteMargin = 2.0;

        private List<DataPoint> points;

        private double error;

        public Marker Type {
            get {
                return this.type;
            }
            set {
                this.type = value;
            }
        }

        public FlagSizeEnum FlagType {
            get {
                return this.flagType;
            }
            set {
                this.flagType = value;
            }
        }

        public List<DataPoint> Points {
            get {
                return this.points;
            }
            set {
                this.points = value;
            }
        }

        public double Error {
            get {
                return this.error;
            }
            set {
                this.error = value;
            }
        }


        public override void Draw(IRenderContext2D context, IEnumerable<Point> centers) {
            Point[] array = centers as Point[] ?? centers.ToArray();
            FrameworkElement frameworkElement = MarkerShapeFactory.CreateMarkerShape(this.Type, base.Height, new SolidColorBrush(base.Fill));
            if (frameworkElement != null) {
                ISprite2D sprite = context.CreateSprite(frameworkElement);
                double spriteSize = base.Width - SpriteMargin;
                IEnumerable<Rect> sprites = from p in array
                                            select new Rect(new Point(p.X - spriteSize / 2.0, p.Y - spriteSize / 2.0), new Size(this.Width, this.Height));
                context.DrawSprites(sprite, sprites.ToList());
            }
        }
    }
}
