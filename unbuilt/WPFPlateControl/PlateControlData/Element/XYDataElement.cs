/*
 * Holds a list of 2D points for one plate element, serialized as repeated "XY" child elements.
 * AddPoint keeps points unique by X and Y, merging flags into an existing match rather than adding
 * a duplicate. The range properties scan every point on each call. SortPoints orders the points by
 * number after checking that no two points compare equal by number.
 */
namespace WPFPlateControl.PlateControlData.Element
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using WPFPlateControl.Points;


        public class XYDataElement : BaseDataElement
    {

        private List<Point2D> points = new List<Point2D>();


        public XYDataElement()
        {
        }


         /// <summary>
         /// Getter only: when reading, XmlSerializer fills the existing list through it.
         /// </summary>
         [XmlElement("XY")]
        public List<Point2D> Points { get => points; }


        /// <summary>
        /// Linear search by exact X and Y equality; returns the first matching index, or -1. Num
        /// and flags play no part.
        /// </summary>
        int FindPoint(Point2D aPoint)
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
        /// When a point with the same X and Y exists, its crossed, flagged, highlighted and
        /// selected flags are copied onto the stored point and the argument is discarded. For
        /// example, adding (1,2) twice leaves PointsCount at 1.
        /// </summary>
        public void AddPoint(Point2D point)
        {
            int pointExists = this.FindPoint(point);
            if (pointExists != -1)
            {
                points[pointExists].IsCrossed = point.IsCrossed;
                points[pointExists].IsFlagged = point.IsFlagged;
                points[pointExists].IsHighlighted = point.IsHighlighted;
                points[pointExists].IsSelected = point.IsSelected;
                return;
            }
            points.Add(point);
        }

        /// <summary>
        /// With no points, MaxX and MaxY return int.MinValue and MinX and MinY return int.MaxValue,
        /// since the seeds are never replaced.
        /// </summary>
        public double MaxX
        {
            get
            {
                double aMaxX = int.MinValue;
                foreach (Point2D aPoint in points)
                {
                    if (aPoint.X > aMaxX)
                        aMaxX = aPoint.X;
                }

                return aMaxX;
            }
        }

        public double MinX
        {
            get
            {
                double aMinX = int.MaxValue;
                foreach (Point2D aPoint in points)
                {
                    if (aPoint.X < aMinX)
                        aMinX = aPoint.X;
                }

                return aMinX;
            }
        }

        public double MaxY
        {
            get
            {
                double aMaxY = int.MinValue;
                foreach (Point2D aPoint in points)
                {
                    if (aPoint.Y > aMaxY)
                        aMaxY = aPoint.Y;
                }

                return aMaxY;
            }
        }

        public double MinY
        {
            get
            {
                double aMinY = int.MaxValue;
                foreach (Point2D aPoint in points)
                {
                    if (aPoint.Y < aMinY)
                        aMinY = aPoint.Y;
                }

                return aMinY;
            }
        }

        public int PointsCount { get { return points.Count; } }

        /// <summary>
        /// Matches on Num, not on coordinates.
        /// </summary>
        public bool ContainsPoint(int num)
        {
            foreach (Point2D aPoint in points)
            {
                if (aPoint.Num == num)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks every pair first and throws InvalidOperationException when two points compare
        /// equal by number, leaving the list unsorted; only then does it sort in place.
        /// </summary>
        public void SortPoints() 
        {
            for (int aFirstPointInd = 0; aFirstPointInd < points.Count; aFirstPointInd++)
            {
                for (int aSecondPointInd = aFirstPointInd + 1; aSecondPointInd < points.Count; aSecondPointInd++)
                {
                    if (Point2D.ComparePointsByNum(points[aFirstPointInd], points[aSecondPointInd]) == 0)
                        throw new System.InvalidOperationException();
                }
            }

            points.Sort(Point2D.ComparePointsByNum);
        }
        
    }

}
