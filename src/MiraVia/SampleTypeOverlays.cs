/*
 * Keeps an ordered list of sample-type overlays for XML serialization, writing each item as an
 * "Overlay" element. The indexer, count and add method all work on that same backing list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;


namespace MiraVia
{
    /// <summary>
    /// This class simply holds a list of SampleTypeOverlay's and exposes some methods.
    /// </summary>
    public class SampleTypeOverlays : IOverlays
    {
        [XmlIgnore]
        private List<SampleTypeOvelay> mOverlays = new List<SampleTypeOvelay>();

        /// <summary>
        /// This property has only a getter, so XmlSerializer adds deserialized overlays into the
        /// existing list instead of replacing it.
        /// </summary>
        [XmlElement("Overlay")]
        public List<SampleTypeOvelay> RangeOfOverlays
        {
            get { return mOverlays; }
        }

        [XmlIgnore]
        public SampleTypeOvelay this[int index]
        {
            get { return mOverlays[index]; }
        }

        [XmlIgnore]
        public int Count
        {
            get { return mOverlays.Count; }
        }

        //Add overlay
        public void AddOverlay(SampleTypeOvelay overlay)
        {
            // The assert runs only in debug builds, so release builds still add a null.
            Debug.Assert(overlay != null);

            mOverlays.Add(overlay);
        }
    }
}
