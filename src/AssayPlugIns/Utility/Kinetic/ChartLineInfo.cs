
/*
 * Pairs a ChartLine's two endpoints with a colour string and a name, both fixed at construction
 * and exposed read-only.
 */
namespace AssayPlugIns.Utility.Kinetic {
    public class ChartLineInfo : ChartLine {
        private readonly string _colour;
        private readonly string _name;

        /// <summary>
        /// Copies the endpoints of an existing line through the other constructor, so chartLine
        /// must not be null.
        /// </summary>
        public ChartLineInfo(ChartLine chartLine, string colour, string name) : this(chartLine.X1, chartLine.Y1, chartLine.X2, chartLine.Y2, colour, name) { }

        public ChartLineInfo(double x1, double y1, double x2, double y2, string colour, string name) : base(x1, y1, x2, y2) {
            _colour = colour;
            _name = name;

        }

        public string Colour {
            get { return _colour; }
        }

        public string Name {
            get { return _name; }
        }
    }
}
