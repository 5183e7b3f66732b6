namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Serialization;

    using NormeRex.Desktop.PlateControl.Enumerations;
    using NormeRex.Desktop.PlateControl.Exceptions;
    using NormeRex.Desktop.PlateControl.PlateControlData.Element;
    using NormeRex.Types;

    /// <summary>
    /// Stores information about a single plate.
    /// Holds positions and provides methods to retrieve
    /// points by indexing and by name.
    /// </summary>
    [XmlRoot("plateControl")]
    public class PlateDataNumeric : PlateData
    {
        #region Attributes

        /// <summary>
        /// List of positions in plate
        /// </summary>
        private List<NumericDataElement> positions;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PlateDataNumeric" /> class.
        /// </summary>
        public PlateDataNumeric()
            : base()
        {
            // Starts empty; wells are added only when a value is first set, by
            // addNewPositionByNumber, or by addEmptyPositions, so the list can hold fewer entries
            // than the plate has wells.
            this.positions = new List<NumericDataElement>();
        }
        
        #endregion
        
        #region Properties (Public)

        /// <summary>
        /// Gets a Array of NumericDataElement positions for XML serialisation.
        /// </summary>
        [XmlElement("pos")]
        public List<NumericDataElement> Positions
        {
            get
            {
                // Returns the live list, not a copy; the XML serialiser fills it in place on load,
                // which is why there is no setter.
                return this.positions;
            }
        }
        
        /// <summary>
        /// Gets the a particular data position within the plate 
        /// model by position
        /// </summary>
        /// <param name="pos">
        /// Position to return.
        /// </param>
        /// <returns>
        /// NumericDataElement of specific position.
        /// </returns>
        public NumericDataElement GetPosition(uint pos)
        {
            // Yields null both when no element has this number and when the stored element is of
            // another type.
            return GetBaseDataPosition(pos) as NumericDataElement;
        } 

        #endregion

        #region Methods (Public)
        #region PlateData Overrides
        #region Positional Data

        internal override BaseDataElement GetBaseDataPosition(uint pos)
        {
            // Plates loaded from XML accept numbers up to (down+1)*(across+1), e.g. 9*13 = 117 on
            // an 8 by 12 plate, while built plates stop at down*across = 96.
            if (isFromXml)
            {
                // Zero is always rejected because well numbers are one-based.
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
            // Fast path only for a full plate: when the list is full and the element at pos-1
            // carries ID pos, it is returned without a search.
            if (positions.Count == PositionsDown*PositionsAcross && pos <= positions.Count)       //Assume that all the positions are in order
            {
                // A full list is not proof of order, so the ID is checked before the shortcut is
                // used; on a mismatch the linear search below runs instead.
                if (positions[(int)pos - 1].ID == (int)pos)
                {
                    return positions[(int)pos - 1];
                }
            } 
            // Linear search by ID covers sparse or unordered lists, such as those built by
            // SetPointNumeric in call order.
            for (int i = 0; i < positions.Count; i++)
            {
                if (pos == positions[i].ID)
                {
                    return positions[i];
                }
            }
            // A valid number with no stored element gives null rather than an exception; callers
            // must check.
            return null;        //No position found
        }

        internal override BaseDataElement GetBaseDataPositionByNumber(int num)
        {
            // Index bound is exclusive in the XML case, but in the built case num equal to
            // down*across passes and then depends on the list being longer than that.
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
            // Takes a zero-based list index, not a well ID; entries follow list order, which need
            // not match well numbering.
            return positions[num];
        }

        #endregion

        #region Plate Data Manipulation

        /// <summary>
        /// Sets a Double data point within a position on the plate
        /// </summary>
        /// <param name="uPosition">
        /// Position to set point within
        /// </param>
        /// <param name="dData">
        /// Data to set
        /// </param>
        public override void SetPointNumeric(uint uPosition, double dData)
        {
            // The value is stored as invariant-culture text so the XML file reads the same
            // whatever the machine locale.
            if (!this.PositionIsNotNull(uPosition))       
            {
                //position not already occupied
                NumericDataElement newPosition = new NumericDataElement
                {
                    ID = (int)uPosition,
                    Value = dData.ToString(CultureInfo.InvariantCulture)    //should include all necessary significant figures
                };
                this.positions.Add(newPosition);
            }
            else
            {
                //position exists
                this.GetPosition(uPosition).Value = dData.ToString(CultureInfo.InvariantCulture);
            }
            // A new or never-coloured well starts Transparent; setting a number makes its data
            // colour Black so the value shows.
            if (this.GetBaseDataPosition(uPosition).DataColour == Colors.Transparent)
            {
                this.GetBaseDataPosition(uPosition).DataColour = Colors.Black;
            }
        }

        /// <summary>
        /// Sets a String data point within a position on the PlatePanel
        /// </summary>
        /// <param name="uPosition">
        /// Position to set point within
        /// </param>
        /// <param name="sData">
        /// Data to set
        /// </param>
        public override void SetPointString(uint uPosition, string sData)
        {
            // Overwrites any numeric value held at this position; the data colour is left as it
            // is.
            if (!this.PositionIsNotNull(uPosition))
            {
                //position not already occupied
                NumericDataElement newPosition = new NumericDataElement
                {
                    ID = (int)uPosition,
                    Value = sData.ToString(CultureInfo.InvariantCulture)
                };
                this.positions.Add(newPosition);
            }
            else
            {
                //position exists
                this.GetPosition(uPosition).Value = sData.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Removes all the data points from all positions in plate model.
        /// </summary>
        public override void RemoveAllPoints()
        {
            foreach (NumericDataElement position in this.positions)
            {
                // Only values are cleared; elements stay in the list so colours and flags survive.
                position.Value = null;
            }
        }

        /// <summary>
        /// Removes all attributes from all positions
        /// (colour, visibility, etc.) but keep the data
        /// </summary>
        public override void RemoveAttributes()
        {
            foreach (NumericDataElement position in this.positions)
            {
                PlateData.RemoveBaseAttributes(position);
            }
        }

        #region Private XML Methods

        /// <summary>
        /// Returns the number of points in the plate model.
        /// </summary>
        /// <returns>
        /// Number (Integer) of points
        /// </returns>
        public override int PointsCount()
        {
            // Counts stored positions, not wells on the plate, and a position whose value was
            // cleared still counts.
            return this.positions.Count;
        }

        protected override void addEmptyPositions(PlateData oldDataObject)
        {
            // Copies display state but no data from the other plate, giving a plate of this type
            // with the same wells and looks.
            for (int i = 0; i < oldDataObject.positionsCount; i++)
            {
                BaseDataElement fromOld = oldDataObject.GetBaseDataPositionByNumber(i);
                positions.Add(new NumericDataElement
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

        protected override void addNewPositionByNumber(uint uPosition)
        {
            positions.Add(new NumericDataElement { ID = (int)uPosition });
        }
        #endregion

        #endregion

        #region Plate Display Manipulation

        /// <summary>
        /// Gets the Hover Text for a position on the plate
        /// </summary>
        /// <param name="uPosition">
        /// Position to get hover text of.
        /// </param>
        /// <returns>
        /// Hover text (string) for position
        /// </returns>
        public override string GetPosHoverText(uint uPosition)
        {
            string bAns = base.GetPosHoverText(uPosition);
            // Explicit hover text wins; textual plates never fall back to the number.
            if (!string.IsNullOrEmpty(bAns) || this.PlateControlDataType == PlateControlDataType.Textual)
            {
                return bAns;
            }
            var element = GetPosition(uPosition);
            if (element == null)
            {
                return "";
            }
            double value;
            // Values that do not parse as invariant-culture numbers, including null or text, give
            // an empty hover string.
            if (double.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                // Parsed invariant, shown in the user's culture, e.g. stored "1.5" shows as "1,5"
                // under a comma-decimal locale.
                return value.ToString(CultureInfo.CurrentCulture);
            }
            return "";
        }

        #endregion 

        public double MaxValue
        {
            get
            {
                // Starts at int.MinValue, so an empty plate or one with no values returns
                // -2147483648 rather than NaN.
                double max = int.MinValue;
                foreach (var position in positions)
                {
                    // Values that do not parse as invariant-culture numbers, empty ones or text,
                    // are skipped.
                    double value;
                    if (double.TryParse(position.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value) && value > max)
                    {
                        max = value;
                    }
                }
                return max;
            }
        }

        #endregion 
        #endregion
    }
}
