using System.Xml.Serialization;

namespace WPFPlateControl.Points
{
    /// <summary>
    /// Point object with x, y and z coordinates.
    /// </summary>
    public class Point3D : Point2D
    {
        /// <summary>
        /// Constructs a new point object based on another point object.
        /// </summary>
        /// <param name="point"></param>
        public Point3D(Point3D point)
        {
            // Assigning through the setters marks Num, X and Y as changed on the copy.
            Num = point.Num;
            X = point.X;
            Y = point.Y;
            Z = point.Z;
            IsFlagged = point.IsFlagged;
            IsSelected = point.IsSelected;
            IsHighlighted = point.IsHighlighted;
            IsCrossed = point.IsCrossed;
        }



        /// <summary>
        /// Constructs a new point object.
        /// </summary>
        /// <param name="x">The X coordinate of the point.</param>
        /// <param name="y">The Y coordinate of the point.</param>
        /// <param name="z">The Z coordinate of the point.</param>
        /// <param name="num">Unique number for the point.</param>
        public Point3D(double x, double y, double z, uint num)
        {
            X = x;
            Y = y;
            Z = z;
            Num = num;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Point3D()
        {
        }

        double z;
        /// <summary>
        /// The Z coordinate of the point.
        /// </summary>
        [XmlAttribute("Z")]
        public double Z
        {
            get { return z; }
            // Unlike X and Y, setting Z marks no change flag.
            set { z = value; }
        }

        /// <summary>
        /// Method to compare equality with another point.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Point3D p = obj as Point3D;
            if (p == null)
            {
                return false;
            }
            // Z joins X and Y in the comparison. Num and the state flags are still ignored.
            if ((X == p.X && Y == p.Y && Z == p.Z))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the hashcode for this point.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Built from the same fields as Equals, so equal points hash alike.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }
    }
}
