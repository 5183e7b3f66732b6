/*
 * Keeps a list of X/Y points for each plate position, serialized under plateControl with one pos
 * element per position plus a relativeCharts attribute. Positions are found by their 1-based ID
 * after a grid bounds check. Points inside a position get numbers starting at 1 from AddPointXY,
 * but the point flag getters and setters address them by their 1-based order in the list.
 * Clearing, attribute removal, layout copying and the MaxX/MinX/MaxY/MinY extents all walk the
 * positions list from start to end.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WPFPlateControl.Enumerations;
using WPFPlateControl.PlateControlData.Element;
using WPFPlateControl.Points;

namespace WPFPlateControl.PlateControlData
{
	[XmlRoot("plateControl")]
	public class PlateDataXY : PlateData
	{
		#region Public Variables

		/// <summary>
		/// Sets RelativeCharts to the same value as its DefaultValue, so an XML file without the
		/// attribute loads as true.
		/// </summary>
		public PlateDataXY()
		{
			RelativeCharts = true;
		}
		
		/// <summary>
		/// With DefaultValue(true), XmlSerializer writes this attribute only when it is false.
		/// </summary>
		[XmlAttribute("relativeCharts")]
		[DefaultValue(true)]
		public bool RelativeCharts { get; set; }

		
		/// <summary>
		/// Getter-only list that XmlSerializer fills by adding the pos elements on load.
		/// </summary>
		[XmlElement("pos")]
		public List<XYDataElement> Positions { get { return mPositions; } }
		
		
		/// <summary>
		/// This property and the next two are runtime state only; XmlIgnore keeps them out of the
		/// XML in both directions.
		/// </summary>
		[XmlIgnore]
		public bool PointMode { get; set; }


		[XmlIgnore]
		public PointDataType PointData { get; set; }


		[XmlIgnore]
		public uint PointNum { get; set; }
		#endregion

		#region Private Variables

		List<XYDataElement> mPositions = new List<XYDataElement>();

		#endregion

		#region Public Methods
		/// <summary>
		/// The as cast yields null when the file deserializes to a different PlateData subtype.
		/// </summary>
		public static PlateDataXY Load(string path)
		{
			return PlateData.Load(path) as PlateDataXY;
		}

		/// <summary>
		/// Uses the same bounds rule as GetPositionElement, then a linear search by ID. Returns
		/// null when the number is in range but no element has that ID.
		/// </summary>
		public XYDataElement GetPosition(uint pos)
		{
            if (skipPositionChecks == false)
            {
                if (pos > (PositionsDown * PositionsAcross) || pos == 0)
                {
                    throw new System.ArgumentOutOfRangeException("uPosition");
                }
            }
            else
            {
                if (pos > ((PositionsDown + 1) * (PositionsAcross + 1)) || pos == 0)
                {
                    throw new System.ArgumentOutOfRangeException("uPosition");
                }
            }

            for (int i = 0; i < mPositions.Count; i++)
            {
                if ((int)pos == mPositions[i].ID)
                {
                    return mPositions[i];
                }
            }
            return (XYDataElement)null;
		}

		/// <summary>
		/// Untyped counterpart of GetPosition for callers working through PlateData. Unlike the
		/// numeric plate it has no index fast path, so the search always scans the list.
		/// </summary>
		internal override BaseDataElement GetPositionElement(uint uPosition)
		{			
			if (skipPositionChecks == false)
			{
				if (uPosition > (PositionsDown * PositionsAcross) || uPosition == 0)
					throw new System.ArgumentOutOfRangeException("uPosition");
			}
			else
			{
				if(uPosition > ((PositionsDown + 1) * (PositionsAcross + 1)) || uPosition == 0)
				{
					throw new System.ArgumentOutOfRangeException("uPosition");
				}
			}

			for (int i = 0; i < mPositions.Count; i++)
			{
				if ((int)uPosition == mPositions[i].ID)
				{
					return mPositions[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Zero-based list index, not a position ID; another plate's addEmptyPositions reads this
		/// plate's elements through it in list order.
		/// </summary>
		internal override BaseDataElement GetElementByIndex(int index)
		{
            if (skipPositionChecks == false)
            {
                if (index > (PositionsDown * PositionsAcross))
                    throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                if (index >= ((PositionsDown + 1) * (PositionsAcross + 1)))
                {
                    throw new System.ArgumentOutOfRangeException("uPosition");
                }
            }
			return mPositions[index];
		}
		
		public override void AddPointXY(uint uPosition, double dX, double dY)
		{
			XYDataElement newPos;
			uint uPointNumber;

            // The first point at a new position is numbered 1 and added straight to its list.
            if (PositionIsNotNull(uPosition) == false)
			{
				newPos = new XYDataElement();
				newPos.ID = (int)uPosition;
				newPos.Points.Add(new Point2D(dX, dY, 1));
				mPositions.Add(newPos);
			}
			else
			{
				newPos = GetPosition(uPosition);
				// Numbering continues from the last point's Num rather than from the count, e.g.
				// points numbered 1, 2 and 5 make the next one 6. An existing position with no
				// points starts again at 1.
				if (newPos.Points.Count == 0)
					uPointNumber = 1;
				else
					uPointNumber = newPos.Points[newPos.Points.Count - 1].Num + 1;

				newPos.AddPoint(new Point2D(dX, dY, uPointNumber));
			}
		}
		
		/// <summary>
		/// Empties each position's point list but keeps the positions themselves, with their IDs
		/// and attributes.
		/// </summary>
		public override void RemoveAllPoints()
		{
			foreach (XYDataElement p in mPositions)
			{
				p.Points.Clear();
			}
		}

        /// <summary>
        /// Clears attributes at both levels: the position's own attributes first, then those of
        /// each point it holds.
        /// </summary>
        public override void RemoveAttributes()
        {
            foreach (var p in mPositions)
            {
                RemoveBaseAttributes(p);
                foreach (var point in p.Points)
                {
                    RemovePointAttributes(point);
                }
            }

        }


		/// <summary>
		/// Copies only the position-level ID, colours, hover text and flags from the other plate.
		/// No X/Y points are copied.
		/// </summary>
		protected override void addEmptyPositions(PlateData oldDataObject)
		{
			for (int i = 0; i < oldDataObject.TotalPoints; i++)
			{
				BaseDataElement NewPoint;
				{
					XYDataElement p = new XYDataElement();
					BaseDataElement bde = oldDataObject.GetElementByIndex(i);

					p.ID = bde.ID;
					p.ColourInner = bde.ColourInner;
					p.ColourOuter = bde.ColourOuter;
					p.DataColour = bde.DataColour;
					p.HoverText = bde.HoverText;
					p.IsCrossed = bde.IsCrossed;
					p.IsFlagged = bde.IsFlagged;
					p.IsFlashing = bde.IsFlashing;
					p.IsHighlighted = bde.IsHighlighted;
					p.IsSelected = bde.IsSelected;
					NewPoint = p;
					mPositions.Add((XYDataElement)NewPoint);
				}
			}
		}
		
		/// <summary>
		/// Both this and PointsCount report the number of positions, not the number of X/Y points
		/// inside them.
		/// </summary>
		internal override int TotalPoints
		{
			get { return mPositions.Count; }
		}
		
		public override int PointsCount()
		{
			return mPositions.Count;
		}

        public double MaxX
        {
            get
            {
                // Sentinel int.MinValue as a double, so a plate with no positions returns
                // -2147483648.
                var maxX = -2147483648.0;

                foreach (var p in mPositions)
                {
                    if (p.MaxX > maxX)
                        maxX = p.MaxX;
                }
                return maxX;
            }

        }
            
        public double MinX
        {
            get
            {
                // Sentinel int.MaxValue, so an empty plate reports MinX 2147483647 against MaxX
                // -2147483648.
                var minX = 2147483647.0;

                foreach (var p in mPositions)
                {
                    if (p.MinX < minX)
                        minX = p.MinX;
                }
                return minX;
            }

        }

        /// <summary>
        /// Same sentinel scheme as MaxX and MinX, here for the Y axis.
        /// </summary>
        public double MaxY
        {
            get
            {
                var maxY = -2147483648.0;

                foreach (var p in mPositions)
                {
                    if (p.MaxY > maxY)
                        maxY = p.MaxY;
                }
                return maxY;
            }

        }

        public double MinY
        {
            get
            {
                var minY = 2147483647.0;

                foreach (var p in mPositions)
                {
                    if (p.MinY < minY)
                        minY = p.MinY;
                }
                return minY;
            }

        }

        /// <summary>
        /// Adds a position with only its ID set and no points added.
        /// </summary>
        protected override void addNewPositionByNumber(uint uPosition)
        {
            mPositions.Add(
                new XYDataElement { ID = (int)uPosition });
        }

        /// <summary>
        /// num is 1-based and picks a point by its place in the list, so num 1 means Points[0].
        /// This matches the point's Num only while the points are numbered 1, 2, 3 in list order.
        /// </summary>
        public override void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        {
            var pointNum = num;
            // checked makes num = int.MinValue throw OverflowException instead of wrapping to
            // int.MaxValue.
            pointNum = checked(pointNum - 1);

            // A position with no element is ignored, so the flag setters never create positions.
            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    GetPosition(uPosition).Points[pointNum].IsCrossed = isCrossed;
                else
                    throw new System.ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Same lookup and indexing as SetPointIsCrossed, applied to the flagged state.
        /// </summary>
        public override void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    GetPosition(uPosition).Points[pointNum].IsFlagged = isFlagged;
                else
                    throw new System.ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Same lookup and indexing as SetPointIsCrossed, applied to the highlighted state.
        /// </summary>
        public override void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    GetPosition(uPosition).Points[pointNum].IsHighlighted = isHighlighted;
                else
                    throw new System.ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Same lookup and indexing as SetPointIsCrossed, applied to the selected state.
        /// </summary>
        public override void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    GetPosition(uPosition).Points[pointNum].IsSelected = isSelected;
                else
                    throw new System.ArgumentOutOfRangeException("num");
            }
        }

        /// <summary>
        /// Getters follow the setters' indexing but return false when the position has no element.
        /// </summary>
        public override bool GetPointIsCrossed(uint uPosition, int num)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    return GetPosition(uPosition).Points[pointNum].IsCrossed;
                throw new System.ArgumentOutOfRangeException("num");
            }
            else
                return false;
        }

        public override bool GetPointIsFlagged(uint uPosition, int num)
        {

            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    return GetPosition(uPosition).Points[pointNum].IsFlagged;
                throw new System.ArgumentOutOfRangeException("num");
            }
            else
                return false;
        }

        public override bool GetPointIsHighlighted(uint uPosition, int num)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    return GetPosition(uPosition).Points[pointNum].IsHighlighted;
                throw new System.ArgumentOutOfRangeException("num");
            }
            else
                return false;
        }

        public override bool GetPointIsSelected(uint uPosition, int num)
        {
            var pointNum = num;
            pointNum = checked(pointNum - 1);

            if (PositionIsNotNull(uPosition))
            {
                if (GetPosition(uPosition).PointsCount >= pointNum)
                    return GetPosition(uPosition).Points[pointNum].IsSelected;
                throw new System.ArgumentOutOfRangeException("num");
            }
            else
                return false;
        }

        /// <summary>
        /// Delegates to each position's own SortPoints. The flag methods index points by list
        /// order, so any reordering there changes which point a given num refers to.
        /// </summary>
        public void SortPoints()
        {
            foreach (var point in mPositions)
            {
                point.SortPoints();
            }
        }
		#endregion
		
	}
}
