/*
 * Records a repeat count and a list of layout references by id, serialized as a Repeat attribute
 * and Layout elements. HasLayout scans the list linearly, and AddLightLayout uses it to keep each
 * id at most once. RemoveLightLayout deletes the first match and throws when none exists, so
 * Sequence checks HasLayout before calling it. Only Repeat raises change notification; layout
 * edits raise none here.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MiraVia
{
	public class Step : INotifyPropertyChanged
	{
        #region Fields

        private int _repeat;
        private List<LightLayout> _lightLayoutRange = new List<LightLayout>();

        #endregion Fields

        #region Constructors

        public Step()
		{
		}

        #endregion Constructors

        #region Properties

        [XmlAttribute("Repeat")]
        public int Repeat
        {
            get { return _repeat; }
            set
            {
                // There is no range check: any int, including zero or a negative value, is stored
                // and notified.
                _repeat = value;

                RaisePropertyChanged("Repeat");
            }
        }

        #endregion Properties

        #region Methods

        public bool HasLayout(int id)
        {
            Debug.Assert(id >= 0, "MiraVia.HasLayout: invalid id");

            for (int i = 0; i < _lightLayoutRange.Count; i++)
                if (_lightLayoutRange[i].ID == id)
                    return true;

            return false;
        }

        public void AddLightLayout(int id)
        {
            Debug.Assert(id >= 0, "MiraVia.AddLightLayout: invalid id");

            // Duplicate adds are ignored, so adding id 3 twice leaves a single entry with ID 3.
            if (!HasLayout(id))
                _lightLayoutRange.Add(new LightLayout() { ID=id });
        }

        public void RemoveLightLayout(int id)
        {
            Debug.Assert(id >= 0, "MiraVia.RemoveLightLayout: invalid id");

            for (int i = 0; i < _lightLayoutRange.Count; i++)
                if (_lightLayoutRange[i].ID == id)
                {
                    _lightLayoutRange.RemoveAt(i);
                    // Stopping at the first match is enough because AddLightLayout never adds an
                    // id twice.
                    return;
                }

            // Reached only when no entry carries the id.
            throw new System.ArgumentOutOfRangeException("id");
        }

        #endregion Methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            Debug.Assert(!string.IsNullOrEmpty(name), "MiraVia.RaisePropertyChanged: name was invalid");

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged Members

        [XmlElement("Layout")]
        public List<LightLayout> RangeOfLightLayouts
        {
            // Has no setter so that serialization can fill the list; additions made through it
            // bypass the duplicate check.
            get { return _lightLayoutRange; }
        }
    }
}
