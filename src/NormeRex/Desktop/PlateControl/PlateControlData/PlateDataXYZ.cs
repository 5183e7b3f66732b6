namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using NormeRex.Desktop.PlateControl.Enumerations;
    using NormeRex.Desktop.PlateControl.Exceptions;
    using NormeRex.Desktop.PlateControl.PlateControlData.Element;
    using NormeRex.Desktop.PlateControl.Points;

    /// <summary>
    /// The stores information about a single plate.
    /// Holds positions and provides methods to retrieve
    /// points by indexing and by name.
    /// </summary>
    [XmlRoot("plateControl")]
    public class PlateDataXYZ : PlateData
    {
        #region Attributes

        /// <summary>
        /// List of positions in plate
        /// </summary>
        private List<XYZDataElement> positions;

        /// <summary>
        /// Value of XMax to convert
        /// (internal)
        /// </summary>
        private int xyzMaxX;

        /// <summary>
        /// Value of YMax to convert
        /// (internal)
        /// </summary>
        private int xyzMaxY;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PlateDataXYZ" /> class.
        /// </summary>  
        public PlateDataXYZ()
            : base()
        {
            this.positions = new List<XYZDataElement>();
            // Set here because DefaultValue only controls serialisation and does not initialise
            // the property.
            this.RelativeCharts = true;
            // Both dividers start at 1, the lowest value their setters accept.
            this.XYZMaxX = 1;
            this.XYZMaxY = 1;
        }

        #endregion

        #region Properties (Public)
        /// <summary>
        /// Gets or sets a value indicating whether all 96-well graphs will plot on the same x and y scales
        /// </summary>
        [XmlAttribute("relativeCharts")]
        [DefaultValue(true)]
        public bool RelativeCharts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the X max divider
        /// for generating the data.
        /// </summary>
        [XmlAttribute]
        public int XYZMaxX
        {
            get
            {
                return this.xyzMaxX;
            }

            set
            {
                // Zero or negative is rejected with InvalidOperationException; when a loaded file
                // holds such a value the XML deserialiser surfaces it as a failure.
                if (value <= 0)
                {
                    throw new InvalidOperationException();
                }
                this.xyzMaxX = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the Y max divider
        /// for generating the data.
        /// </summary>
        [XmlAttribute]
        public int XYZMaxY
        {
            get
            {
                return this.xyzMaxY;
            }

            set
            {
                if (value <= 0)
                {
                    throw new InvalidOperationException();
                }
                this.xyzMaxY = value;
            }
        }
        /// <summary>
        /// Gets a Array of XYZDataElement positions for XML serialisation.
        /// </summary>
        [XmlElement("pos")]
        public List<XYZDataElement> Positions
        {
            get
            {
                return this.positions;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the program is in XYZ data entry mode.
        /// </summary>
        [XmlIgnore]
        public bool PointMode { get; set; }

        /// <summary>
        /// Gets or sets the type of data point (first or second value) being entered.
        /// </summary>
        [XmlIgnore]
        public PointDataType PointData { get; set; }

        /// <summary>
        /// Gets or sets the number (index) of the point being entered.
        /// </summary>
        [XmlIgnore]
        public uint PointNum { get; set; }

        #endregion

        #region Methods (Public)

        /// <summary>
        /// Loads plate saved as an Xml file at path as the current plate
        /// </summary>
        /// <param name="path">
        /// Path of the plate (Xml) file
        /// </param>
        /// <returns>
        /// XmlPlateModel containing plate data found at the specified path.
        /// </returns>
        public static new PlateDataXYZ Load(string path)
        {
            // Yields null when the file holds a plate of another type.
            return PlateData.Load(path) as PlateDataXYZ;
        }

        /// <summary>
        /// Gets a single position from the plate based on position number
        /// </summary>
        /// <param name="pos">
        /// Position (as Uint)
        /// </param>
        /// <returns>
        /// XYZDataElement object representing the selected position
        /// </returns>
        public XYZDataElement GetPosition(uint pos)
        {
            // Same bounds as GetBaseDataPosition; XML-loaded plates accept up to
            // (down+1)*(across+1).
            if (this.isFromXml)
            {
                if (pos > (PositionsDown + 1) * (PositionsAcross + 1) || pos == 0)
                {
                    throw new ArgumentOutOfRangeException("pos");
                }
            }
            else
            {
                if (pos > PositionsDown * PositionsAcross || pos == 0)
                {
                    throw new ArgumentOutOfRangeException("pos");
                }
            }

            // Linear search by ID; null when no stored element has this number.
            for (int i = 0; i < this.positions.Count; i++)
            {
                if (pos == this.positions[i].ID)
                {
                    return this.positions[i];
                }
            }

            return null;
        }

        internal override BaseDataElement GetBaseDataPosition(uint pos)
        {
            if (isFromXml)
            {
                if (pos > (PositionsDown + 1) * (PositionsAcross + 1) || pos == 0)
                {
                    throw new ArgumentOutOfRangeException("pos");
                }
            }
            else
            {
                if (pos > PositionsDown * PositionsAcross || pos == 0)
                {
                    throw new ArgumentOutOfRangeException("pos");
                }
            }

            // No ordered fast path here, unlike the numeric plate.
            for (int i = 0; i < this.positions.Count; i++)
            {
                if (pos == this.positions[i].ID)
                {
                    return this.positions[i];
                }
            }

            return null;
        }

        internal override BaseDataElement GetBaseDataPositionByNumber(int num)
        {
            if (isFromXml)
            {
                if (num >= ((PositionsDown + 1) * (PositionsAcross + 1)))
                {
                    throw new ArgumentOutOfRangeException("num");
                }
            }
            else
            {
                if (num > (PositionsDown * PositionsAcross))
                {
                    throw new ArgumentOutOfRangeException("num");
                }
            }
            // Zero-based list index, not a well ID.
            return positions[num];
        }

        /// <summary>
        /// Removes all the data points from all positions in plate model.
        /// </summary>
        public override void RemoveAllPoints()
        {
            foreach (XYZDataElement position in this.positions)
            {
                // Clears the grid points but keeps each well and its display state.
                position.Points.Clear();
            }
        }

        /// <summary>
        /// Removes all attributes from all positions
        /// (colour, visibility, etc.) but keep the data
        /// </summary>
        public override void RemoveAttributes()
        {
            foreach (XYZDataElement position in this.positions)
            {
                PlateData.RemoveBaseAttributes(position);
                // Clears the state of every grid point as well as of the well.
                foreach (var point2d in position.Points)
                {
                    PlateData.RemovePointAttributes(point2d);
                }
            }
        }

        protected override void addEmptyPositions(PlateData oldDataObject)
        {
            // Copies display state without data, keeping IDs and list order.
            for (int i = 0; i < oldDataObject.positionsCount; i++)
            {
                BaseDataElement fromOld = oldDataObject.GetBaseDataPositionByNumber(i);
                positions.Add(new XYZDataElement
                {
                    ColourInner = fromOld.ColourInner,
                    ColourOuter = fromOld.ColourOuter,
                    DataColour = fromOld.DataColour,
                    HoverText = fromOld.HoverText,
                    ID = fromOld.ID,
                    IsCrossed = fromOld.IsCrossed,
                    IsFlagged = fromOld.IsFlagged,
                    IsFlashing = fromOld.IsFlashing,
                    IsHighlighted = fromOld.IsHighlighted,
                    IsSelected = fromOld.IsSelected
                });
            }
        }

        internal override int positionsCount
        {
            get { return positions.Count; }
        }

        /// <summary>
        /// Sets a X,Y,Z data point within the plate model.
        /// </summary>
        /// <param name="uPosition">
        /// Position to set.
        /// </param>
        /// <param name="uX">
        /// X Index (?) to set.
        /// </param>
        /// <param name="uY">
        /// Y Index (?) to set.
        /// </param>
        /// <param name="dZ">
        /// Z-Data to set.
        /// </param>
        public override void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            XYZDataElement position;

            if (!this.PositionIsNotNull(uPosition))       
            {
                //position not already occupied
                position = new XYZDataElement
                {
                    ID = (int)uPosition
                };
                // The first point of a new well is numbered 1; uX and uY are stored as given
                // without bounds checks against XYZMaxX or XYZMaxY.
                position.Points.Add(new Point3D(uX, uY, dZ, 1));
                this.positions.Add(position);
            }
            else
            {
                //position exists
                position = this.GetPosition(uPosition);
                uint lastNum;
                if (position.Points.Count == 0)
                {
                    lastNum = 1;
                }
                else
                {
                    // Next number is one past the highest stored point; numbering restarts at 1
                    // after a clear.
                    lastNum = position.Points.Max(p => p.Num) + 1;
                }
                position.AddPoint(new Point3D(uX, uY, dZ, lastNum));
            }
        }

        /// <summary>
        /// Returns the number of points in the plate model,
        /// total of all positions.
        /// </summary>
        /// <returns>
        /// Total number of points
        /// </returns>
        public override int PointsCount()
        {
            // Returns the number of positions, not the total of points.
            return this.positions.Count;
        }

        public double MaxZ
        {
            get
            {
                // No positions gives int.MinValue.
                double ans = int.MinValue;
                foreach (XYZDataElement pos in positions)
                {
                    double bAns = pos.MaxZ;
                    if (bAns > ans)
                    {
                        ans = bAns;
                    }
                }
                return ans;
            }
        }

        public double MinZ
        {
            get
            {
                // No positions gives int.MaxValue.
                double ans = int.MaxValue;
                foreach (XYZDataElement pos in positions)
                {
                    double bAns = pos.MinZ;
                    if (bAns < ans)
                    {
                        ans = bAns;
                    }
                }
                return ans;
            }
        }

        protected override void addNewPositionByNumber(uint uPosition)
        {
            positions.Add(new XYZDataElement { ID = (int)uPosition });
        }

        /// <summary>
        /// Sets if a point within a position is crossed or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <param name="isCrossed">
        /// New value to set.
        /// </param>
        public override void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        {
            int ind = num;
            // num is one-based; checked subtraction throws OverflowException for int.MinValue
            // rather than wrapping.
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                // ind equal to PointsCount, or a num of zero, passes this guard and then fails in
                // the list indexer.
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    this.GetPosition(uPosition).Points[ind].IsCrossed = isCrossed;
                    return;
                }
                throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Sets if a point within a position is flagged or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <param name="isFlagged">
        /// New value to set.
        /// </param>
        public override void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    this.GetPosition(uPosition).Points[ind].IsFlagged = isFlagged;
                    return;
                }
                throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Sets if a point within a position is highlighted or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <param name="isHighlighted">
        /// New value to set.
        /// </param>
        public override void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    this.GetPosition(uPosition).Points[ind].IsHighlighted = isHighlighted;
                    return;
                }
                throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Sets if a point within a position is selected or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <param name="isSelected">
        /// New value to set.
        /// </param>
        public override void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    this.GetPosition(uPosition).Points[ind].IsSelected = isSelected;
                    return;
                }
                throw new ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Gets if a point within a position is crossed or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <returns>
        /// Whether point is crossed or not.
        /// </returns>
        public override bool GetPointIsCrossed(uint uPosition, int num)
        {
            int ind = num;
            ind = checked(ind - 1);
            // A missing position reads as false; an out-of-range num on an existing position
            // throws.
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    return this.GetPosition(uPosition).Points[ind].IsCrossed;
                }
                throw new ArgumentOutOfRangeException("num");
            }
            return false;
        }

        /// <summary>
        /// Gets if a point within a position is flagged or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <returns>
        /// Whether point is flagged or not.
        /// </returns>
        public override bool GetPointIsFlagged(uint uPosition, int num)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    return this.GetPosition(uPosition).Points[ind].IsFlagged;
                }
                throw new ArgumentOutOfRangeException("num");
            }
            return false;
        }

        /// <summary>
        /// Gets if a point within a position is highlighted or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <returns>
        /// Whether point is highlighted or not.
        /// </returns>
        public override bool GetPointIsHighlighted(uint uPosition, int num)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    return this.GetPosition(uPosition).Points[ind].IsHighlighted;
                }
                throw new ArgumentOutOfRangeException("num");
            }
            return false;
        }

        /// <summary>
        /// Gets if a point within a position is selected or not
        /// </summary>
        /// <param name="uPosition">
        /// Position of the point.
        /// </param>
        /// <param name="num">
        /// Index of the point within the position.
        /// </param>
        /// <returns>
        /// Whether point is selected or not.
        /// </returns>
        public override bool GetPointIsSelected(uint uPosition, int num)
        {
            int ind = num;
            ind = checked(ind - 1);
            if (this.PositionIsNotNull(uPosition))
            {
                if (this.GetPosition(uPosition).PointsCount >= ind)
                {
                    return this.GetPosition(uPosition).Points[ind].IsSelected;
                }
                throw new ArgumentOutOfRangeException("num");
            }
            return false;
        }

        #endregion
    }
}
