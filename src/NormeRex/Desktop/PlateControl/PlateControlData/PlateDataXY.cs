namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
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
    public class PlateDataXY : PlateData
    {
        #region Attributes

        private List<XYDataElement> positions;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PlateDataXY" /> class.
        /// </summary>
        public PlateDataXY()
            : base()
        {
            this.positions = new List<XYDataElement>();
            // Set here as well as by DefaultValue because DefaultValue only controls serialisation
            // and does not initialise the property.
            this.RelativeCharts = true;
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
        /// Gets a List of XYDataElement positions for XML serialisation.
        /// </summary>
        [XmlElement("pos")]
        public List<XYDataElement> Positions
        {
            get
            {
                return this.positions;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the program is in XY data entry mode.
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
        public static new PlateDataXY Load(string path)
        {
            // Yields null when the file holds a plate of another type.
            return PlateData.Load(path) as PlateDataXY;
        }

        /// <summary>
        /// Gets a single position from the plate based on position number
        /// </summary>
        /// <param name="pos">
        /// Position (as Uint)
        /// </param>
        /// <returns>
        /// XYDataElement object representing the selected position
        /// </returns>
        public XYDataElement GetPosition(uint pos)
        {
            // Same bounds as GetBaseDataPosition; zero is always rejected and XML-loaded plates
            // allow the wider (down+1)*(across+1) range.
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

            // Always a linear search by ID; this class has no ordered fast path.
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
        /// Sets a X,Y data point within the plate model.
        /// </summary>
        /// <param name="uPosition">
        /// Position to set.
        /// </param>
        /// <param name="dX">
        /// X-Data to set.
        /// </param>
        /// <param name="dY">
        /// Y-Data to set.
        /// </param>
        public override void AddPointXY(uint uPosition, double dX, double dY)
        {
            XYDataElement position;

            if (!this.PositionIsNotNull(uPosition))       
            {
                //position not already occupied
                position = new XYDataElement
                {
                    ID = (int)uPosition
                };
                // The first point of a new well is numbered 1.
                position.Points.Add(new Point2D(dX, dY, 1));
                this.positions.Add(position);
            }
            else
            {
                //position exists
                position = this.GetPosition(uPosition);
                uint lastNum;
                if (position.Points.Count == 0)
                {
                    // Numbering restarts at 1 when all points were cleared.
                    lastNum = 1;
                }
                else
                {
                    // Next number is one past the highest stored point, e.g. points numbered 1,2,5
                    // give 6; gaps are not refilled.
                    lastNum = position.Points.Max(p => p.Num) + 1;
                }
                position.AddPoint(new Point2D(dX, dY, lastNum));
            }
        }

        /// <summary>
        /// Removes all the data points from all positions in plate model.
        /// </summary>
        public override void RemoveAllPoints()
        {
            foreach (XYDataElement position in this.positions)
            {
                // Clears the points but keeps each well element and its display state.
                position.Points.Clear();
            }
        }

        /// <summary>
        /// Removes all attributes from all positions
        /// (colour, visibility, etc.) but keep the data
        /// </summary>
        public override void RemoveAttributes()
        {
            foreach (XYDataElement position in this.positions)
            {
                PlateData.RemoveBaseAttributes(position);
                // Clears the state of every point as well as of the well.
                foreach (Point2D point2d in position.Points)
                {
                    PlateData.RemovePointAttributes(point2d);
                }
            }
        }

        protected override void addEmptyPositions(PlateData oldDataObject)
        {
            // Copies each position's display state from the other plate without its data, keeping
            // IDs and list order.
            for (int i = 0; i < oldDataObject.positionsCount; i++)
            {
                BaseDataElement fromOld = oldDataObject.GetBaseDataPositionByNumber(i);
                positions.Add(new XYDataElement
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
        /// Returns the number of points in the plate model,
        /// total of all positions.
        /// </summary>
        /// <returns>
        /// Total number of points
        /// </returns>
        public override int PointsCount()
        {
            // Returns the number of positions, not the total of points across them.
            return this.positions.Count;
        }

        public double MaxX
        {
            get
            {
                // int.MinValue is the seed, so with no positions the result is -2147483648.
                double ans = int.MinValue;
                foreach (XYDataElement pos in positions)
                {
                    // Each well reports its own maximum; how a well with no points reports is set
                    // by XYDataElement.
                    double bAns = pos.MaxX;
                    if (bAns > ans)
                    {
                        ans = bAns;
                    }
                }
                return ans;
            }
        }

        public double MinX
        {
            get
            {
                // int.MaxValue is the seed, so an empty plate returns 2147483647 and any well
                // minimum above that is ignored.
                double ans = int.MaxValue;
                foreach (XYDataElement pos in positions)
                {
                    double bAns = pos.MinX;
                    if (bAns < ans)
                    {
                        ans = bAns;
                    }
                }
                return ans;
            }
        }

        public double MaxY
        {
            get
            {
                // Seeded like MaxX; no positions gives int.MinValue.
                double ans = int.MinValue;
                foreach (XYDataElement pos in positions)
                {
                    double bAns = pos.MaxY;
                    if (bAns > ans)
                    {
                        ans = bAns;
                    }
                }
                return ans;
            }
        }

        public double MinY
        {
            get
            {
                // Seeded like MinX; no positions gives int.MaxValue.
                double ans = int.MaxValue;
                foreach (XYDataElement pos in positions)
                {
                    double bAns = pos.MinY;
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
            positions.Add(new XYDataElement { ID = (int)uPosition });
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
            // num is one-based; the checked subtraction throws OverflowException for int.MinValue
            // rather than wrapping.
            ind = checked(ind - 1);
            // An unknown position is ignored silently and no exception is raised.
            if (this.PositionIsNotNull(uPosition))
            {
                // The guard allows ind equal to PointsCount, and a num of zero gives -1; both
                // reach the list indexer, which throws ArgumentOutOfRangeException.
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
            // Same one-based indexing and bounds as SetPointIsCrossed.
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
            // Same one-based indexing and bounds as SetPointIsCrossed.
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
            // Same one-based indexing and bounds as SetPointIsCrossed.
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
            // A missing position reads as not crossed; an out-of-range num on an existing position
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
            // A missing position reads as false; indexing as in GetPointIsCrossed.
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
            // A missing position reads as false; indexing as in GetPointIsCrossed.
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
            // A missing position reads as false; indexing as in GetPointIsCrossed.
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

        /// <summary>
        /// Sorts the stored graphs in ascending X order
        /// </summary>
        public void SortPoints()
        {
            foreach (XYDataElement position in positions)
            {
                // Sorting is per well; point numbers move with their points and are not
                // renumbered.
                position.SortPoints();
            }
        }

        #endregion
    }
}
