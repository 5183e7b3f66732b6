using System.Collections.Generic;
using System.Xml.Serialization;

namespace MiraVia
{
    /// <summary>
    /// This is represneted as: Count=16
    /// <PositionsData>
    ///     <Item Group="1">01</Item>
    /// <To>
    ///     <Item Group="2">08</Item>
    /// </PositionsData>
    /// </summary>
    public class SampleTypeData : Data
    {
        #region Fields

        /// <summary>
        /// Items are keyed by Group rather than by position Id; otherwise the rules match PosData.
        /// </summary>
        private List<SampleTypeDataElement> positionData = new List<SampleTypeDataElement>();

        #endregion

        #region Properties

        /// <summary>
        /// Each element is written as an "Item" element carrying a Group attribute; with no setter,
        /// XmlSerializer fills this existing list when reading.
        /// </summary>
        [XmlElement("Item")]
        public List<SampleTypeDataElement> ItemsList { get => this.positionData; }

        #endregion

        public SampleTypeData() : base() { }

        public override bool HasItemIndex(int index)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                // Group values are compared directly, so the index passed in is a group number,
                // not a list index.
                if (this.ItemsList[i].Group == index)
                    return true;
            }

            return false;
        }

        protected override void setInnerValue(int itemIndex, string itemValue)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                // Only the first element with this group is updated.
                if (this.ItemsList[i].Group == itemIndex)
                {
                    this.ItemsList[i].Value = itemValue;
                    break;
                }
            }
        }

        protected override string getInnerValue(int itemIndex)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                if (this.ItemsList[i].Group == itemIndex)
                {
                    return this.ItemsList[i].Value;
                }
            }

            // Thrown when no element has the requested group.
            throw new System.ArgumentOutOfRangeException();
        }

        #region Overridden

        /// <summary>
        /// Count is derived from the list and is kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public override int Count { get => this.ItemsList.Count; }

        protected override bool removeIfHas(int id)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                // A list read from XML with a repeated group loses only the first entry here.
                if (this.ItemsList[i].Group == id)
                {
                    this.ItemsList.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If the id of a Position is found, the previously set value gets removed first.
        /// </summary>
        /// <param name="newElement"></param>
        public void SetItem(SampleTypeDataElement newElement)
        {
            // Replacing a group moves its entry to the end of the list.
            this.removeIfHas(newElement.Group);

            this.ItemsList.Add(newElement);

            this.notifyPropertyChanged("IsUpdated");
        }

        /// <summary>
        /// Removes the existing value at the ID specified.
        /// Then adds a firm value. Use <see cref="RemoveItem(int)"/> to erase the value at Id position,
        /// and remove item. No other position is changed.
        /// </summary>
        /// <param name="id">Position ID</param>
        /// <param name="val">Value to drop in</param>
        public void SetItem(int id, string val)
        {
            bool hadItem = this.removeIfHas(id);

            // The new entry is added whether or not one was removed, so each call leaves exactly
            // one entry for the group if there was at most one before.
            this.ItemsList.Add(new SampleTypeDataElement()
            {
                Group = id,
                Value = val
            });

            this.notifyPropertyChanged("IsUpdated");
        }

        #endregion
    }
}
