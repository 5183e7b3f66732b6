/*
 * Keeps 3D points that are serialized as repeated "XYZ" elements, and reports the range of Z.
 * AddPoint merges on X and Y alone, so a point with the same X and Y replaces the stored Z and
 * flags rather than adding a second entry.
 */
using NormeRex.Desktop.PlateControl.Points;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace NormeRex.Desktop.PlateControl.PlateControlData.Element
{
    public class XYZDataElement : BaseDataElement
    {
        #region Private fields
        private List<Point3D> points = new List<Point3D>();
        #endregion
        public XYZDataElement()
        {

        }
        [XmlElement("XYZ")]
        public List<Point3D> Points
        {
            get { return points; }
        }

        /// <summary>
        /// Z is ignored here, so points (1,2,5) and (1,2,9) count as the same point.
        /// </summary>
        private int checkPointIndex(Point3D outerPoint)
        {
            for (int i = 0; i < points.Count; i++)
                if (outerPoint.X == points[i].X && outerPoint.Y == points[i].Y)
                    return i;

            return -1;
        }

        public void AddPoint(Point3D point)
        {
            var index = checkPointIndex(point);

            if (index != -1)
            {
                // The stored point takes the new Z and flags but keeps its own Num.
                points[index].Z = point.Z;
                points[index].IsCrossed = point.IsCrossed;
                points[index].IsFlagged = point.IsFlagged;
                points[index].IsHighlighted = point.IsHighlighted;
                points[index].IsSelected = point.IsSelected;
            }
            else
                points.Add(point);
        }

        public double MaxZ
        {
            get
            {
                // An empty list yields int.MinValue, -2147483648.
                double maxz = int.MinValue;
                foreach (var point in points)
                    if (point.Z > maxz) maxz = point.Z;
                return maxz;
            }
        }

        public double MinZ
        {
            get
            {
                // An empty list yields int.MaxValue, 2147483647.
                double minz = int.MaxValue;
                foreach (var point in points)
                    if (point.Z < minz) minz = point.Z;
                return minz;
            }
        }

        public int PointsCount { get { return points.Count; } }

        /// <summary>
        /// Matches on Num, not on coordinates.
        /// </summary>
        public bool ContainsPoint(int num)
        {
            foreach (var point in points)
            {
                if (point.Num == num) return true;
            }
            return false;
        }
    }
}
