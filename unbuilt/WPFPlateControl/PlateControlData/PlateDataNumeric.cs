/*
 * Stores one numeric value per plate position as an invariant-culture string inside
 * NumericDataElement entries, serialized under a plateControl root with one pos element per
 * position. Positions are 1-based IDs that GetPositionElement looks up after a bounds check
 * against the PositionsDown by PositionsAcross grid, or against that grid grown by one row and one
 * column when skipPositionChecks is set. SetPointNumeric and SetPointString create the element on
 * first use and overwrite its value after that. GetPosHoverText and MaxValue parse the stored
 * strings back into numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using System.Xml.Serialization;
using WPFPlateControl.PlateControlData.Element;

namespace WPFPlateControl.PlateControlData
{
	[XmlRoot("plateControl")]
	public class PlateDataNumeric : PlateData
	{
		#region Public Variables
		public PlateDataNumeric()
		{
		}
		
		/// <summary>
		/// Getter-only list, so XmlSerializer fills it by adding each pos element when loading.
		/// </summary>
		[XmlElement("pos")]
		public List<NumericDataElement> Positions { get { return mPositions; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns null when the number is in range but no element carries that ID; out-of-range
		/// numbers throw from GetPositionElement.
		/// </summary>
		public NumericDataElement GetPosition(uint pos)
		{
			return GetPositionElement(pos) as NumericDataElement;
		}

		#endregion
		
		#region Private Variables
		
        List<NumericDataElement> mPositions = new List<NumericDataElement>();
		
		#endregion

		#region Private Methods

		internal override BaseDataElement GetPositionElement(uint uPosition)
		{
            if (skipPositionChecks == false)
			{
				// In normal mode valid numbers run from 1 to PositionsDown*PositionsAcross, e.g.
				// 1..96 for an 8 by 12 grid.
				if (uPosition > (PositionsDown * PositionsAcross) || uPosition == 0)
					throw new System.ArgumentOutOfRangeException("uPosition");
			}
			else
			{
				// With checks relaxed the limit grows by one row and one column, e.g. 9*13 = 117
				// for an 8 by 12 grid.
				if(uPosition > ((PositionsDown + 1) * (PositionsAcross +1)) || uPosition == 0)
				{
					throw new System.ArgumentOutOfRangeException("uPosition");
				}
			}

            // Fast path when the list holds exactly one element per grid position: element N is
            // tried at index N-1, e.g. position 13 at index 12. The ID is still compared because
            // the list need not be in ID order.
            if (mPositions.Count == PositionsDown * PositionsAcross && uPosition <= mPositions.Count)
            {
                int pos = (int)uPosition - 1;
                if (mPositions[pos].ID == (int)uPosition)
                {
                    return mPositions[pos];
                }
            }

            // Fallback linear search by ID for partial or reordered lists.
            for (int i = 0; i < mPositions.Count; i++)
            {
                if ((int)uPosition == mPositions[i].ID)
                {
                    return mPositions[i];
                }
            }
            return (NumericDataElement)null;
		}
		
		/// <summary>
		/// Takes a zero-based list index, not a position ID, and returns whatever element sits
		/// there; addEmptyPositions uses this to copy another plate's elements in list order.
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
		
		public override void SetPointNumeric(uint uPosition, double dData)
		{

            if (PositionIsNotNull(uPosition) == false)
			{
				NumericDataElement newPos = new NumericDataElement();
				newPos.ID = (int)uPosition;
				// Stored with the invariant culture, so 1.5 becomes "1.5" whatever the current
				// locale is; GetPosHoverText converts it back for display.
				newPos.Value = dData.ToString(CultureInfo.InvariantCulture);

				mPositions.Add(newPos);
			}
			else
			{
				GetPosition(uPosition).Value = dData.ToString(CultureInfo.InvariantCulture);
			}
			
			// Gives a position whose colour is still transparent a visible black text colour; a
			// non-transparent colour is kept.
			if(GetPositionElement(uPosition).DataColour == Colors.Transparent)
				GetPositionElement(uPosition).DataColour = Colors.Black;
		}
		
		/// <summary>
		/// Same create-or-overwrite flow as SetPointNumeric, but the text is stored as given and
		/// DataColour is not touched.
		/// </summary>
		public override void SetPointString(uint uPosition, string sData)
		{
            if (PositionIsNotNull(uPosition) == false)
			{
				NumericDataElement newPos = new NumericDataElement();
				newPos.ID = (int)uPosition;
				newPos.Value = sData.ToString(CultureInfo.InvariantCulture);

				mPositions.Add(newPos);
			}
			else
			{
				GetPosition(uPosition).Value = sData.ToString(CultureInfo.InvariantCulture);
			}
		}
		
		/// <summary>
		/// Clears values only, so the elements, their IDs and their display attributes remain and
		/// PointsCount does not change.
		/// </summary>
		public override void RemoveAllPoints()
		{
			foreach (NumericDataElement p in mPositions)
			{
				p.Value = null;
			}
		}

        public override void RemoveAttributes()
        {
            foreach (var p in mPositions)
            {
                RemoveBaseAttributes(p);
            }

        }

		public override int PointsCount()
		{
			return mPositions.Count;
		}
		
		/// <summary>
		/// Appends one valueless element for each element of the other data object, copying its ID,
		/// colours, hover text and flags, which gives a numeric copy of that layout.
		/// </summary>
		protected override void addEmptyPositions(PlateData oldDataObject)
		{
			for (int i = 0; i < oldDataObject.TotalPoints; i++)
			{
				BaseDataElement NewPoint;
				{
					NumericDataElement p = new NumericDataElement();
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
					mPositions.Add((NumericDataElement)NewPoint);
				}
			}
		}
		
		internal override int TotalPoints
		{
			get { return mPositions.Count; }
		}

        protected override void addNewPositionByNumber(uint uPosition)
        {
            mPositions.Add(
                new NumericDataElement { ID = (int)uPosition });
        }

        public override string GetPosHoverText(uint uPosition)
        {
            string hoverText = base.GetPosHoverText(uPosition);
            string posValueString;

            // Explicit hover text takes precedence. For textual plates the base text is returned
            // even when it is empty, so stored values are not reformatted as numbers.
            if (!string.IsNullOrEmpty(hoverText) || PlateControlDataType == Enumerations.PlateControlDataType.Textual)
                return hoverText;
            if (GetPosition(uPosition) != null && !string.IsNullOrEmpty(GetPosition(uPosition).Value))
            {
                // Converts the invariant string to the current culture, e.g. "1.5" shows as "1,5"
                // under a culture that uses a decimal comma.
                posValueString = double.Parse(GetPosition(uPosition).Value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(posValueString))
                    return posValueString;
            }
            return null;
        }

        public double MaxValue
        {
            get
            {
                // Starts at int.MinValue as a double, which is also the result when the list is
                // empty or no value parses.
                var maxValue = -2147483648.0;
                // AllowThousands lets a value like "1,234.5" count as 1234.5 alongside plain
                // numbers.
                foreach (var point in mPositions)
                {
                    // Values that are not invariant-culture numbers, empty ones or text, are skipped.
                    if (double.TryParse(point.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value) && value > maxValue)
                        maxValue = value;
                }
                return maxValue;
            }
        }
		#endregion
		
	}
}
