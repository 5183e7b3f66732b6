// Stand-in for the COM class MatrixDataCollection of the legacy instrument software's type library MATRIXDATALib (no COM
// here): a plain in-memory collection. It compiles into the library (not into a stubs project, as PlatesData does), because
// it implements the type library's interface IMatrixDataCollection, whose one copy stands elsewhere in the library.
using System;
using System.Collections;
using System.Collections.Generic;

namespace MATRIXDATALib
{
    /// <summary>
    /// The matrices of one plate (ICommonMatrixData, one a readout), in order (1-based, as the COM collection's).
    /// </summary>
    public class MatrixDataCollection : IMatrixDataCollection
    {
        private readonly List<object> items = new List<object>();

        public int Count
        {
            get { return items.Count; }
        }

        public object Item(object ElementNo)
        {
            return items[Convert.ToInt32(ElementNo) - 1];
        }

        public void AddItem(object pItem)
        {
            items.Add(pItem);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
