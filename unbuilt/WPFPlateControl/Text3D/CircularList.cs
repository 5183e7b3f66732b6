using System.Collections.Generic;

namespace WPFPlateControl.Text3D
{
    /// <summary>
    /// A list class whose indexer wraps around, so that any
    /// index, also a negative one, maps into the list.
    /// </summary>
    public class CircularList<T> : List<T>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CircularList()
            : base()
            { }
        /// <summary>
        /// An indexer for our list class.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        new public T this[int i]
        {
            get
            {

                return base[index(i)];
            }
            set
            {
                base[index(i)] = value;
            }
        }

        private int index(int i)
        {
            // An empty list leaves the index unchanged, so the base indexer throws as usual.
            if (Count == 0)
            {
                return i;
            }
            // Wraps by whole multiples of Count. With 4 items, -1 maps to 3 and 9 maps to 1.
            while (i < 0)
                i += Count;
            while (i >= Count)
                i -= Count;
            return i;
        }
    }
}
