/*
 * Keeps a list of 2D points that is serialized to XML as repeated "XY" elements, and reports the
 * range of X and Y. AddPoint calls checkPointIndex to look for a stored point with the same X and
 * Y. If one is found, the new point's four flags are copied onto it; otherwise the new point is
 * appended. SortPoints first checks that no two points compare equal, then orders the list.
 */
using NormeRex.Desktop.PlateControl.Points;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace NormeRex.Desktop.PlateControl.PlateControlData.Element
{
    public class XYDataElement : BaseDataElement
    {
        #region Private fields
        private List<Point2D> points = new List<Point2D>();
        #endregion
        public XYDataElement()
        {

        }
        /// <summary>
        /// With no wrapper element, each point becomes its own XY element; having only a getter is
        /// enough because XmlSerializer adds the items to the returned list.
        /// </summary>
        [XmlElement("XY")]
        public List<Point2D> Points
        {
            get { return points; }
        }

        /// <summary>
        /// Matches on exact double equality of X and Y only; Num and the flags are not compared.
        /// </summary>
        private int checkPointIndex(Point2D outerPoint)
        {
            for (int i = 0; i < points.Count; i++)
                if (outerPoint.X == points[i].X && outerPoint.Y == points[i].Y)
                    return i;

            return -1;
        }

        public void AddPoint(Point2D point)
        {
            var index = checkPointIndex(point);

            if (index != -1)
            {
                // The stored instance and its Num are kept; the incoming point object is dropped
                // after its flags are copied.
                points[index].IsCrossed = point.IsCrossed;
                points[index].IsFlagged = point.IsFlagged;
                points[index].IsHighlighted = point.IsHighlighted;
                points[index].IsSelected = point.IsSelected;
            }
            else
                points.Add(point);
        }

        public double MaxX
        {
            get
            {
                // Starting from int.MinValue means an empty list yields -2147483648.
                double maxx = int.MinValue;
                foreach (var point in points)
                    if (point.X > maxx) maxx = point.X;
                return maxx;
            }
        }

        public double MinX
        {
            get
            {
                // Starting from int.MaxValue means an empty list yields 2147483647.
                double minx = int.MaxValue;
                foreach (var point in points)
                    if (point.X < minx) minx = point.X;
                return minx;
            }
        }

        public double MaxY
        {
            get
            {
                double maxy = int.MinValue;
                foreach (var point in points)
                    if (point.Y > maxy) maxy = point.Y;
                return maxy;
            }
        }

        public double MinY
        {
            get
            {
                double miny = int.MaxValue;
                foreach (var point in points)
                    if (point.Y < miny) miny = point.Y;
                return miny;
            }
        }

        public int PointsCount { get { return points.Count; } }

        /// <summary>
        /// Looks points up by Num, not by coordinates as AddPoint does.
        /// </summary>
        public bool ContainsPoint(int num)
        {
            foreach (var point in points)
                if (point.Num == num) return true;
            return false;
        }

        public void SortPoints()
        {
            // Compares every pair, so n points take n(n-1)/2 comparisons; it throws before
            // sorting, which leaves the list unchanged when a pair compares equal.
            for (int i = 0; i < points.Count; i++)
                for (int j = (i + 1); j < points.Count; j++)
                    if (Point2D.ComparePointsByNum(points[i], points[j]) == 0)
                        throw new InvalidOperationException();

            points.Sort(Point2D.ComparePointsByNum);
        }
    }
}
