/*
 * Holds one immutable x/y point with an optional label and id, all fixed at construction; Tooltip
 * returns the same text as Label.
 */
using System;
using System.Web;
using AssayRun;

namespace AssayPlugIns.Analysis
{
    public class FitPoint
    {
        public double X
        {
            get { return _x; }
        }

        public double Y
        {
            get { return _y; }
        }

        public String Label
        {
            get { return _label; }
        }

        /// <summary>
        /// The point's label, shown as its tooltip on the chart.
        /// </summary>
        public String Tooltip
        {
            get { return _label; }
        }

        public String Id
        {
            get { return _id; }
        }

        private readonly double _x;
        private readonly double _y;
        private readonly String _label;
        private readonly String _id;

        public FitPoint(double x, double y, String label, String id= "")
        {
            _x = x;
            _y = y;
            _label = label;
            _id = id;
        }

        /// <summary>
        /// Label and id are both null here, unlike the four-argument form, where an omitted id is
        /// an empty string.
        /// </summary>
        public FitPoint(double x, double y)
            : this(x, y, null, null)
        {

        }
    }
}
