using System.Collections.Generic;
using System.Xml.Serialization;

namespace MiraVia
{
    public class PosData : Data
    {
        #region Fields

        private List<PosDataElement> positionData = new List<PosDataElement>();

        #endregion

        #region Properties

        /// <summary>
        /// Each element is written as an "Item" element with no wrapper. With no setter,
        /// XmlSerializer adds to this existing list when reading.
        /// </summary>
        [XmlElement("Item")]
        public List<PosDataElement> ItemsList { get => this.positionData; }

        #endregion

        public PosData() : base() { }

        /// <summary>
        /// Matches on the Id attribute, not the list position, so ids need not be contiguous or
        /// ordered.
        /// </summary>
        public override bool HasItemIndex(int index)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                if (this.ItemsList[i].Id == index)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the first element with this Id is updated; nothing is added when none matches.
        /// </summary>
        protected override void setInnerValue(int itemIndex, string itemValue)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                if (this.ItemsList[i].Id == itemIndex)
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
                if (this.ItemsList[i].Id == itemIndex)
                {
                    return this.ItemsList[i].Value;
                }
            }

            // This is reached only when no element carries the Id.
            throw new System.ArgumentOutOfRangeException();
        }

        #region Overridden

        public override int Count { get => this.ItemsList.Count; }

        /// <summary>
        /// If the id of a Position is found, the previously set value gets removed first.
        /// </summary>
        /// <param name="newElement"></param>
        public void SetItem(PosDataElement newElement)
        {
            // Removal followed by appending moves a replaced item to the end of the list, so list
            // order is change order, not Id order.
            this.removeIfHas(newElement.Id);

            this.ItemsList.Add(newElement);
            // The change is reported even when no earlier item was replaced.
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
            this.removeIfHas(id);

            this.ItemsList.Add(new PosDataElement()
            {
                Id = id, Value = val
            });
            this.notifyPropertyChanged("IsUpdated");
        }

        /// <summary>
        /// Only the first match is removed; a list read from XML with repeated Ids keeps the rest.
        /// </summary>
        protected override bool removeIfHas(int id)
        {
            for (int i = 0; i < this.ItemsList.Count; ++i)
            {
                if (this.ItemsList[i].Id == id)
                {
                    this.ItemsList.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
