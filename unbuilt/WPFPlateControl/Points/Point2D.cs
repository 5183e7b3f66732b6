using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace WPFPlateControl.Points
{
    /// <summary>
    /// Point object with x and y coordinates.
    /// </summary>
    public class Point2D : IBasicPoint
    {
        /// <summary>
        /// Constructs a new point object based on another point object.
        /// </summary>
        /// <param name="point"></param>
        public Point2D(Point2D point)
        {
            // The WasChanged flags are not copied. They still end up true because each property is
            // assigned through its setter.
            Num = point.Num;
            X = point.X;
            Y = point.Y;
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
        /// <param name="num">Unique number for the point.</param>
        public Point2D(double x, double y, uint num)
        {
            X = x;
            Y = y;
            Num = num;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Point2D()
        {
        }

        uint point;
        /// <summary>
        /// Unique number for the point.
        /// </summary>
        [XmlAttribute("num")]
        public uint Num
        {
            get { return point; }
            // Every assignment sets NumWasChanged, even when the value is unchanged. X and Y
            // follow the same rule with their own flags.
            set { point = value;
            NumWasChanged = true;
            }
        }

        [XmlIgnore]
        internal bool XWasChanged
        {
            get;
            set;
        }

        [XmlIgnore]
        internal bool YWasChanged
        {
            get;
            set;
        }

        [XmlIgnore]
        internal bool NumWasChanged
        {
            get;
            set;
        }

        double x;
        /// <summary>
        /// The X coordinate of the point.
        /// </summary>
        [XmlAttribute("X")]
        public double X
        {
            get { return x; }
            set { x = value;
            XWasChanged = true;
            }
        }

        double y;
        /// <summary>
        /// The Y coordinate of the point.
        /// </summary>
        [XmlAttribute("Y")]
        public double Y
        {
            get { return y; }
            set { y = value;
            YWasChanged = true;
            }
        }

        /// <summary>
        /// Gets and set whether this point is to be
        /// considered as flagged.
        /// </summary>
        [XmlAttribute("isFlagged")]
        [DefaultValue(false)]
        public bool IsFlagged { get; set; }

        /// <summary>
        /// Gets an sets whether this point is to be considered
        /// as selected.
        /// </summary>
        [XmlAttribute("isSelected")]
        [DefaultValue(false)]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets and sets whether this point is to be
        /// considered as highlighted.
        /// </summary>
        [XmlAttribute("isHighlighted")]
        [DefaultValue(false)]
        public bool IsHighlighted { get; set; }

        /// <summary>
        /// Gets and sets whether this point is to be
        /// considered as crossed.
        /// </summary>
        [DefaultValue(false)]
        [XmlAttribute("isCrossed")]
        public bool IsCrossed { get; set; }

        /// <summary>
        /// Method to compare equality with another point.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Point2D p = obj as Point2D;
            if (p == null)
            {
                return false;
            }
            // Only X and Y count here. Num and the flagged, selected, highlighted and crossed
            // states are ignored, so points with different numbers can be equal.
            if ((X == p.X && Y == p.Y))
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
            // Built from the same fields as Equals, so equal points share a hash code.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        /// <summary>
        /// A comparison method to compare two points according to their Num
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int ComparePointsByNum(Point2D x, Point2D y)
        {
            // Fits List.Sort as a Comparison and orders points by ascending Num.
            return x.Num.CompareTo(y.Num);
        }
    }
}
