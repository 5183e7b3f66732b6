/*
 * Like the 2D element but with Z values. Points are serialized as "XYZ" children, kept unique by X
 * and Y only, and scanned for the Z range.
 */
namespace WPFPlateControl.PlateControlData.Element
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using WPFPlateControl.Points;


    public class XYZDataElement : BaseDataElement
    {
        private List<Point3D> points = new List<Point3D>();

        public XYZDataElement()
        {
        }

        /// <summary>
        /// Getter only; when reading, the serializer adds to this existing list.
        /// </summary>
        [XmlElement("XYZ")]
        public List<Point3D> Points { get => points; }

        /// <summary>
        /// Z is ignored, so two points that differ only in Z count as the same point.
        /// </summary>
        int FindPoint(Point3D aPoint)
        {
            for (int aPointInd = 0; aPointInd < points.Count; aPointInd++)
            {
                if (((aPoint.X == points[aPointInd].X) &&
                    (aPoint.Y == points[aPointInd].Y)))
                {
                    return aPointInd;
                }
            }
            return -1;
        }


        /// <summary>
        /// On a match the stored point takes the new Z and the four flags. For example, adding
        /// (1,2,5) then (1,2,7) leaves one point with Z 7.
        /// </summary>
        public void AddPoint(Point3D point)
        {
            int pointExists = this.FindPoint(point);
            if (pointExists != -1)
            {
                points[pointExists].Z = point.Z;
                points[pointExists].IsCrossed = point.IsCrossed;
                points[pointExists].IsFlagged = point.IsFlagged;
                points[pointExists].IsHighlighted = point.IsHighlighted;
                points[pointExists].IsSelected = point.IsSelected;
                return;
            }
            points.Add(point);
        }

        /// <summary>
        /// An empty list yields int.MinValue here and int.MaxValue from MinZ, because the seeds are
        /// never replaced.
        /// </summary>
        public double MaxZ
        {
            get
            {
                double aMaxZ = int.MinValue;
                foreach (Point3D aPoint in points)
                {
                    if (aPoint.Z > aMaxZ)
                        aMaxZ = aPoint.Z;
                }

                return aMaxZ;
            }
        }

        public double MinZ
        {
            get
            {
                double aMinZ = int.MaxValue;
                foreach (Point3D aPoint in points)
                {
                    if (aPoint.Z< aMinZ)
                        aMinZ = aPoint.Z;
                }

                return aMinZ;
            }
        }

        public int PointsCount { get { return points.Count; } }

        /// <summary>
        /// Matches on Num only, not on coordinates.
        /// </summary>
        public bool ContainsPoint(int num)
        {
            foreach (Point3D aPoint in points)
            {
                if (aPoint.Num == num)
                    return true;
            }

            return false;
        }

    }

}
