/*
 * Represents one position in a layout: an Id, a sample type Id and a group number, each raising
 * PropertyChanged when set. It also carries a cache object that is neither serialized nor
 * announced. Id, TypeId and Group map to XML attributes, and ComparePositionsById orders positions
 * by Id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;

namespace MiraVia {
    public class LayoutPos : INotifyPropertyChanged {
        private int id;
        private int type;
        private int group;
        private PropertyChangedEventHandler onPropertyChanged;
        /// <summary>
        /// Null on a new instance; LayoutDefinition.SetupCache assigns it after loading.
        /// </summary>
        private MiraVia.Caching.CacheStructure cache;

        public LayoutPos() {
        }

        [XmlAttribute("Id")]
        public int Id {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// With DefaultValue(0), the serializer leaves TypeId out when it is 0, and a missing
        /// attribute reads back as 0.
        /// </summary>
        [XmlAttribute("TypeId"),DefaultValue(0)]
        public int TypeId{
            get { return type; }
            set { type = value; OnPropertyChanged("TypeId");}            
        }

        [XmlAttribute("Group")]
        public int Group{
            get { return group; }
            set { group = value; OnPropertyChanged("Group"); }
        }

        [XmlIgnore]
        public MiraVia.Caching.CacheStructure Cache
        {
            get { return cache; }
            set { cache = value; }
        }

        /// <summary>
        /// Each assignment goes through its property, so three PropertyChanged events fire; Cache
        /// keeps its value.
        /// </summary>
        public void Clear() {
            Id = 0;
            TypeId = 0;
            Group = 0;
        }

        /// <summary>
        /// Matches the Comparison&lt;LayoutPos&gt; signature, so it can be passed to List.Sort.
        /// With Ids 7 and 2, int.CompareTo gives a positive result and 2 sorts first.
        /// </summary>
        public static int ComparePositionsById(LayoutPos x, LayoutPos y) {
            Debug.Assert(x != null);
            Debug.Assert(y != null);

            return x.Id.CompareTo(y.Id);
        }

        private void OnPropertyChanged(string s) {
            Debug.Assert(!String.IsNullOrEmpty(s));
            // Raised synchronously on the setting thread after the field has been updated.
            if (onPropertyChanged != null)
                onPropertyChanged(this, new PropertyChangedEventArgs(s));
        }

        /// <summary>
        /// CompareExchange stores the combined delegate only if no other thread has changed the
        /// field since it was read; otherwise the loop retries with the newer value.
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
                        (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    onPropertyChangedHandler =
                        System.Threading.Interlocked.CompareExchange
                        <PropertyChangedEventHandler>
                        (ref onPropertyChanged, newHandlerTemp, newHandler);
                }
                while (onPropertyChangedHandler != newHandler);
            }
        }
    }
}
