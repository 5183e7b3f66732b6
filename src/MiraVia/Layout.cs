/*
 * Holds one layout: an integer ID and a list of positions, each found by a linear search on its
 * Id. SetPosition adds or updates an entry. The Get methods and the single-field Set methods need
 * the position to exist and throw ArgumentOutOfRangeException when it does not. Every change
 * raises PropertyChanged, and handlers are added and removed through a lock-free retry loop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;

namespace MiraVia {
    public class Layout : INotifyPropertyChanged {
        /// <summary>
        /// Every lookup below stops at the first matching Id, so a second entry with the same Id is
        /// never reached.
        /// </summary>
        protected List<LayoutPos> positions = new List<LayoutPos>();
        private int id;
        private PropertyChangedEventHandler onPropertyChanged;

        public Layout() {
        }

        [XmlAttribute("Id")]
        public int ID {
            get { return id; }
            set { id = value; OnPropertyChanged("ID"); }
        }

        /// <summary>
        /// The getter returns this field itself, so callers and XmlSerializer add to the live list
        /// directly, with no change notification.
        /// </summary>
        [XmlElement("Pos")]
        public List<LayoutPos> Positions {
            get { return positions; }
        }

        /// <summary>
        /// Adds or updates a position. If an entry with positionId exists, its Group and TypeId are
        /// overwritten in place; otherwise a new entry is appended. With positions [Id 3],
        /// SetPosition(5, 1, 2) appends an entry for Id 5, while SetPosition(3, 1, 2) changes Id 3
        /// in place.
        /// </summary>
        public void SetPosition(int positionId, int group, int typeId) {
            Debug.Assert(positionId >= 0);
            Debug.Assert(group >= 0);
            Debug.Assert(typeId >= 0);

            // This fires before the update or append, so subscribers run while the list still
            // holds the previous values.
            OnPropertyChanged("Positions");

            for (int i = 0; i < positions.Count; i++) {
                if (positions[i].Id == positionId) {
                    positions[i].Group = group;
                    positions[i].TypeId = typeId;
                    return;
                }
            }

            positions.Add(new LayoutPos() { Group = group, Id = positionId, TypeId = typeId });
        }

        /// <summary>
        /// Unlike SetPosition, the read accessors never create an entry, and an unknown Id throws.
        /// </summary>
        public int GetPositionGroup(int positionId) {
            Debug.Assert(positionId >= 0);
            for (int i = 0; i < positions.Count; i++) {
                if (positions[i].Id == positionId)
                    return positions[i].Group;
            }
            // Debug.Assert is compiled out of release builds, so there a negative Id is searched
            // for like any other and ends up here when nothing matches.
            throw new ArgumentOutOfRangeException("positionId");
        }

        public int GetPositionTypeId(int positionId) {
            Debug.Assert(positionId >= 0);
            for (int i = 0; i < positions.Count; i++) {
                if (positions[i].Id == positionId)
                    return positions[i].TypeId;
            }
            throw new ArgumentOutOfRangeException("positionId");
        }

        /// <summary>
        /// Changes only Group. Unlike SetPosition, it notifies after the change and throws if the
        /// position is missing.
        /// </summary>
        public void SetPositionGroup(int positionId, int group)
        {
            Debug.Assert(positionId >= 0);
            Debug.Assert(group >= 0);

            for (int i = 0; i < positions.Count; i++)
            {
                if (positions[i].Id == positionId)
                {
                    positions[i].Group = group;
                    OnPropertyChanged("Positions");
                    return;
                }
            }

            throw new ArgumentOutOfRangeException("positionId");
        }

        public void SetPositionTypeId(int positionId, int typeId) {
            Debug.Assert(positionId >= 0);
            Debug.Assert(typeId >= 0);

            for (int i = 0; i < positions.Count; i++) {
                if (positions[i].Id == positionId) {
                    positions[i].TypeId = typeId;
                    OnPropertyChanged("Positions");
                    return;
                }
            }

            throw new ArgumentOutOfRangeException("positionId");
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Reads the current delegate and builds the combined one. CompareExchange stores it only
        /// if the field still holds what was read; if another thread changed it in the meantime,
        /// the loop retries with the new value, so no subscription is lost.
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
            // Uses the same retry loop with Delegate.Remove; removing a handler that is not
            // subscribed leaves the invocation list unchanged.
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
            // Does nothing when no handler is subscribed; any change to the position list is
            // reported under the name "Positions".
            if (onPropertyChanged != null)
                onPropertyChanged(this, new PropertyChangedEventArgs(s));
        }
        #endregion
    }
}
