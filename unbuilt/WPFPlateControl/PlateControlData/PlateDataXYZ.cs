using System;
using System.Collections.Generic;
using WPFPlateControl.Enumerations;
using WPFPlateControl.GeneratedMessage;
using WPFPlateControl.Points;
using WPFPlateControl.PlateControlData.Element;
using System.ComponentModel;
using WPFPlateControl.PlateControlData.Matrix;
using System.Xml.Serialization;

namespace WPFPlateControl.PlateControlData
{
    /// <summary>
    /// Wrapper class to contain the Plate Control Data for an experiment.
    /// This maintains the data structure and acts as the interface between the Plate Control class
    /// and the underlying data.
    /// </summary>
    [XmlRootAttribute("plateControl")]
    public class PlateDataXYZ : PlateData
    {
        int _xYZMaxX;
        int _xYZMaxY;
        bool _relativeCharts;
        /// <summary>
        /// Default constructor; no arguments.
        /// </summary>
        public PlateDataXYZ() : base()
        {
            // RelativeCharts must start at its DefaultValue of true. The serializer leaves the
            // attribute out when it is true, so a file without it reads back as true only because
            // of this assignment.
            this.RelativeCharts = true;
            // Both maxima start at 1 because their setters reject anything below 1.
            this.XYZMaxX = 1;
            this.XYZMaxY = 1;
        }

        /// <summary>
        /// Indicates whether Z values are rendered relatively
        /// to the highest value on the plate or to the whole plate.
        /// </summary>
        [XmlAttribute("relativeCharts")]
        [DefaultValue(true)]
        public bool RelativeCharts
        {
            get { return _relativeCharts; }
            set { _relativeCharts = value; }
        }

        /// <summary>
        /// The maximum dimensions for the X axis for each chart.
        /// </summary>
        [XmlAttribute]
        public int XYZMaxX
        {
            get
            {
                return _xYZMaxX;
            }

            set
            {
                // Zero and negative values throw. A plate file carrying one fails to load, since
                // the serializer assigns through this setter.
                if (!(value > 0))
                    throw new System.InvalidOperationException();

                _xYZMaxX = value;
            }
        }

        /// <summary>
        /// The maximum dimensions for the Y axis for each chart.
        /// </summary>
        [XmlAttribute]
        public int XYZMaxY
        {
            get
            {
                return _xYZMaxY;
            }

            set
            {
                // Same rule as XYZMaxX: only values of 1 or more are accepted, including during
                // loading.
                if (!(value > 0))
                    throw new System.InvalidOperationException();

                _xYZMaxY = value;
            }
        }

        /// <summary>
        /// The plate objects.
        /// </summary>
        [XmlElement("pos")]
        public List<XYZDataElement> Positions { get { return mPositions; } }



        /// <summary>
        /// Utility method to help load plate files.
        /// </summary>
        /// <param name="path">The path to the content XML file.</param>
        /// <returns></returns>
        public static PlateDataXYZ Load(string path)
        {
            // Returns null when the file holds a different PlateData type.
            return PlateData.Load(path) as PlateDataXYZ;
        }


        bool _pointMode;
        /// <summary>
        /// This and the next two properties are not written to the plate file and hold runtime
        /// state only.
        /// </summary>
        [XmlIgnore]
        public bool PointMode
        {
            get { return _pointMode; }
            set { _pointMode = value; }
        }

        PointDataType _pointData;
        [XmlIgnore]
        public PointDataType PointData
        {
            get { return _pointData; }
            set { _pointData = value; }
        }

        uint _pointNum;
        [XmlIgnore]
        public uint PointNum
        {
            get { return _pointNum; }
            set { _pointNum = value; }
        }

        /// <summary>
        /// Positions has no setter, so the serializer fills this list in place. The list must
        /// already exist when loading starts.
        /// </summary>
        private List<XYZDataElement> mPositions = new List<XYZDataElement>();

        #region base class methods
        /// <summary>
        /// Retrieves a particular data object from specified position on the plate.
        /// </summary>
        /// <param name="pos">The plate position to search within.</param>
        /// <returns>A corresponding data object if one exists, or null otherwise.</returns>
        public XYZDataElement GetPosition(uint pos)
        {
            // Valid positions run from 1 to PositionsDown * PositionsAcross, or from 1 to
            // (PositionsDown + 1) * (PositionsAcross + 1) when skipPositionChecks is set. 0 is
            // always rejected. For an 8 by 12 plate that is 1 to 96, or 1 to 117.
            if ((skipPositionChecks ? !(pos <= ((PositionsDown + 1) * (PositionsAcross + 1))
                             && pos != 0) : !(pos <= PositionsDown * PositionsAcross
                                              && pos != 0)))
            {
                throw new ArgumentOutOfRangeException("pos");
            }

            int i = 0;
            // This is a linear search by ID. A position inside the plate that has no element yet
            // returns null rather than throwing. If IDs repeat, the first one in list order wins.
            while (i < mPositions.Count)
            {
                if (pos == mPositions[i].ID)
                {
                    return mPositions[i];
                }
                else
                {
                    ++i;
                }
            }

            return null;
        }

        



        internal override BaseDataElement GetPositionElement(UInt32 position)
        {
            // This uses the same range rules and ID search as GetPosition, and returns the result
            // as the base element type.
            if ((skipPositionChecks ? !(position <= ((PositionsDown + 1) * (PositionsAcross + 1))
                             && position != 0) : !(position <= PositionsDown * PositionsAcross
                                              && position != 0)))
            {
                throw new ArgumentOutOfRangeException("position");
            }

            int i = 0;
            while (i < mPositions.Count)
            {
                if (position == mPositions[i].ID)
                {
                    return mPositions[i];
                }
                else
                {
                    ++i;
                }
            }

            return null;
        }

        internal override BaseDataElement GetElementByIndex(int index)
        {
            if (skipPositionChecks)
            {
                // index is a 0-based list index, not a position ID. The limits here come from the
                // plate size, so an index within them but at or past Count still throws from the
                // list itself.
                if (index >= ((PositionsDown + 1) * (PositionsAcross + 1)))
                {
                    throw new ArgumentOutOfRangeException("index");

                }
            }
            else
            {
                if (index > (PositionsDown * PositionsAcross))
                {

                    throw new ArgumentOutOfRangeException("index");

                }
            }
            return mPositions[index] as BaseDataElement;
        }


        /// <summary>
        /// Method to clear all points stored.
        /// </summary>
        public override void RemoveAllPoints()
        {
            // Elements and their attributes stay; only their point lists are emptied.
            foreach (XYZDataElement elem in mPositions)
            {
                elem.Points.Clear();
            }
        }



    

        /// <summary>
        /// Method to remove all point data attribute information.
        /// </summary>
        public override void RemoveAttributes()
        {
            foreach (XYZDataElement elem in mPositions)
            {
                // Both the element's own attributes and those of each of its points are cleared,
                // while the points themselves remain.
                RemoveBaseAttributes(elem);

                foreach (Point3D point in elem.Points)
                {
                    RemovePointAttributes(point);
                }
            }            
        }



        



        /// <summary>
        /// Method to add empty positions based on the dimensions of this object.
        /// This method is used when specifying a larger plate than was used
        /// in the original model.
        /// </summary>
        /// <param name="oldDataObject"></param>
        protected override void addEmptyPositions(PlateData oldDataObject)
        {
            // Each old element's ID and display attributes are appended to the existing list. Its
            // points are not copied.
            for (int i = 0; i < oldDataObject.TotalPoints; ++i)
            {
                BaseDataElement elem = oldDataObject.GetElementByIndex(i);

                mPositions.Add(new XYZDataElement()
                {
                    ID = elem.ID,
                    ColourInner = elem.ColourInner,
                    ColourOuter = elem.ColourOuter,
                    DataColour = elem.DataColour,
                    HoverText = elem.HoverText,
                    IsCrossed = elem.IsCrossed,
                    IsFlagged = elem.IsFlagged,
                    IsFlashing = elem.IsFlashing,
                    IsHighlighted = elem.IsHighlighted,
                    IsSelected = elem.IsSelected
                });
            }

        }

        /// <summary>
        /// Property to return the count of positions.
        /// </summary>
        internal override int TotalPoints
        {
            get
            {
                // This is the count of stored elements, not the number of positions the plate
                // dimensions allow.
                return mPositions.Count;
            }
        }

        /// <summary>
        /// Method to explicitly set a given position to display a point.
        /// </summary>
        /// <param name="uPosition">The position to update.</param>
        /// <param name="uX">The X coordinate of the point.</param>
        /// <param name="uY">The Y coordinate of the point.</param>
        /// <param name="dZ">The Z coordinate of the point.</param>
        public override void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            XYZDataElement data;
            // A position without an element gets a new element, and its first point is numbered 1.
            if (!PositionIsNotNull(uPosition))
            {
                data = new XYZDataElement { ID = ((int)uPosition) };
                data.Points.Add(new Point3D(uX, uY, dZ, 1));
                mPositions.Add(data);
            }
            else
            {
                data = GetPosition(uPosition);
                uint pointNum;
                if (data.Points.Count == 0)
                {
                    pointNum = 1;
                }
                else
                {
                    // The next number follows the last point's Num, not the point count. Points
                    // numbered 1, 2 and 5 give the new point 6.
                    pointNum = data.Points[data.Points.Count - 1].Num + 1;
                }
                data.AddPoint(new Point3D(uX, uY, dZ, pointNum));
            }
        }

        /// <summary>
        /// Method to return the count of first level data objects.
        /// </summary>
        /// <returns></returns>
        public override int PointsCount()
        {
            // Same count as TotalPoints.
            return mPositions.Count;
        }
        #endregion

        #region XYZ-specific properties
        /// <summary>
        /// Property to return the highest Z value for any point on the plate.
        /// </summary>
        public double MaxZ
        {
            get
            {
                // On a plate with no positions this returns int.MinValue as a double, -2147483648.
                // Check for positions before using it as a range bound.
                double maxZ = int.MinValue;

                foreach (XYZDataElement elem in mPositions)
                {
                    if (elem.MaxZ > maxZ)
                    {
                        maxZ = elem.MaxZ;
                    }
                }

                return maxZ;
            }
        }

        /// <summary>
        /// Property to return the lowest Z value for any point on the plate.
        /// </summary>
        public double MinZ
        {
            get
            {
                // On a plate with no positions this returns int.MaxValue, 2147483647. Paired with
                // MaxZ, the range is then inverted.
                double minZ = int.MaxValue;

                foreach (XYZDataElement elem in mPositions)
                {
                    if (elem.MinZ < minZ)
                    {
                        minZ = elem.MinZ;
                    }
                }

                return minZ;
            }
        }
        #endregion

        #region Overrides for addNewPositionByNumber
        protected override void addNewPositionByNumber(UInt32 uPosition)
        {
            // Adds without checking for an existing ID, so the caller decides whether the position
            // is already present.
            mPositions.Add(new XYZDataElement() { ID = ((int)uPosition) });
        }
        #endregion

        #region Point modification methods

        /// <summary>
        /// Method to set whether a point is crossed.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <param name="isCrossed"></param>
        public override void SetPointIsCrossed(UInt32 uPosition, int num,
            bool isCrossed)
        {
            // converting to 0-indexed counting
            num--;

            // When PositionIsNotNull is false the call does nothing and raises no exception.
            if (PositionIsNotNull(uPosition))
            {
                // num is the 1-based order in the Points list, not the point's Num value. num 1
                // addresses Points[0] even when that point carries a different Num.
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    this.GetPosition(uPosition).Points[num].IsCrossed = isCrossed;
                else
                    throw new ArgumentOutOfRangeException("num");
            }
        }



        /// <summary>
        /// Method to set whether a point is flagged.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <param name="isFlagged"></param>
        public override void SetPointIsFlagged(UInt32 uPosition, int num,
            bool isFlagged)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    this.GetPosition(uPosition).Points[num].IsFlagged = isFlagged;
                else
                    throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Method to set whether a point is highlighted.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <param name="isHighlighted"></param>
        public override void SetPointIsHighlighted(UInt32 uPosition, int num,
            bool isHighlighted)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    this.GetPosition(uPosition).Points[num].IsHighlighted = isHighlighted;
                else
                    throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Method to set whether a point is selected.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <param name="isSelected"></param>
        public override void SetPointIsSelected(UInt32 uPosition, int num,
            bool isSelected)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    this.GetPosition(uPosition).Points[num].IsSelected = isSelected;
                else
                    throw new ArgumentOutOfRangeException("num");
            }
        }



        /// <summary>
        /// Method to get whether a point is crossed.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <returns></returns>
        public override bool GetPointIsCrossed(UInt32 uPosition, int num)
        {
            // converting to 0-indexed counting
            num--;

            // When PositionIsNotNull is false this returns false instead of throwing.
            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    return this.GetPosition(uPosition).Points[num].IsCrossed;
                else
                    throw new ArgumentOutOfRangeException("num");
            }

            return false;
        }

        /// <summary>
        /// Method to get whether a point is flagged.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <returns></returns>
        public override bool GetPointIsFlagged(UInt32 uPosition, int num)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    return this.GetPosition(uPosition).Points[num].IsFlagged;
                else
                    throw new ArgumentOutOfRangeException("num");
            }

            return false;
        }

        /// <summary>
        /// Method to get whether a point is highlighted.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <returns></returns>
        public override bool GetPointIsHighlighted(UInt32 uPosition, int num)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    return this.GetPosition(uPosition).Points[num].IsHighlighted;
                else
                    throw new ArgumentOutOfRangeException("num");
            }

            return false;
        }

        /// <summary>
        /// Method to get whether a point is selected.
        /// </summary>
        /// <param name="uPosition"></param>
        /// <returns></returns>
        public override bool GetPointIsSelected(UInt32 uPosition, int num)
        {
            // converting to 0-indexed counting
            num--;

            if (PositionIsNotNull(uPosition))
            {
                if (!(this.GetPosition(uPosition).PointsCount < num))
                    return this.GetPosition(uPosition).Points[num].IsSelected;
                else
                    throw new ArgumentOutOfRangeException("num");
            }

            return false;
        }
        #endregion
    }
}
