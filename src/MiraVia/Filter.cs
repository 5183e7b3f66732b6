using System.ComponentModel;

namespace MiraVia
{
    /// <summary>
    /// The base of an overlay's filters (PosFilter, SampleTypeFilter): tells of changes to what they select, as Data
    /// does for an overlay's data (the older library holding it is not in the repo).
    /// </summary>
    public abstract class Filter : INotifyPropertyChanged
    {
        protected Filter() { }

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
