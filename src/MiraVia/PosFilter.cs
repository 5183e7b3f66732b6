/*
 * Keeps a list of position entries, each pairing a position Id with a layout number. Adding
 * replaces any entry with the same Id, and every successful change passes "Cassettes" to
 * notifyPropertyChanged. Lookups scan the list in order and throw ArgumentOutOfRangeException when
 * no Id matches, while HasPosId only reports whether an entry exists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace MiraVia
{
    //Pos Filter
    public class PosFilter : Filter
    {
        //Filters
        private List<PosFilterElement> m_PosList = new List<PosFilterElement>();

        public PosFilter()
            : base()
        {
        }

        /// <summary>
        /// There is no setter: XmlSerializer fills a getter-only list by adding to the instance it
        /// returns, and each entry is written as a repeated Pos element with no wrapper.
        /// </summary>
        [XmlElement("Pos")]
        public List<PosFilterElement> PosList
        {
            get { return m_PosList; }
        }

        public bool HasPosId(int id)
        {
            Debug.Assert(id >= 0);
            foreach (var elem in m_PosList)
                if (elem.Id == id) return true;
            return false;
        }

        public void RemovePosById(int id)
        {
            Debug.Assert(id >= 0);

            // Unlike the private helper, this throws when the Id is absent, so a missing entry is
            // never silently ignored.
            if (RemovePosInternalById(id))
            {
                notifyPropertyChanged("Cassettes");
            }
            else
                throw new System.ArgumentOutOfRangeException("out of not found");
        }

        /// <summary>
        /// Removes only the first entry with this Id and reports whether one was found. It raises
        /// no notification, so each caller decides whether to notify.
        /// </summary>
        private bool RemovePosInternalById(int sampleId)
        {
            Debug.Assert(sampleId >= 0);

            for (int i = 0; i < m_PosList.Count; i++)
            {
                if (m_PosList[i].Id == sampleId)
                {
                    m_PosList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adding has replace behaviour: an entry with the same Id is dropped and the new one goes
        /// to the end, so Ids [1,2] become [2,1] after adding Id 1.
        /// </summary>
        public void AddPos(PosFilterElement newPos)
        {
            Debug.Assert(newPos != null);

            //Delete Pos if already exist
            RemovePosInternalById(newPos.Id);

            //add
            m_PosList.Add(newPos);
            notifyPropertyChanged("Cassettes");
        }

        /// <summary>
        /// add new pos
        /// </summary>
        /// <param name="posId">id of the pos in GrabSeq</param>
        /// <param name="layoutNumber">(n LOSE) the pos sub is in, id in the nodeList</param>
        public void AddPos(int posId, int layoutNumber)
        {
            // Builds a new element from the two numbers and applies the same replace-then-append
            // rule as the other overload.
            Debug.Assert(posId >= 0);
            Debug.Assert(layoutNumber >= 0);

            //Delete Pos if already exist
            RemovePosInternalById(posId);

            //add
            m_PosList.Add(new PosFilterElement() { Id = posId, LayoutNumber = layoutNumber });
            notifyPropertyChanged("Cassettes");
        }

        /// <summary>
        /// Returns the stored element itself, so changes made through it raise no notification.
        /// </summary>
        public PosFilterElement GetPosById(int id)
        {
            Debug.Assert(id >= 0);
            for (int i = 0; i < m_PosList.Count; i++)
                if (m_PosList[i].Id == id) return m_PosList[i];
            throw new System.ArgumentOutOfRangeException("out of ? not found");
        }

        public int GetLayoutIdByPosId(int id)
        {
            Debug.Assert(id >= 0);
            for (int i = 0; i < m_PosList.Count; i++)
                if (m_PosList[i].Id == id) return m_PosList[i].LayoutNumber;
            throw new System.ArgumentOutOfRangeException("out of ? not found");
        }

        /// <summary>
        /// Changes the first matching entry in place and notifies once; it throws rather than
        /// adding when the Id is absent.
        /// </summary>
        public void SetLayoutIdToPos(int posId, int layoutId)
        {
            Debug.Assert(posId >= 0);
            Debug.Assert(layoutId >= 0);
            for (int i = 0; i < m_PosList.Count; i++)
                if (m_PosList[i].Id == posId)
                {
                    m_PosList[i].LayoutNumber = layoutId;
                    notifyPropertyChanged("Cassettes");
                    return;
                }
            throw new System.ArgumentOutOfRangeException("out of Range, remove?");
        }
    }
}
