/*
 * Keeps a list of sample type entries keyed by a string Id. Adding replaces any entry with the
 * same Id, and removing throws ArgumentOutOfRangeException when the Id is absent. Each successful
 * change passes "Conditions" to notifyPropertyChanged.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace MiraVia
{
    //Sample Type Filter
    public class SampleTypeFilter : Filter
    {
        //Filters
        private List<SampleTypeFilterElement> m_SampleTypesList = new List<SampleTypeFilterElement>();

        public SampleTypeFilter()
            : base()
        {
        }


        [XmlElement("SampleType")]
        public List<SampleTypeFilterElement> SampleTypesList
        {
            get { return m_SampleTypesList; }
        }

        /// <summary>
        /// Nothing is asserted here, so a null or empty id is just compared with ==, which is
        /// case-sensitive. It returns false unless an entry has exactly that Id.
        /// </summary>
        public bool HasSampleTypeId(string id)
        {
            for (int i = 0; i < m_SampleTypesList.Count; i++)
                if (m_SampleTypesList[i].Id == id)
                    return true;
            return false;
        }

        /// <summary>
        /// Any entry with the same Id is removed first, and the new one is appended at the end.
        /// </summary>
        public void AddSampleType(SampleTypeFilterElement newSample)
        {
            Debug.Assert(newSample != null);

            //Delete Sample if already exist
            DeleteSampleTypeById(newSample.Id);

            //add
            m_SampleTypesList.Add(newSample);
            notifyPropertyChanged("Conditions");
        }

        public void AddSampleType(string sampleId)
        {
            Debug.Assert(!string.IsNullOrEmpty(sampleId));

            //Delete Sample if already exist
            DeleteSampleTypeById(sampleId);

            //add
            m_SampleTypesList.Add(new SampleTypeFilterElement() { Id = sampleId });
            notifyPropertyChanged("Conditions");
        }

        /// <summary>
        /// Removes only the first match and raises no notification; it returns false when nothing
        /// matched.
        /// </summary>
        private bool DeleteSampleTypeById(string sampleId)
        {
            Debug.Assert(!string.IsNullOrEmpty(sampleId));

            for (int i = 0; i < m_SampleTypesList.Count; i++)
            {
                if (m_SampleTypesList[i].Id == sampleId)
                {
                    m_SampleTypesList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws when nothing was removed, unlike the silent deletion used by AddSampleType.
        /// </summary>
        public void RemoveSampleTypeById(string id)
        {
            Debug.Assert(!string.IsNullOrEmpty(id));

            if (DeleteSampleTypeById(id))
            {
                notifyPropertyChanged("Conditions");
            }
            else
                throw new System.ArgumentOutOfRangeException("out of ");
        }
    }
}
