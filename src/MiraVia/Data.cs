using System.ComponentModel;
using System.Xml.Serialization;

namespace MiraVia
{
    /// <summary>
    /// This is represneted as: Count=16
    /// <PositionsData>
    ///     <Item Id="1">A01</Item>
    /// <To>
    ///     <Item Id="2">H05</Item>
    /// </PositionsData>
    /// </summary>
    public abstract class Data : INotifyPropertyChanged
    {
        [XmlIgnore]
        public abstract int Count { get; }

        /// <summary>
        /// Subclasses throw ArgumentOutOfRangeException when no item matches, so callers should
        /// check HasItemIndex first.
        /// </summary>
        public string GetValue(int itemIndex) => this.getInnerValue(itemIndex);

        public void SetValue(int itemIndex, string itemValue)
        {
            if (this.HasItemIndex(itemIndex))
            {
                this.setInnerValue(itemIndex, itemValue);
                // Every change is reported under the single name IsUpdated, even when the new
                // value equals the old one.
                this.notifyPropertyChanged("IsUpdated");
            }
            else throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Removes the item by the provided id, if such exists.
        /// Otherwise, throwns an exception.
        /// </summary>
        /// <param name="id">The id to find and remove.</param>
        public void RemoveItem(int id)
        {
            // Unlike SetItem, removing an absent id throws instead of doing nothing.
            if (this.removeIfHas(id))
            {
                this.notifyPropertyChanged("IsUpdated");
            }
            else throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Determines whether the current inner list has a certain index in the positions list.
        /// </summary>
        public abstract bool HasItemIndex(int index);

        protected Data() { }

        protected abstract void setInnerValue(int itemIndex, string itemValue);
        protected abstract string getInnerValue(int itemIndex);
        protected abstract bool removeIfHas(int id);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void notifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
