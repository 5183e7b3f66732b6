/*
 * Holds a set of Layout objects told apart by their ID, along with a width, a height and a layout
 * type. The public LayoutsType is mirrored into an internal placement kind, and the serialized
 * Type attribute is built from that kind, so both must be changed through the LayoutsType setter.
 * Lookups scan the list linearly. AddLayout replaces by ID, GetLayout returns null when the ID is
 * absent, and RemovelayoutById throws. The constructor resets everything to zero and Plate.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;

namespace MiraVia {
    public class Layouts : INotifyPropertyChanged {
        /// <summary>
        /// Receives values assigned to Count, such as the Count attribute on load; the Count getter
        /// reports the list size instead.
        /// </summary>
        protected int layoutsCount;
        private int width;
        private int height;
        private LayoutType layoutsType;
        private PropertyChangedEventHandler onPropertyChanged;
        private BatchSettings.PlacementKind innerLayoutsType;
        private List<Layout> container = new List<Layout>();

        public Layouts() {            
            Reset();
        }

        /// <summary>
        /// On save this writes the actual number of layouts, for example 3 after three AddLayout
        /// calls with distinct IDs.
        /// </summary>
        [XmlAttribute("Count")]
        public int Count {
            get { return container.Count; }
            set { layoutsCount = value; OnPropertyChanged("LayoutsCount"); }
        }

        [XmlIgnore]
        public Layout this[int index] {
            get {
                return container[index];
            }
        }

        [XmlAttribute("Width"),DefaultValue(0)]
        public int Width {
            get { return width; }
            set { width = value; OnPropertyChanged("Width"); }
        }

        [XmlAttribute("Height"), DefaultValue(0)]
        public int Height
        {
            get { return height; }
            set { height = value; OnPropertyChanged("Height"); }
        }

        /// <summary>
        /// Written from the inner placement kind, which is why Save sets that kind to None to drop
        /// the attribute. On read, "None" maps to Plate, and any other name is parsed
        /// case-insensitively into LayoutType, so an unknown name throws.
        /// </summary>
        [XmlAttribute("Type"), DefaultValue("None")]
        public string LayoutsTypeString{
            get { return InnerLayoutsType.ToString(); }
            set { if (value == "None") LayoutsType = LayoutType.Plate; else LayoutsType = (LayoutType)Enum.Parse(typeof(LayoutType), value, true); }
        }

        [XmlIgnore]
        public LayoutType LayoutsType {
            get { return layoutsType; }
            set {
                layoutsType = value;
                // The name is parsed back into a boxed LayoutType and unboxed as PlacementKind, so
                // the inner kind gets the member with the same underlying value as layoutsType.
                InnerLayoutsType = (BatchSettings.PlacementKind)Enum.Parse(typeof(LayoutType), layoutsType.ToString(), true);                
                OnPropertyChanged("LayoutsType"); 
            }
        }

        [XmlIgnore]
        internal BatchSettings.PlacementKind InnerLayoutsType{
            get { return innerLayoutsType; }
            set { innerLayoutsType = value; }
        }

        /// <summary>
        /// The serializer adds each Layout element to this live list through the getter.
        /// </summary>
        [XmlElement("Layout")]
        public List<Layout> RangeOfLayouts {
            get { return container; }
        }

        /// <summary>
        /// An existing entry with the same ID is removed and the new one appended, so a replaced
        /// layout moves to the end. Adding a new ID 1 to IDs [1, 2, 3] gives [2, 3, 1].
        /// </summary>
        public void AddLayout(Layout newLayout) {
            Debug.Assert(newLayout != null);

            for (int i = 0; i < container.Count; i++) {
                if (container[i].ID == newLayout.ID) {
                    container.RemoveAt(i);
                    break;
                }
            }

            container.Add(newLayout);

            OnPropertyChanged("Layouts");
        }

        /// <summary>
        /// Returns null when no layout has that ID, whereas RemovelayoutById throws.
        /// </summary>
        public Layout GetLayout(int layoutId) {
            Debug.Assert(layoutId >= 0);

            for (int i = 0; i < container.Count; i++) {
                if (container[i].ID == layoutId)
                    return container[i];
            }
            return null;
        }

        public bool HasLayoutId(int id)
        {
            Debug.Assert(id >= 0);

            for (int i = 0; i < container.Count; i++)
            {
                if (container[i].ID == id)
                    return true;
            }

            return false;
        }

        public void RemovelayoutById(int id) {
            Debug.Assert(id >= 0);

            for (int i = 0; i < container.Count; i++) {
                if (container[i].ID == id) {
                    container.RemoveAt(i);
                    OnPropertyChanged("Layouts");
                    return;
                }
            }

            // When the ID is absent, nothing is removed and no event fires before the throw.
            throw new ArgumentOutOfRangeException("layoutId");
        }

        /// <summary>
        /// Assigning Count = 0 only stores 0 in layoutsCount and raises "LayoutsCount"; Clear is
        /// what empties the list. Setting LayoutsType to Plate also sets the inner placement kind.
        /// </summary>
        internal void Reset() {
            container.Clear();
            Count = 0;
            Width = 0;
            Height = 0;
            LayoutsType = MiraVia.LayoutType.Plate;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// CompareExchange stores the new delegate only if the field still holds the one read, and
        /// otherwise the loop retries, so concurrent subscriptions are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler onPropertyChangedHandler = onPropertyChanged;
                PropertyChangedEventHandler newHandler;
                do {
                    newHandler = onPropertyChangedHandler;
                    PropertyChangedEventHandler newHandlerTemp =
                        (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    onPropertyChangedHandler =
                        System.Threading.Interlocked.
                        CompareExchange<PropertyChangedEventHandler>
                        (ref onPropertyChanged, newHandlerTemp, newHandler);
                }
                while (onPropertyChangedHandler != newHandler);
            }
            remove {
                PropertyChangedEventHandler onPropertyChangedHandler = onPropertyChanged;
                PropertyChangedEventHandler newHandler;
                do {
                    newHandler = onPropertyChangedHandler;
                    PropertyChangedEventHandler newHandlerTemp =
                        (PropertyChangedEventHandler)
                        Delegate.Remove(newHandler, value);
                    onPropertyChangedHandler =

                        System.Threading.Interlocked.CompareExchange
                        <PropertyChangedEventHandler>
                        (ref onPropertyChanged, newHandlerTemp, newHandler);
                }
                while (onPropertyChangedHandler != newHandler);
            }
        }

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string s) {
            Debug.Assert(!String.IsNullOrEmpty(s));
            // Changes to the list are reported as "Layouts" and Count assignments as
            // "LayoutsCount"; other events carry the property name.
            if (onPropertyChanged != null)
                onPropertyChanged(this, new PropertyChangedEventArgs(s));
        }
        #endregion
    }
}
