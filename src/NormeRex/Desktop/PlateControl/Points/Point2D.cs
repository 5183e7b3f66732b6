/*
 * Holds numbered plate points with X and Y coordinates, plus Z in the derived Point3D, and four
 * display flags, all mapped to XML attributes for XmlSerializer. Setting X, Y or Num through its
 * property also sets a matching internal change flag, which nothing here clears. Equality and
 * hashing use only the coordinates, while ordering by number goes through ComparePointsByNum.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace NormeRex.Desktop.PlateControl.Points
{
    #region Point 2D

    public class Point2D : IBasicPoint
    {
        #region Private Fields

        private uint num;
        private double x;
        private double y;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies through the property setters, so the copy has all three change flags set even if
        /// the source did not.
        /// </summary>
        public Point2D(Point2D point)
        {
            Num = point.Num;
            X = point.X;
            Y = point.Y;

            IsFlagged = point.IsFlagged;
            IsSelected = point.IsSelected;
            IsHighlighted = point.IsHighlighted;
            IsCrossed = point.IsCrossed;
        }

        public Point2D(double x, double y, uint num)
        {
            X = x;
            Y = y;
            Num = num;
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. Deserialized attributes then pass
        /// through the setters and raise their change flags.
        /// </summary>
        public Point2D()
        {
        }

        #endregion

        #region Public Properties

        [XmlAttribute("num")]
        public uint Num
        {
            get { return num; }
            set
            {
                num = value;
                NumWasChanged = true;
            }
        }

        [XmlIgnore]
        internal bool XWasChanged { get; set; }

        [XmlIgnore]
        internal bool YWasChanged { get; set; }

        [XmlIgnore]
        internal bool NumWasChanged { get; set; }

        [XmlAttribute("X")]
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                XWasChanged = true;
            }
        }

        [XmlAttribute("Y")]
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                YWasChanged = true;
            }
        }

        /// <summary>
        /// With DefaultValue(false), XmlSerializer omits this attribute while the value is false,
        /// so only set flags appear in the XML.
        /// </summary>
        [XmlAttribute("isFlagged")]
        [DefaultValue(false)]
        public bool IsFlagged { get; set; }

        [DefaultValue(false)]
        [XmlAttribute("isSelected")]
        public bool IsSelected { get; set; }

        [XmlAttribute("isHighlighted")]
        [DefaultValue(false)]
        public bool IsHighlighted { get; set; }

        [DefaultValue(false)]
        [XmlAttribute("isCrossed")]
        public bool IsCrossed { get; set; }


        #endregion

        #region Public Methods

        /// <summary>
        /// Uses exact == on doubles, so 0.1+0.2 and 0.3 differ. Num and the flags are ignored, so
        /// two points at the same position are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as Point2D;
            if (item != null && X == item.X && Y == item.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Built from the same fields as Equals, so equal points hash alike. Swapped coordinates
        /// such as (1,2) and (2,1) collide.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        /// <summary>
        /// Orders ascending by Num and fits Comparison&lt;Point2D&gt; for List.Sort. A null
        /// argument throws.
        /// </summary>
        public static int ComparePointsByNum(Point2D x, Point2D y)
        {
            return x.Num.CompareTo(y.Num);
        }

        #endregion
    }

    #endregion

    #region Point 3D

    public class Point3D : Point2D
    {
        #region Constructors

        /// <summary>
        /// The base parameterless constructor runs first. The setters then raise the change flags
        /// as in the Point2D copy.
        /// </summary>
        public Point3D(Point3D point)
        {
            Num = point.Num;
            X = point.X;
            Y = point.Y;
            Z = point.Z;

            IsFlagged = point.IsFlagged;
            IsSelected = point.IsSelected;
            IsHighlighted = point.IsHighlighted;
            IsCrossed = point.IsCrossed;
        }

        public Point3D(double x, double y, double z, uint num)
        {
            X = x;
            Y = y;
            Z = z;
            Num = num;
        }

        public Point3D()
        {
        }
        #endregion

        #region Public Properties

        [XmlAttribute("Z")]
        public double Z { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Needs the other object to be a Point3D, so from this side a plain Point2D is never
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as Point3D;
            if (item != null && X == item.X && Y == item.Y && Z == item.Z)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        #endregion
    }

    #endregion
}
