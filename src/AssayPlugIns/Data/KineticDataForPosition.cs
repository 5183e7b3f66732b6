/*
 * Holds one plate position's readings as an ordered list of X/Y points, plus the largest X and Y
 * found when it is built. Points come either from Y values alone, numbered as cycles from 1, or
 * from paired X and Y sequences, and can be emitted as Point elements.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace AssayPlugIns.Data
{
    public class KineticDataForPosition : List<KineticDataForPosition.KineticDataForCycle>
    {
        private readonly int _position;
        private readonly double _maxY;
        private readonly double _maxX;

        /// <summary>
        /// This leaves the list empty and both maxima at 0; later Add calls do not update the
        /// maxima.
        /// </summary>
        public KineticDataForPosition(int position)
        {
            _position = position;
        }

        public KineticDataForPosition(int position, IEnumerable<double> yValuesByCycle) : this(position)
        {
            int cycleNum = 1;
            foreach (double yVal in yValuesByCycle)
            {
                Add(new KineticDataForCycle(cycleNum++, yVal));
            }

            // MaxX is the count, which equals the last cycle number: {0.2, 0.5, 0.4} gives X
            // values 1 to 3, MaxX 3 and MaxY 0.5. An empty sequence makes Max throw.
            _maxY = yValuesByCycle.Max();
            _maxX = yValuesByCycle.Count();
        }

        public KineticDataForPosition(int position, IEnumerable<double> xValues, IEnumerable<double> yValues) : this(position)
        {
            double[] xValueArray = xValues.ToArray();
            double[] yValueArray = yValues.ToArray();

            // X and Y are paired by index, so unequal lengths are rejected before any point is
            // added.
            if (xValueArray.Length != yValueArray.Length)
            {
                throw new ArgumentException("Different number of x values and y values");
            }

            for (int i = 0; i < xValueArray.Length; ++i)
            {
                Add(new KineticDataForCycle(xValueArray[i], yValueArray[i]));
            }

            _maxY = yValueArray.Max();
            _maxX = xValueArray.Max();
        }

        /// <summary>
        /// Reads the point list's X and Y lists through the paired constructor, which checks their
        /// lengths.
        /// </summary>
        public KineticDataForPosition(int position, XYPointList pointList) : this(position, pointList.X, pointList.Y)
        {
        }

        public int Position
        {
            get
            {
                return _position;
            }
        }

        public int NumCycles
        {
            get
            {
                return this.Count;
            }
        }

        public double MaxX
        {
            get { return _maxX; }
        }

        public double MaxY
        {
            get { return _maxY; }
        }

        /// <summary>
        /// Lazily yields one Point element per entry, in list order.
        /// </summary>
        public IEnumerable<XElement> ToXElementPoints()
        {
            foreach (KineticDataForCycle point in this)
            {
                yield return new XElement("Point", new XAttribute("X", point.X), new XAttribute("Y", point.Y));
            }
        }

        public class KineticDataForCycle
        {
            private readonly double _x;
            private readonly double _y;

            public KineticDataForCycle(double x, double y)
            {
                _x = x;
                _y = y;
            }


            /// <summary>
            /// Lets cycle numbers be passed as integers; they are stored as doubles.
            /// </summary>
            public KineticDataForCycle(int x, double y) : this((double) x, y)
            {
            }

            public double X
            {
                get
                {
                    return _x;
                }
            }

            public double Y
            {
                get
                {
                    return _y;
                }
            }
        }
    }
}
